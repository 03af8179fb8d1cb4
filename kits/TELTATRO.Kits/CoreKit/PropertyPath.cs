namespace TELTATRO.CoreKit
{
    /// <summary>
    /// The name of an entry in a PropertyBag.
    /// </summary>
    public class PropertyPath
    {
        public PropertyPath(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    /// <summary>
    /// Path conventions shared by the dialogs' property bags.
    /// </summary>
    public static class DialogPropertyPath
    {
        /// <summary>
        /// Separates the parts of a dialog's property path.
        /// </summary>
        public const string Delimiter = "/";
    }
}
