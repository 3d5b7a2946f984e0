/*
 * Shows the start, destination and total of a calculated price and runs the payment through
 * MobilePayment.Instance. MobilePayPayment serves both as the user's choice and as the lock that
 * stops a second start. Once the payment answers, a PaymentResult with the cents, the outcome and
 * a message is passed to the onCompleted command.
 */
using System.Linq;
using System.Windows.Input;
using Dalmeren.Gis.Adapters;
using MobilePay;
using TaxiApp.Models;
using Xamarin.Forms;

namespace TaxiApp.ViewModels
{
    /// <summary>
    /// Payment of a calculated price before the order is sent; the outcome goes to the command
    /// the confirm page gave, as a PaymentResult.
    /// </summary>
    internal class AdvancePaymentViewModel : BaseViewModel
    {
        private readonly _ResponseOrderPrice price;
        private readonly ICommand onCompleted;

        public AdvancePaymentViewModel(_ResponseOrderPrice price, ICommand onCompleted) : base()
        {
            this.price = price;
            this.onCompleted = onCompleted;
        }

        public string StartAddress => AddressToStringAdapter.ToString(price?.OrderRoutePoints?.FirstOrDefault());
        /// <summary>
        /// The destination is the second route point; with fewer than two points the adapter gets
        /// null.
        /// </summary>
        public string DestinationAddress => AddressToStringAdapter.ToString(price?.OrderRoutePoints?.Skip(1).FirstOrDefault());
        /// <summary>
        /// Divides the cents by 100 and shows two decimals: 12345 gives 123.45 kr., written with
        /// the current culture's decimal sign. No price gives 0.00 kr.
        /// </summary>
        public string PaymentTotal => $"{(price?.PriceCalculatedCents ?? 0) / 100.0:F2} kr.";

        private bool _MobilePayPayment = true;
        public bool MobilePayPayment
        {
            get => _MobilePayPayment;
            set
            {
                if (_MobilePayPayment != value)
                {
                    _MobilePayPayment = value;
                    OnPropertyChanged();
                }
            }
        }

        public ICommand BeginPaymentMobilePayCommand => new Command(async () =>
        {
            if (!MobilePayPayment)
            {
                return;
            }

            // Disabled while the payment runs, so it can't be started twice.
            MobilePayPayment = false;
            // A missing price pays 0 cents, and the start address is the text handed to the
            // payment.
            var cents = price?.PriceCalculatedCents ?? 0;
            var paid = await MobilePayment.Instance.PayAsync(cents, StartAddress);
            MobilePayPayment = true;

            var result = new PaymentResult
            {
                PaymentCents = cents,
                PaymentSucceeded = paid,
                PaymentErrorMessage = paid ? "" : "Betalingen blev afvist."
            };
            // The result is dropped when no command was given or when the command refuses it.
            if (onCompleted?.CanExecute(result) == true)
            {
                onCompleted.Execute(result);
            }
        });
    }
}
