using System.Globalization;
using Gallevan.MobileApi;
using Gallevan.Phone;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Gallevan.Tests
{
    /// <summary>
    /// The app as a user runs it: the API stand-in on a free loopback port with the shipped data,
    /// and the phone stand-in started in a fresh app folder, pointed at it.
    /// </summary>
    public sealed class TestApp : IDisposable
    {
        public const string DemoEmail = "demo@gallevan.test";
        public const string DemoPassword = "Passw0rd!";

        private readonly StringWriter _output = new StringWriter();
        private int _seen;

        public TestApp(Action<ApiState> arrange = null, string appDir = null)
        {
            var state = ApiState.Load(Path.Combine(AppContext.BaseDirectory, "data.json"));
            arrange?.Invoke(state);
            Api = Task.Run(() => MobileApiServer.StartAsync(state, 0)).GetAwaiter().GetResult();
            Start(appDir ?? Directory.CreateTempSubdirectory("gallevan-phone").FullName);
        }

        public MobileApiServer Api { get; }

        public ApiState State => Api.State;

        public PhoneHost Phone { get; private set; }

        public string AppDir { get; private set; }

        /// <summary>
        /// Starts the phone again in the same app folder, as after closing the app.
        /// </summary>
        public void Restart() => Start(AppDir);

        private void Start(string appDir)
        {
            AppDir = appDir;
            Directory.SetCurrentDirectory(appDir);
            Xamarin.Essentials.FileSystem.AppDataDirectory = appDir;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
            Environment.SetEnvironmentVariable("GALLEVAN_API_URL", Api.BaseUrl);
            Phone = new PhoneHost(_output);
            Phone.Start();
        }

        public TestApp Do(params string[] commands)
        {
            foreach (var command in commands)
                Phone.Execute(command);
            return this;
        }

        public string Screen => string.Join("\n", Phone.Screen());

        /// <summary>
        /// What the device printed since the last call.
        /// </summary>
        public string NewOutput()
        {
            var all = _output.ToString();
            var fresh = all.Substring(_seen);
            _seen = all.Length;
            return fresh;
        }

        public TestApp SignIn(string email = DemoEmail, string password = DemoPassword)
        {
            if (Screen.Contains("Already have an Gallevan account?"))
                Do("tap Already have an Gallevan account?");
            return Do($"type EMAIL {email}", $"type PASSWORD {password}", "tap SIGN IN");
        }

        public User Demo => State.FindUser(DemoEmail);

        public void Dispose()
        {
            // Off the phone's main thread, which nothing pumps now.
            Task.Run(() => Api.StopAsync()).GetAwaiter().GetResult();
        }
    }
}
