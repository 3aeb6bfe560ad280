using System.IO;
using System.IO.Compression;

namespace TrackIt.Utility.Common
{
    /// <summary>
    /// Zip files through System.IO.Compression.
    /// </summary>
    public static class ArchiveUtility
    {
        /// <summary>
        /// Zips the folder's whole content, keeping the paths relative to the folder.
        /// </summary>
        public static void CreateZipFile(DirectoryInfo source, FileInfo zipFile)
        {
            ZipFile.CreateFromDirectory(source.FullName, zipFile.FullName);
        }

        /// <summary>
        /// Note the order: the target folder comes first, then the zip file.
        /// </summary>
        public static void ExtractZipFile(string targetDirectory, string zipFile)
        {
            ZipFile.ExtractToDirectory(zipFile, targetDirectory);
        }
    }
}
