// Phone stand-in: what Android gives Xamarin.Forms and the app. Platform services (main thread,
// timers, named sizes, open-URI), a phone's screen, the system resources, the device services the
// shared code asks for (brightness, culture), the log provider and the dialogs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Gallevan.Mobile.Core;
using Gallevan.Mobile.Core.Services;
using MvvmCross.Logging;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Gallevan.Phone
{
    public class PhonePlatformServices : IPlatformServices
    {
        private readonly MainThread _mainThread;
        private readonly Action<string> _print;

        public PhonePlatformServices(MainThread mainThread, Action<string> print)
        {
            _mainThread = mainThread;
            _print = print;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != _mainThread.Thread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// The theme is fixed at Light here, whereas Android's Forms platform reports the device's
        /// light or dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _mainThread.Invoke(action);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// Android's text sizes.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Any URI gives an empty stream here, whereas Android's Forms platform downloads the
        /// content behind it.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the phone stand-in.");

        /// <summary>
        /// The URI is only printed as an [open] line. Android would hand it to another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => _print($"[open] {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback) => _mainThread.StartTimer(interval, callback);

        public void QuitApplication()
        {
        }

        /// <summary>
        /// Every view measures 0 by 0 here, whereas Android measures the native view within the
        /// given constraints.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    /// <summary>
    /// Animations are a renderer's: the ticker never ticks.
    /// </summary>
    public class PhoneTicker : Ticker
    {
        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    /// <summary>
    /// A 1080 x 1920 phone at 2.625 pixels a unit.
    /// </summary>
    public class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(1080 / 2.625, 1920 / 2.625);

        public override double ScalingFactor => 2.625;
    }

    public class PhoneSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    public class PhoneBrightness : IBrightnessService
    {
        private readonly Action<string> _print;
        private float _brightness = 0.5f;

        public PhoneBrightness(Action<string> print)
        {
            _print = print;
        }

        public float GetCurrentBrightness() => _brightness;

        public void SetBrightness(float brightness)
        {
            _brightness = brightness;
            _print($"[brightness] {brightness.ToString(CultureInfo.InvariantCulture)}");
        }
    }

    public class PhoneLocalize : ILocalizeService
    {
        public CultureInfo GetCurrentCultureInfo() => CultureInfo.CurrentCulture;
    }

    public class PhoneLogProvider : IMvxLogProvider
    {
        public IMvxLog GetLogFor(Type type) => new DebugTrace();

        public IMvxLog GetLogFor(string name) => new DebugTrace();
    }

    /// <summary>
    /// Prints each dialog and keeps the ones that wait for an answer; 'ok', 'yes' and 'no' answer
    /// the newest.
    /// </summary>
    public class PhoneDialogs : IUserDialogs
    {
        private class Pending : IDisposable
        {
            public Action<bool> Answer;
            public bool IsConfirm;
            public PhoneDialogs Owner;

            public void Dispose() => Owner.Remove(this);
        }

        private readonly Action<string> _print;
        private readonly List<Pending> _pending = new List<Pending>();

        public PhoneDialogs(Action<string> print)
        {
            _print = print;
        }

        public bool HasPending
        {
            get
            {
                lock (_pending)
                    return _pending.Count > 0;
            }
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            return Alert(new AlertConfig { Message = message, Title = title, OkText = okText ?? "OK" });
        }

        public IDisposable Alert(AlertConfig config)
        {
            _print($"[alert] {config.Title}: {Flat(config.Message)}");
            return Add(false, ok => config.OnAction?.Invoke());
        }

        public IDisposable Confirm(ConfirmConfig config)
        {
            _print($"[confirm] {config.Title}: {Flat(config.Message)} ({config.OkText}/{config.CancelText})");
            return Add(true, yes => config.OnAction?.Invoke(yes));
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            var answer = new TaskCompletionSource<bool>();
            _print($"[confirm] {title}: {Flat(message)} ({okText ?? "OK"}/{cancelText ?? "Cancel"})");
            Add(true, yes => answer.TrySetResult(yes));
            return answer.Task;
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null) => Toast(new ToastConfig(title));

        public IDisposable Toast(ToastConfig config)
        {
            _print($"[toast] {config.Message}");
            return new Pending { Owner = this };
        }

        public void ShowLoading(string title = null) => _print($"[loading] {title}");

        /// <summary>
        /// Nothing is hidden here. In Acr.UserDialogs this dismisses the loading dialog that
        /// ShowLoading opened.
        /// </summary>
        public void HideLoading()
        {
        }

        /// <summary>
        /// Answers the newest dialog: an alert takes 'ok', a confirm 'yes' (or 'ok') and 'no'.
        /// </summary>
        public bool Answer(bool yes)
        {
            Pending top;
            lock (_pending)
            {
                if (_pending.Count == 0)
                    return false;
                top = _pending[_pending.Count - 1];
                _pending.Remove(top);
            }
            top.Answer(yes || !top.IsConfirm);
            return true;
        }

        private IDisposable Add(bool isConfirm, Action<bool> answer)
        {
            var pending = new Pending { Answer = answer, IsConfirm = isConfirm, Owner = this };
            lock (_pending)
                _pending.Add(pending);
            return pending;
        }

        private void Remove(Pending pending)
        {
            lock (_pending)
                _pending.Remove(pending);
        }

        private static string Flat(string text) => (text ?? string.Empty).Replace("\r", "").Trim().Replace("\n", " ");
    }
}
