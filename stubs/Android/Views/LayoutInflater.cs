// Stand-in for Android's layout inflater (Android.Views), written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Builds the views of a layout file under Resources/layout beside the app's assemblies.
    /// </summary>
    internal static class LayoutInflater
    {
        private const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

        public static View Inflate(Context context, Resources resources, int layoutResId)
        {
            string name = resources.GetEntryName("Layout", layoutResId);
            // The layout is read as plain XML from a file on disk at run time, unlike Android,
            // which inflates the layout compiled into the app's package.
            string layoutPath = Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".axml");
            List<Assembly> viewAssemblies = ViewAssemblies(context.GetType().Assembly);
            return Create(XDocument.Load(layoutPath).Root, context, resources, viewAssemblies);
        }

        private static View Create(XElement element, Context context, Resources resources, List<Assembly> viewAssemblies)
        {
            string elementName = element.Name.LocalName;
            // An element naming no known view throws InvalidOperationException here, where Android
            // throws InflateException.
            Type viewType = FindViewType(elementName, viewAssemblies)
                ?? throw new InvalidOperationException("Error inflating class " + elementName);
            IAttributeSet attrs = new XmlAttributeSet(element);
            ConstructorInfo constructor = viewType.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            View view = (View)constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, new object[] { context, attrs }, null);

            string id = attrs.GetAttributeValue(AndroidNamespace, "id");
            if (id != null)
            {
                // The id is looked up by name while inflating, using the text after the slash,
                // whereas Android builds it into a number when the app is compiled.
                view.Id = resources.GetIdentifier("Id", id.Substring(id.IndexOf('/') + 1));
            }

            foreach (XElement childElement in element.Elements())
            {
                ((ViewGroup)view).AddView(Create(childElement, context, resources, viewAssemblies));
            }

            return view;
        }

        /// <summary>
        /// A managed full type name, else a registered Java name, else a widget or view of this assembly.
        /// </summary>
        private static Type FindViewType(string elementName, List<Assembly> viewAssemblies)
        {
            string javaName = elementName.Replace('.', '/');
            Assembly android = typeof(View).Assembly;
            return viewAssemblies.Select(a => a.GetType(elementName)).FirstOrDefault(t => t != null)
                ?? viewAssemblies.SelectMany(a => a.GetTypes())
                    .FirstOrDefault(t => t.GetCustomAttribute<RegisterAttribute>()?.Name == javaName)
                ?? android.GetType("Android.Widget." + elementName)
                ?? android.GetType("Android.Views." + elementName);
        }

        /// <summary>
        /// Loads what the app references; then the loaded assemblies that can hold views: this one and its users.
        /// </summary>
        private static List<Assembly> ViewAssemblies(Assembly appAssembly)
        {
            foreach (AssemblyName reference in appAssembly.GetReferencedAssemblies())
            {
                Assembly.Load(reference);
            }

            string androidName = typeof(View).Assembly.GetName().Name;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .Where(a => a.GetName().Name == androidName || a.GetReferencedAssemblies().Any(r => r.Name == androidName))
                .ToList();
        }

        /// <summary>
        /// The attributes of one layout element.
        /// </summary>
        private class XmlAttributeSet : IAttributeSet
        {
            private readonly XElement _element;

            public XmlAttributeSet(XElement element)
            {
                _element = element;
            }

            public string GetAttributeValue(string namespaceUri, string name)
                => _element.Attribute(XName.Get(name, namespaceUri))?.Value;
        }
    }
}
