// Phone stand-in: the app's main thread. Work posted to it runs in order when the phone pumps it;
// timers run on a clock that 'wait' can move ahead, so a 15 minute wait takes no 15 minutes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Gallevan.Phone
{
    public class MainThread : SynchronizationContext
    {
        private class Timer
        {
            public TimeSpan Due;
            public TimeSpan Interval;
            public Func<bool> Callback;
        }

        private readonly object _lock = new object();
        private readonly Queue<Action> _queue = new Queue<Action>();
        private readonly List<Timer> _timers = new List<Timer>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private TimeSpan _skipped = TimeSpan.Zero;
        private int _idleBusy = BusyPoolThreads();

        public MainThread()
        {
            Thread = Thread.CurrentThread;
        }

        public Thread Thread { get; }

        /// <summary>
        /// Set while a dialog waits for an answer: work blocked on it does not keep the phone busy.
        /// </summary>
        public Func<bool> IsWaitingForUser { get; set; } = () => false;

        public TimeSpan Now
        {
            get
            {
                lock (_lock)
                    return _clock.Elapsed + _skipped;
            }
        }

        public override void Post(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread)
                d(state);
            else
                Post(d, state);
        }

        public void Invoke(Action action)
        {
            lock (_lock)
            {
                _queue.Enqueue(action);
                Monitor.PulseAll(_lock);
            }
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (_lock)
                _timers.Add(new Timer { Due = Now + interval, Interval = interval, Callback = callback });
        }

        /// <summary>
        /// Runs what is queued and the timers that are due, until the app has been quiet (nothing
        /// queued, no background work) for a moment, or 20 seconds have passed.
        /// </summary>
        public void RunUntilIdle()
        {
            var limit = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (limit.Elapsed < TimeSpan.FromSeconds(20))
            {
                if (RunPending())
                    quiet.Restart();
                else if (BackgroundBusy() && !IsWaitingForUser())
                    quiet.Restart();
                if (quiet.Elapsed > TimeSpan.FromMilliseconds(150))
                    return;
                lock (_lock)
                {
                    if (_queue.Count == 0)
                        Monitor.Wait(_lock, 10);
                }
            }
        }

        /// <summary>
        /// Lets the given time pass: each timer that falls due in it runs, in order, with the app's
        /// work after it.
        /// </summary>
        public void Wait(TimeSpan span)
        {
            RunUntilIdle();
            var target = Now + span;
            while (true)
            {
                Timer next;
                lock (_lock)
                    next = _timers.Where(t => t.Due <= target).OrderBy(t => t.Due).FirstOrDefault();
                if (next == null)
                    break;
                lock (_lock)
                {
                    var ahead = next.Due - (_clock.Elapsed + _skipped);
                    if (ahead > TimeSpan.Zero)
                        _skipped += ahead;
                }
                RunUntilIdle();
            }
            lock (_lock)
            {
                var ahead = target - (_clock.Elapsed + _skipped);
                if (ahead > TimeSpan.Zero)
                    _skipped += ahead;
            }
            RunUntilIdle();
        }

        private bool RunPending()
        {
            var ran = false;
            while (true)
            {
                Action action;
                lock (_lock)
                {
                    if (_queue.Count == 0)
                        break;
                    action = _queue.Dequeue();
                }
                Run(action);
                ran = true;
            }

            List<Timer> due;
            lock (_lock)
            {
                var now = _clock.Elapsed + _skipped;
                due = _timers.Where(t => t.Due <= now).OrderBy(t => t.Due).ToList();
                foreach (var timer in due)
                    _timers.Remove(timer);
            }
            foreach (var timer in due)
            {
                Run(() =>
                {
                    if (timer.Callback())
                    {
                        lock (_lock)
                        {
                            timer.Due += timer.Interval;
                            _timers.Add(timer);
                        }
                    }
                });
                ran = true;
            }
            return ran;
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[error] {ex.GetType().Name}: {ex.Message}");
            }
        }

        /// <summary>
        /// Pool threads at work beyond the fewest ever seen busy (a test runner keeps some busy).
        /// </summary>
        private bool BackgroundBusy()
        {
            var busy = BusyPoolThreads();
            _idleBusy = Math.Min(_idleBusy, busy);
            return ThreadPool.PendingWorkItemCount > 0 || busy > _idleBusy;
        }

        private static int BusyPoolThreads()
        {
            ThreadPool.GetAvailableThreads(out var workers, out var io);
            ThreadPool.GetMaxThreads(out var maxWorkers, out var maxIo);
            return maxWorkers - workers;
        }
    }
}
