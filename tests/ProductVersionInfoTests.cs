/*
 * Tests that four-part version names are parsed and formatted, that the display name is built from
 * product, major and minor numbers and release type, and that versions sort correctly.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace TrackIt.Deployment.Common.Tests
{
    public class ProductVersionInfoTests
    {
        [Fact]
        public void VersionNameStringReadsAndWritesTheFourParts()
        {
            ProductVersionInfo version = new ProductVersionInfo();

            version.VersionNameString = "9.1.12.345";
            Assert.Equal(new[] { 9, 1, 12, 345 }, new[] { version.MajorNumber, version.MinorNumber, version.RevisionNumber, version.BuildNumber });
            Assert.Equal("9.1.12.345", version.VersionNameString);

            // An x part is stored as XVersionNumber and formats back to x, so names with x parts
            // read and write the same text.
            version.VersionNameString = "9.1.x.x";
            Assert.Equal(ProductVersionInfo.XVersionNumber, version.RevisionNumber);
            Assert.Equal("9.1.x.x", version.VersionNameString);
        }

        [Fact]
        public void NameShowsTheReleaseType()
        {
            Assert.Equal("TrackIt 9.0 RTM (9.0.1.101)",
                new ProductVersionInfo(9, 0, 1, 101, "TrackIt", "R", ReleaseType.MajorRelease, 0).Name);
            // A service pack shows its number after the release type, while a major release shows
            // RTM.
            Assert.Equal("TrackIt 8.5 Service Pack 1 (8.5.1.202)",
                new ProductVersionInfo(8, 5, 1, 202, "TrackIt", "R", ReleaseType.ServicePack, 1).Name);
        }

        [Fact]
        public void VersionsSortInNumericOrderWithTheCurrentBuildLast()
        {
            List<ProductVersionInfo> versions = new List<ProductVersionInfo>
            {
                new ProductVersionInfo(0, 0, 0, 0, "", "", ReleaseType.MajorRelease, 0),
                new ProductVersionInfo(8, 10, 0, 100, "", "", ReleaseType.MajorRelease, 0),
                new ProductVersionInfo(8, 9, 0, 100, "", "", ReleaseType.MajorRelease, 0),
                DeploymentCatalog.NotInstalledVersionInfo
            };

            versions.Sort();

            Assert.Equal(new[] { "0.0.0.1", "8.9.0.100", "8.10.0.100", "0.0.0.0" }, versions.Select(v => v.VersionNameString));
        }
    }
}
