/*
 * Backs the VIP order view for the order given at construction. Cancelling asks VipOrdersProxy to
 * delete the order and pops the page when that call answers true; otherwise the page stays open
 * with an alert.
 */
using System.Windows.Input;
using Acr.UserDialogs;
using TaxiApp.Models;
using TaxiApp.Services;
using Xamarin.Forms;

namespace TaxiApp.ViewModels
{
    /// <summary>
    /// One VIP order, which the user may cancel.
    /// </summary>
    internal class VipOrderViewModel : BaseViewModel
    {
        public VipOrderViewModel(VipOrderModel vipOrder) : base()
        {
            VipOrder = vipOrder;
        }

        public VipOrderModel VipOrder { get; }

        public ICommand CancelVipOrderCommand => new Command(async () =>
        {
            // Without navigation nothing is sent, since the page couldn't be closed afterwards.
            if (_Navigation == null)
            {
                return;
            }

            UserDialogs.Instance.ShowLoading("Vent venligst", MaskType.Black);
            var deleted = await VipOrdersProxy.Instance.DeleteAsync(VipOrder);
            UserDialogs.Instance.HideLoading();

            if (!deleted)
            {
                UserDialogs.Instance.Alert("Bestillingen kunne ikke annulleres. Kontakt venligst centralen!", "Fejl");
                return;
            }

            await _Navigation.PopAsync();
        });
    }
}
