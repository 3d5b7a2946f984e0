// Stands in for Android.Runtime.ResourceIdManager, which the generated Resource class calls. There
// are no resource ids to update on the headless phone.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
