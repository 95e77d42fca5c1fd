/*
 * Sends every API call as JSON over one shared HttpClient and blocks the caller until the answer
 * is read. Get, Post and Put all pass to Send, which joins the base URL and the action and
 * attaches the current Basic header. Send then writes the request as the body, turns error
 * statuses into exceptions, and reads the body into the response type. Authenticate must run
 * before calls that need credentials, and Logout clears them for all later calls of that instance.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;

namespace Gallevan.Mobile.Common
{
    public class ServiceClient : IServiceClient
    {
        /// <summary>
        /// Static, so every instance shares one connection pool; credentials go on each message
        /// rather than on default headers, so instances never see each other's header.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();
        private readonly string _baseUrl;
        /// <summary>
        /// Null before Authenticate and after Logout, and requests then go with no Authorization
        /// header.
        /// </summary>
        private AuthenticationHeaderValue _authorization;

        public ServiceClient(string baseUrl)
        {
            _baseUrl = baseUrl;
        }

        public string GetBaseUrl()
        {
            return _baseUrl;
        }

        public void Authenticate(string username, string password)
        {
            // The "user:password" pair is UTF-8 encoded and then base64 encoded, so "a:b" becomes
            // "YTpi".
            var token = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{username}:{password}"));
            _authorization = new AuthenticationHeaderValue("Basic", token);
        }

        public void Logout()
        {
            _authorization = null;
        }

        public TResponse Get<TRequest, TResponse>(string action, TRequest request)
        {
            return Send<TRequest, TResponse>(HttpMethod.Get, action, request);
        }

        public TResponse Post<TRequest, TResponse>(string action, TRequest request)
        {
            return Send<TRequest, TResponse>(HttpMethod.Post, action, request);
        }

        public TResponse Put<TRequest, TResponse>(string action, TRequest request)
        {
            return Send<TRequest, TResponse>(HttpMethod.Put, action, request);
        }

        private TResponse Send<TRequest, TResponse>(HttpMethod method, string action, TRequest request)
        {
            // Plain concatenation adds no slash, so a base ending in "api" with an action "user"
            // gives "apiuser".
            using (var message = new HttpRequestMessage(method, _baseUrl + action))
            {
                message.Headers.Authorization = _authorization;
                // A body is set for GET too; a null request is written as the text null.
                message.Content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");

                // Blocks the calling thread; ConfigureAwait(false) lets the continuations run
                // without the caller's synchronization context.
                using (var response = Http.SendAsync(message).ConfigureAwait(false).GetAwaiter().GetResult())
                {
                    // The body is read before the status checks so that each exception carries the
                    // server's message.
                    var body = response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();

                    // Checked ahead of the 4xx range, which also contains 401.
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                        throw new UnauthorizedAccessException(body);
                    if ((int)response.StatusCode >= 400 && (int)response.StatusCode < 500)
                        throw new ArgumentException(body);
                    // Throws HttpRequestException for any other non-2xx status, such as a 5xx.
                    response.EnsureSuccessStatusCode();

                    // An empty or whitespace answer yields default: null for classes, 0 or false
                    // for value types.
                    return string.IsNullOrWhiteSpace(body) ? default(TResponse) : JsonConvert.DeserializeObject<TResponse>(body);
                }
            }
        }
    }
}
