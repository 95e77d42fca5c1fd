/*
 * Checks the Pay tab: the user's scancode shows as a barcode with the screen at full brightness,
 * and the brightness comes back once another tab opens. Extra users are added to the server state
 * through TestApp's setup callback. They cover a user whose virtual card failed (scancode
 * SCANCODE_ERROR) and who may merge an existing scancode instead.
 */
using Xunit;

namespace Gallevan.Tests
{
    public class PayTests
    {
        [Fact]
        public void PayShowsTheScancodeBarcodeAtFullBrightnessAndRestoresIt()
        {
            using var app = new TestApp();
            app.SignIn().Do("tab Pay");
            Assert.Contains("[barcode] 400100200399", app.Screen);
            Assert.Contains("[brightness] 1", app.NewOutput());
            Assert.DoesNotContain("Add Existing Scancode", app.Screen);

            app.Do("tab Home");
            Assert.Contains("[brightness] 0.5", app.NewOutput());
        }

        private static Gallevan.MobileApi.User NewUserWithoutAVirtualCard() => new Gallevan.MobileApi.User
        {
            Email = "ann@example.test", Password = "secret123", FirstName = "Ann", LastName = "Lee", Scancode = "SCANCODE_ERROR", NeedsActivation = true
        };

        [Fact]
        public void AVirtualCardMadeAfterSignInShowsWhenPayAppearsAgain()
        {
            var ann = NewUserWithoutAVirtualCard();
            using var app = new TestApp(state => state.Users.Add(ann));
            app.SignIn(ann.Email, ann.Password).Do("tab Pay");
            Assert.Contains("An error has occurred generating your virtual card.", app.Screen);

            // The new scancode only shows once Pay appears again, which switching to Home and back
            // forces.
            ann.Scancode = "900000000001";
            app.Do("tab Home", "tab Pay");
            Assert.Contains("[barcode] 900000000001", app.Screen);
            Assert.DoesNotContain("An error has occurred", app.Screen);
        }

        [Fact]
        public void ANewUserMergesAnExistingScancode()
        {
            using var app = new TestApp(state => state.Users.Add(NewUserWithoutAVirtualCard()));
            app.SignIn("ann@example.test", "secret123").Do("tab Pay");
            Assert.DoesNotContain("[barcode]", app.Screen);

            // Three scancodes cover the replies. 123 is unknown, 400100200399 already belongs to
            // the demo user, and 400100200301 is free and asks to confirm its location.
            app.Do("tap Add Existing Scancode", "type \"Enter or scan your Scancode\" 123", "tap VERIFY SCANCODE");
            Assert.Contains("[alert] Couldn't Verify: That scancode was not found.", app.NewOutput());

            app.Do("ok", "type \"Enter or scan your Scancode\" 400100200399", "tap VERIFY SCANCODE");
            Assert.Contains("[alert] User Already Exists", app.NewOutput());

            app.Do("ok", "type \"Enter or scan your Scancode\" 400100200301", "tap VERIFY SCANCODE");
            Assert.Contains("'Riverside Office Lobby'", app.NewOutput());

            // 'yes' answers that confirm. The merged card's $7.25 balance is then shown and the
            // user no longer needs activation.
            app.Do("yes");
            Assert.Contains("[toast] Card '400100200301' added.", app.NewOutput());
            Assert.Contains("[barcode] 400100200301", app.Screen);
            Assert.Contains("$7.25", app.Screen);
            Assert.False(app.State.FindUser("ann@example.test").NeedsActivation);
        }
    }
}
