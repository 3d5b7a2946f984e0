/*
 * Gives the app one shared VipOrderInsertRequest, created lazily on first use under a lock.
 */
namespace TaxiApp.Models
{
    internal sealed class VipOrderInsertRequestSingleton
    {
        private static volatile VipOrderInsertRequest instance;
        private static object syncRoot = new object();

        public static VipOrderInsertRequest Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        // The outer check skips the lock once the instance exists. The inner check
                        // stops two threads that both passed the outer check from each creating
                        // one.
                        if (instance == null)
                            instance = new VipOrderInsertRequest();
                    }
                }

                return instance;
            }
        }
    }
}
