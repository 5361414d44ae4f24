using System.Collections.Generic;
using System.Linq;

namespace Updater.DORNEVIO
{
    /// <summary>
    /// The JSON object that Json.NET fills: its keys and their values.
    /// </summary>
    public class HashObject : Dictionary<string, object>
    {
        public string GetKey(int index)
        {
            return Keys.ElementAt(index);
        }

        public T GetValue<T>(string key)
        {
            return (T)this[key];
        }

        /// <summary>
        /// The value's text, or "" where the key is absent or its value null.
        /// </summary>
        public string GetStringValue(string key)
        {
            if (TryGetValue(key, out object value) && value != null)
            {
                return value.ToString();
            }
            return "";
        }
    }
}
