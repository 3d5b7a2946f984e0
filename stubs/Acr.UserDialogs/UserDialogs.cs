// Stands in for Acr.UserDialogs.UserDialogs: Init with the activity, then Instance.
using System;
using Android.App;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        static IUserDialogs instance;

        public static IUserDialogs Instance
        {
            get => instance ?? throw new ArgumentException(
                "[Acr.UserDialogs] In android, you must call UserDialogs.Init(Activity) from your first activity");
            set => instance = value;
        }

        public static void Init(Activity activity)
        {
            if (activity == null)
                throw new ArgumentNullException(nameof(activity));
            // The activity is only null-checked here, whereas the library itself keeps it in order
            // to show dialogs.
            instance = new UserDialogsImpl();
        }
    }
}
