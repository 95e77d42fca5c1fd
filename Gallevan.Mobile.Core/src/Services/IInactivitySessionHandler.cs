using System;

namespace Gallevan.Mobile.Core.Services
{
    public interface IInActivitySessionHandler
    {
        /// <summary>
        /// The reference point that TimeSinceLastNotification measures from.
        /// </summary>
        DateTime LastClick { get; }

        TimeSpan MaxLength { get; }

        /// <summary>
        /// Has a public setter, so it can change without Start or Stop being called.
        /// </summary>
        bool IsRunning { get; set; }

        /// <summary>
        /// Stops the timer and calls the callback specified with the Start method.
        /// </summary>
        void Expire();

        TimeSpan GetNewTimerSpan();

        /// <summary>
        /// Takes the moment to test instead of reading the clock, so the caller chooses the
        /// reference time.
        /// </summary>
        bool IsExpired(DateTime time);

        /// <summary>
        /// Restarts the activity timer if it is set up
        /// </summary>
        void Notify();

        /// <summary>
        /// Starts the session timer with the specified duration and callback.
        /// </summary>
        void Start(TimeSpan maxDuration, Action expirationCallback = null);

        /// <summary>
        /// Stops the timer.
        /// </summary>
        void Stop();

        /// <summary>
        /// Returns the time span of the last click compared to current for the controller to display to the user.
        /// </summary>
        TimeSpan TimeSinceLastNotification();
    }
}
