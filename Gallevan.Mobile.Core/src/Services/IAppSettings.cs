/*
 * Defines the app-wide settings shared between screens: stored user name and encrypted password,
 * PIN use, API base addresses, and the cached profile, balance and points. It also holds refresh
 * and status flags and the brightness saved before a change. ResetSettings returns all of them to
 * their initial state.
 */
using Gallevan.Mobile.Common;


namespace Gallevan.Mobile.Core.Services
{
    public interface IAppSettings
    {
        string UserNameStored { get; set; }

        bool UsePin { get; set; }
        /// <summary>
        /// The two base addresses have getters only, so callers cannot change them through this
        /// interface.
        /// </summary>
        string BaseApiUrl { get; }

        string BaseVisaCheckoutUrl { get; }

        MobileUserProfile UserProfile { get; set; }

        decimal UserBalance { get; set; }

        int UserPoints { get; set; }

        bool IsBalanceLoaded { get; set; }

        bool NeedsDataRefresh { get; set; }

        bool IsLastBalanceResponseErrored { get; set; }

        double RefreshSeconds { get; set; }

        bool NeedsActivation { get; set; }

        string EncryptedPassword { get; set; }

        bool IsLoyaltyEnabled { get; set; }

        bool IsPointsTabRendering { get; set; }

        /// <summary>
        /// OldBrightness is a float, the same type used by IBrightnessService. A value read with
        /// GetCurrentBrightness can be stored here and later passed back to SetBrightness.
        /// </summary>
        float OldBrightness { get; set; }

        /// <summary>
        /// Reset all settings to the initial/undefined state
        /// </summary>
        void ResetSettings();
    }
}
