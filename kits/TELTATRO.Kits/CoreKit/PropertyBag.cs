using System;
using System.Collections.Generic;

namespace TELTATRO.CoreKit
{
    /// <summary>
    /// Named values shared by the pages of a dialog. Assigning null leaves an entry as it was, so a
    /// default set earlier survives a store that has no value.
    /// </summary>
    public class PropertyBag
    {
        #region Fields

        readonly Dictionary<string, object> mValues = new Dictionary<string, object>();

        #endregion

        public PropertyBag(string delimiter)
        {
            Delimiter = delimiter;
        }

        /// <summary>
        /// Separates the parts of the bag's property paths.
        /// </summary>
        public string Delimiter { get; }

        /// <summary>
        /// Null for a missing entry; assigning null changes nothing.
        /// </summary>
        public object this[string name]
        {
            get
            {
                mValues.TryGetValue(name, out object value);
                return value;
            }
            set
            {
                if (value != null)
                {
                    mValues[name] = value;
                }
            }
        }

        /// <summary>
        /// The entry as text, or null when it is missing.
        /// </summary>
        public string GetString(string name)
        {
            return this[name]?.ToString();
        }

        /// <summary>
        /// Reads the "True"/"False" text the pages write (any case); a missing or unreadable entry
        /// gives the default.
        /// </summary>
        public bool GetBoolean(string name, bool defaultValue)
        {
            return bool.TryParse(GetString(name), out bool value) ? value : defaultValue;
        }

        /// <summary>
        /// The entry, or the default when it is missing.
        /// </summary>
        public object TryGetProperty(PropertyPath path, object defaultValue)
        {
            return mValues.TryGetValue(path.Path, out object value) ? value : defaultValue;
        }

        /// <summary>
        /// Removes the entry; false when there was none.
        /// </summary>
        public bool TryRemove(PropertyPath path)
        {
            return mValues.Remove(path.Path);
        }
    }
}
