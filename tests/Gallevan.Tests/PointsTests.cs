/*
 * Checks the Points tab for members and non-members, its refresh on the account timer, and whether
 * the tab is present following the server's loyalty setting. Server state is changed before a test
 * through TestApp's callback, or during it through app.State and app.Demo. 'wait 61' then lets the
 * timers fetch again.
 */
using Gallevan.Phone;
using Xamarin.Forms;
using Xunit;

namespace Gallevan.Tests
{
    public class PointsTests
    {
        [Fact]
        public void AMemberSeesLevelPointsAndRewards()
        {
            using var app = new TestApp();
            app.SignIn().Do("tab Points");
            // Level, point count and the word 'points' are separate lines.
            Assert.Contains("Silver Level\n180\npoints", app.Screen);
            Assert.Contains("[item] $1 Market Credit | Redeem 100 points for $1.00 on your account", app.Screen);
            // Both header labels share one style and are scaled once.
            Assert.Equal(PhoneHost.Shown.FindByName<Label>("lblHeaderAdvantage").FontSize, PhoneHost.Shown.FindByName<Label>("lblHeader").FontSize);

            // Rewards are not redeemed in the app. Tapping one shows a message sending the user to
            // the Kiosk.
            app.Do("tap $6 Market Credit");
            Assert.Contains("please redeem them at the Kiosk", app.NewOutput());
        }

        [Fact]
        public void WithoutRewardTiersThePointsRefreshDoesNotFail()
        {
            using var app = new TestApp(state => state.RewardTiers.Clear());
            app.SignIn().Do("tab Points");
            // A failure in the timer refresh would show as an [error] line on the console, so
            // Console.Out is captured for the wait. It is restored in finally even if the command
            // throws, leaving later output on the real console.
            var stdout = Console.Out;
            var console = new StringWriter();
            Console.SetOut(console);
            try
            {
                app.Do("wait 61");
            }
            finally
            {
                Console.SetOut(stdout);
            }
            Assert.DoesNotContain("[error]", console.ToString());
            Assert.Contains("[item] $1 Market Credit", app.Screen);
        }

        [Fact]
        public void ANonMemberJoinsAndThenSeesTheRewards()
        {
            using var app = new TestApp(state => state.FindUser(TestApp.DemoEmail).IsAdvantage = false);
            // Signed in once before, as a returning user is.
            app.SignIn().Do("tap ic_settings.png", "tap Sign out");
            app.SignIn().Do("tab Points");
            // Join Now stays disabled until the terms switch is toggled.
            Assert.Contains("[button disabled] Join Now", app.Screen);

            var home = (TabbedPage)PhoneHost.Top;
            var tabChanges = 0;
            // The counter is attached only after the tab is open, so tab changes made while
            // signing in are not counted.
            home.CurrentPageChanged += (sender, args) => tabChanges++;
            app.Do("toggle I accept the Terms of use", "tap Join Now");
            Assert.True(app.Demo.IsAdvantage);
            Assert.Contains("Silver Level", app.Screen);
            Assert.Contains("[item] $6 Market Credit", app.Screen);
            // Home switches away and back to the Points tab to show the member's view.
            Assert.Equal(2, tabChanges);
        }

        [Fact]
        public void ThePointsTabComesAndGoesWithLoyalty()
        {
            using var app = new TestApp();
            app.SignIn();
            Assert.Contains("| Points", app.Screen);

            app.State.LoyaltyEnabled = false;
            app.Do("wait 61");
            // The trailing newline shows Points is gone rather than merely moved. The asterisks
            // mark the selected tab.
            Assert.Contains("[tabs] *Home* | Pay | Offers | Reload\n", app.Screen);

            app.State.LoyaltyEnabled = true;
            app.Do("wait 61");
            Assert.Contains("[tabs] *Home* | Pay | Offers | Reload | Points", app.Screen);
        }
    }
}
