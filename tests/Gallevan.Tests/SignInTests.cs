/*
 * Drives the phone app through the login page against the seeded demo account. It checks the home
 * tabs, the loyalty switch, field validation, resending verification and the forgot-password flow.
 */
using Xunit;

namespace Gallevan.Tests
{
    public class SignInTests
    {
        [Fact]
        public void SignInShowsHomeWithItsTabs()
        {
            using var app = new TestApp();
            app.SignIn();
            // The selected tab is shown between asterisks; the name and balance come from the demo
            // user in the shipped data.
            Assert.Contains("[tabs] *Home* | Pay | Offers | Reload | Points", app.Screen);
            Assert.Contains("Dana", app.Screen);
            Assert.Contains("$12.50", app.Screen);
        }

        [Fact]
        public void WithoutLoyaltyThereIsNoPointsTab()
        {
            // The arrange callback edits the loaded state before the server starts, so the app
            // sees loyalty switched off from its first call.
            using var app = new TestApp(state => state.LoyaltyEnabled = false);
            app.SignIn();
            Assert.Contains("[tabs] *Home* | Pay | Offers | Reload", app.Screen);
            Assert.DoesNotContain("Points", app.Screen);
        }

        [Fact]
        public void EmptyFieldsAndAWrongPasswordAreRefused()
        {
            using var app = new TestApp();
            app.Do("tap Already have an Gallevan account?", "tap SIGN IN");
            Assert.Contains("[alert] Log-in Error: Please enter your credentials.", app.NewOutput());

            // ok dismisses the alert; SignIn then skips its first tap, because the login page is
            // already open.
            app.Do("ok").SignIn(password: "wrongpass1");
            Assert.Contains("[alert] Log-in Error: Unable to sign in.", app.NewOutput());
            Assert.Contains("== LoginPage ==", app.Screen);
        }

        [Fact]
        public void ResendVerificationAsksThenSends()
        {
            using var app = new TestApp();
            app.Do("tap Already have an Gallevan account?", $"type EMAIL {TestApp.DemoEmail}", "tap Resend Email Verification?");
            Assert.Contains("[confirm] Resend Email Verification?", app.NewOutput());

            app.Do("yes");
            Assert.Contains("[toast] Verification email sent.", app.NewOutput());
            Assert.Contains(app.State.SentEmails, e => e.Contains(TestApp.DemoEmail));

            // type EMAIL with no value clears the field before the resend is tried again.
            app.Do("type EMAIL", "tap Resend Email Verification?");
            Assert.Contains("[alert] Invalid Email: Please enter an email address in the email field.", app.NewOutput());
        }

        [Fact]
        public void ForgotPasswordEmailsAndReturnsToLogin()
        {
            using var app = new TestApp();
            // A malformed address raises the Errors alert; after ok, a valid address sends the
            // reset mail and returns to the login page.
            app.Do("tap Already have an Gallevan account?", "tap Forgot Password?", "type EMAIL bad-email", "tap EMAIL ME");
            Assert.Contains("[alert] Errors: Invalid Email Address", app.NewOutput());

            app.Do("ok", $"type EMAIL {TestApp.DemoEmail}", "tap EMAIL ME");
            Assert.Contains("[toast] Email Sent", app.NewOutput());
            Assert.Contains("== LoginPage ==", app.Screen);
            Assert.Contains(app.State.SentEmails, e => e.Contains("Reset your Gallevan password"));
        }
    }
}
