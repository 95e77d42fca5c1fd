namespace Gallevan.Mobile.Common
{
    /// <summary>
    /// JSON client of the mobile API. Actions are relative paths (see MobileApiEndpoints) appended to
    /// the base URL. A rejected credential throws UnauthorizedAccessException, a request the server
    /// refuses throws ArgumentException with the server's message, and an empty answer is null.
    /// </summary>
    public interface IServiceClient
    {
        TResponse Get<TRequest, TResponse>(string action, TRequest request);

        TResponse Post<TRequest, TResponse>(string action, TRequest request);

        TResponse Put<TRequest, TResponse>(string action, TRequest request);

        /// <summary>
        /// Keeps the credentials that later calls send as Basic authorization.
        /// </summary>
        void Authenticate(string username, string password);

        void Logout();

        string GetBaseUrl();
    }
}
