using Gallevan.Mobile.Common;
using Gallevan.Mobile.Common.MobileApiModels;
using Gallevan.Mobile.Core.Helpers;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace Gallevan.Mobile.Core.Services
{
    /// <summary>
    /// Mixes values persisted through Xamarin.Essentials Preferences, which survive app restarts,
    /// with in-memory session state.
    /// </summary>
    public class AppSettings : IAppSettings
    {
        public float OldBrightness { get; set; }

        public const string UserNameKey = "UsernameKey";
        public const string UserNameDefaultValue = "";

        /// <summary>
        /// Returns the empty string when nothing has been stored under UsernameKey.
        /// </summary>
        public string UserNameStored
        {
            get => Preferences.Get(UserNameKey, UserNameDefaultValue);
            set => Preferences.Set(UserNameKey, value);
        }

        public const string UsePINKey = "UsePINKey";
        public const bool UsePinDefaultValue = false;

        public bool UsePin
        {
            get => Preferences.Get(UsePINKey, UsePinDefaultValue);
            set => Preferences.Set(UsePINKey, value);
        }

        public const string EncryptedPasswordKey = "EncPassKey";
        public const string EncryptedPasswordDefaultValue = "";

        /// <summary>
        /// Persisted like the user name. ResetSettings leaves this and the other Preferences-backed
        /// values in place.
        /// </summary>
        public string EncryptedPassword
        {
            get => Preferences.Get(EncryptedPasswordKey, EncryptedPasswordDefaultValue);
            set => Preferences.Set(EncryptedPasswordKey, value);
        }

        public bool IsLastBalanceResponseErrored { get; set; }
        public bool IsBalanceLoaded { get; set; }

        public string BaseApiUrl => BASEURL;
        public string BaseVisaCheckoutUrl => BASEVISACHECKOUTURL;

        public bool NeedsActivation { get; set; }

        /// <summary>
        /// This is a temp fix for a refresh proble. We need to reload the data on the main view after exiting the three edit views (profile, reload, auto reload)
        /// </summary>
        public bool NeedsDataRefresh { get; set; }

        public MobileUserProfile UserProfile { get; set; }
        public decimal UserBalance { get; set; }
        public int UserPoints { get; set; }

        public const string BASEURL = "https://mobileapi.vendingapp.example/api/";
        public const string BASEVISACHECKOUTURL = "https://vc.vendingapp.example";

        /// <summary>
        /// reset user object and the user balance, should be used on logout
        /// </summary>
        public void ResetSettings()
        {
            // Clears only the listed in-memory session values. IsLoyaltyEnabled, LoyaltyRewards,
            // NeedsActivation and OldBrightness keep their values.
            UserProfile = null;
            UserBalance = decimal.Zero;
            UserPoints = 0;
            IsBalanceLoaded = false;
            NeedsDataRefresh = false;
        }

        /// <summary>
        /// A way to refresh the balance, update as needed
        /// </summary>
        public double RefreshSeconds { get; set; } = 20;

        private bool isLoyaltyEnabled;
        public bool IsLoyaltyEnabled
        {
            get => isLoyaltyEnabled;
            set
            {
                // Setting the same value publishes nothing. The message carries only the sender,
                // so subscribers have to read the property itself.
                if (IsLoyaltyEnabled != value) // only notify up the chain when we have a change
                {
                    isLoyaltyEnabled = value;
                    // Resolving the messenger here requires the MvvmCross IoC container to be set
                    // up before the first change.
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new LoyaltyChangeMessage(this));
                }
            }
        }

        public List<AwardDetail> LoyaltyRewards { get; set; }

        /// <summary>
        /// BalanceTimerSeconds is fixed at 20 and has no setter, unlike the settable
        /// RefreshSeconds.
        /// </summary>
        int TIMER_DELAY = 20;
        public int BalanceTimerSeconds => TIMER_DELAY;
        public bool IsPointsTabRendering { get; set; }
    }
}
