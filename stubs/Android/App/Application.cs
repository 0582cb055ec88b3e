// Stand-in for Android's application class (Android.App), written for this project.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    /// <summary>
    /// The app's process-wide object. The host creates it and names its files folder.
    /// </summary>
    public class Application : Context
    {
        private readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        private Java.IO.File _filesDir;

        public Application(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        /// <summary>
        /// The app's Application, once the host has created it.
        /// </summary>
        public static Context Context { get; private set; }

        public override Java.IO.File FilesDir => _filesDir;

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
            => _callbacks.Add(callback);

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
            => _callbacks.Remove(callback);

        internal void Attach(string filesDir)
        {
            _filesDir = new Java.IO.File(filesDir);
            Context = this;
        }

        internal void DispatchActivityLifecycle(Action<IActivityLifecycleCallbacks> call)
        {
            foreach (IActivityLifecycleCallbacks callback in _callbacks.ToArray())
            {
                call(callback);
            }
        }

        /// <summary>
        /// Told of each step of every activity's lifecycle.
        /// </summary>
        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);

            void OnActivityStarted(Activity activity);

            void OnActivityResumed(Activity activity);

            void OnActivityPaused(Activity activity);

            void OnActivityStopped(Activity activity);

            void OnActivitySaveInstanceState(Activity activity, Bundle outState);

            void OnActivityDestroyed(Activity activity);
        }
    }
}
