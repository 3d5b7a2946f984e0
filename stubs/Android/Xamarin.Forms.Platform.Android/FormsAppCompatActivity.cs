// Stands in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity a Xamarin.Forms
// app derives its MainActivity from. LoadApplication puts the app on the phone's screen; the
// lifecycle and the back key reach the Application as on Android.
using System;
using Android.App;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        Application application;
        bool started;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            if (application == null)
                throw new ArgumentNullException(nameof(application));
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("Call Forms.Init() before LoadApplication.");
            this.application = application;
            Application.SetCurrentApplication(application);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started)
            {
                started = true;
                application?.SendStart();
            }
            else
            {
                application?.SendResume();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        // Back goes to the top page (a modal one first); what it does not handle pops a modal page,
        // and only then does the activity close.
        public override void OnBackPressed()
        {
            var app = application;
            if (app?.MainPage != null)
            {
                var modals = app.MainPage.Navigation.ModalStack;
                var top = modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage;
                if (top.SendBackButtonPressed())
                    return;
                if (modals.Count > 0)
                {
                    _ = app.MainPage.Navigation.PopModalAsync();
                    return;
                }
            }
            base.OnBackPressed();
        }
    }
}
