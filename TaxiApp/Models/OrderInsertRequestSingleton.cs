/*
 * Gives the app one shared OrderInsertRequest, created lazily on first use under a lock.
 */
namespace TaxiApp.Models
{
    internal sealed class OrderInsertRequestSingleton
    {
        private static volatile OrderInsertRequest instance;
        private static object syncRoot = new object();

        public static OrderInsertRequest Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check stops
                // two threads that both passed the outer check from each creating one.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new OrderInsertRequest();
                    }
                }

                return instance;
            }
        }
    }
}
