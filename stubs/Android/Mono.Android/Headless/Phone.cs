// Stands in for the parts of the phone outside the app: the system settings and sensors the device
// program sets (dark mode, GPS position) and what other apps and the system draw over the app
// (dialogs, toasts, the dialler), which the device prints and the user taps.
using System;
using System.Collections.Generic;

namespace Android.Headless
{
    public static class Phone
    {
        static readonly object gate = new object();
        static readonly List<Overlay> overlays = new List<Overlay>();
        static (double Latitude, double Longitude)? gpsPosition;

        public static bool DarkMode { get; set; }

        public static bool KeepScreenOn { get; set; }

        public static bool QuitRequested { get; private set; }

        // The simulated GPS fix; null when the phone has none.
        public static (double Latitude, double Longitude)? GpsPosition
        {
            get
            {
                lock (gate)
                    return gpsPosition;
            }
            set
            {
                lock (gate)
                    gpsPosition = value;
            }
        }

        public static void RequestQuit() => QuitRequested = true;

        public static void Show(Overlay overlay)
        {
            if (overlay == null)
                throw new ArgumentNullException(nameof(overlay));
            lock (gate)
                overlays.Add(overlay);
        }

        public static void Close(Overlay overlay)
        {
            lock (gate)
                overlays.Remove(overlay);
        }

        // The overlays on screen, bottom first. A toast that has run its time goes once it has been
        // printed, so every toast is seen at least once.
        public static IReadOnlyList<Overlay> Overlays
        {
            get
            {
                lock (gate)
                {
                    overlays.RemoveAll(o => o.Expires.HasValue && o.Expires.Value < DateTime.UtcNow && o.Seen);
                    return overlays.ToArray();
                }
            }
        }
    }

    public enum OverlayKind
    {
        Loading,
        Dialog,
        Toast,
        Call,
        Browser,
    }

    public sealed class Overlay
    {
        readonly Action<string> onButton;

        // backButton: the button the back key presses, or null when back does nothing.
        public Overlay(OverlayKind kind, string title, string message, IReadOnlyList<string> buttons,
            Action<string> onButton = null, string backButton = null, TimeSpan? duration = null)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = buttons ?? Array.Empty<string>();
            BackButton = backButton;
            this.onButton = onButton;
            if (duration.HasValue)
                Expires = DateTime.UtcNow + duration.Value;
        }

        public OverlayKind Kind { get; }

        public string Title { get; }

        public string Message { get; }

        public IReadOnlyList<string> Buttons { get; }

        public string BackButton { get; }

        public DateTime? Expires { get; }

        // A toast only shows; everything else sits in front of the app and takes its touches.
        public bool BlocksTouch => Kind != OverlayKind.Toast;

        // Set by the device once the overlay has been printed.
        public bool Seen { get; set; }

        // Closes the overlay and hands the pressed button to whoever opened it.
        public void Press(string button)
        {
            Phone.Close(this);
            onButton?.Invoke(button);
        }
    }
}
