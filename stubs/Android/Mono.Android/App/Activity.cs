// Stands in for Android.App.Activity: the lifecycle callbacks an app overrides. The device plays the
// part of Android's activity manager through the Perform* methods, always on the main thread.
using System.ComponentModel;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public class Activity : Context
    {
        public bool IsFinishing { get; private set; }

        public virtual void Finish()
        {
            IsFinishing = true;
        }

        // Android's default: back on an activity closes it.
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PerformStart() => OnStart();

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PerformResume() => OnResume();

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PerformPause() => OnPause();

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PerformStop() => OnStop();

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PerformDestroy() => OnDestroy();
    }
}
