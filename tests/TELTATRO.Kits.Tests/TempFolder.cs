/*
 * Creates a uniquely named empty folder under the system temp path when constructed, and deletes
 * it with all its contents on Dispose.
 */
using System;
using System.IO;

namespace TELTATRO.Kits.Tests
{
    /// <summary>
    /// A new empty folder, deleted afterwards.
    /// </summary>
    sealed class TempFolder : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each instance gets its own folder
        /// name.
        /// </summary>
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "kits-tests-" + Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public void Dispose()
        {
            // Recursive deletion also removes the files the tests wrote inside the folder.
            Directory.Delete(Path, true);
        }
    }
}
