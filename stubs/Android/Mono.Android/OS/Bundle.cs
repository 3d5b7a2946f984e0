// Stands in for Android.OS.Bundle: the saved state an activity is created with. A headless phone
// never restores state, so it always passes null; the type only has to exist.
namespace Android.OS
{
    public sealed class Bundle
    {
    }
}
