// Stand-in for Android's key-value bundle (Android.OS), written for this project.
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>
    /// Named values, kept in the order their keys were first put.
    /// </summary>
    public class Bundle : Java.Lang.Object
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        internal IEnumerable<KeyValuePair<string, object>> Entries => _entries;

        public void PutInt(string key, int value) => Put(key, value);

        public void PutString(string key, string value) => Put(key, value);

        private void Put(string key, object value)
        {
            int index = _entries.FindIndex(e => e.Key == key);
            if (index >= 0)
            {
                _entries[index] = new KeyValuePair<string, object>(key, value);
            }
            else
            {
                _entries.Add(new KeyValuePair<string, object>(key, value));
            }
        }
    }
}
