// Tells when the phone's UI has settled, so the device prints the screen only then: the main
// thread has nothing queued or running and nothing but timer ticks ran for 300 ms, no HTTP request
// is under way, no loading dialog shows, and no async void method (a command, an event handler)
// begun in the last 5 s is still running, unless a dialog waits for the user. It gives up after
// the upper bound and the screen is printed as it is.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Android.Headless;

namespace DeviceStandIn
{
    static class Idle
    {
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300);
        static readonly TimeSpan OperationWindow = TimeSpan.FromSeconds(5);
        static int httpRequests;

        public static TimeSpan UpperBound { get; set; } = TimeSpan.FromSeconds(15);

        // Counts the HTTP requests in flight through HttpClient's diagnostics, which every HttpClient
        // (Refit, RestSharp) reports.
        public static void WatchHttp()
        {
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(OnHttpEvent), _ => true);
            }));
        }

        static void OnHttpEvent(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref httpRequests);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref httpRequests);
        }

        public static void Wait()
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < UpperBound)
            {
                Thread.Sleep(25);
                var overlays = Phone.Overlays;
                if (overlays.Any(o => o.Kind == OverlayKind.Loading))
                    continue;
                if (Volatile.Read(ref httpRequests) > 0)
                    continue;
                bool userWaits = overlays.Any(o => o.BlocksTouch);
                if (UiThread.Main.IsIdle(Quiet, OperationWindow, userWaits))
                    return;
            }
        }

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> onNext;

            public Observer(Action<T> onNext)
            {
                this.onNext = onNext;
            }

            public void OnNext(T value) => onNext(value);

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }
    }
}
