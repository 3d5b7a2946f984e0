// Stands in for Xamarin.Essentials.PhoneDialer: opening the dialler shows "calling N" in front of
// the app until the user hangs up.
using System;
using Android.Headless;

namespace Xamarin.Essentials
{
    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            Phone.Show(new Overlay(OverlayKind.Call, null, number, new[] { "Hang up" }, null, "Hang up"));
        }
    }
}
