// Stand-in for Android's activity lifecycle and screen (Android.App), written for this project.
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// One screen of the app. The host drives its lifecycle through Instrumentation; each step also reaches the
    /// application's lifecycle callbacks.
    /// </summary>
    public class Activity : Context
    {
        private Application _application;

        private Window _window;

        private View _contentView;

        public override Java.IO.File FilesDir => _application.FilesDir;

        public Window Window => _window ?? (_window = new Window(this));

        protected virtual void OnCreate(Bundle savedInstanceState)
            => _application.DispatchActivityLifecycle(c => c.OnActivityCreated(this, savedInstanceState));

        protected virtual void OnStart()
            => _application.DispatchActivityLifecycle(c => c.OnActivityStarted(this));

        protected virtual void OnResume()
            => _application.DispatchActivityLifecycle(c => c.OnActivityResumed(this));

        protected virtual void OnPause()
            => _application.DispatchActivityLifecycle(c => c.OnActivityPaused(this));

        protected virtual void OnStop()
            => _application.DispatchActivityLifecycle(c => c.OnActivityStopped(this));

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        /// <summary>
        /// The host's Back key. The stand-in has no activity stack, so the base does nothing.
        /// </summary>
        public virtual void OnBackPressed()
        {
        }

        public bool RequestWindowFeature(WindowFeatures featureId) => true;

        public void SetContentView(int layoutResId)
            => _contentView = LayoutInflater.Inflate(this, Resources, layoutResId);

        public View FindViewById(int id) => _contentView?.FindById(id);

        public T FindViewById<T>(int id)
            where T : View
            => FindViewById(id) as T;

        /// <summary>
        /// The host has one thread, so the action runs at once.
        /// </summary>
        public void RunOnUiThread(Action action) => action();

        public void StartActivity(Intent intent) => PrintIntent(intent);

        /// <summary>
        /// The player closes the started screen at once, so the result comes back canceled.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            PrintIntent(intent);
            OnActivityResult(requestCode, Result.Canceled, null);
        }

        internal void Attach(Application application) => _application = application;

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        internal void PerformStart() => OnStart();

        internal void PerformResume() => OnResume();

        internal void PerformPause() => OnPause();

        internal void PerformStop() => OnStop();

        private static void PrintIntent(Intent intent)
        {
            string data = intent.Data == null ? string.Empty : " " + intent.Data;
            Console.WriteLine("[activity] " + intent.Action + data);
        }
    }

    /// <summary>
    /// How a started screen ended.
    /// </summary>
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }
}
