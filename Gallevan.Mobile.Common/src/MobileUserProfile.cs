using Gallevan.Mobile.Common.MobileApiModels;

namespace Gallevan.Mobile.Common
{
    /// <summary>
    /// The signed-in user as the app keeps it, built from the authenticate answer.
    /// </summary>
    public class MobileUserProfile
    {
        /// <summary>
        /// The scancode the server sends when it could not make the user's virtual card.
        /// </summary>
        public readonly string SCANCODE_ERROR = "SCANCODE_ERROR";

        public MobileUserProfile(AuthenticateResponse response)
        {
            UserName = response.userName;
            FirstName = response.firstName;
            LastName = response.lastName;
            Email = response.email;
            Phone = response.phoneNumber;
            MobileScancode = response.mobileScanCode;
            IsAdvantage = response.isAdvantage;
        }

        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string MobileScancode { get; set; }
        public bool IsAdvantage { get; set; }
    }
}
