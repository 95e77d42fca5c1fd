using System;
using Gallevan.Mobile.Core.Services;
using Xamarin.Forms;

namespace Gallevan.Mobile.Core.Helpers
{
    /// <summary>
    /// Ends the session once MaxLength passes with no Notify. Times are local (DateTime.Now), as
    /// ViewModelBase checks them.
    /// </summary>
    public class InActivitySessionHandler : IInActivitySessionHandler
    {
        private Action _expirationCallback;
        private int _timerGeneration;

        public DateTime LastClick { get; private set; }

        public TimeSpan MaxLength { get; private set; }

        public bool IsRunning { get; set; }

        public void Start(TimeSpan maxDuration, Action expirationCallback = null)
        {
            MaxLength = maxDuration;
            _expirationCallback = expirationCallback;
            IsRunning = true;
            Notify();
        }

        public void Notify()
        {
            if (!IsRunning)
                return;

            LastClick = DateTime.Now;
            // Only the newest timer may expire the session; a Notify makes the older ones stale.
            var generation = ++_timerGeneration;
            Device.StartTimer(GetNewTimerSpan(), () =>
            {
                if (generation == _timerGeneration && IsRunning)
                    Expire();
                return false;
            });
        }

        public void Expire()
        {
            Stop();
            _expirationCallback?.Invoke();
        }

        public void Stop()
        {
            IsRunning = false;
            _timerGeneration++;
        }

        public TimeSpan GetNewTimerSpan() => MaxLength - TimeSinceLastNotification();

        public bool IsExpired(DateTime time) => time - LastClick >= MaxLength;

        public TimeSpan TimeSinceLastNotification() => DateTime.Now - LastClick;
    }
}
