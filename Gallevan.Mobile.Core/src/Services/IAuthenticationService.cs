/*
 * Defines login, logout, password reset, verification email and login address retrieval for the
 * app's authentication flow.
 */
using Gallevan.Mobile.Common.MobileApiModels;

namespace Gallevan.Mobile.Core.Services
{
    public interface IAuthenticationService
    {
        AuthenticateResponse Login(string username, string password);

        MobileResetPasswordResponse ForgotPassword(string email);

        EmailVerificationResponse SendVerifyEmail(string email);

        string GetLoginUrl();

        void Logout();
    }
}
