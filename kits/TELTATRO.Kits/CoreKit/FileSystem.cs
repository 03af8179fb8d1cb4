using System;
using System.IO;

namespace TELTATRO.CoreKit
{
    /// <summary>
    /// Reads and writes files for the kits.
    /// </summary>
    public class FileSystem
    {
        public static FileSystem Shared { get; } = new FileSystem();

        /// <summary>
        /// The file's text, or null when it cannot be read.
        /// </summary>
        public string TryReadStringFromDisk(Url url)
        {
            try
            {
                return File.ReadAllText(url.ToFileSystemPath());
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                return null;
            }
        }
    }
}
