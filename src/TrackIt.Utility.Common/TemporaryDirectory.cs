using System;
using System.IO;

namespace TrackIt.Utility.Common
{
    /// <summary>
    /// A new, empty, uniquely named folder under the system's temporary folder, deleted with all it
    /// holds on Dispose.
    /// </summary>
    public class TemporaryDirectory : IDisposable
    {
        private DirectoryInfo _directory;

        public DirectoryInfo Directory
        {
            get { return _directory; }
        }

        private TemporaryDirectory(DirectoryInfo directory)
        {
            _directory = directory;
        }

        public static TemporaryDirectory Create()
        {
            DirectoryInfo directory = new DirectoryInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            directory.Create();
            return new TemporaryDirectory(directory);
        }

        public void Dispose()
        {
            if (System.IO.Directory.Exists(_directory.FullName))
            {
                FileSystemUtility.DeleteDirectory(_directory);
            }
        }
    }
}
