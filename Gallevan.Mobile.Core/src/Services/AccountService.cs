/*
 * Wraps the account, loyalty, reward, history, stored-card and reload API calls behind one
 * service. Each call goes through a single injected IServiceClient as a typed Get, Post or Put to
 * an endpoint constant, with a request object built from the arguments. Most methods pass the
 * client's response straight back to the caller. RegisterUser is the one place that keeps state:
 * it stores the scan code returned at sign-up, which GetScancode later reads. MergeScancode
 * expects the ValidateScancodeResponse from a prior ValidateScancode call.
 */
using Gallevan.Mobile.Common;
using Gallevan.Mobile.Common.MobileApi;
using Gallevan.Mobile.Common.MobileApiModels;
using System.Collections.Generic;
using System.Linq;

namespace Gallevan.Mobile.Core.Services
{
    public class AccountService : IAccountService
    {
        /// <summary>
        /// Set once by the constructor; every remote call in the class goes through this one
        /// client.
        /// </summary>
        private IServiceClient _svcClient;

        public AccountService(IServiceClient svcClient)
        {
            _svcClient = svcClient;
        }

        public GetBalancePointsResponse GetBalancePoints(string scancode)
        {
            return _svcClient.Post<GetBalancePointsRequest, GetBalancePointsResponse>(MobileApiEndpoints.GETBALANCEPOINTS, new GetBalancePointsRequest { ScanCode = scancode });
        }

        public string GetScancode()
        {
            // Returns null until RegisterUser has received a non-null response on this instance.
            return Scancode;
        }

        /// <summary>
        /// Written only by RegisterUser, so it holds the scan code of the last successful
        /// registration made through this instance.
        /// </summary>
        private string Scancode { get; set; }        

        public bool RegisterUser(string firstName, string lastName, string password, string email, string phone)
        {
            var result = _svcClient.Post<CreateProfileRequest, AdvantageNewUserResponse>(MobileApiEndpoints.CREATEPROFILE, new CreateProfileRequest { email = email, firstName = firstName, lastName = lastName, password = password, phoneNumber = phone});

            // A null response leaves any earlier scan code in place rather than clearing it.
            if (result != null)
                Scancode = result.ScancodeNew;

            //auth call
            _svcClient.Authenticate(email, password);

            // True only when the create-profile call produced a response; the result of the
            // authenticate step does not affect the return value.
            return result != null;
        }

        public bool JoinLoyaltyNow(string mobileScanCode)
        {
            return _svcClient.Post<JoinNowRequest, bool>(MobileApiEndpoints.JOINLOYALTY, new JoinNowRequest { MobileScanCode = mobileScanCode });
        }

        public List<GetDiscountsResponse> GetOffers()
        {
            return _svcClient.Get<GetDiscountsRequest, List<GetDiscountsResponse>>(MobileApiEndpoints.GETDISCOUNTS, new GetDiscountsRequest());
        }

        public RewardsResponse GetLoyaltyRewards(string mobileScancode)
        {
            return _svcClient.Post<GetLoyaltyRewardsRequest, RewardsResponse>(MobileApiEndpoints.GETLOYALTYREWARDS, new GetLoyaltyRewardsRequest { ScanCode = mobileScancode });
        }

        public List<RewardStatus> GetRewardStatus()
        {
            // The response and its Rewards are used without a null check, so a null from the
            // client surfaces here as a NullReferenceException. OrderBy is lazy: it sorts the
            // tiers by ascending Points each time rewardStatus is enumerated.
            var rewardStatus = _svcClient.Post<GetRewardStatusRequest, GetRewardStatusResponse>(MobileApiEndpoints.GETREWARDSTATUS, new GetRewardStatusRequest()).Rewards.OrderBy(x => x.Points);

            // Each tier's range starts one point above the previous tier's Points. For example,
            // tiers at 100, 250 and 500 points get StartPoints of 0, 101 and 251. OrderBy keeps
            // ties in their original order, so two tiers at 100 get 0 and 101.
            var lastReward = 0;
            foreach(var item in rewardStatus)
            {
                item.StartPoints = lastReward;
                lastReward = item.Points + 1;
            }

            // Enumerates and sorts again. The same item objects come back in the same order, so
            // the StartPoints set in the loop are kept.
            return rewardStatus.ToList();
        }

        public UpdateProfileResponse UpdateProfile(string firstname, string lastname, string email, string phone)
        {
            return _svcClient.Put<UpdateProfileRequest, UpdateProfileResponse>(MobileApiEndpoints.UPDATEPROFILE, new UpdateProfileRequest { email = email, firstName = firstname, lastName = lastname, phoneNumber = phone });
        }

        public List<GetHistoryResponse> GetAccountHistory()
        {
            return _svcClient.Get<GetHistoryRequest, List<GetHistoryResponse>>(MobileApiEndpoints.GETHISTORY, new GetHistoryRequest());
        }

        public GetHistoryResponse GetAccountHistoryDetail(string transactionId)
        {
            return _svcClient.Post<GetHistoryDetailPostRequest, GetHistoryResponse>(MobileApiEndpoints.GETHISTORYDETAILS, new GetHistoryDetailPostRequest() { TransactionId = transactionId });
        }

        public bool ChangePassword(string oldPassword, string newPassword)
        {
            // Reads result straight off the response, so a null response throws instead of
            // returning false.
            return _svcClient.Put<MobileChangePasswordRequest, MobileChangePasswordResponse>(MobileApiEndpoints.CHANGEPASSWORD, new MobileChangePasswordRequest 
            { oldPassword = oldPassword, newPassword = newPassword }).result;
        }

        public void Authenticate(string username, string password)
        {
            _svcClient.Authenticate(username, password);
        }

        public List<GetStoredCardsResponse> GetStoredCards()
        {
            return _svcClient.Get<GetStoredCardsRequest, List<GetStoredCardsResponse>>(MobileApiEndpoints.GETSTOREDCARDS, new GetStoredCardsRequest());
        }

        public GetGGE4ParametersResponse GetGGEParams(int denomination)
        {
            // Puts the denomination into any placeholder in the endpoint template, so the amount
            // travels in the path as well as in the request object.
            var action = string.Format(MobileApiEndpoints.GETGGE4PARAMETERS, denomination);

            return _svcClient.Get<GetGGE4ParametersRequest, GetGGE4ParametersResponse>(action, new GetGGE4ParametersRequest() { denomination = denomination });
        }

        public ChargeStoredCardResponse ChargeStoredCard(string cardId, string reloadAmount, string scanCode)
        {
            return _svcClient.Post<ChargeStoredCardRequest, ChargeStoredCardResponse>(MobileApiEndpoints.CHARGESTOREDCARD_POST, new ChargeStoredCardRequest
            {
                cardID = cardId,
                reloadAmount = reloadAmount,
                scanCode = scanCode
            });
        }

        public ChargeStoredCardResponse ChargeVisaCheckout(string callId, string reloadAmount, string scanCode)
        {
            return _svcClient.Post<ChargeVisaCheckoutRequest, ChargeStoredCardResponse>(MobileApiEndpoints.CHARGEVISACHECKOUT_POST, new ChargeVisaCheckoutRequest
            {
                callID = callId,
                reloadAmount = reloadAmount,
                scanCode = scanCode
            });
        }

        public GetAutoRechargeSettingsResponse GetAutoReloadStatus()
        {
            return _svcClient.Get<GetAutoRechargeSettingsRequest, GetAutoRechargeSettingsResponse>(MobileApiEndpoints.GETAUTORECHARGESETTINGS, new GetAutoRechargeSettingsRequest());
        }

        public SetAutoRechargeSettingsResponse SetAutoRechargeSettings(SetAutoRechargeSettingsRequest request)
        {
            return _svcClient.Put<SetAutoRechargeSettingsRequest, SetAutoRechargeSettingsResponse>(MobileApiEndpoints.SETAUTORECHARGESETTINGS, request);
        }

        public GetReloadDenominationsResponse GetReloadDenominations()
        {
            return _svcClient.Get<GetReloadDenominationsRequest, GetReloadDenominationsResponse>(MobileApiEndpoints.GETRELOADDENOMINATIONS, new GetReloadDenominationsRequest());
        }

        public void SetUserPIN(string newPIN)
        {
            // The SetUserPinResponse is discarded, and the caller gets no signal of success or
            // failure.
            _svcClient.Put<SetUserPinRequest, SetUserPinResponse>(MobileApiEndpoints.SETUSERPIN, new SetUserPinRequest { userPin = newPIN });
        }

        public GetUserPinResponse GetUserPIN()
        {
            return _svcClient.Post<GetUserPinRequest, GetUserPinResponse>(MobileApiEndpoints.GETUSERPIN, new GetUserPinRequest());
        }

        public AdvantageReloadResponse ChargeAdvantage(decimal reloadAmount, string scanCode)
        {
            return _svcClient.Post<ChargeAdvantageRequest, AdvantageReloadResponse>(MobileApiEndpoints.CHARGEADVANTAGE, new ChargeAdvantageRequest { ReloadAmount = reloadAmount, ScanCode = scanCode });
        }

        public GetMobileScanCodeResponse GetMobileScancode()
        {
            return _svcClient.Get<GetMobileScanCodesRequest, GetMobileScanCodeResponse>(MobileApiEndpoints.GETMOBILESCANCODE, new GetMobileScanCodesRequest());
        }

        public ClaimLoyaltyAwardResponse ClaimLoyalty(string scanCode, string awardId)
        {
            return _svcClient.Post<ClaimLoyaltyAwardRequest, ClaimLoyaltyAwardResponse>(MobileApiEndpoints.CLAIMLOYALTYAWARD, new ClaimLoyaltyAwardRequest() { awardId = awardId, scanCode = scanCode });
        }

        public DeleteStoredCardResponse DeleteCard(string cardId)
        {
            return _svcClient.Post<DeleteStoredCardRequest, DeleteStoredCardResponse>(MobileApiEndpoints.DELETESTOREDCARD, new DeleteStoredCardRequest() { cardID = cardId });
        }

        public ValidateScancodeResponse ValidateScancode(string scancode, string email, string firstname, string lastname, bool isPostRegistration)
        {
            return _svcClient.Post<ValidateScancodeRequest, ValidateScancodeResponse>(MobileApiEndpoints.VALIDATESCANCODE, new ValidateScancodeRequest()
            {
                Scancode = scancode,
                Email = email,
                FirstName = firstname,
                LastName = lastname,
                IsPostRegistration = isPostRegistration
            });
        }

        /// <summary>
        /// validateResponse should come from ValidateScancode for the physical card. Its
        /// LocationId, CustomerMarketCardId and MarketUserId become the physical-card fields of the
        /// merge request, and a null value throws before any call is made.
        /// </summary>
        public MergeVirtualCardResponse MergeScancode(ValidateScancodeResponse validateResponse, string physicalScancode, string virtualScancode)
        {
            var mergeRequest = new AddScancodeRequest()
            {                
                LocationId = validateResponse.LocationId,
                PhysicalCustomerMarketCardId = validateResponse.CustomerMarketCardId,
                PhysicalMarketUserId = validateResponse.MarketUserId,   
                PhysicalScancode = physicalScancode,
                VirtualScancode = virtualScancode

            };
                      
            return _svcClient.Post<AddScancodeRequest, MergeVirtualCardResponse>(MobileApiEndpoints.MERGESCANCODE, mergeRequest);
            
        }
    }
}
