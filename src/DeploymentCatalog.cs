/*
 * Reads an extracted deployment catalog directory into an ordered list of product versions and
 * answers questions about them. The constructor loads a VersionInfo.xml from every top-level
 * subdirectory, adds a synthetic not-installed entry, and sorts the list with ProductVersionInfo's
 * own comparison. The last sorted entry is the current version, and update sequences are
 * contiguous runs of the list between two version names. Component files for a step live under
 * root/<to release name>/From-<from release name>/<component>. The catalog owns its temporary
 * directory and deletes it on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// This component must be able to do the following:
    /// 1) Populate a <see cref="ProductVersionInfoSequence"/> containing the versionInfo objects describing the state of the Track-It! product and the actions required to get to that state.
    /// 2) Return component packages that are applicable for a given set of versionInfo objects.
    /// </summary>
    public class DeploymentCatalog : IDisposable
    {
        public const string VersionInfoFileName = "VersionInfo.xml";
        [Obsolete("Unused constant which should be removed.  See issue 10262.", true)]
        public const string DeploymentCatalogDirectoryName = "DeploymentCatalog";

        private const string FromDirectoryTemplate = "From-{0}";
        private const string NotInstalledReleaseName = "NotInstalled";

        private bool _isDisposed;
        private TemporaryDirectory _root;
        /// <summary>
        /// Never empty after construction, because the not-installed entry is always added before
        /// sorting.
        /// </summary>
        private List<ProductVersionInfo> _versionInfos = new List<ProductVersionInfo>();

        /// <summary>
        /// Gets the <see cref="ProductVersionInfo"/> that represents no Track-It! components
        /// are installed.
        /// </summary>
        public static ProductVersionInfo NotInstalledVersionInfo
        {
            get
            {
                // A new instance is built on every read, so lookups against the list go by
                // VersionNameString rather than by reference.
                return new ProductVersionInfo(DeploymentValues.NotInstalledMajorVersionNumber,
                    DeploymentValues.NotInstalledMinorVersionNumber,
                    DeploymentValues.NotInstalledRevision,
                    DeploymentValues.NotInstalledBuildNumber,
                    String.Empty,
                    NotInstalledReleaseName,
                    ReleaseType.MajorRelease,
                    0);
            }
        }

        /// <summary>
        /// Returns location of <see cref="DeploymentCatalog"/>.
        /// </summary>
        public TemporaryDirectory Root
        {
            get { return _root; }
        }

        /// <summary>
        /// Returns the <see cref="ProductVersionInfo"/> of the latest build that was deployed with the
        /// release of the deployment tools.
        /// </summary>
        public ProductVersionInfo CurrentVersionInfo
        {
            // The last entry after sorting; with no version directories this is the not-installed
            // entry.
            get { return _versionInfos[_versionInfos.Count - 1]; }
        }

        /// <summary>
        /// This means to get the collection which should be run M->L->F.
        /// </summary>
        public ProductVersionInfoSequence InstallSequence
        {
            // Runs from the not-installed entry to the current version, so it includes every
            // version between them.
            get { return GetUpdateToCurrentSequence(NotInstalledVersionInfo.VersionNameString); }
        }

        /// <summary>
        /// Internal, so callers outside the assembly get a catalog from
        /// DeploymentCatalogPackage.ExtractDeploymentCatalog, which hands over ownership of the
        /// extracted directory.
        /// </summary>
        internal DeploymentCatalog(TemporaryDirectory root)
        {
            _root = root;
            InitializeVersions();
        }

        /// <summary>
        /// Gets the <see cref="FileInfo"/> objects located in componentUpdateRoot directory.
        /// </summary>
        public ICollection<FileInfo> GetFiles(ProductVersionInfo updateFromVersion, ProductVersionInfo updateToVersion, DeployableComponent deployableComponent)
        {
            DirectoryInfo componentUpdateRoot = GetComponentUpdateRoot(updateFromVersion, updateToVersion, deployableComponent);

            Log.Info("Getting files from location={0}", componentUpdateRoot);
            ICollection<FileInfo> retVal = GetFiles(componentUpdateRoot);

            return retVal;
        }

        /// <summary>
        /// Returns the location to the componentUpdateRoot directory.
        /// </summary>
        public DirectoryInfo GetComponentUpdateRoot(ProductVersionInfo updateFromVersionInfo, ProductVersionInfo updateToVersionInfo, DeployableComponent deployableComponent)
        {
            DirectoryInfo allComponents = GetAllComponentsUpdateRoot(updateFromVersionInfo, updateToVersionInfo);
            // Example: from release R1 to release R2 for component X gives root/R2/From-R1/X.
            string location = Path.Combine(allComponents.FullName, deployableComponent.ToString());

            return new DirectoryInfo(location);
        }

        public ProductVersionInfoSequence GetUpdateToCurrentSequence(string updateFromVersionNumber)
        {
            ProductVersionInfoSequence retVal = GetUpdateSequence(updateFromVersionNumber, CurrentVersionInfo.VersionNameString);
            return retVal;
        }

        /// <summary>
        /// Walks the sorted list, starts collecting at the from-name and stops after the to-name,
        /// both ends included. With a list A, B, C, D: B to C gives B, C; C to C gives C; an
        /// unknown from-name gives an empty sequence; C to B also gives an empty one, because the
        /// loop breaks at B before it reaches C; B with an unknown to-name runs to D.
        /// </summary>
        public ProductVersionInfoSequence GetUpdateSequence(string updateFromVersionNumber, string updateToVersionNumber)
        {
            ProductVersionInfoSequence retVal = new ProductVersionInfoSequence();

            bool started = false;
            foreach (ProductVersionInfo info in _versionInfos)
            {
                if (info.VersionNameString == updateFromVersionNumber)
                    started = true;

                if (started)
                    retVal.AddLast(info);

                if (info.VersionNameString == updateToVersionNumber)
                    break;
            }

            if (retVal.Count < 1)
            {
                Log.Warn("Update sequence is empty.");
            }

            return retVal;
        }

        public ProductVersionInfoSequence GetUpdateSequence(ProductVersionInfo updateFromVersionInfo, ProductVersionInfo updateToVersionInfo)
        {
            return GetUpdateSequence(updateFromVersionInfo.VersionNameString, updateToVersionInfo.VersionNameString);
        }

        /// <summary>
        /// If several entries share the name, the last one in sorted order is returned; no match
        /// throws KeyNotFoundException.
        /// </summary>
        public ProductVersionInfo GetVersionInfo(string versionNumber)
        {
            ProductVersionInfo retVal = null;
            foreach (ProductVersionInfo info in _versionInfos)
            {
                if (info.VersionNameString == versionNumber)
                    retVal = info;
            }

            if (retVal == null)
                throw new KeyNotFoundException("ProductVersionInfo not found for versionNumber=" + versionNumber);

            return retVal;
        }

        public bool CanUpdateFromVersion(ProductVersionInfo versionInfo)
        {
            ValueUtility.AssertNotNullObject("versionInfo", versionInfo);

            // List.Contains uses ProductVersionInfo's Equals, which is reference equality unless
            // that type overrides it.
            bool retVal = _versionInfos.Contains(versionInfo);
            return retVal;
        }

        private void InitializeVersions()
        {
            // Every top-level subdirectory is treated as a version and must hold a
            // VersionInfo.xml; any failure to read one propagates out of the constructor.
            string[] versionDirectories = Directory.GetDirectories(_root.Directory.FullName);

            // Insert first so it's direct install.
            _versionInfos.Add(NotInstalledVersionInfo);

            foreach (string directory in versionDirectories)
            {
                string versionInfoPath = Path.Combine(directory, VersionInfoFileName);
                ProductVersionInfo versionInfo = ProductVersionInfo.Deserialize(new FileInfo(versionInfoPath));
                _versionInfos.Add(versionInfo);

                Log.Info("Adding versionInfo to DeploymentCatalog. VersionNumber={0}", versionInfo.VersionNameString);
            }

            // We need to make sure we can find version info numbers in order so sort it.            
            _versionInfos.Sort();
        }

        private ICollection<FileInfo> GetFiles(DirectoryInfo componentUpdateRoot)
        {
            ICollection<FileInfo> retVal = null;
            // A missing directory yields an empty collection rather than null, so a component with
            // nothing to deploy for a step needs no directory.
            if (Directory.Exists(componentUpdateRoot.FullName))
            {
                // Recursive, so files in nested subdirectories of the component directory are
                // included.
                string[] files = Directory.GetFiles(componentUpdateRoot.FullName, "*", SearchOption.AllDirectories);
                retVal = new List<FileInfo>();

                foreach (string file in files)
                {
                    retVal.Add(new FileInfo(file));
                }
            }
            else
            {
                retVal = new Collection<FileInfo>();
            }

            return retVal;
        }

        private DirectoryInfo GetVersionRoot(ProductVersionInfo versionInfo)
        {
            // Keyed by ReleaseName, not by VersionNameString.
            string location = Path.Combine(_root.Directory.FullName, versionInfo.ReleaseName);
            return new DirectoryInfo(location);
        }

        private DirectoryInfo GetAllComponentsUpdateRoot(ProductVersionInfo updateFromVersionInfo, ProductVersionInfo updateToVersionInfo)
        {
            DirectoryInfo releaseRoot = GetVersionRoot(updateToVersionInfo);
            string relativePath = String.Format(FromDirectoryTemplate, updateFromVersionInfo.ReleaseName);
            string location = Path.Combine(releaseRoot.FullName, relativePath);

            return new DirectoryInfo(location);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes a second Dispose a no-op.
            if (!_isDisposed)
            {
                // Skipped when called from the finalizer, where the temporary directory object may
                // already have been finalized itself.
                if (disposing)
                {
                    if (Root != null)
                        Root.Dispose();
                }
            }

            _isDisposed = true;
        }

        ~DeploymentCatalog()
        {
            Dispose(false);
        }
    }
}
