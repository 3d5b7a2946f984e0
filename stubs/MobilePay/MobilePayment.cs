// Stand-in for the MobilePay billing SDK, which can't be had here. It takes no payment: every
// payment answers unpaid, unless a test's own call sets an answer.
using System.Threading.Tasks;

namespace MobilePay
{
    public class MobilePayment
    {
        public static MobilePayment Instance { get; } = new MobilePayment();

        /// <summary>
        /// What the next payments answer; only a test sets it.
        /// </summary>
        public bool Paid { get; set; }

        public Task<bool> PayAsync(int amountCents, string orderText)
        {
            return Task.FromResult(Paid);
        }
    }
}
