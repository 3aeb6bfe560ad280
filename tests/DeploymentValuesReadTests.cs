/*
 * Tests that reading an installation root recovers its deployed components, versions and
 * configuration values from files laid down by the Installation fixture. The cases are a server
 * recorded in versions.txt, a server found only through the older versions.xml, and a web-only
 * install that finds the server through master.cfg. They also cover fallback to prefixed
 * configuration files after Refresh and rejection of unknown component names.
 */
using System;
using System.IO;
using Xunit;

namespace TrackIt.Deployment.Common.Tests
{
    public class DeploymentValuesReadTests
    {
        [Fact]
        public void ReadsAServerInstallationRecordedInTheVersionsFile()
        {
            using (Installation installation = Installation.Server())
            {
                DeploymentValues values = DeploymentValues.Read(installation.Root);

                Assert.Equal(DeployableComponent.Server, Assert.Single(values.LocallyDeployedComponents));
                Assert.Equal("9.1.0.500", values.GetComponentVersionNumber(DeployableComponent.Server));
                Assert.Equal("DB01", values.DatabaseServerName);
                Assert.Equal("TRACKIT9", values.DatabaseName);
                // Only the Search connection carries a user in the fixture, so the schema owner
                // and its _PROD suffix are expected to come from it.
                Assert.Equal("TRACKIT80_PROD", values.SchemaOwnerDatabaseUser);
                Assert.Equal("_PROD", values.EnvironmentSuffix);
                Assert.Equal("English", values.LanguageName);
                Assert.Equal("TrackIt", values.ShareName);
                // The share path is a UNC path built from this machine's name and the share name.
                Assert.Equal(new DirectoryInfo(@"\\" + Environment.MachineName + @"\TrackIt").FullName, values.ShareDirectory.FullName);
                Assert.Equal(new Uri("http://oldhost/TrackItWeb/"), values.WebUrl);
                Assert.Equal("{7C3A1C1E-0B6F-4E55-9A0E-2C1D4B5A6F70}", values.ServerInstanceGuid);
                Assert.Equal(@"DOMAIN\admin", values.DomainAdminUserName);
                // The fixture quotes this password in the cfg file, and the quotes are not part of
                // the value read.
                Assert.Equal("ENC+PW==", values.DomainAdminEncryptedPassword);
                Assert.Equal(installation.PathOf("Reports"), values.ReportsDirectory.FullName);
                Assert.Equal(installation.PathOf("Profiles"), values.UserProfilesDirectory.FullName);
                Assert.Equal(installation.PathOf("Index"), values.SearchIndexDirectory.FullName);
                // The audit file gives the relative CopyLocation=Audit, which is expected to
                // resolve under the server folder.
                Assert.Equal(new DirectoryInfo(installation.PathOf(@"Track-It! Server\Audit")).FullName, values.AuditDataDirectory.FullName);
            }
        }

        [Fact]
        public void FindsAServerByItsLegacyVersionFileAndServiceConfig()
        {
            // An empty versions string leaves no entries, so the server has to be found through
            // versions.xml instead.
            using (Installation installation = Installation.Server(""))
            {
                installation.Write(@"Track-It! Server\Administration\versions.xml",
                    "<products><product name='Track-It! Server' version='8.0.0.1'/></products>");

                DeploymentValues values = DeploymentValues.Read(installation.Root);

                Assert.Equal("8.0.0.1", values.GetComponentVersionNumber(DeployableComponent.Server));
                Assert.Equal("TRACKIT9", values.DatabaseName);
            }
        }

        [Fact]
        public void ReadsAWebOnlyInstallationWithItsServerRootFromMasterCfg()
        {
            using (Installation server = Installation.Server())
            using (Installation web = new Installation())
            {
                web.Write("versions.txt", "Web=9.1.0.500");
                // TIDirectory points at the other fixture's server folder, which supplies the
                // legacy server root and the TrackItCfg file for this web install.
                web.Write(@"Web Add-On\Web\master.cfg", "[PATHS]\nTIDirectory=" + server.PathOf("Track-It! Server") + "\n");
                web.Write(Installation.AccountManagementConfig,
                    "<configuration><Security><AuthorizedUsers><AuthorizedUser name='IUSR_WEB'/></AuthorizedUsers></Security></configuration>");

                DeploymentValues values = DeploymentValues.Read(web.Root);

                Assert.False(values.IsLocallyDeployed(DeployableComponent.Server));
                // The anonymous web user is the authorized user named in the account management
                // config.
                Assert.Equal("IUSR_WEB", values.AnonymousWebUserName);
                Assert.Equal(server.PathOf("Track-It! Server"), values.LegacyServerRoot.FullName);
                Assert.Equal(new FileInfo(server.PathOf(Installation.TrackItCfg)).FullName, values.TrackItCfgFile.FullName);
            }
        }

        [Fact]
        public void UsesTheQuarizaPrefixedFilesWhereThePlainOnesAreMissing()
        {
            using (Installation installation = Installation.Server("Server=9.1.0.500\nWeb=9.1.0.500"))
            {
                DeploymentValues values = DeploymentValues.Read(installation.Root);
                Assert.False(values.IsLocallyDeployed(DeployableComponent.WebSurvey));

                // With the plain localization file gone, the reader must fall back to the prefixed
                // name; Refresh rereads the files into the same object.
                File.Delete(installation.PathOf(Installation.ConfigurationData + "TrackIt.Core.Localization.xml"));
                installation.Write(Installation.ConfigurationData + "Quariza.TrackIt.Core.Localization.xml", Installation.Ramp(
                    "<section name='SupportedLanguages'><defaultLanguage>French</defaultLanguage></section>"));
                // The mere presence of this prefixed file, whatever it holds, is expected to mark
                // WebSurvey as deployed.
                installation.Write(Installation.ConfigurationData + "Quariza.TrackIt.Application.AddIn.ProfessionalServices.WebSurveyAdminBusiness.xml", "<x/>");
                values.Refresh();

                Assert.Equal("French", values.LanguageName);
                Assert.Equal("9.1.0.500", values.GetComponentVersionNumber(DeployableComponent.WebSurvey));
            }
        }

        [Fact]
        public void AVersionsFileEntryThatNamesNoComponentThrows()
        {
            using (Installation installation = new Installation())
            {
                // Reporting names no deployable component, so the entry throws ArgumentException
                // rather than being skipped.
                installation.Write("versions.txt", "Reporting=9.1.0.500");

                Assert.Throws<ArgumentException>(() => DeploymentValues.Read(installation.Root));
            }
        }
    }
}
