// Stand-in for Android's app resources (Android.Content.Res), written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
    /// <summary>
    /// Looks resource ids up through the app's Resource class and reads the resource files beside the app's assemblies.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        private readonly Type _resourceType;

        private Dictionary<string, string> _strings;

        internal Resources(Assembly appAssembly)
        {
            _resourceType = appAssembly.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
        }

        public string GetString(int id)
        {
            if (_strings == null)
            {
                string stringsPath = Path.Combine(AppContext.BaseDirectory, "Resources", "values", "Strings.xml");
                _strings = XDocument.Load(stringsPath).Root.Elements("string")
                    .ToDictionary(e => e.Attribute("name").Value, e => e.Value);
            }

            return _strings[GetEntryName("String", id)];
        }

        /// <summary>
        /// The name of the const in Resource.kind whose value is id.
        /// </summary>
        internal string GetEntryName(string kind, int id)
            => Constants(kind).First(f => (int)f.GetRawConstantValue() == id).Name;

        /// <summary>
        /// The value of the const Resource.kind.name.
        /// </summary>
        internal int GetIdentifier(string kind, string name)
            => (int)Constants(kind).First(f => f.Name == name).GetRawConstantValue();

        private IEnumerable<FieldInfo> Constants(string kind)
        {
            return _resourceType.GetNestedType(kind).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.IsLiteral && f.FieldType == typeof(int));
        }
    }
}
