/*
 * Walks the registration form against a fresh server. A valid entry creates an unactivated user,
 * sends a verification email and opens login with the email filled in, while bad passwords leave
 * no user.
 */
using Xunit;

namespace Gallevan.Tests
{
    public class SignUpTests
    {
        /// <summary>
        /// Labels with more than one word are quoted so the command reads them as one label; the
        /// phone number is typed without dashes.
        /// </summary>
        private static TestApp FillRegister(TestApp app, string password, string confirm)
        {
            return app.Do("tap Join Now",
                "type \"First Name\" Ann", "type \"Last Name\" Lee", "type Email ann@example.test", "type \"Phone Number\" 5551112222",
                $"type Password {password}", $"type \"Re-Enter Password\" {confirm}");
        }

        [Fact]
        public void RegisterMakesTheProfileSendsTheEmailAndOpensLogin()
        {
            using var app = FillRegister(new TestApp(), "secret123", "secret123");
            // The phone field reformats 5551112222 as 555-111-2222, and Register stays disabled
            // until the terms switch is on.
            Assert.Contains("[entry Phone Number] 555-111-2222", app.Screen);
            Assert.Contains("[button disabled] Register", app.Screen);

            app.Do("toggle I accept the Application Terms", "tap Register");
            Assert.Contains("[alert] Email Verification Sent", app.NewOutput());
            Assert.Contains(app.State.SentEmails, e => e.StartsWith("[email] to ann@example.test: Verify"));

            app.Do("ok");
            Assert.Contains("== LoginPage ==", app.Screen);
            Assert.Contains("[entry EMAIL] ann@example.test", app.Screen);
            Assert.True(app.State.FindUser("ann@example.test").NeedsActivation);
        }

        [Fact]
        public void ShortOrDifferentPasswordsListTheirErrors()
        {
            using var app = FillRegister(new TestApp(), "short", "other");
            app.Do("toggle I accept the Application Terms", "tap Register");

            var output = app.NewOutput();
            Assert.Contains("Must be between 8 and 255 characters", output);
            Assert.Contains("Passwords must match", output);
            Assert.Null(app.State.FindUser("ann@example.test"));
            // The refusal leaves the form as it was, including the accepted terms.
            Assert.Contains("[switch I accept the Application Terms] on", app.Screen);
        }

        [Fact]
        public void TheTermsLinkOpensItsPage()
        {
            using var app = new TestApp();
            // Tapping the terms label, unlike toggling its switch, opens the terms page.
            app.Do("tap Join Now", "tap I accept the Application Terms");
            Assert.Contains("[open] https://www.vendor.example/termsofservice", app.NewOutput());
        }
    }
}
