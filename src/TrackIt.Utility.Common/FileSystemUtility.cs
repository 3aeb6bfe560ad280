using System.IO;

namespace TrackIt.Utility.Common
{
    /// <summary>
    /// Folder operations used by the deployment code.
    /// </summary>
    public static class FileSystemUtility
    {
        /// <summary>
        /// True when the folder holds no file and no subfolder.
        /// </summary>
        public static bool IsEmpty(DirectoryInfo directory)
        {
            return directory.GetFileSystemInfos().Length == 0;
        }

        /// <summary>
        /// Deletes the folder and everything below it.
        /// </summary>
        public static void DeleteDirectory(DirectoryInfo directory)
        {
            directory.Delete(true);
        }

        /// <summary>
        /// Copies every file and subfolder of source into target, creating folders as needed; an
        /// existing file is replaced only when overwrite is true.
        /// </summary>
        public static void CopyDirectory(DirectoryInfo source, DirectoryInfo target, bool overwrite)
        {
            target.Create();

            foreach (FileInfo file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(target.FullName, file.Name), overwrite);
            }

            foreach (DirectoryInfo directory in source.GetDirectories())
            {
                CopyDirectory(directory, new DirectoryInfo(Path.Combine(target.FullName, directory.Name)), overwrite);
            }
        }
    }
}
