/*
 * Tests for writing deployment values back to an installation. They record and remove a component
 * version, and rewrite configuration files after the system moves to a new root, host, share,
 * language and web address. They also point every data-access connection at a new database and
 * strip a service entry for development. Results are checked by reading the files back through a
 * fresh reader, INIWrapper or XmlUtility.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TrackIt.Utility.Common;
using Xunit;

namespace TrackIt.Deployment.Common.Tests
{
    public class DeploymentValuesWriterTests
    {
        /// <summary>
        /// Old install paths written into the sample Web.config, which UpdateConfiguration must
        /// replace with the current root and common files folder.
        /// </summary>
        private const string OldRoot = @"C:\Program Files\Track-It!";
        private const string OldCommonFiles = @"C:\Program Files\Common Files\DORVIMEX Software\Track-It! Shared";

        [Fact]
        public void RecordsAndRemovesAComponentVersion()
        {
            using (Installation installation = new Installation())
            {
                // Values made directly on an empty root with no files read; the writer creates
                // versions.txt when it first records a version.
                DeploymentValuesWriter writer = new DeploymentValuesWriter(new DeploymentValues(installation.Root));

                writer.UpdateComponentVersionNumber("9.1.0.500", DeployableComponent.ApprovalWorkFlow);
                Assert.Equal("9.1.0.500", DeploymentValues.Read(installation.Root).GetComponentVersionNumber(DeployableComponent.ApprovalWorkFlow));

                writer.RemoveFromLocallyDeployedComponents(DeployableComponent.ApprovalWorkFlow);
                Assert.False(DeploymentValues.Read(installation.Root).IsLocallyDeployed(DeployableComponent.ApprovalWorkFlow));

                // Removing a component once versions.txt is gone must not throw; the test passes
                // if this call returns.
                File.Delete(installation.PathOf("versions.txt"));
                writer.RemoveFromLocallyDeployedComponents(DeployableComponent.ApprovalWorkFlow);
            }
        }

        [Fact]
        public void UpdateConfigurationRewritesAMovedInstallation()
        {
            using (Installation installation = Installation.Server("Server=9.1.0.500\nWeb=9.1.0.500"))
            {
                string oldWebUrl = "http://oldhost/TrackItWeb/";
                // Holds the old host in an attribute and in an appSettings entry, plus the old
                // root, share UNC path, common files folder and web URL, all of which should be
                // replaced.
                installation.Write("Web.config",
                    "<configuration><client remotingHost='OLDHOST' />\n" +
                    "<add key='ConfigurationRemotingHost' value='OLDHOST'/>\n" +
                    "<path>" + OldRoot + @"\Track-It! Server</path><share>\\OLDHOST\OldShare</share>" + "\n" +
                    "<common>" + OldCommonFiles + "</common><url>" + oldWebUrl + "help</url></configuration>");
                DeploymentValues values = DeploymentValues.Read(installation.Root);
                values.ShareName = "NewShare";
                values.LanguageName = "French";
                values.AnonymousWebUserName = "IUSR_NEW";
                values.WebServerName = "NEWHOST";
                values.WebUrl = new Uri("http://newhost/TrackItWeb/");
                values.DomainAdminEncryptedPassword = "NEW+PW==";
                // The old values are the text to search for; the replacements come from the values
                // object and this machine.
                Dictionary<string, string> oldValues = new Dictionary<string, string>
                {
                    { "SystemRoot", OldRoot }, { "ShareName", "OldShare" }, { "ServerHostName", "OLDHOST" },
                    { "CommonFilesFolder", OldCommonFiles }, { "WebUrl", oldWebUrl }
                };
                FileInfo[] files = { new FileInfo(installation.PathOf("Web.config")) };

                new DeploymentValuesWriter(values).UpdateConfiguration(oldValues, files);

                string config = installation.Read("Web.config");
                // Host names become this machine's name, not WebServerName, and the rewritten XML
                // uses double quotes where the input had single ones.
                Assert.Contains(" remotingHost=\"" + Environment.MachineName + "\"", config);
                Assert.Contains("<add key=\"ConfigurationRemotingHost\" value=\"" + Environment.MachineName + "\"/>", config);
                Assert.Contains("<path>" + installation.Root.FullName + @"\Track-It! Server</path>", config);
                Assert.Contains(@"<share>\\" + Environment.MachineName + @"\NewShare</share>", config);
                Assert.Contains("<common>" + values.CommonFilesFolder.FullName + "</common>", config);
                // Only the old URL prefix is replaced, so the trailing help path is kept.
                Assert.Contains("<url>http://newhost/TrackItWeb/help</url>", config);
                Assert.Contains("<defaultLanguage>French</defaultLanguage>", installation.Read(Installation.ConfigurationData + "TrackIt.Core.Localization.xml"));
                Assert.Contains("name=\"IUSR_NEW\"", installation.Read(Installation.AccountManagementConfig));
                // The Default connection, empty in the fixture, is filled from Search's server,
                // database and password, with the app user plus the _PROD suffix.
                Assert.Contains("<Default server=\"DB01\" database=\"TRACKIT9\" user=\"TrackItApp_PROD\" password=\"ENC+DB==\" />",
                    installation.Read(Installation.ConfigurationData + "TrackIt.Core.DataAccess.xml"));
                INIWrapper trackItCfg = new INIWrapper(installation.PathOf(Installation.TrackItCfg));
                Assert.Equal("NEW+PW==", trackItCfg.GetINIValue("Config", "RemoteInstallPass"));
                // Written even though the fixture's cfg file had no ODBC section.
                Assert.Equal("SQL Server", trackItCfg.GetINIValue("ODBC", "DBTYPE"));
                // French is expected to become language id 2 in both the cfg file and the audit
                // file.
                Assert.Equal("2", trackItCfg.GetINIValue("International", "LANGID"));
                Assert.Equal("NewShare", trackItCfg.GetINIValue("ServerLocation", "ShareName"));
                Assert.Equal("NEWHOST", trackItCfg.GetINIValue("WebAddOn", "WebServerName"));
                Assert.Equal("2", new INIWrapper(installation.PathOf(@"Track-It! Server\auditcfg.ini")).GetINIValue("LANG_ID", "LANG_ID"));

                // Without an old WebUrl the web values are left alone.
                values.AnonymousWebUserName = "IUSR_OTHER";
                values.WebServerName = "OTHERHOST";
                oldValues.Remove("WebUrl");
                new DeploymentValuesWriter(values).UpdateConfiguration(oldValues, files);

                Assert.Contains("name=\"IUSR_NEW\"", installation.Read(Installation.AccountManagementConfig));
                Assert.Equal("NEWHOST", trackItCfg.GetINIValue("WebAddOn", "WebServerName"));
            }
        }

        [Fact]
        public void UpdateDataAccessConfigurationPointsEveryConnectionAtTheDatabase()
        {
            using (Installation installation = Installation.Server())
            {
                DeploymentValues values = DeploymentValues.Read(installation.Root);
                values.DatabaseServerName = "DB02";
                values.DatabaseName = "TRACKIT10";
                values.EncryptedSystemDatabasePassword = "NEW+DB==";

                new DeploymentValuesWriter(values).UpdateDataAccessConfiguration();

                FileInfo dataAccess = new FileInfo(installation.PathOf(Installation.ConfigurationData + "TrackIt.Core.DataAccess.xml"));
                // Expected users in the order of Installation.Connections; each is checked with
                // the _PROD suffix added.
                string[] users = { "TrackItRpt", "TrackItApp", "TrackItSecurity", "TrackIt80", "TrackItApp", "TrackItApp" };
                for (int i = 0; i < users.Length; i++)
                {
                    string node = "/configuration/rampComponent/section[@name='DatabaseConnections']/" + Installation.Connections[i];
                    Assert.Equal("DB02", XmlUtility.ReadAttribute(dataAccess, node + "/@server"));
                    Assert.Equal("TRACKIT10", XmlUtility.ReadAttribute(dataAccess, node + "/@database"));
                    Assert.Equal(users[i] + "_PROD", XmlUtility.ReadAttribute(dataAccess, node + "/@user"));
                    Assert.Equal("NEW+DB==", XmlUtility.ReadAttribute(dataAccess, node + "/@password"));
                }
                INIWrapper trackItCfg = new INIWrapper(installation.PathOf(Installation.TrackItCfg));
                Assert.Equal("DB02", trackItCfg.GetINIValue("ODBC", "SERVER"));
                Assert.Equal("TRACKIT10", trackItCfg.GetINIValue("ODBC", "DATABASE"));
                // The ODBC user stays the schema owner taken from Search and is not changed by the
                // new database settings.
                Assert.Equal("TRACKIT80_PROD", trackItCfg.GetINIValue("ODBC", "TRACKIT_USER"));
            }
        }

        [Fact]
        public void DevelopmentValuesRemoveThePlugInRequestMonitor()
        {
            using (Installation installation = new Installation())
            {
                string file = Installation.ConfigurationData + "TrackIt.Core.ServiceManagement.SERVICE.xml";
                installation.Write(file, Installation.Ramp("<section name='services'><PlugInRequestMonitor/><Other/></section>"));
                DeploymentValues values = new DeploymentValues(installation.Root);
                // Only the configuration data folder is set on these bare values, which is all
                // this step is expected to need.
                values.ConfigurationDataDirectory = new DirectoryInfo(installation.PathOf(Installation.ConfigurationData));

                new DeploymentValuesWriter(values).WriteDevelopmentEnvironmentValues();

                // PlugInRequestMonitor is removed and Other stays. The file is rewritten with
                // double quotes and a space before the self-closing slash, so the expected Ramp
                // text has its quotes swapped.
                Assert.Equal(Installation.Ramp("<section name='services'><Other /></section>").Replace('\'', '"'), installation.Read(file));
            }
        }
    }
}
