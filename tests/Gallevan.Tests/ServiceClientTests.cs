/*
 * Runs the mobile service client against a live API server to check sign-up, sign-in with basic
 * credentials, and how failures reach the caller. Each test gets its own server on a free loopback
 * port, loaded from the shipped data.json, and Dispose stops it. One test instead builds a bare
 * server that answers with an empty body.
 */
using Gallevan.Mobile.Common;
using Gallevan.Mobile.Common.MobileApi;
using Gallevan.Mobile.Common.MobileApiModels;
using Gallevan.MobileApi;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace Gallevan.Tests
{
    public class ServiceClientTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS choose a free port, and Task.Run with GetResult blocks until the
        /// server is listening. xUnit builds a new instance for each test, so no test sees another
        /// test's users or emails.
        /// </summary>
        private readonly MobileApiServer _api = Task.Run(() => MobileApiServer.StartAsync(ApiState.Load(Path.Combine(AppContext.BaseDirectory, "data.json")), 0)).GetAwaiter().GetResult();

        public void Dispose() => Task.Run(() => _api.StopAsync()).GetAwaiter().GetResult();

        [Fact]
        public void SignUpThenSignInWithBasicCredentials()
        {
            var client = new ServiceClient(_api.BaseUrl);
            // The scan code returned here must equal the one the sign-in answer reports for the
            // same user.
            var created = client.Post<CreateProfileRequest, AdvantageNewUserResponse>(MobileApiEndpoints.CREATEPROFILE,
                new CreateProfileRequest { firstName = "Ann", lastName = "Lee", email = "ann@example.test", phoneNumber = "555-111-2222", password = "secret123" });

            // Stores the credentials that the following Get sends; they are not checked until that
            // call.
            client.Authenticate("ann@example.test", "secret123");
            var signedIn = client.Get<AuthenticateRequest, AuthenticateResponse>(MobileApiEndpoints.AUTHENTICATE, new AuthenticateRequest());

            Assert.Equal(created.ScancodeNew, signedIn.mobileScanCode);
            Assert.True(signedIn.NeedsActivation);
            Assert.Contains(_api.State.SentEmails, e => e.Contains("ann@example.test"));
        }

        [Fact]
        public void FailuresReachTheCallersAsTheyExpectThem()
        {
            var client = new ServiceClient(_api.BaseUrl);

            // A wrong password does not fail here; the refusal comes from the Get, as
            // UnauthorizedAccessException.
            client.Authenticate(TestApp.DemoEmail, "wrong");
            Assert.Throws<UnauthorizedAccessException>(() => client.Get<AuthenticateRequest, AuthenticateResponse>(MobileApiEndpoints.AUTHENTICATE, new AuthenticateRequest()));

            // After Logout, a call that needs a signed-in user also fails with
            // UnauthorizedAccessException.
            client.Logout();
            Assert.Throws<UnauthorizedAccessException>(() => client.Get<GetStoredCardsRequest, List<GetStoredCardsResponse>>(MobileApiEndpoints.GETSTOREDCARDS, new GetStoredCardsRequest()));

            // A duplicate email reaches the caller as an ArgumentException whose Message is the
            // server's text.
            var refused = Assert.Throws<ArgumentException>(() => client.Post<CreateProfileRequest, AdvantageNewUserResponse>(MobileApiEndpoints.CREATEPROFILE,
                new CreateProfileRequest { email = TestApp.DemoEmail, password = "whatever1" }));
            Assert.Equal("An account with this email address already exists.", refused.Message);
        }

        [Fact]
        public void AnEmptyAnswerIsNull()
        {
            // A bare server that maps only the authenticate route to a 200 with no body, to check
            // that the client returns null instead of throwing.
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            var empty = builder.Build();
            empty.MapGet("/api/v3/authenticate", () => Results.Ok());
            Task.Run(() => empty.StartAsync()).GetAwaiter().GetResult();
            try
            {
                var client = new ServiceClient(empty.Urls.First() + "/api/");
                Assert.Null(client.Get<AuthenticateRequest, AuthenticateResponse>(MobileApiEndpoints.AUTHENTICATE, new AuthenticateRequest()));
            }
            finally
            {
                Task.Run(() => empty.StopAsync()).GetAwaiter().GetResult();
            }
        }
    }
}
