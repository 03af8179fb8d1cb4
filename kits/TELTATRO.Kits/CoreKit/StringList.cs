using System.Collections.Generic;

namespace TELTATRO.CoreKit
{
    /// <summary>
    /// A list of language names, such as "de-DE" or "fr", in the order they are tried.
    /// </summary>
    public class StringList : List<string>
    {
    }
}
