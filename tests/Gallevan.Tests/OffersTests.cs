/*
 * Checks the Offers tab's discount list. Each item shows title, description, end date and an
 * amount given as dollars or a percent off. Tapping the list refetches it from the server state,
 * and a refused refresh shows an alert and clears the refreshing flag.
 */
using Gallevan.Phone;
using Xamarin.Forms;
using Xunit;

namespace Gallevan.Tests
{
    public class OffersTests
    {
        [Fact]
        public void OffersListEachAmountAndRefresh()
        {
            using var app = new TestApp();
            app.SignIn().Do("tab Offers");
            Assert.Contains("[item] Fresh Salads | A dollar off any salad from the fresh case. | Ends 3/31/2027 | $1.00 Off", app.Screen);
            Assert.Contains("| 15.0 % Off", app.Screen);

            app.State.Discounts.RemoveAt(0);
            app.Do("tap lstOffers");
            Assert.DoesNotContain("Fresh Salads", app.Screen);
            Assert.Contains("Cold Drinks", app.Screen);

            // The password was changed elsewhere: the server refuses the refresh.
            app.Demo.Password = "Changed1!";
            app.Do("tap lstOffers");
            Assert.Contains("[alert] Points Error: Error while trying to retrieve offers .", app.NewOutput());
            Assert.False(PhoneHost.Shown.FindByName<ListView>("lstOffers").IsRefreshing);
        }
    }
}
