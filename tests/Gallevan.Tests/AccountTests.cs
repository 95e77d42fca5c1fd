/*
 * Drives the signed-in app through its account screens by text commands and checks both the shown
 * page and the demo user's record. Each test builds its own TestApp, signs in and chains commands
 * through Do. Assertions on alerts, toasts and opened links read NewOutput, and those on the
 * current page read Screen. Tests that set app.Demo directly stand for changes made outside the
 * app, and 'wait 61' lets the timers run so that fetched values reach the screen.
 */
using Gallevan.Mobile.Core.ViewModels;
using Gallevan.Phone;
using Xamarin.Forms;
using Xunit;

namespace Gallevan.Tests
{
    public class AccountTests
    {
        [Fact]
        public void AccountTabGreetsShowsTheBalanceAndRefreshesItOnItsTimer()
        {
            using var app = new TestApp();
            app.SignIn();
            // The greeting, first name and balance are consecutive lines, so the expected text
            // joins them with newlines. $12.50 is the demo user's starting balance.
            Assert.Contains("Welcome back, \nDana\n$12.50", app.Screen);

            // Raising the balance changes nothing on screen by itself. Only after 'wait 61' lets
            // the account's refresh timer run does $20.00 appear.
            app.Demo.Balance = 20m;
            app.Do("wait 61");
            Assert.Contains("$20.00", app.Screen);

            app.Do("tap My Account");
            Assert.Contains("== MY ACCOUNT ==", app.Screen);
            // 'back' returns to the account tab before each next page is opened, so each screen is
            // reached from the same place.
            app.Do("back", "tap History");
            Assert.Contains("== ACCOUNT HISTORY ==", app.Screen);
            app.Do("back", "tap ic_settings.png");
            Assert.Contains("== SETTINGS ==", app.Screen);
        }

        [Fact]
        public void EditPersonalInfoSavesOnTheServerAndListsAnEmptyField()
        {
            using var app = new TestApp();
            app.SignIn().Do("tap My Account", "tap Edit Personal Info");
            Assert.Contains("[entry First Name] Dana", app.Screen);

            // Typing the label with no value clears First Name, and the save then lists that
            // field's error.
            app.Do("type \"First Name\"", "tap SAVE CHANGES");
            Assert.Contains("[alert] Errors: First name is required", app.NewOutput());

            // 'ok' dismisses the error alert before the fields are retyped. The ten typed digits
            // come back from the record as 555-999-8888.
            app.Do("ok", "type \"First Name\" Danielle", "type \"Phone Number\" 5559998888", "tap SAVE CHANGES");
            Assert.Contains("[toast] Profile udpated", app.NewOutput());
            Assert.Equal("Danielle", app.Demo.FirstName);
            Assert.Equal("555-999-8888", app.Demo.Phone);
            Assert.Contains("== MY ACCOUNT ==", app.Screen);
        }

        [Fact]
        public void ChangePasswordChangesItOnTheServerAndSignsInWithIt()
        {
            using var app = new TestApp();
            // The retyped password differs from the new one, which gives the match error.
            app.SignIn().Do("tap My Account", "tap Change Password",
                "type \"Old Password\" Passw0rd!", "type \"New Password\" Newpass123", "type \"Retype Password\" Newpass999", "tap DONE");
            Assert.Contains("[alert] Errors: Passwords must match", app.NewOutput());

            // Only the old password is retyped, so the new passwords now match but the old one is
            // wrong. The change is refused and the stored password stays the demo one.
            app.Do("ok", "type \"Old Password\" Wrongpass1", "type \"Retype Password\" Newpass123", "tap DONE");
            Assert.Contains("[alert] Password Change Error", app.NewOutput());
            Assert.Equal(TestApp.DemoPassword, app.Demo.Password);

            // New Password and Retype Password keep their earlier values, so typing the right old
            // password alone completes the change.
            app.Do("ok", "type \"Old Password\" Passw0rd!", "tap DONE");
            Assert.Equal("Newpass123", app.Demo.Password);
            Assert.Contains("== MY ACCOUNT ==", app.Screen);

            // The next calls carry the new password.
            app.Do("back", "tap History");
            Assert.Contains("[item] 12/01/2026  consume  -2.50", app.Screen);
        }

        /// <summary>
        /// The PIN screen has one entry per digit (Pin1-4, NewPin1-4, ConfirmPin1-4). Pass i types
        /// the i-th digit of all three PINs, so each string needs at least four characters. For
        /// "9999", "4321", "4321" the first pass types 9, 4 and 4.
        /// </summary>
        private static TestApp TypePins(TestApp app, string oldPin, string newPin, string confirmPin)
        {
            for (var i = 0; i < 4; i++)
                app.Do($"type Pin{i + 1} {oldPin[i]}", $"type NewPin{i + 1} {newPin[i]}", $"type ConfirmPin{i + 1} {confirmPin[i]}");
            return app.Do("tap DONE");
        }

        [Fact]
        public void ChangePinChecksTheOldPinAgainstTheServers()
        {
            using var app = new TestApp();
            app.SignIn().Do("tap My Account", "tap Change PIN");

            // 9999 is not the demo PIN 1234, so the stored PIN stays unchanged.
            TypePins(app, "9999", "4321", "4321");
            Assert.Contains("[alert] Errors: Old PIN is incorrect", app.NewOutput());
            Assert.Equal("1234", app.Demo.Pin);

            // Do returns the app, so the alert is dismissed and then the helper retypes all twelve
            // digits.
            TypePins(app.Do("ok"), "1234", "4321", "4321");
            Assert.Equal("4321", app.Demo.Pin);
            Assert.Contains("== MY ACCOUNT ==", app.Screen);
        }

        [Fact]
        public void TermsSupportAndLoyaltyLinksOpenTheirPages()
        {
            using var app = new TestApp();
            // Terms of Service is reached from My Account and Support/FAQ from Settings. Both
            // report through the platform's [open] print, so a single NewOutput read checks both.
            app.SignIn().Do("tap My Account", "tap Terms of Service", "back", "tap ic_settings.png", "tap Support/FAQ");
            var output = app.NewOutput();
            Assert.Contains("[open] https://retail-vendor.example/consumer-policy", output);
            Assert.Contains("[open] https://info.example/support-faqs/", output);
        }

        [Fact]
        public void HistoryListsEntriesAndShowsARowsDetails()
        {
            using var app = new TestApp();
            app.SignIn().Do("tap History");
            // A history row's text is its date, type and amount separated by two spaces. The same
            // text is what a tap names to open the row.
            Assert.Contains("[item] 11/28/2026  recharge  15.00", app.Screen);

            app.Do("tap 12/01/2026  consume  -2.50");
            Assert.Contains("== PURCHASE: $2.50 ==", app.Screen);
            Assert.Contains("Items: Sparkling Water, Granola Bar", app.Screen);
            Assert.DoesNotContain("Payment:", app.Screen);

            // The password was changed elsewhere: the server refuses the next calls.
            app.Demo.Password = "Changed1!";
            // Tapping the list by its name triggers its refresh. With the password refused, the
            // refresh ends in a toast, and IsRefreshing must drop back to false so the spinner
            // stops.
            app.Do("back", "tap lstHistory");
            Assert.Contains("[toast] Error while trying to retreive offers.", app.NewOutput());
            Assert.False(PhoneHost.Shown.FindByName<ListView>("lstHistory").IsRefreshing);

            // The detail page fetches on its own, so it fails the same way and must clear its own
            // IsRefreshing too.
            app.Do("tap 11/28/2026  recharge  15.00");
            Assert.Contains("== RECHARGE: $15.00 ==", app.Screen);
            Assert.Contains("[toast] Error while trying to retreive offers.", app.NewOutput());
            Assert.False(((AccountHistoryDetailsViewModel)PhoneHost.Shown.BindingContext).IsRefreshing);
        }

        [Fact]
        public void SettingsRefreshesBalancesAndSignsOut()
        {
            using var app = new TestApp();
            app.SignIn().Do("tap ic_settings.png");
            // The balance is raised on the record before the refresh tap, so the $30.00 seen after
            // signing back in is the fetched value.
            app.Demo.Balance = 30m;
            app.Do("tap Refresh balance and points");
            Assert.Contains("[toast] Balances updated.", app.NewOutput());

            app.Do("tap Sign out");
            Assert.Contains("== LoginPage ==", app.Screen);
            // With no credentials typed after sign-out, SIGN IN gives an alert. 'ok' dismisses it
            // before SignIn runs.
            app.Do("tap SIGN IN");
            Assert.Contains("Please enter your credentials.", app.NewOutput());
            app.Do("ok").SignIn();
            Assert.Contains("$30.00", app.Screen);
        }
    }
}
