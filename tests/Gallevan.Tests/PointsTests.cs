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
            Assert.Contains("Silver Level\n180\npoints", app.Screen);
            Assert.Contains("[item] $1 Market Credit | Redeem 100 points for $1.00 on your account", app.Screen);

            app.Do("tap $6 Market Credit");
            Assert.Contains("please redeem them at the Kiosk", app.NewOutput());
        }

        [Fact]
        public void ANonMemberJoinsAndThenSeesTheRewards()
        {
            using var app = new TestApp(state => state.FindUser(TestApp.DemoEmail).IsAdvantage = false);
            app.SignIn().Do("tab Points");
            Assert.Contains("[button disabled] Join Now", app.Screen);

            app.Do("toggle I accept the Terms of use", "tap Join Now");
            Assert.True(app.Demo.IsAdvantage);
            Assert.Contains("Silver Level", app.Screen);
            Assert.Contains("[item] $6 Market Credit", app.Screen);
        }

        [Fact]
        public void ThePointsTabComesAndGoesWithLoyalty()
        {
            using var app = new TestApp();
            app.SignIn();
            Assert.Contains("| Points", app.Screen);

            app.State.LoyaltyEnabled = false;
            app.Do("wait 61");
            Assert.Contains("[tabs] *Home* | Pay | Offers | Reload\n", app.Screen);

            app.State.LoyaltyEnabled = true;
            app.Do("wait 61");
            Assert.Contains("[tabs] *Home* | Pay | Offers | Reload | Points", app.Screen);
        }
    }
}
