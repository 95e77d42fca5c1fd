/*
 * Holds the relative request paths of the mobile API as string constants, each starting with its
 * own version segment so that one endpoint can change version without affecting the others.
 * Because they are const, the values are compiled into every caller, so changing one means
 * rebuilding the assemblies that use it. Some paths carry placeholders or end in a slash, and a
 * value has to be filled in or appended before the path is used.
 */
namespace Gallevan.Mobile.Common.MobileApi
{
    public static class MobileApiEndpoints
    {
        /// <summary>
        /// The version of each endpoint comes only from the prefix in its string: authenticate is
        /// on v3 and getBalance on v2, while the rest here use v1.
        /// </summary>
        public const string AUTHENTICATE = "v3/authenticate";
        public const string GETBALANCE = "v2/getBalance";
        public const string GETBALANCEPOINTS = "v1/getBalancePoints";
        public const string GETLOYALTYREWARDS = "v1/getLoyaltyRewards";
        public const string JOINLOYALTY = "v1/JoinLoyalty";
        public const string GETREWARDSTATUS = "v1/getRewardStatus";
        public const string GETSCANCODES = "v1/getScanCodes";
        public const string GETSTOREDCARDS = "v1/getStoredCards";
        public const string GETMOBILESCANCODE = "v1/getMobileScanCode";
        public const string GETRELOADDENOMINATIONS = "v1/getReloadDenominations";
        public const string GETSALESFORCETOKEN = "v1/getSalesForceToken";
        public const string CHARGESTOREDCARD_POST = "v1/chargeStoredCard";
        public const string DELETESTOREDCARD = "v1/deleteStoredCard";
        public const string DELETELASTSAVEDSTOREDCARD = "v1/deleteLastSavedStoredCard";

        public const string CHARGEVISACHECKOUT_POST = "v1/chargeVisaCheckout";
        public const string GETHISTORY = "v1/getHistory";
        /// <summary>
        /// Count and Page are named tokens, not string.Format items; passing this string to
        /// string.Format throws FormatException, so each token must be replaced by name.
        /// </summary>
        public const string GETHISTORY_PAGED = "v1/getHistory/{Count}/{Page}";
        /// <summary>
        /// Because of the trailing slash, an appended value becomes its own segment: appending 42
        /// gives v1/getHistoryDetails/42.
        /// </summary>
        public const string GETHISTORYDETAILS = "v1/getHistoryDetails/";
        public const string ADDSTOREDCARD = "v1/addStoredCard";
        public const string GETUSERPIN = "v1/getUserPin";
        public const string SETUSERPIN = "v1/setUserPin";
        public const string UPDATEPROFILE = "v1/updateProfile";
        public const string CREATEPROFILE = "v1/createProfile";
        public const string CHANGEPASSWORD = "v1/changePassword";
        public const string RESETPASSWORD = "v1/resetPassword";
        public const string GETAUTORECHARGESETTINGS = "v1/getAutoRechargeSettings";
        public const string SETAUTORECHARGESETTINGS = "v1/setAutoRechargeSettings";
        /// <summary>
        /// This uses an index placeholder, so string.Format(GETGGE4PARAMETERS, 25) yields
        /// v1/getGGE4Parameters/25.
        /// </summary>
        public const string GETGGE4PARAMETERS = "v1/getGGE4Parameters/{0}";
        public const string GETDISCOUNTS = "v1/getDiscounts";
        public const string HASDISCOUNTS = "v1/hasDiscounts";
        public const string GETGGE4PARAMS = "v1/getGGe4Params/{denomination}/{operatorName}";
        public const string GETJAPANPAYMENTCURRENTBALANCE = "v1/getJapanPaymentCurrentBalance/";
        public const string CHARGEADVANTAGE = "v1/chargeAdvantage";
        public const string CLAIMLOYALTYAWARD = "v1/claimLoyaltyAward";
        public const string VALIDATESCANCODE = "v1/validateScancode";
        public const string MERGESCANCODE = "v1/mergeScancode";

        public const string EMAILVERIFICATIONCODE = "v1/emailVerification";
    }
}
