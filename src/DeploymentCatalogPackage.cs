/*
 * Builds and opens zipped deployment catalogs. Packaging copies the catalog source tree into a
 * temporary working directory, loads each version description from a source directory, fills the
 * current version's name from a build version file, writes a VersionInfo.xml into each matching
 * release directory, and zips the result over any existing package. Extraction unzips into a new
 * temporary directory, clears read-only attributes, and hands that directory to a
 * DeploymentCatalog, which then owns and deletes it.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using TrackIt.Utility.Common;

namespace TrackIt.Deployment.Common
{
    public class DeploymentCatalogPackage
    {
        private FileInfo _packageFile;

        public FileInfo PackageFile
        {
            get { return _packageFile; }
        }

        public DeploymentCatalogPackage(FileInfo packageFile)
        {
            _packageFile = packageFile;
        }

        public static void PackageDeploymentCatalog(DirectoryInfo deploymentCatalogSource, DirectoryInfo versionInfoSourceDirectory, FileInfo currentBuildVersionFile, FileInfo packageFile)
        {
            // The using block deletes the working directory once the zip is written, and also when
            // any step throws.
            using (TemporaryDirectory workingDirectory = TemporaryDirectory.Create())
            {
                CopyDeploymentCatalogToWorkingDirectory(deploymentCatalogSource, workingDirectory.Directory);
                CopyVersionInfosToDeploymentCatalog(workingDirectory.Directory, versionInfoSourceDirectory, currentBuildVersionFile);

                // Creates the package's parent folder if needed, so the zip can be written to a
                // fresh output path.
                if (!Directory.Exists(packageFile.Directory.FullName))
                {
                    packageFile.Directory.Create();
                }

                // An existing package is removed first so the new zip starts from nothing.
                if (File.Exists(packageFile.FullName))
                {
                    packageFile.Delete();
                }

                ArchiveUtility.CreateZipFile(workingDirectory.Directory, packageFile);
            }
        }

        public DeploymentCatalog ExtractDeploymentCatalog()
        {
            TemporaryDirectory temporaryDirectory = TemporaryDirectory.Create();
            // If extraction or attribute clearing fails, the directory is disposed here and the
            // exception rethrown with its original stack; on success it is not disposed, because
            // the catalog takes ownership.
            try
            {
                ArchiveUtility.ExtractZipFile(temporaryDirectory.Directory.FullName, _packageFile.FullName);
                RemoveReadOnlyAttribute(temporaryDirectory.Directory);
            }
            catch
            {
                temporaryDirectory.Dispose();
                throw;
            }

            DeploymentCatalog deploymentCatalog = new DeploymentCatalog(temporaryDirectory);
            return deploymentCatalog;
        }

        /// <summary>
        /// Recurses depth-first through every file and subdirectory, clearing the flag on the
        /// directory itself before its children.
        /// </summary>
        private static void RemoveReadOnlyAttribute(FileSystemInfo fsi)
        {
            // We need to remove the readonly attribute from anything that's going to get
            // copied to the file system.
            fsi.Attributes &= ~FileAttributes.ReadOnly;

            if (fsi is DirectoryInfo)
            {
                foreach (FileSystemInfo childFsi in ((DirectoryInfo)fsi).GetFileSystemInfos())
                {
                    RemoveReadOnlyAttribute(childFsi);
                }
            }
        }

        private static void CopyDeploymentCatalogToWorkingDirectory(DirectoryInfo deploymentCatalogSource, DirectoryInfo workingDirectory)
        {
            // Deleting and recreating guarantees the copy lands in an empty directory.
            if (Directory.Exists(workingDirectory.FullName))
            {
                FileSystemUtility.DeleteDirectory(workingDirectory);
            }

            workingDirectory.Create();
            FileSystemUtility.CopyDirectory(deploymentCatalogSource, workingDirectory, true);
        }

        private static void CopyVersionInfosToDeploymentCatalog(DirectoryInfo deploymentCatalogRoot, DirectoryInfo versionInfoSourceDirectory, 
            FileInfo currentBuildVersionFile)
        {
            // Every top-level file in the source directory, whatever its extension, must
            // deserialize as a ProductVersionInfo, or packaging fails.
            ICollection<ProductVersionInfo> versionInfos = GetVersionInfos(versionInfoSourceDirectory);

            foreach (ProductVersionInfo versionInfo in versionInfos)
            {
                // Only versions flagged as current take their name from the build version file;
                // all others keep the name they were serialized with.
                if (versionInfo.IsCurrentVersion)
                    PopulateVersionInfo(versionInfo, currentBuildVersionFile);

                CopyVersionInfoToDeploymentCatalog(deploymentCatalogRoot, versionInfo);
            }
        }

        private static void PopulateVersionInfo(ProductVersionInfo versionInfo, FileInfo currentBuildVersionFile)
        {
            string content = File.ReadAllText(currentBuildVersionFile.FullName);
            // Surrounding white space, such as the file's trailing newline, is not part of the
            // version name.
            versionInfo.VersionNameString = content.Trim();
        }

        private static void CopyVersionInfoToDeploymentCatalog(DirectoryInfo deploymentCatalogRoot, ProductVersionInfo versionInfo)
        {
            string releaseDirectory = Path.Combine(deploymentCatalogRoot.FullName, versionInfo.ReleaseName);

            // A version whose release directory is absent from the copied tree is silently not
            // written, and DeploymentCatalog.InitializeVersions will not see it.
            if (Directory.Exists(releaseDirectory))
            {
                string versionInfoFile = Path.Combine(releaseDirectory, DeploymentCatalog.VersionInfoFileName);
                SaveVersionInfo(versionInfo, versionInfoFile);
            }
        }

        private static void SaveVersionInfo(ProductVersionInfo versionInfo, string versionInfoFile)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ProductVersionInfo));
            // FileMode.Create replaces any VersionInfo.xml already copied from the source tree.
            using (FileStream stream = new FileStream(versionInfoFile, FileMode.Create, FileAccess.Write))
            {
                serializer.Serialize(stream, versionInfo);
            }
        }

        private static ICollection<ProductVersionInfo> GetVersionInfos(DirectoryInfo versionInfoSourceDirectory)
        {
            ICollection<ProductVersionInfo> versionInfos = new List<ProductVersionInfo>();

            FileInfo[] versionInfoFiles = versionInfoSourceDirectory.GetFiles();
            foreach(FileInfo versionInfoFile in versionInfoFiles)
            {
                ProductVersionInfo versionInfo = LoadVersionInfo(versionInfoFile);
                versionInfos.Add(versionInfo);
            }

            return versionInfos;
        }

        private static ProductVersionInfo LoadVersionInfo(FileInfo versionInfoFile)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ProductVersionInfo));

            ProductVersionInfo versionInfo;
            using (FileStream stream = new FileStream(versionInfoFile.FullName, FileMode.Open, FileAccess.Read))
            {
                versionInfo = (ProductVersionInfo)serializer.Deserialize(stream);
            }

            return versionInfo;
        }
    }
}
