/*
 * Request and response shapes for the mobile API's account calls: sign-in, creating and updating a
 * profile, changing and resetting the password, checking an email, the PIN, balance and points,
 * scancodes, transaction history, and merging a physical card into a virtual one. ServiceClient
 * writes each request as the JSON body and reads each answer into the matching response type with
 * Newtonsoft. Classes with no members still go out as an empty JSON object. The property names are
 * the JSON keys when no serializer settings say otherwise, so renaming one changes what is sent.
 */
using System;

namespace Gallevan.Mobile.Common.MobileApiModels
{
    /// <summary>
    /// Sends no fields; ServiceClient carries the user name and password in the Authorization
    /// header set by Authenticate, not in this body.
    /// </summary>
    public class AuthenticateRequest
    {
    }

    /// <summary>
    /// MobileUserProfile copies only the name, contact, scancode and isAdvantage fields from this
    /// answer; balance, points and the flags below are not kept there.
    /// </summary>
    public class AuthenticateResponse
    {
        public string userName { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public string phoneNumber { get; set; }
        public string mobileScanCode { get; set; }
        public bool isAdvantage { get; set; }
        public decimal userBalance { get; set; }
        /// <summary>
        /// Value-type fields such as this one read as 0 or false when the answer leaves their key
        /// out, not as null.
        /// </summary>
        public int userPoints { get; set; }
        public bool IsErroredResponse { get; set; }
        public bool isLoyaltyEnabled { get; set; }
        public bool NeedsActivation { get; set; }
        public double BalanceTimerRefresh { get; set; }
    }

    public class CreateProfileRequest
    {
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public string phoneNumber { get; set; }
        public string password { get; set; }
    }

    public class AdvantageNewUserResponse
    {
        public string ScancodeNew { get; set; }
    }

    public class UpdateProfileRequest
    {
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public string phoneNumber { get; set; }
    }

    public class UpdateProfileResponse
    {
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public string phoneNumber { get; set; }
    }

    public class MobileChangePasswordRequest
    {
        public string oldPassword { get; set; }
        public string newPassword { get; set; }
    }

    public class MobileChangePasswordResponse
    {
        public bool result { get; set; }
    }

    public class MobileResetPasswordRequest
    {
        public string email { get; set; }
    }

    public class MobileResetPasswordResponse
    {
    }

    public class EmailVerificationRequest
    {
        public string Email { get; set; }
    }

    public class EmailVerificationResponse
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class GetUserPinRequest
    {
    }

    public class GetUserPinResponse
    {
        public string userPin { get; set; }
    }

    public class SetUserPinRequest
    {
        public string userPin { get; set; }
    }

    public class SetUserPinResponse
    {
    }

    public class GetBalancePointsRequest
    {
        public string ScanCode { get; set; }
    }

    public class GetBalancePointsResponse
    {
        public string ScanCode { get; set; }
        public decimal userBalance { get; set; }
        public int userPoints { get; set; }
        /// <summary>
        /// Newtonsoft ignores case when it matches JSON keys to properties on reading, so the mixed
        /// casing across these classes (needsActivation here, NeedsActivation above) only shows
        /// when an object is written.
        /// </summary>
        public bool needsActivation { get; set; }
        public bool isOperatorLoyaltyEnabled { get; set; }
        public bool IsErroredResponse { get; set; }
    }

    public class GetMobileScanCodesRequest
    {
    }

    public class GetMobileScanCodeResponse
    {
        public string scanCode { get; set; }
    }

    public class GetHistoryRequest
    {
    }

    public class GetHistoryDetailPostRequest
    {
        public string TransactionId { get; set; }
    }

    /// <summary>
    /// One history row; the details route fills the same shape with locationName and details.
    /// transactionType is consume, recharge or adjustment, and transactionAmount is signed text.
    /// </summary>
    public class GetHistoryResponse
    {
        public string transactionID { get; set; }
        public string transactionType { get; set; }
        public string transactionAmount { get; set; }
        public DateTime transactionDate { get; set; }
        public string locationName { get; set; }
        public string details { get; set; }
        public decimal balance { get; set; }

        /// <summary>
        /// The date is formatted with the current culture's date separator, and the parts are
        /// joined by two spaces; a consume of -1.50 gives the date, then "consume", then "-1.50".
        /// Being get-only, it is written when the object is serialized but ignored on reading.
        /// </summary>
        public string ItemTitle => $"{transactionDate:MM/dd/yyyy}  {transactionType}  {transactionAmount}";
    }

    public class ValidateScancodeRequest
    {
        public string Scancode { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsPostRegistration { get; set; }
    }

    public class ValidateScancodeResponse
    {
        public bool IsMatched { get; set; }
        public bool IsWebAccessExists { get; set; }
        public string ErrorMessage { get; set; }
        public string LocationName { get; set; }
        /// <summary>
        /// These three ids are ints, so an answer without them reads as 0.
        /// </summary>
        public int LocationId { get; set; }
        public int CustomerMarketCardId { get; set; }
        public int MarketUserId { get; set; }
    }

    public class AddScancodeRequest
    {
        public int LocationId { get; set; }
        public int PhysicalCustomerMarketCardId { get; set; }
        public int PhysicalMarketUserId { get; set; }
        public string PhysicalScancode { get; set; }
        public string VirtualScancode { get; set; }
    }

    public class MergeVirtualCardResponse
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
        public string PrimaryScancode { get; set; }
        public decimal Balance { get; set; }
    }
}
