/*
 * Defines the account operations the app performs against its mobile API, such as balance,
 * rewards, offers, history, profile, PIN, stored cards and reloads. Each operation returns a model
 * from Gallevan.Mobile.Common.MobileApiModels. Every member is synchronous, so callers wait until
 * the result is returned. Some methods take a scancode, while others such as GetOffers and
 * GetAccountHistory take no user argument. Implementations of those must find the current user
 * some other way.
 */
using Gallevan.Mobile.Common.MobileApiModels;
using System.Collections.Generic;

namespace Gallevan.Mobile.Core.Services
{
    public interface IAccountService
    {
        GetBalancePointsResponse GetBalancePoints(string scancode);

        string GetScancode();

        bool RegisterUser(string firstName, string lastName, string password, string email, string phone);

        bool JoinLoyaltyNow(string mobileScanCode);

        List<GetDiscountsResponse> GetOffers();

        List<RewardStatus> GetRewardStatus();

        RewardsResponse GetLoyaltyRewards(string mobileScancode);

        UpdateProfileResponse UpdateProfile(string firstname, string lastname, string email, string phone);

        List<GetHistoryResponse> GetAccountHistory();

        GetHistoryResponse GetAccountHistoryDetail(string transactionId);

        bool ChangePassword(string oldPassword, string newPassword);

        void SetUserPIN(string newPIN);

        GetUserPinResponse GetUserPIN();

        /// <summary>
        /// Authenticate returns void, so success or failure is not reported through a return value.
        /// </summary>
        void Authenticate(string username, string password);

        List<GetStoredCardsResponse> GetStoredCards();

        GetMobileScanCodeResponse GetMobileScancode();

        /// <summary>
        /// The amount types differ across the reload methods: an int denomination here, a string
        /// reloadAmount for ChargeStoredCard and ChargeVisaCheckout, and a decimal for
        /// ChargeAdvantage. Callers must convert the amount for each method.
        /// </summary>
        GetGGE4ParametersResponse GetGGEParams(int denomination);

        GetReloadDenominationsResponse GetReloadDenominations();

        ChargeStoredCardResponse ChargeStoredCard(string cardId, string reloadAmount, string scanCode);

        ChargeStoredCardResponse ChargeVisaCheckout(string callId, string reloadAmount, string scanCode);

        AdvantageReloadResponse ChargeAdvantage(decimal reloadAmount, string scanCode);

        ClaimLoyaltyAwardResponse ClaimLoyalty(string scanCode, string awardId);

        DeleteStoredCardResponse DeleteCard(string cardId);

        ValidateScancodeResponse ValidateScancode(string scancode, string email, string firstname, string lastname, bool isPostRegistration);

        /// <summary>
        /// MergeScancode takes a ValidateScancodeResponse, so ValidateScancode has to be called
        /// first and its result passed in with both scancodes.
        /// </summary>
        MergeVirtualCardResponse MergeScancode(ValidateScancodeResponse validateResponse, string physicalScancode, string virtualScancode);

        GetAutoRechargeSettingsResponse GetAutoReloadStatus();

        SetAutoRechargeSettingsResponse SetAutoRechargeSettings(SetAutoRechargeSettingsRequest request);
    }
}
