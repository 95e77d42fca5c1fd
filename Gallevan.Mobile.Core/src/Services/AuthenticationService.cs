/*
 * Handles sign-in, sign-out, password reset and email verification by forwarding each action to an
 * injected IServiceClient. Login first hands the credentials to the client and then queries the
 * authenticate endpoint.
 */
using Gallevan.Mobile.Common;
using Gallevan.Mobile.Common.MobileApi;
using Gallevan.Mobile.Common.MobileApiModels;

namespace Gallevan.Mobile.Core.Services
{
    public class AuthenticationService : IAuthenticationService
    {
        private IServiceClient _svcClient;

        public AuthenticationService(IServiceClient svcClient)
        {
            _svcClient = svcClient;
        }

        public MobileResetPasswordResponse ForgotPassword(string email)
        {

            return _svcClient.Put<MobileResetPasswordRequest, MobileResetPasswordResponse>(MobileApiEndpoints.RESETPASSWORD,
                                            new MobileResetPasswordRequest() { email = email });
        }

        public string GetLoginUrl()
        {
            return _svcClient.GetBaseUrl() + "/v3/authenticate";
        }

        public AuthenticateResponse Login(string username, string password)
        {
            // Runs before the Get, so any credential state Authenticate sets on the shared client
            // is already there when the authenticate request is made.
            _svcClient.Authenticate(username, password);

            // The request object is empty. The result depends only on the credentials the client
            // now holds.
            return _svcClient.Get<AuthenticateRequest, AuthenticateResponse>(MobileApiEndpoints.AUTHENTICATE, new AuthenticateRequest());
        }

        public void Logout()
        {
            _svcClient.Logout();
        }

        public EmailVerificationResponse SendVerifyEmail(string email)
        {
            return _svcClient.Post<EmailVerificationRequest, EmailVerificationResponse>(MobileApiEndpoints.EMAILVERIFICATIONCODE,
                                                    new EmailVerificationRequest() { Email = email });
        }
    }
}
