/*
 * Keeps one shared order_new, created lazily on the first read of Instance.
 */
namespace TaxiApp.Models
{
    class NewOrder : order_new
    {
        private static order_new instance;
        public static order_new Instance
        {
            get
            {
                if (instance == null)
                {
                    // Built as a plain order_new, so the NewOrder constructor and its clear() call
                    // do not run for it.
                    instance = new order_new();
                }
                return instance;
            }
        }
        public NewOrder()
        {
            clear();
        }
    }
}
