// Stands in for Android.Content.Context: the base of every activity.
namespace Android.Content
{
    public abstract class Context
    {
    }
}
