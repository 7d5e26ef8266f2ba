// Stand-in for Android's main looper: one UI thread with a SynchronizationContext, and the phone's idle check.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace StandIn
{
    public static class MainThread
    {
        static BlockingCollection<Action> queue;
        static Thread thread;
        static int pending, timers;
        static Action settled;

        /// <summary>Exceptions that reached the looper; on Android they would end the app.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static bool IsMain => Thread.CurrentThread == thread;

        public static void Post(Action action)
        {
            Interlocked.Increment(ref pending);
            queue.Add(action);
        }

        internal static void Start(Action afterEachWork)
        {
            settled = afterEachWork;
            queue = new BlockingCollection<Action>();
            var ready = new ManualResetEventSlim();
            thread = new Thread(() => Loop(ready)) { IsBackground = true, Name = "main" };
            thread.Start();
            ready.Wait();
        }

        internal static void Stop() => queue?.CompleteAdding();

        static void Loop(ManualResetEventSlim ready)
        {
            SynchronizationContext.SetSynchronizationContext(new LooperContext());
            ready.Set();
            foreach (var action in queue.GetConsumingEnumerable())
            {
                Run(action);
                // As the platform does after each change, the phone updates what it shows.
                if (settled != null)
                {
                    Interlocked.Increment(ref pending);
                    Run(settled);
                }
            }
        }

        static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { lock (Errors) Errors.Add(e); Console.Error.WriteLine(e); }
            finally { Interlocked.Decrement(ref pending); }
        }

        /// <summary>Device.StartTimer: the callback runs on the main thread after each interval while it returns true.</summary>
        internal static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Interlocked.Increment(ref timers);
            Timer timer = null;
            timer = new Timer(_ => Post(() =>
            {
                var again = false;
                try { again = callback(); }
                finally
                {
                    if (again) timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else { timer.Dispose(); Interlocked.Decrement(ref timers); }
                }
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Returns once no work is queued, no request is in flight and no timer is due, for a short quiet spell.</summary>
        public static void WaitIdle(int timeoutMs = 60000)
        {
            var clock = Stopwatch.StartNew();
            for (var quiet = 0; quiet < 10; )
            {
                if (clock.ElapsedMilliseconds > timeoutMs)
                    throw new TimeoutException("The app did not settle");
                Thread.Sleep(10);
                // Work queued on the thread pool (a response's continuation, say) is on its way to the main thread.
                var idle = pending == 0 && timers == 0 && PhoneNetwork.InFlight == 0 && ThreadPool.PendingWorkItemCount == 0;
                quiet = idle ? quiet + 1 : 0;
            }
        }

        class LooperContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMain) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    MainThread.Post(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
