/*
 * Checks that an idle session signs out. Waits of 800 before and after switching to Pay pass
 * without a timeout, because the switch restarts the count, but 101 more (901 since the switch)
 * sign out.
 */
using Xunit;

namespace Gallevan.Tests
{
    public class SessionTests
    {
        [Fact]
        public void FifteenMinutesWithoutAScreenSignsOut()
        {
            using var app = new TestApp();
            app.SignIn().Do("wait 800", "tab Pay", "wait 800");
            Assert.Contains("[barcode]", app.Screen);
            Assert.DoesNotContain("Session Timeout", app.NewOutput());

            app.Do("wait 101");
            Assert.Contains("[alert] Session Timeout: Your session has expired due to inactivity.", app.NewOutput());
            Assert.Contains("== LoginPage ==", app.Screen);
        }
    }
}
