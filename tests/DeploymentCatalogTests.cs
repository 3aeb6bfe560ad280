/*
 * Tests for packaging a release catalog into a zip file and opening it again. A shared helper lays
 * out two release folders and three version-info files in a temporary root, then packages them.
 * The tests check the zip's folder layout, the version stamped for the current build, the install
 * and update order, lookup by version, the files listed per component, and that disposing an
 * opened catalog deletes its extracted folder.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Serialization;
using Xunit;

namespace TrackIt.Deployment.Common.Tests
{
    public class DeploymentCatalogTests
    {
        /// <summary>
        /// Packages a catalog of two releases, 9.0.0.100 (Release1) and the current build (Release2,
        /// stamped with the build file's text, 9.1.0.500 by default), with update files for Release2
        /// from Release1; the version info of 8.0.0.1 has no release folder.
        /// </summary>
        private static DeploymentCatalogPackage Package(Installation work, string buildFileText = "9.1.0.500\n")
        {
            // Release2 holds its update files under From-Release1, the folder GetFiles reads for
            // an update from Release1; the Nested file checks that subfolders are included.
            work.Write(@"Catalog\Release1\Readme.txt", "1");
            work.Write(@"Catalog\Release2\From-Release1\Server\a.txt", "a");
            work.Write(@"Catalog\Release2\From-Release1\Server\Nested\b.txt", "b");
            Directory.CreateDirectory(work.PathOf("VersionInfos"));
            WriteVersionInfo(work, new ProductVersionInfo(9, 0, 0, 100, "TrackIt", "Release1", ReleaseType.MajorRelease, 0));
            // Release2's numbers are all zero, the current-build form, and packaging replaces them
            // with the build file's text.
            WriteVersionInfo(work, new ProductVersionInfo(0, 0, 0, 0, "TrackIt", "Release2", ReleaseType.ServicePack, 1));
            // ReleaseX has a version info but no release folder, so it is left out of the zip and
            // the opened catalog cannot resolve 8.0.0.1.
            WriteVersionInfo(work, new ProductVersionInfo(8, 0, 0, 1, "TrackIt", "ReleaseX", ReleaseType.MajorRelease, 0));
            work.Write("build.txt", buildFileText);
            FileInfo packageFile = new FileInfo(work.PathOf(@"Out\DeploymentCatalog.dat"));

            DeploymentCatalogPackage.PackageDeploymentCatalog(new DirectoryInfo(work.PathOf("Catalog")),
                new DirectoryInfo(work.PathOf("VersionInfos")), new FileInfo(work.PathOf("build.txt")), packageFile);

            return new DeploymentCatalogPackage(packageFile);
        }

        private static void WriteVersionInfo(Installation work, ProductVersionInfo versionInfo)
        {
            using (FileStream stream = File.Create(work.PathOf(@"VersionInfos\" + versionInfo.ReleaseName + ".xml")))
            {
                new XmlSerializer(typeof(ProductVersionInfo)).Serialize(stream, versionInfo);
            }
        }

        [Fact]
        public void PackagingStampsTheCurrentBuildIntoEachReleaseFolder()
        {
            using (Installation work = new Installation())
            {
                // The build file's trailing newline is not part of the version name.
                DeploymentCatalogPackage package = Package(work, "9.1.0.x\r\n");

                // The raw zip's top level holds only the release folders, and each one gets a
                // VersionInfo.xml.
                ZipFile.ExtractToDirectory(package.PackageFile.FullName, work.PathOf("Unzipped"));
                Assert.Equal(new[] { "Release1", "Release2" }, Directory.GetDirectories(work.PathOf("Unzipped")).Select(Path.GetFileName).OrderBy(n => n));
                Assert.Equal("9.0.0.100", ProductVersionInfo.Deserialize(new FileInfo(work.PathOf(@"Unzipped\Release1\VersionInfo.xml"))).VersionNameString);
                // x parts in the build text are kept as written; only the line break is dropped.
                Assert.Equal("9.1.0.x", ProductVersionInfo.Deserialize(new FileInfo(work.PathOf(@"Unzipped\Release2\VersionInfo.xml"))).VersionNameString);
                Assert.True(File.Exists(work.PathOf(@"Unzipped\Release2\From-Release1\Server\Nested\b.txt")));
            }
        }

        [Fact]
        public void AnOpenedCatalogPlansUpdatesInVersionOrder()
        {
            using (Installation work = new Installation())
            {
                DeploymentCatalog catalog = Package(work).ExtractDeploymentCatalog();
                // Root is a file inside the extracted folder, so its parent folder is kept to
                // check that it is removed after Dispose.
                DirectoryInfo extracted = catalog.Root.Directory;

                Assert.Equal("9.1.0.500", catalog.CurrentVersionInfo.VersionNameString);
                // The sequence starts with the not-installed entry and then lists the packaged
                // versions in ascending order, without ReleaseX.
                Assert.Equal(new[] { DeploymentValues.NotInstalledVersionNumber, "9.0.0.100", "9.1.0.500" },
                    catalog.InstallSequence.Select(v => v.VersionNameString));
                Assert.Equal(new[] { "9.0.0.100", "9.1.0.500" }, catalog.GetUpdateSequence("9.0.0.100", "9.1.0.500").Select(v => v.VersionNameString));
                Assert.True(catalog.CanUpdateFromVersion(new ProductVersionInfo(9, 0, 0, 100, "", "", ReleaseType.MajorRelease, 0)));
                Assert.False(catalog.CanUpdateFromVersion(new ProductVersionInfo(8, 0, 0, 1, "", "", ReleaseType.MajorRelease, 0)));
                Assert.Throws<KeyNotFoundException>(() => catalog.GetVersionInfo("8.0.0.1"));

                // Disposed explicitly rather than through using, so the deletion can be checked
                // right after.
                catalog.Dispose();
                Assert.False(Directory.Exists(extracted.FullName));
            }
        }

        [Fact]
        public void GetFilesReturnsEveryFileOfTheComponentsUpdateFolder()
        {
            using (Installation work = new Installation())
            using (DeploymentCatalog catalog = Package(work).ExtractDeploymentCatalog())
            {
                ProductVersionInfo release1 = catalog.GetVersionInfo("9.0.0.100");

                ICollection<FileInfo> files = catalog.GetFiles(release1, catalog.CurrentVersionInfo, DeployableComponent.Server);
                Assert.Equal(new[] { "a.txt", "b.txt" }, files.Select(f => f.Name).OrderBy(n => n));
                // There is no Web folder under From-Release1, so Web gets an empty collection
                // rather than an exception.
                Assert.Empty(catalog.GetFiles(release1, catalog.CurrentVersionInfo, DeployableComponent.Web));
            }
        }
    }
}
