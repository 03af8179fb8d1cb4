using TELTATRO.CoreKit;

namespace TELTATRO.LicensingWpfKit
{

    ///////////////////////////////////////////////////////////////////////////
    // IMPORTANT:                                                            //
    // These values MUST match the corresponding ids in LicensingWpfStrings.h//
    ///////////////////////////////////////////////////////////////////////////

    internal abstract class S : StringManager
    {
        ///////////////////////////////////////////////////////////////////////
        // WARNING                                                           //
        // Don't add any members or methods to this class.                   //
        // Add your "strings" and lookup switch only.                        //
        ///////////////////////////////////////////////////////////////////////

        public static string Get( int id, string s )
        {
            // The id must match the entry in LicensingWpfStrings.h, as the header comment
            // requires. The string passed with it is the text each call site supplies for that id.
            return StringManager.Get( typeof(S), id, s );
        }
        /// <summary>
        /// Same lookup, but against the given language list.
        /// </summary>
        public static string Get(StringList langs, int id, string s)
        {
            return StringManager.Get(
                  langs, typeof(S), id, s );
        }
        public static string GetSL( int id, string s )
        {
            return StringManager.GetSL( typeof(S), id, s );
        }
    }
}
