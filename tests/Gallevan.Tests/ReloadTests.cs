/*
 * Drives the Reload tab: preset amounts with their bonuses, stored cards listed by last four
 * digits, the gateway and Visa Checkout web pages, card removal and auto-reload. Charges are
 * declined until app.State.ApproveCharges is set. Web pages are finished by feeding their next URL
 * through the 'web' command.
 */
using Xunit;

namespace Gallevan.Tests
{
    public class ReloadTests
    {
        [Fact]
        public void ReloadWithAStoredCardIsDeclinedByTheStandInAndAppliedWhenApproved()
        {
            using var app = new TestApp();
            app.SignIn().Do("tab Reload");
            Assert.Contains("[tap] $20 | $1 Bonus", app.Screen);
            // Stored cards show as '-' plus their last four digits, followed by the ADD CARD
            // button.
            Assert.Contains("[tap] -1111\n[tap] -4444\n[tap] ADD CARD", app.Screen);

            app.Do("tap Reload");
            Assert.Contains("[alert] Reload Error: Please select a denomination and a payment option to Reload.", app.NewOutput());

            // With an amount and a card picked, the declined charge leaves the balance at 12.50.
            app.Do("ok", "tap $20", "tap -1111", "tap Reload $ 20");
            Assert.Contains("[alert] Reload Error: There was a problem while trying to reload", app.NewOutput());
            Assert.Equal(12.50m, app.Demo.Balance);

            app.State.ApproveCharges = true;
            app.Do("ok", "tap Reload $ 20");
            Assert.Contains("[toast] Reload of $20.00 successful.", app.NewOutput());
            // 12.50 plus the $20 amount and its $1 bonus gives 33.50.
            Assert.Equal(33.50m, app.Demo.Balance);

            // The shown balance is fetched again on the account's refresh timer.
            app.Do("wait 61");
            Assert.Contains("$33.50", app.Screen);
        }

        [Fact]
        public void AddCardOpensTheGatewayFormAndReportsItsEnd()
        {
            using var app = new TestApp();
            app.SignIn().Do("tab Reload", "tap ADD CARD");
            // ADD CARD needs a reload amount picked first.
            Assert.Contains("[alert] Select Reload Amount", app.NewOutput());

            app.Do("ok", "tap $10", "tap ADD CARD");
            Assert.Contains("== RELOAD ==", app.Screen);
            Assert.Contains("/gateway/payment", app.Screen);

            // The outcome is read from the URL the gateway form goes to. A path ending in
            // final_receipt is a success and returns to Home, while Account/Login is a
            // cancellation.
            app.Do("web https://gateway.example/pay/final_receipt");
            Assert.Contains("[toast] Reload successful", app.NewOutput());
            Assert.Contains("Welcome back,", app.Screen);

            app.Do("tab Reload", "tap $10", "tap ADD CARD", "web https://gateway.example/Account/Login");
            Assert.Contains("[toast] Reload cancelled", app.NewOutput());
        }

        [Fact]
        public void VisaCheckoutReportsItsResultAndReloadChargesTheWallet()
        {
            using var app = new TestApp();
            app.SignIn().Do("tab Reload", "tap ic_visa_checkout.png");
            Assert.Contains("== VISA CHECKOUT ==", app.Screen);
            app.Do("web https://checkout.example/VisaCheckoutMobile/cancel");
            Assert.Contains("[toast] Authorization cancelled", app.NewOutput());

            app.Do("tap ic_visa_checkout.png", "web https://checkout.example/VisaCheckoutMobile/done?callId=W123");
            Assert.Contains("[toast] Authorization successful", app.NewOutput());

            app.State.ApproveCharges = true;
            app.Do("tap $50", "tap Reload $ 50");
            Assert.Contains("[toast] Reload of $50.00 successful.", app.NewOutput());
            // The history records 52.50 for the $50 amount, so its bonus is included as with $20
            // above, and marks the payment as Visa Checkout rather than a stored card.
            Assert.Contains(app.Demo.History, h => h.details == "Paid with Visa Checkout" && h.transactionAmount == "52.50");
        }

        [Fact]
        public void DeletingACardRemovesItFromTheList()
        {
            using var app = new TestApp();
            // Tapping a card selects it and X asks to remove it. The confirm title carries the
            // card's label.
            app.SignIn().Do("tab Reload", "tap -4444", "tap X");
            Assert.Contains("[confirm] Remove:  -4444", app.NewOutput());

            app.Do("yes", "tab Reload");
            Assert.DoesNotContain("-4444", app.Screen);
            Assert.Contains("[tap] -1111", app.Screen);
            // c2 is the stored card ending in 4444.
            Assert.DoesNotContain(app.Demo.StoredCards, c => c.cardID == "c2");
        }

        [Fact]
        public void AutoReloadIsConfiguredAndTheStatusSwitchDisablesItOnTheServer()
        {
            using var app = new TestApp();
            // Turning Auto-Reload on and tapping it with nothing chosen gives the threshold alert
            // first.
            app.SignIn().Do("tab Reload", "toggle Auto-Reload", "tap Auto-Reload");
            Assert.Contains("[alert] Select Threshold Amount", app.NewOutput());

            // The pick command sets the threshold picker to 5. The authorization text then joins
            // the $10 amount, card 1111 and the $5 threshold.
            app.Do("ok", "tap $10", "tap -1111", "pick \"Select Threshold Amount\" 5", "tap Auto-Reload");
            Assert.Contains("I authorize my credit card ending in 1111 to be charged $10 when my market card account balance is at or below $5.", app.NewOutput());

            app.Do("yes");
            Assert.Contains("Active", app.Screen);
            Assert.Contains("USD $10 will be added to your account when your balance hits $5 from card ending in -1111.", app.Screen);
            Assert.True(app.Demo.AutoRecharge.AutoRechargeEnabled);
            Assert.Equal("c1", app.Demo.AutoRecharge.CardID);

            // The status switch on the saved configuration turns auto-reload off on the record,
            // and the status then reads Inactive.
            app.Do("toggle AutoReloadConfigStatus");
            Assert.Contains("[toast] Auto-Reload Disabled for the Market user.", app.NewOutput());
            Assert.False(app.Demo.AutoRecharge.AutoRechargeEnabled);
            Assert.Contains("Inactive", app.Screen);
        }
    }
}
