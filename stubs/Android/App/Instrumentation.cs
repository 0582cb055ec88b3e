// Stand-in for Android's instrumentation, the system's side of the app lifecycle (Android.App), written for this project.
using System;
using System.IO;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    /// <summary>
    /// What the host calls to create the application and take an activity through its lifecycle.
    /// </summary>
    public class Instrumentation
    {
        private readonly string _filesDir;

        public Instrumentation(string filesDir)
        {
            _filesDir = Path.GetFullPath(filesDir);
        }

        /// <summary>
        /// Creates the application as Android does; it becomes Application.Context, with the files folder this
        /// instrumentation was given (created if missing).
        /// </summary>
        public Application NewApplication(Type applicationType)
        {
            Directory.CreateDirectory(_filesDir);
            Application application = (Application)Activator.CreateInstance(
                applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.Attach(_filesDir);
            return application;
        }

        public void CallApplicationOnCreate(Application application) => application.OnCreate();

        public Activity NewActivity(Type activityType, Application application)
        {
            Activity activity = (Activity)Activator.CreateInstance(activityType);
            activity.Attach(application);
            return activity;
        }

        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.PerformCreate(icicle);

        public void CallActivityOnStart(Activity activity) => activity.PerformStart();

        public void CallActivityOnResume(Activity activity) => activity.PerformResume();

        public void CallActivityOnPause(Activity activity) => activity.PerformPause();

        public void CallActivityOnStop(Activity activity) => activity.PerformStop();
    }
}
