// Stands in for Acr.UserDialogs' Android implementation: each dialog is an overlay on the headless
// phone's screen. One loading dialog at a time; an alert stays until its button is tapped (or back);
// a confirmation completes only when the user taps its accept or cancel text; a toast shows for its
// time. Default texts are Acr's.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Headless;

namespace Acr.UserDialogs
{
    public sealed class UserDialogsImpl : IUserDialogs
    {
        const string DefaultOkText = "Ok";
        const string DefaultCancelText = "Cancel";
        static readonly TimeSpan DefaultToastDuration = TimeSpan.FromSeconds(2.5);

        readonly object gate = new object();
        Overlay loading;

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            lock (gate)
            {
                if (loading != null)
                    Phone.Close(loading);
                loading = new Overlay(OverlayKind.Loading, null, title, null);
                Phone.Show(loading);
            }
        }

        public void HideLoading()
        {
            lock (gate)
            {
                if (loading != null)
                    Phone.Close(loading);
                loading = null;
            }
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            var ok = okText ?? DefaultOkText;
            var overlay = new Overlay(OverlayKind.Dialog, title, message, new[] { ok }, null, ok);
            Phone.Show(overlay);
            return new Closer(overlay);
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            var overlay = new Overlay(OverlayKind.Toast, null, title, null, null, null, dismissTimer ?? DefaultToastDuration);
            Phone.Show(overlay);
            return new Closer(overlay);
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            var ok = okText ?? DefaultOkText;
            var cancel = cancelText ?? DefaultCancelText;
            var result = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var overlay = new Overlay(OverlayKind.Dialog, title, message, new[] { ok, cancel },
                pressed => result.TrySetResult(pressed == ok), cancel);
            Phone.Show(overlay);
            cancelToken?.Register(() =>
            {
                Phone.Close(overlay);
                result.TrySetCanceled();
            });
            return result.Task;
        }

        sealed class Closer : IDisposable
        {
            readonly Overlay overlay;

            public Closer(Overlay overlay)
            {
                this.overlay = overlay;
            }

            public void Dispose() => Phone.Close(overlay);
        }
    }
}
