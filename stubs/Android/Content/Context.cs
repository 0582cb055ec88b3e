// Stand-in for Android's application environment (Android.Content), written for this project.
using System;
using System.IO;
using System.Xml.Linq;
using Android.Content.Res;

namespace Android.Content
{
    /// <summary>
    /// What an application or activity knows about its app: resources, files folder and package name.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        private static readonly Lazy<string> _packageName = new Lazy<string>(ReadPackageName);

        private Resources _resources;

        /// <summary>
        /// The resources of the app that this context's type belongs to.
        /// </summary>
        public Resources Resources => _resources ?? (_resources = new Resources(GetType().Assembly));

        public abstract Java.IO.File FilesDir { get; }

        /// <summary>
        /// The package attribute of the manifest beside the app's assemblies, read once.
        /// </summary>
        public string PackageName => _packageName.Value;

        private static string ReadPackageName()
        {
            string manifestPath = Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml");
            return XDocument.Load(manifestPath).Root.Attribute("package").Value;
        }
    }
}
