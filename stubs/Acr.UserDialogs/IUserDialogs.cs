// Stands in for Acr.UserDialogs.IUserDialogs and MaskType: the members the app calls, with Acr's
// signatures.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void ShowLoading(string title = null, MaskType? maskType = null);

        void HideLoading();

        IDisposable Alert(string message, string title = null, string okText = null);

        IDisposable Toast(string title, TimeSpan? dismissTimer = null);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
    }

    public enum MaskType
    {
        Black,
        Gradient,
        Clear,
        None,
    }
}
