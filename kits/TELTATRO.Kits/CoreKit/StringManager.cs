using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace TELTATRO.CoreKit
{
    /// <summary>
    /// Looks up a kit's texts by number. Each kit derives a class from this one (S); the texts of
    /// that class live in the resource table named after it ("Namespace.S.resources" in its
    /// assembly), one entry per language, named by the number. The text passed with the number is
    /// what is shown when the table, the language or the number has no entry.
    /// </summary>
    public abstract class StringManager
    {
        #region Fields

        static readonly Dictionary<Type, ResourceManager> smManagers = new Dictionary<Type, ResourceManager>();

        #endregion

        /// <summary>
        /// Looks the number up in the language of the user interface.
        /// </summary>
        public static string Get(Type type, int id, string text)
        {
            return Lookup(type, id, text, CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Looks the number up in each of the given languages in turn; the first entry found wins.
        /// </summary>
        public static string Get(StringList langs, Type type, int id, string text)
        {
            if (langs != null)
            {
                foreach (string lang in langs)
                {
                    string found = Lookup(type, id, null, CultureInfo.GetCultureInfo(lang));
                    if (found != null)
                    {
                        return found;
                    }
                }
            }

            return text;
        }

        /// <summary>
        /// Looks the number up in the system's language, whatever language the user interface has.
        /// </summary>
        public static string GetSL(Type type, int id, string text)
        {
            return Lookup(type, id, text, CultureInfo.InstalledUICulture);
        }

        static string Lookup(Type type, int id, string text, CultureInfo culture)
        {
            ResourceManager manager;
            lock (smManagers)
            {
                if (!smManagers.TryGetValue(type, out manager))
                {
                    manager = new ResourceManager(type);
                    smManagers.Add(type, manager);
                }
            }

            try
            {
                return manager.GetString(id.ToString(CultureInfo.InvariantCulture), culture) ?? text;
            }
            catch (MissingManifestResourceException)
            {
                // No table ships for this class: every number falls back to its text.
                return text;
            }
        }
    }
}
