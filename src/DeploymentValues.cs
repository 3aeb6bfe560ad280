using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// The settings of an installed system found under one system root: which components are
    /// deployed there, where their files are, and the database, language and share they use.
    /// </summary>
    public class DeploymentValues
    {
        /// <summary>
        /// Together these name version 0.0.0.1, which stands for "not installed": it sorts before
        /// every release and differs from 0.0.0.0, which marks the current build.
        /// </summary>
        public const int NotInstalledMajorVersionNumber = 0;
        public const int NotInstalledMinorVersionNumber = 0;
        public const int NotInstalledRevision = 0;
        public const int NotInstalledBuildNumber = 1;
        public const string NotInstalledVersionNumber = "0.0.0.1";

        /// <summary>
        /// The one web version whose password reset files need their permissions repaired.
        /// </summary>
        public const string ThurstonVersionNumber = "8.5.0.0";

        private DirectoryInfo _systemRoot;
        private DeployableComponentCollection _locallyDeployedComponents = new DeployableComponentCollection();
        private IDictionary<DeployableComponent, string> _componentVersionNumbers = new Dictionary<DeployableComponent, string>();

        public DeploymentValues(DirectoryInfo systemRoot)
        {
            _systemRoot = systemRoot;
        }

        public DirectoryInfo SystemRoot
        {
            get { return _systemRoot; }
        }

        /// <summary>
        /// Reads the values of the system installed under systemRoot.
        /// </summary>
        public static DeploymentValues Read(DirectoryInfo systemRoot)
        {
            return new DeploymentValuesReader(systemRoot).Read();
        }

        /// <summary>
        /// Detects the deployed components again and reads their values anew.
        /// </summary>
        public void Refresh()
        {
            new DeploymentValuesReader(SystemRoot).Refresh(this);
        }

        #region Locally deployed components

        public FileInfo VersionsFile
        {
            get { return new FileInfo(Path.Combine(SystemRoot.FullName, "versions.txt")); }
        }

        public DeployableComponentCollection LocallyDeployedComponents
        {
            get { return _locallyDeployedComponents; }
        }

        public void AddLocallyDeployedComponent(DeployableComponent component, string versionNumber)
        {
            _locallyDeployedComponents.Add(component);
            _componentVersionNumbers[component] = versionNumber;
        }

        public void ClearLocallyDeployedComponents()
        {
            _locallyDeployedComponents.Clear();
            _componentVersionNumbers.Clear();
        }

        public bool IsLocallyDeployed(DeployableComponent component)
        {
            return _locallyDeployedComponents.Contains(component);
        }

        /// <summary>
        /// The version of a deployed component, or NotInstalledVersionNumber.
        /// </summary>
        public string GetComponentVersionNumber(DeployableComponent component)
        {
            string versionNumber;
            if (_componentVersionNumbers.TryGetValue(component, out versionNumber))
                return versionNumber;

            return NotInstalledVersionNumber;
        }

        #endregion

        #region Values

        public DirectoryInfo LegacyServerRoot { get; set; }
        public DirectoryInfo ServicesRoot { get; set; }
        public DirectoryInfo FileStorageDataDirectory { get; set; }
        public DirectoryInfo ConfigurationDataDirectory { get; set; }
        public DirectoryInfo CommonFilesFolder { get; set; }
        public DirectoryInfo ClientDataCacheDirectory { get; set; }
        public DirectoryInfo WebDataCacheDirectory { get; set; }
        public DirectoryInfo TrackItWebDataCacheDirectory { get; set; }
        public DirectoryInfo ShareDirectory { get; set; }
        public DirectoryInfo ClientSetupShareDirectory { get; set; }
        public DirectoryInfo ReportsDirectory { get; set; }
        public DirectoryInfo UserProfilesDirectory { get; set; }
        public DirectoryInfo AuditDataDirectory { get; set; }
        public DirectoryInfo SearchIndexDirectory { get; set; }

        public FileInfo TrackItCfgFile { get; set; }
        public FileInfo AuditCfgIniFile { get; set; }
        public FileInfo MasterCfgFile { get; set; }
        public FileInfo AccountManagementServiceExeConfigFile { get; set; }
        public FileInfo ServiceManagementExeConfigFile { get; set; }
        public FileInfo SearchServiceConfigFile { get; set; }
        public FileInfo DataAccessConfigurationFile { get; set; }
        public FileInfo LocalizationConfigurationFile { get; set; }
        public FileInfo TranslatFile { get; set; }
        public FileInfo LicenseFile { get; set; }
        public FileInfo LegacyServerVersionFile { get; set; }
        public FileInfo LegacyWebVersionFile { get; set; }
        public FileInfo DeploymentCatalogPackageFile { get; set; }

        public string ShareName { get; set; }
        public string ServerHostName { get; set; }
        public string WebServerName { get; set; }
        public string DomainAdminUserName { get; set; }
        public string DomainAdminEncryptedPassword { get; set; }
        public string ServerInstanceGuid { get; set; }
        public string AnonymousWebUserName { get; set; }
        public string ProviderDriver { get; set; }
        public string DatabaseServerName { get; set; }
        public string DatabaseName { get; set; }
        public string SchemaOwnerDatabaseUser { get; set; }
        public string EncryptedSystemDatabasePassword { get; set; }
        public string EnvironmentSuffix { get; set; }
        public string LanguageName { get; set; }

        public Uri WebUrl { get; set; }
        public Uri ClientSetupWebUrl { get; set; }
        public int Update946551 { get; set; }

        #endregion

        #region Derived values

        /// <summary>
        /// The database server and name, with the type that the provider driver stands for.
        /// </summary>
        public DatabaseInfo DatabaseInfo
        {
            get { return new DatabaseInfo(DatabaseServerName, DatabaseName, DeploymentValuesReader.DatabaseTypes[ProviderDriver]); }
        }

        /// <summary>
        /// The database type as trackit.cfg names it, e.g. "SQL Server".
        /// </summary>
        public string LegacyDatabaseType
        {
            get { return DeploymentValuesReader.LegacyDatabaseTypes[DatabaseInfo.DatabaseType]; }
        }

        /// <summary>
        /// The language's number as trackit.cfg names it, e.g. "1" for English.
        /// </summary>
        public string LanguageId
        {
            get { return DeploymentValuesReader.LanguageIds[LanguageName]; }
        }

        #endregion

        /// <summary>
        /// The encoding the file is saved in, from its byte-order mark; UTF-8 without one for a file
        /// that has none, so a rewritten file keeps its form.
        /// </summary>
        public static Encoding GetEncoding(FileInfo file)
        {
            using (StreamReader reader = new StreamReader(file.FullName, new UTF8Encoding(false), true))
            {
                reader.Peek();
                return reader.CurrentEncoding;
            }
        }
    }
}
