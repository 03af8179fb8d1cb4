using System;
using System.IO;

namespace TELTATRO.CoreKit
{
    /// <summary>
    /// A location of a file or folder.
    /// </summary>
    public interface IUrl
    {
        string ToFileSystemPath();

        bool DoesFileExist();

        Uri ToSystemUri();
    }

    /// <summary>
    /// A location given as a file system path or as a file URI.
    /// </summary>
    public class Url : IUrl
    {
        readonly string mPath;

        public Url(string path)
        {
            mPath = Uri.TryCreate(path, UriKind.Absolute, out Uri uri) && uri.IsFile ? uri.LocalPath : path;
        }

        public string ToFileSystemPath()
        {
            return mPath;
        }

        public bool DoesFileExist()
        {
            return File.Exists(mPath);
        }

        public Uri ToSystemUri()
        {
            return new Uri(Path.GetFullPath(mPath));
        }

        public override string ToString()
        {
            return mPath;
        }
    }
}
