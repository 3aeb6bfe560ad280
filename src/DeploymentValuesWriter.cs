/*
 * Rewrites a deployment's configuration files so they match the settings held in one
 * DeploymentValues instance. UpdateConfiguration is the main path. It runs regex text replacement
 * over a caller-supplied list of files, then updates XML settings and the data-access connection
 * nodes. After that it writes legacy INI keys and finally refreshes the Mac audit package. The
 * valuesToReplace dictionary holds the old values to search for, and the matching new values
 * always come from _deploymentValues. Web-related changes happen only when a non-empty "WebUrl"
 * entry is present and the Web component is locally deployed. The class also keeps the versions
 * file, where each DeployableComponent name maps to a version string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// Each public method reads its target values from the single DeploymentValues passed to the
    /// constructor, so callers build one writer per deployment and call its methods on it.
    /// </summary>
    public class DeploymentValuesWriter
    {
        public DeploymentValuesWriter(DeploymentValues deploymentValues)
        {
            _deploymentValues = deploymentValues;
        }

        /// <summary>
        /// The order is text replacement over the given files, then XML and data-access settings,
        /// then INI keys, then the audit package. valuesToReplace must contain SystemRoot,
        /// ServerHostName, ShareName and CommonFilesFolder, because those are read through the
        /// indexer for every file. WebUrl is optional.
        /// </summary>
        public void UpdateConfiguration(IDictionary<string, string> valuesToReplace, ICollection<FileInfo> files)
        {
            SearchAndReplaceConfigurationSettings(valuesToReplace, files);
            UpdateXmlConfiguration(valuesToReplace);
            UpdateIniFileValues(valuesToReplace);
            // The same audit config INI path and share name feed both steps of the audit package
            // update.
            UpdateMacAuditPackage(_deploymentValues.AuditCfgIniFile.FullName, _deploymentValues.ShareName);
        }

        /// <summary>
        /// Each named connection node gets server, database, user and password attributes. The user
        /// is a base name plus EnvironmentSuffix; for example, a suffix of "Test" gives Reports the
        /// user "TrackItRptTest".
        /// </summary>
        public void UpdateDataAccessConfiguration()
        {
            UpdateDataAccessConnectionNode("Reports", "TrackItRpt" + _deploymentValues.EnvironmentSuffix);
            UpdateDataAccessConnectionNode("Default", "TrackItApp" + _deploymentValues.EnvironmentSuffix);
            UpdateDataAccessConnectionNode("System", "TrackItSecurity" + _deploymentValues.EnvironmentSuffix);
            UpdateDataAccessConnectionNode("Search", "TrackIt80" + _deploymentValues.EnvironmentSuffix);
            // Default, Configuration and Barcode all receive the same TrackItApp-based user.
            UpdateDataAccessConnectionNode("Configuration", "TrackItApp" + _deploymentValues.EnvironmentSuffix);
            UpdateDataAccessConnectionNode("Barcode", "TrackItApp" + _deploymentValues.EnvironmentSuffix);

            // The legacy trackit.cfg ODBC section gets the same server and database. Its
            // TRACKIT_USER uses the upper-case base, for example "TRACKIT80Test" when the suffix
            // is "Test".
            UpdateIniFileValue(Path.Combine(_deploymentValues.LegacyServerRoot.FullName, "trackit.cfg"), "ODBC", "SERVER", _deploymentValues.DatabaseServerName);
            UpdateIniFileValue(Path.Combine(_deploymentValues.LegacyServerRoot.FullName, "trackit.cfg"), "ODBC", "DATABASE", _deploymentValues.DatabaseName);
            UpdateIniFileValue(Path.Combine(_deploymentValues.LegacyServerRoot.FullName, "trackit.cfg"), "ODBC", "TRACKIT_USER", "TRACKIT80" + _deploymentValues.EnvironmentSuffix);
        }

        /// <summary>
        /// Removes the PlugInRequestMonitor element from the services section of the
        /// service-management config in the configuration data directory.
        /// </summary>
        public void WriteDevelopmentEnvironmentValues()
        {
            string serviceConfigFilePath = Path.Combine(_deploymentValues.ConfigurationDataDirectory.FullName, ServiceManagementRampConfigFile);

            XmlUtility.DeleteNode
            (
                new FileInfo(serviceConfigFilePath),
                "/configuration/rampComponent/section[@name='services']/PlugInRequestMonitor"
            );
        }

        #region Utility

        /// <summary>
        /// Reads the existing versions file, or starts with an empty map when the file is absent.
        /// It then sets the entry for the component and writes the whole map back. Because the key
        /// is the enum name, such as "Web", calling this again for the same component overwrites
        /// the earlier version instead of adding a second entry.
        /// </summary>
        public void UpdateComponentVersionNumber(string versionNumber, DeployableComponent component)
        {
            IDictionary<string, string> versions;

            if (File.Exists(_deploymentValues.VersionsFile.FullName))
            {
                versions = PropertiesFile.Read(_deploymentValues.VersionsFile);
            }
            else
            {
                versions = new Dictionary<string, string>();
            }

            versions[component.ToString()] = versionNumber;

            PropertiesFile.Write(_deploymentValues.VersionsFile, versions);
        }

        /// <summary>
        /// Removes component from the version file.  An error will not be thrown if the component or versions file
        /// does not exist.  A warning will be logged if the version file does not contain the component.
        /// </summary>
        public void RemoveFromLocallyDeployedComponents(DeployableComponent deployableComponent)
        {
            if (File.Exists(_deploymentValues.VersionsFile.FullName))
            {
                IDictionary<string, string> versions = PropertiesFile.Read(_deploymentValues.VersionsFile);

                if (versions.ContainsKey(deployableComponent.ToString()))
                {
                    versions.Remove(deployableComponent.ToString());
                    PropertiesFile.Write(_deploymentValues.VersionsFile, versions);
                }
                else
                {
                    Log.Warn("Component version not able to be removed from version file because the component version was not found in the file.");
                    Log.Warn(ValueUtility.GetValuesAsCSVString(deployableComponent, _deploymentValues.VersionsFile));
                }
            }
            else
            {
                // A missing versions file is only logged under the user-message category; nothing
                // is thrown, and no file is created.
                Log.Error(DeploymentConstants.UserMessageLoggingCategory, "Version file missing from location={0}", _deploymentValues.VersionsFile);
            } 
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Search and Replace values in the configuration files.
        /// </summary>
        private void SearchAndReplaceConfigurationSettings(IDictionary<string, string> valuesToReplace, ICollection<FileInfo> configurationFiles)
        {
            // Every file goes through the system root, share path, common files path and server
            // host replacements, in that order. The web URL is replaced only when web values
            // apply.
            foreach (FileInfo configurationFile in configurationFiles)
            {
                ReplaceSystemRoot(valuesToReplace, configurationFile);
                ReplaceSharePath(valuesToReplace, configurationFile);
                ReplaceCommonFilesPath(valuesToReplace, configurationFile);
                // Unlike the other replacements, this one takes no old value from the dictionary;
                // it finds the existing host settings by pattern.
                ReplaceServerHostName(configurationFile);

                if (ShouldUpdateWebValues(valuesToReplace))
                {
                    ReplaceWebUrl(valuesToReplace, configurationFile);
                }
            }
        }

        /// <summary>
        /// The first pattern matches whitespace, remotingHost, an equals sign and a quoted value,
        /// taking the shortest text up to the next quote of either kind. For example, "
        /// remotingHost='OLDHOST'" becomes " remotingHost=\"NEWHOST\"", so one space replaces the
        /// matched whitespace. The second pattern rewrites the whole ConfigurationRemotingHost add
        /// element with double quotes.
        /// </summary>
        private void ReplaceServerHostName(FileInfo configurationFile)
        {
            // The encoding is detected for each file and passed to the replacement, so the
            // rewritten file is saved in the same encoding it was read with.
            Encoding encoding = DeploymentValues.GetEncoding(configurationFile);

            //remotingHost
            StringUtility.Replace
            (
                configurationFile,
                new Regex(@"\sremotingHost\s*?=\s*?['""][\s\S]*?['""]"),
                string.Format(" remotingHost=\"{0}\"", _deploymentValues.ServerHostName),
                RegexOptions.Multiline | RegexOptions.IgnoreCase,
                encoding
            );

            //ConfigurationRemotingHost
            StringUtility.Replace
            (
                configurationFile,
                new Regex(@"<\s*?add\s*? key\s*?=\s*?['""]ConfigurationRemotingHost['""]\s*?value\s*?=\s*?['""][\s\S]*?['""]\s*?/\s*?>"),
                string.Format("<add key=\"ConfigurationRemotingHost\" value=\"{0}\"/>", _deploymentValues.ServerHostName),
                RegexOptions.Multiline | RegexOptions.IgnoreCase,
                encoding
            );
        }

        private void ReplaceCommonFilesPath(IDictionary<string, string> valuesToReplace, FileInfo configurationFile)
        {
            // The old folder is escaped so that backslashes and dots in the path match literally.
            // For example, "C:\Common" becomes the pattern "C:\\Common", and every
            // case-insensitive occurrence is replaced by the new folder's full name.
            string oldCommonFilesFolder = Regex.Escape(valuesToReplace["CommonFilesFolder"]);
            Encoding encoding = DeploymentValues.GetEncoding(configurationFile);

            StringUtility.Replace
            (
                configurationFile,
                new Regex(oldCommonFilesFolder),
                _deploymentValues.CommonFilesFolder.FullName,
                RegexOptions.Multiline | RegexOptions.IgnoreCase,
                encoding
            );
        }

        private void ReplaceWebUrl(IDictionary<string, string> valuesToReplace, FileInfo configurationFile)
        {
            // Only called after ShouldUpdateWebValues has confirmed that "WebUrl" is present and
            // non-empty. The old URL is escaped, so characters such as "." and "?" match
            // literally.
            string oldWebUrl = Regex.Escape(valuesToReplace["WebUrl"]);
            Encoding encoding = DeploymentValues.GetEncoding(configurationFile);

            if (ValueUtility.IsNotEmptyOrNullString(oldWebUrl))
            {
                StringUtility.Replace(
                    configurationFile,
                    new Regex(oldWebUrl),
                    _deploymentValues.WebUrl.ToString(),
                    RegexOptions.Multiline | RegexOptions.IgnoreCase,
                    encoding);
            }
        }


        private void ReplaceSharePath(IDictionary<string, string> valuesToReplace, FileInfo configurationFile)
        {
            // The old share path is built as host, then a backslash, then share, before escaping.
            // For example, OLDHOST and TrackIt give the literal "OLDHOST\TrackIt", which is
            // replaced with the new host and share joined the same way.
            string oldShareName = valuesToReplace["ServerHostName"] + "\\" + valuesToReplace["ShareName"];
            oldShareName = Regex.Escape(oldShareName);
            string newShareName = _deploymentValues.ServerHostName + "\\" + _deploymentValues.ShareName;
            Encoding encoding = DeploymentValues.GetEncoding(configurationFile);

            StringUtility.Replace(
                configurationFile,
                new Regex(oldShareName),
                newShareName,
                RegexOptions.Multiline | RegexOptions.IgnoreCase,
                encoding);
        }

        private void ReplaceSystemRoot(IDictionary<string, string> valuesToReplace, FileInfo configurationFile)
        {
            // Every case-insensitive occurrence of the escaped old system root is replaced with
            // the new SystemRoot full path.
            string oldSystemRoot = Regex.Escape(valuesToReplace["SystemRoot"]);
            Encoding encoding = DeploymentValues.GetEncoding(configurationFile);

            StringUtility.Replace
            (
                configurationFile,
                new Regex(oldSystemRoot),
                _deploymentValues.SystemRoot.FullName,
                RegexOptions.Multiline | RegexOptions.IgnoreCase,
                encoding
            );
        }

        /// <summary>
        /// The default language in the localization XML is set on every call. The
        /// account-management AuthorizedUser attribute is changed only when web values apply.
        /// </summary>
        private void UpdateXmlConfiguration(IDictionary<string, string> valuesToReplace)
        {
            XmlUtility.UpdateElementText
            (
                new FileInfo(Path.Combine(_deploymentValues.ConfigurationDataDirectory.FullName, "TrackIt.Core.Localization.xml")),
                "/configuration/rampComponent/section[@name='SupportedLanguages']/defaultLanguage",
                _deploymentValues.LanguageName
            );

            if (ShouldUpdateWebValues(valuesToReplace))
            {
                // The path is relative to the new SystemRoot, so the replacement steps are
                // expected to have run already.
                FileInfo accountManagementServiceConfigFile = new FileInfo(Path.Combine(_deploymentValues.SystemRoot.FullName, @"Web Add-On\Password Reset\Account Management Service\AccountManagementService.exe.config"));

                try
                {
                    XmlUtility.UpdateAttribute
                        (
                        accountManagementServiceConfigFile,
                        "/configuration/Security/AuthorizedUsers/AuthorizedUser/@name",
                        _deploymentValues.AnonymousWebUserName
                        );
                }
                catch (Exception ex)
                {
                    // A failure here is logged as a warning asking for a manual update, and the
                    // remaining configuration steps still run.
                    Log.Warn(DeploymentConstants.UserMessageLoggingCategory, ex, "The AuthorizedUser value in {0} could not be updated. Please update this value to be the anonymous web user.", accountManagementServiceConfigFile);
                }
            }

            // UpdateConfiguration therefore also refreshes every data-access connection node and
            // the trackit.cfg ODBC values.
            UpdateDataAccessConfiguration();
        }

        private void UpdateIniFileValues(IDictionary<string, string> valuesToReplace)
        {
            // In auditcfg.ini, both the section and the key are named LANG_ID.
            UpdateIniFileValue(Path.Combine(_deploymentValues.LegacyServerRoot.FullName, "auditcfg.ini"), "LANG_ID", "LANG_ID", _deploymentValues.LanguageId);
            UpdateIniFileValue(Path.Combine(_deploymentValues.LegacyServerRoot.FullName, "trackit.cfg"), "Config", "RemoteID", _deploymentValues.ServerInstanceGuid);
            UpdateIniFileValue(Path.Combine(_deploymentValues.LegacyServerRoot.FullName, "trackit.cfg"), "Config", "RemoteInstallName", _deploymentValues.DomainAdminUserName);
            // The encrypted password is written wrapped in single quotes.
            UpdateIniFileValue(Path.Combine(_deploymentValues.LegacyServerRoot.FullName, "trackit.cfg"), "Config", "RemoteInstallPass", string.Format("'{0}'", _deploymentValues.DomainAdminEncryptedPassword));
            UpdateIniFileValue(Path.Combine(_deploymentValues.LegacyServerRoot.FullName, "trackit.cfg"), "ODBC", "DBTYPE", _deploymentValues.LegacyDatabaseType);
            UpdateIniFileValue(Path.Combine(_deploymentValues.LegacyServerRoot.FullName, "trackit.cfg"), "International", "LANGID", _deploymentValues.LanguageId);
            UpdateIniFileValue(Path.Combine(_deploymentValues.LegacyServerRoot.FullName, "trackit.cfg"), "ServerLocation", "ShareName", _deploymentValues.ShareName);

            if (ShouldUpdateWebValues(valuesToReplace))
            {
                // WebServerName in trackit.cfg is written only when web values apply.
                UpdateIniFileValue(Path.Combine(_deploymentValues.LegacyServerRoot.FullName, "trackit.cfg"), "WebAddOn", "WebServerName", _deploymentValues.WebServerName);
            }
        }

        private void UpdateDataAccessConnectionNode(string connectionName, string connectionUser)
        {
            // Update the Server, Database, and database user name node attributes and the encrypted password
            XmlUtility.UpdateAttribute(
                _deploymentValues.DataAccessConfigurationFile,
                "/configuration/rampComponent/section[@name='DatabaseConnections']/" + connectionName + "/@server",
                _deploymentValues.DatabaseServerName);

            XmlUtility.UpdateAttribute(
                _deploymentValues.DataAccessConfigurationFile,
                "/configuration/rampComponent/section[@name='DatabaseConnections']/" + connectionName + "/@database",
                _deploymentValues.DatabaseInfo.DatabaseName);

            XmlUtility.UpdateAttribute(
                _deploymentValues.DataAccessConfigurationFile,
                "/configuration/rampComponent/section[@name='DatabaseConnections']/" + connectionName + "/@user",
                connectionUser);

            XmlUtility.UpdateAttribute(
                _deploymentValues.DataAccessConfigurationFile,
                "/configuration/rampComponent/section[@name='DatabaseConnections']/" + connectionName + "/@password",
                _deploymentValues.EncryptedSystemDatabasePassword);
        }

        /// <summary>
        /// A new wrapper is created for each key. Nothing is caught here, so any exception from the
        /// write ends the caller's remaining INI updates.
        /// </summary>
        private void UpdateIniFileValue(string inifileName, string sectionName, string keyName, string newValue)
        {
            INIWrapper iniFile = new INIWrapper(inifileName);
            iniFile.WriteINIValueWithException(sectionName, keyName, newValue);
        }

        /// <summary>
        /// Initial server URLs are populated before the package is generated; both calls receive
        /// the same INI file and share name.
        /// </summary>
        private void UpdateMacAuditPackage(string auditCfgIniFileName, string shareName)
        {
            DeploymentConstants.ITMAPopulateInitialServerURLs(auditCfgIniFileName, shareName);
            DeploymentConstants.ITMAGenerateInitialMacAuditPackage(auditCfgIniFileName, shareName);
        }

        /// <summary>
        /// Should the web be updated with new configuration values
        /// </summary>
        private bool ShouldUpdateWebValues(IDictionary<string, string> valuesToReplace)
        {
            // ContainsKey is checked first, and && stops at the first false condition, so the
            // indexer is never reached for a missing key. All three conditions must hold: the key
            // exists, its value is non-empty, and Web is locally deployed.
            bool update = valuesToReplace.ContainsKey("WebUrl") && 
                            ValueUtility.IsNotEmptyOrNullString(valuesToReplace["WebUrl"]) && 
                            _deploymentValues.IsLocallyDeployed(DeployableComponent.Web);

            return update;
        }

        #endregion
        /// <summary>
        /// This file name is combined with ConfigurationDataDirectory in
        /// WriteDevelopmentEnvironmentValues.
        /// </summary>
        private const string ServiceManagementRampConfigFile = "TrackIt.Core.ServiceManagement.SERVICE.xml";

        /// <summary>
        /// Set only in the constructor; it is the source of every new value this class writes.
        /// </summary>
        private DeploymentValues _deploymentValues;
    }
}
