using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using TELTATRO.CoreKit;

namespace TELTATRO.XmlKit
{
    /// <summary>
    /// A file of named text values: &lt;Data&gt;&lt;Value Name="..."&gt;text&lt;/Value&gt;...&lt;/Data&gt;.
    /// It is read when created; Save writes it back and a new instance over the same file reads the
    /// same values.
    /// </summary>
    public abstract class XmlDataFile
    {
        #region Fields

        readonly Dictionary<string, string> mValues = new Dictionary<string, string>();

        #endregion

        protected XmlDataFile(IUrl sourceUrl)
        {
            SourceUrl = sourceUrl;
            if (sourceUrl.DoesFileExist())
            {
                foreach (XElement element in XDocument.Load(sourceUrl.ToFileSystemPath()).Root.Elements("Value"))
                {
                    mValues[(string)element.Attribute("Name")] = element.Value;
                }
            }
        }

        public IUrl SourceUrl { get; }

        /// <summary>
        /// True once a value has changed since the file was read or saved.
        /// </summary>
        public bool IsDirty { get; private set; }

        public void Save()
        {
            var root = new XElement("Data");
            foreach (KeyValuePair<string, string> pair in mValues)
            {
                root.Add(new XElement("Value", new XAttribute("Name", pair.Key), pair.Value));
            }

            string path = SourceUrl.ToFileSystemPath();
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            new XDocument(root).Save(path);
            IsDirty = false;
        }

        /// <summary>
        /// The value, or null when the file has none.
        /// </summary>
        protected string GetValue(string name)
        {
            mValues.TryGetValue(name, out string value);
            return value;
        }

        /// <summary>
        /// A null value removes the entry.
        /// </summary>
        protected void SetValue(string name, string value)
        {
            if (GetValue(name) == value)
            {
                return;
            }

            if (value == null)
            {
                mValues.Remove(name);
            }
            else
            {
                mValues[name] = value;
            }

            IsDirty = true;
        }

        /// <summary>
        /// Stores each mapped bag entry under its name (entries the bag lacks stay as they were)
        /// and writes the file.
        /// </summary>
        protected void SetFromBagAndSave(PropertyBag bag, IEnumerable<KeyValuePair<string, string>> bagKeyToName)
        {
            foreach (KeyValuePair<string, string> pair in bagKeyToName)
            {
                string value = bag.GetString(pair.Key);
                if (value != null)
                {
                    SetValue(pair.Value, value);
                }
            }

            Save();
        }

        protected bool GetBoolean(string name)
        {
            return bool.TryParse(GetValue(name), out bool value) && value;
        }

        protected int? GetInteger(string name)
        {
            return int.TryParse(GetValue(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : (int?)null;
        }

        protected void SetInteger(string name, int? value)
        {
            SetValue(name, value?.ToString(CultureInfo.InvariantCulture));
        }

        protected DateTime? GetDate(string name)
        {
            return DateTime.TryParse(GetValue(name), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime value) ? value : (DateTime?)null;
        }

        protected void SetDate(string name, DateTime? value)
        {
            SetValue(name, value?.ToString("o", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The folder of the user's application data for the kits.
        /// </summary>
        protected static string UserDataFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TELTATRO");
            }
        }
    }
}
