/*
 * Checks that a new install shows the start buttons, and that after a sign-in, restarting in the
 * same app folder opens login with the saved email filled in.
 */
using Xunit;

namespace Gallevan.Tests
{
    public class StartTests
    {
        [Fact]
        public void NewUserSeesStartAndAStoredEmailOpensLoginFilledIn()
        {
            using var app = new TestApp();
            Assert.Contains("[button] Join Now", app.Screen);
            Assert.Contains("[button] Already have an Gallevan account?", app.Screen);

            app.SignIn();
            Assert.Contains("Welcome back,", app.Screen);

            app.Restart();
            Assert.Contains("== LoginPage ==", app.Screen);
            Assert.Contains($"[entry EMAIL] {TestApp.DemoEmail}", app.Screen);
        }
    }
}
