// Stands in for Android's main looper: one thread that runs posted work in order and is the only
// thread allowed to touch the UI. It has its own SynchronizationContext, so awaits made on it come
// back to it, and it keeps what the device needs to tell when the UI is idle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Android.Headless
{
    public sealed class UiThread
    {
        static readonly Lazy<UiThread> main = new Lazy<UiThread>(() => new UiThread());

        readonly object gate = new object();
        readonly Queue<(Action Action, bool Quiet)> queue = new Queue<(Action, bool)>();
        // Start times of async void methods begun on this thread that have not finished yet.
        readonly List<long> openOperations = new List<long>();
        readonly Thread thread;
        bool executing;
        long lastActivity = Stopwatch.GetTimestamp();

        UiThread()
        {
            Context = new UiSynchronizationContext(this);
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public static UiThread Main => main.Value;

        public SynchronizationContext Context { get; }

        public bool IsCurrent => Thread.CurrentThread == thread;

        // Raised on the main thread for an exception that escaped posted work (a crash on a phone).
        public event Action<Exception> UnhandledException;

        public void Post(Action action) => Enqueue(action, false);

        // Runs the action on the main thread and waits for it; inline when already there.
        public void Send(Action action)
        {
            if (IsCurrent)
            {
                action();
                return;
            }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            error?.Throw();
        }

        // Like Android's Handler.PostDelayed loop behind Device.StartTimer: the callback runs on the
        // main thread every interval until it returns false. Ticks do not count as activity, so a
        // ticking timer alone never keeps the UI from being idle.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Enqueue(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }, true), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        // True when nothing is queued or running, nothing but timer ticks ran for `quiet`, and no
        // async void method begun within `operationWindow` is still running (older ones are taken
        // to be background loops).
        public bool IsIdle(TimeSpan quiet, TimeSpan operationWindow, bool ignoreOperations)
        {
            lock (gate)
            {
                if (queue.Count > 0 || executing)
                    return false;
                if (Stopwatch.GetElapsedTime(lastActivity) < quiet)
                    return false;
                if (!ignoreOperations)
                {
                    foreach (long started in openOperations)
                    {
                        if (Stopwatch.GetElapsedTime(started) < operationWindow)
                            return false;
                    }
                }
                return true;
            }
        }

        void Enqueue(Action action, bool quiet)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            lock (gate)
            {
                queue.Enqueue((action, quiet));
                if (!quiet)
                    lastActivity = Stopwatch.GetTimestamp();
                Monitor.Pulse(gate);
            }
        }

        void OperationStarted()
        {
            lock (gate)
                openOperations.Add(Stopwatch.GetTimestamp());
        }

        void OperationCompleted()
        {
            // Operations are not told apart; the newest is taken to be the one that ended, since a
            // short command usually ends before an older background loop.
            lock (gate)
            {
                if (openOperations.Count > 0)
                    openOperations.RemoveAt(openOperations.Count - 1);
                lastActivity = Stopwatch.GetTimestamp();
            }
        }

        void Run()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            while (true)
            {
                (Action Action, bool Quiet) item;
                lock (gate)
                {
                    while (queue.Count == 0)
                        Monitor.Wait(gate);
                    item = queue.Dequeue();
                    executing = true;
                }
                try
                {
                    item.Action();
                }
                catch (Exception e)
                {
                    Report(e);
                }
                finally
                {
                    lock (gate)
                    {
                        executing = false;
                        if (!item.Quiet)
                            lastActivity = Stopwatch.GetTimestamp();
                    }
                }
            }
        }

        void Report(Exception e)
        {
            var handler = UnhandledException;
            if (handler == null)
            {
                Console.Error.WriteLine("Unhandled exception on the main thread: " + e);
                return;
            }
            try
            {
                handler(e);
            }
            catch (Exception inner)
            {
                Console.Error.WriteLine("Unhandled exception on the main thread: " + e + Environment.NewLine + inner);
            }
        }

        sealed class UiSynchronizationContext : SynchronizationContext
        {
            readonly UiThread owner;

            public UiSynchronizationContext(UiThread owner)
            {
                this.owner = owner;
            }

            public override void Post(SendOrPostCallback d, object state) => owner.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => owner.Send(() => d(state));

            public override SynchronizationContext CreateCopy() => this;

            public override void OperationStarted() => owner.OperationStarted();

            public override void OperationCompleted() => owner.OperationCompleted();
        }
    }
}
