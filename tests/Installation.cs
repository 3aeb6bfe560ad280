/*
 * Builds throwaway installation roots for the tests. Server() writes versions.txt and the
 * configuration files the reader expects. PathOf, Write and Read address files relative to the
 * root, so tests can add, change or inspect them. The root is a temporary directory created with
 * the instance and removed by Dispose, so each test wraps one in using.
 */
using System;
using System.IO;
using TrackIt.Utility.Common;

namespace TrackIt.Deployment.Common.Tests
{
    /// <summary>
    /// A temporary system root laid out as an installed server, with the files that
    /// DeploymentValuesReader reads; deleted on Dispose.
    /// </summary>
    public sealed class Installation : IDisposable
    {
        /// <summary>
        /// Relative paths joined to the root by PathOf; the trailing backslash lets a file name be
        /// appended directly.
        /// </summary>
        public const string ConfigurationData = @"Track-It! Services\ConfigurationData\";
        public const string TrackItCfg = @"Track-It! Server\trackit.cfg";
        public const string AccountManagementConfig = @"Web Add-On\Password Reset\Account Management Service\AccountManagementService.exe.config";
        /// <summary>
        /// Connection element names, in the order the writer tests pair them with their expected
        /// users.
        /// </summary>
        public static readonly string[] Connections = { "Reports", "Default", "System", "Search", "Configuration", "Barcode" };

        /// <summary>
        /// Created when the field initializes, so even a bare new Installation() has a root folder
        /// before any file is written.
        /// </summary>
        private readonly TemporaryDirectory _directory = TemporaryDirectory.Create();

        public DirectoryInfo Root
        {
            get { return _directory.Directory; }
        }

        /// <summary>
        /// The default records only the server; callers pass other text to record more components,
        /// or an empty string to record none.
        /// </summary>
        public static Installation Server(string versions = "Server=9.1.0.500")
        {
            Installation installation = new Installation();
            installation.Write("versions.txt", versions);
            string connections = "";
            foreach (string name in Connections)
            {
                // Only Search gets real values; the other connections have empty attributes, which
                // the writer tests expect to be filled from Search.
                connections += name == "Search"
                    ? "<Search server='DB01' database='TRACKIT9' user='TRACKIT80_PROD' password='ENC+DB=='/>"
                    : String.Format("<{0} server='' database='' user='' password=''/>", name);
            }
            installation.Write(ConfigurationData + "TrackIt.Core.DataAccess.xml", Ramp(
                "<section name='NHibernate'><driverClass>NHibernate.Driver.SqlClientDriver</driverClass></section>" +
                "<section name='DatabaseConnections'>" + connections + "</section>"));
            installation.Write(ConfigurationData + "TrackIt.Core.Localization.xml", Ramp(
                "<section name='SupportedLanguages'><defaultLanguage>English</defaultLanguage></section>"));
            installation.Write(ConfigurationData + "TrackIt.Core.Search.SERVICE.xml", Ramp(
                "<section name='General'><DatabaseIndexLocation>" + installation.PathOf("Index") + "</DatabaseIndexLocation></section>"));
            // The appSettings values give the reports and technician-preference folders, which the
            // reader reports as ReportsDirectory and UserProfilesDirectory.
            installation.Write(@"Track-It! Services\TIServiceManagement.exe.config",
                "<configuration><appSettings>" +
                "<add key='Reports:ReportsConfig:TrackIt.Core.Configuration.MultisourceConfigurationImpl.ReportsConfigurationSource' value='" + installation.PathOf("Reports") + "'/>" +
                "<add key='User:TechnicianPreferences:TrackIt.Core.Configuration.MultisourceConfigurationImpl.TechnicianPreferenceSource' value='" + installation.PathOf("Profiles") + "'/>" +
                "</appSettings></configuration>");
            // INI text with the share name, web URL, web server name and remote install values;
            // the password is quoted in the file.
            installation.Write(TrackItCfg,
                "[ServerLocation]\nShareName=TrackIt\n\n[WebAddOn]\nWebServerURL=http://oldhost/TrackItWeb/\nWebServerName=OLDHOST\n\n" +
                "[Config]\nRemoteID={7C3A1C1E-0B6F-4E55-9A0E-2C1D4B5A6F70}\nRemoteInstallName=DOMAIN\\admin\nRemoteInstallPass='ENC+PW=='\n");
            installation.Write(@"Track-It! Server\auditcfg.ini", "[Audit]\nCopyLocation=Audit\n");
            installation.Write(AccountManagementConfig,
                "<configuration><Security><AuthorizedUsers><AuthorizedUser name='IUSR_OLD'/></AuthorizedUsers></Security></configuration>");
            return installation;
        }

        /// <summary>
        /// Wraps section elements in the configuration and rampComponent elements the configuration
        /// data files use.
        /// </summary>
        public static string Ramp(string sections)
        {
            return "<configuration><rampComponent>" + sections + "</rampComponent></configuration>";
        }

        public string PathOf(string relativePath)
        {
            return Path.Combine(Root.FullName, relativePath);
        }

        public void Write(string relativePath, string content)
        {
            FileInfo file = new FileInfo(PathOf(relativePath));
            // Creates any missing parent folders so a nested path can be written in one call;
            // WriteAllText replaces an existing file.
            file.Directory.Create();
            File.WriteAllText(file.FullName, content);
        }

        public string Read(string relativePath)
        {
            return File.ReadAllText(PathOf(relativePath));
        }

        public void Dispose()
        {
            _directory.Dispose();
        }
    }
}
