/*
 * Builds a DeploymentValues snapshot of an installation rooted at a given directory by probing
 * files on disk. Refresh runs in a fixed order: it detects which components are installed, then
 * sets default file and folder paths for each detected component, then reads settings from those
 * files. The installed components are found from a versions properties file, with legacy version
 * files plus config files as a fallback. XML configs are read through XmlUtility or XmlDocument
 * and INI-style cfg files through INIWrapper, and later read steps depend on paths set earlier.
 * Static lookup maps for database and language names are filled once and shared by every instance.
 */
namespace TrackIt.Deployment.Common
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Xml;
	using TrackIt.Utility.Common;
	using TrackIt.Utility.Common.Logging;
	using Microsoft.Win32;

	internal class DeploymentValuesReader
	{
		#region Derived values maps

		/// <summary>
		/// Shared lookup tables filled once by the static constructor; they are public and mutable,
		/// so any change made through them is seen by every caller for the life of the process.
		/// </summary>
		public static IDictionary<TargetDBMS, string> ProviderDialects = new Dictionary<TargetDBMS, string>();
		public static IDictionary<TargetDBMS, string> ProviderDrivers = new Dictionary<TargetDBMS, string>();
		public static IDictionary<TargetDBMS, string> LegacyDatabaseTypes = new Dictionary<TargetDBMS, string>();
		public static IDictionary<string, string> LanguageIds = new Dictionary<string, string>();
		public static IDictionary<string, string> TwoLetterISOLanguages = new Dictionary<string, string>();
		public static IDictionary<string, string> SystemCultures = new Dictionary<string, string>();
		/// <summary>
		/// Keyed by driver class name, the same form ReadDataAccessValues stores in ProviderDriver,
		/// so it maps a read driver back to a TargetDBMS value; it is the reverse of
		/// ProviderDrivers.
		/// </summary>
		public static IDictionary<string, TargetDBMS> DatabaseTypes = new Dictionary<string, TargetDBMS>();

		#endregion

		#region Relative Paths

		/// <summary>
		/// Each prefix ends with a separator because it is concatenated with a file name rather
		/// than passed to Path.Combine; the Administration prefix is joined under LegacyServerRoot,
		/// the other two under SystemRoot.
		/// </summary>
		private static readonly string AccountManagementServiceRelativeFolderName = @"Web Add-On\\" + @"Password Reset\\" + @"Account Management Service\\";
		private static readonly string AdministrationDirectoryRelativeFolderName = @"Administration" + Path.DirectorySeparatorChar;
		private static readonly string WebRelativeFolderName = @"Web Add-On" + Path.DirectorySeparatorChar  + "Web" + Path.DirectorySeparatorChar;

		#endregion

		#region Fields

		private DirectoryInfo _systemRoot;
		/// <summary>
		/// The reader's only instance state; Read hands it to each new DeploymentValues, and the
		/// rest of the class works through the DeploymentValues argument instead.
		/// </summary>
		private DirectoryInfo SystemRoot
		{
			get { return _systemRoot; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Runs once before the first use of the class, so the maps are populated exactly once; a
		/// second call to InitializeDerivedValueMaps would make Dictionary.Add throw
		/// ArgumentException on the duplicate keys.
		/// </summary>
		static DeploymentValuesReader()
		{
			InitializeDerivedValueMaps();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DeploymentValuesReader"/> class.
		/// </summary>
		/// <param name="systemRoot">The system root.</param>
		internal DeploymentValuesReader(DirectoryInfo systemRoot)
		{
			_systemRoot = systemRoot;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates a fresh DeploymentValues for SystemRoot and fills it through Refresh; callers
		/// holding an existing instance can call Refresh directly to re-detect and re-read.
		/// </summary>
		public DeploymentValues Read()
		{
			DeploymentValues deploymentValues = new DeploymentValues(this.SystemRoot);
			this.Refresh(deploymentValues);

			return deploymentValues;
		}

		/// <summary>
		/// The order is required: detection decides which defaults are set, and the defaults supply
		/// the file paths that every Read method opens. Server values are read before web values,
		/// so the web steps only fill LegacyServerRoot and TrackItCfgFile when the server is
		/// absent.
		/// </summary>
		public void Refresh(DeploymentValues deploymentValues)
		{
			this.DetectLocallyDeployedComponents(deploymentValues);
			this.SetDefaultValues(deploymentValues);

			if (deploymentValues.IsLocallyDeployed(DeployableComponent.Server))
			{
				this.ReadServerValues(deploymentValues);
			}

			if (deploymentValues.IsLocallyDeployed(DeployableComponent.Web))
			{
				this.ReadWebValues(deploymentValues);
			}			
		}

		private void DetectLocallyDeployedComponents(DeploymentValues deploymentValues)
		{
			// Get versions from file as they should be the most accurate for Server and ESP (assuming they were installed with this msi and not the installer)
			deploymentValues.ClearLocallyDeployedComponents();
			// When the versions file is absent, nothing is added here and only the legacy probes
			// below can mark components as deployed.
			if (File.Exists(deploymentValues.VersionsFile.FullName))
			{
				IDictionary<string, string> versionDictionary = PropertiesFile.Read(deploymentValues.VersionsFile);
				foreach (KeyValuePair<string, string> versionNumberEntry in versionDictionary)
				{
					// Entries whose value equals NotInstalledVersionNumber are skipped, so a
					// component listed with that marker counts as absent and can still be picked
					// up by a legacy probe.
					if (versionNumberEntry.Value != DeploymentValues.NotInstalledVersionNumber)
					{
						// Keys must match DeployableComponent member names exactly; Enum.Parse is
						// case-sensitive here and throws ArgumentException on an unknown key,
						// which aborts the whole detection.
						DeployableComponent component = (DeployableComponent)Enum.Parse(typeof(DeployableComponent), versionNumberEntry.Key);
						deploymentValues.AddLocallyDeployedComponent(component, versionNumberEntry.Value);
						Log.Info("Detected installed component: {0}, version: {1}", component, versionNumberEntry.Value);
					}
				}
			}

			// If we are missing a version number from the versions file, try to read previous version
			if (!deploymentValues.IsLocallyDeployed(DeployableComponent.Server))
			{
				// The legacy server counts as installed only if both checks pass: versions.xml
				// yields a version other than NotInstalledVersionNumber, and the services
				// exe.config file exists.
				FileInfo legacyServerVersionFile = new FileInfo(Path.Combine(deploymentValues.SystemRoot.FullName, "Track-It! Server" + Path.DirectorySeparatorChar + "Administration" + Path.DirectorySeparatorChar + "versions.xml"));
				string legacyServerVersionNumber = this.GetLegacyServerVersionNumber(legacyServerVersionFile);
				string legacyServerConfigFile = Path.Combine(deploymentValues.SystemRoot.FullName, "Track-It! Services\\TIServiceManagement.exe.config");
				if (legacyServerVersionNumber != DeploymentValues.NotInstalledVersionNumber && File.Exists(legacyServerConfigFile))
				{
					deploymentValues.AddLocallyDeployedComponent(DeployableComponent.Server, legacyServerVersionNumber);
					Log.Info("Detected installed legacy component: {0}, version: {1}", DeployableComponent.Server, legacyServerVersionNumber);
				}
			}

			if (!deploymentValues.IsLocallyDeployed(DeployableComponent.Web))
			{
				// Same two-part test for the legacy web install: a version read from the
				// tiwversion.log XML and the presence of the password reset administration config.
				FileInfo legacyWebVersionFile = new FileInfo(Path.Combine(deploymentValues.SystemRoot.FullName, "Web Add-On\\web\\tiwversion.log"));
				string legacyWebVersionNumber = this.GetLegacyWebVersionNumber(legacyWebVersionFile);
				string legacyWebConfigFile = Path.Combine(deploymentValues.SystemRoot.FullName, "Web Add-On\\Password Reset\\Administrator\\PasswordResetAdministration.exe.config");
				if (legacyWebVersionNumber != DeploymentValues.NotInstalledVersionNumber && File.Exists(legacyWebConfigFile))
				{
					deploymentValues.AddLocallyDeployedComponent(DeployableComponent.Web, legacyWebVersionNumber);
					Log.Info("Detected installed legacy component: {0}, version: {1}", DeployableComponent.Web, legacyWebVersionNumber);
				}
			}

			if (!deploymentValues.IsLocallyDeployed(DeployableComponent.WebSurvey))
			{
				// WebSurvey has no version of its own and borrows Web's version number. This check
				// runs after Web detection so that a legacy Web version is already recorded;
				// detection also needs the add-in config file under either its plain or prefixed
				// name.
				String componentVersion = deploymentValues.GetComponentVersionNumber(DeployableComponent.Web);
				String configPath = Path.Combine(deploymentValues.SystemRoot.FullName, "Track-It! Services\\ConfigurationData\\TrackIt.Application.AddIn.ProfessionalServices.WebSurveyAdminBusiness.xml");
				// Files may carry a "Quariza." prefix, so the unprefixed name is tried first and
				// the prefixed name is the fallback.
				if(!File.Exists(configPath))
				{
					configPath = Path.Combine(deploymentValues.SystemRoot.FullName, "Track-It! Services\\ConfigurationData\\Quariza.TrackIt.Application.AddIn.ProfessionalServices.WebSurveyAdminBusiness.xml");
				}
				if (componentVersion != DeploymentValues.NotInstalledVersionNumber && File.Exists(configPath))
				{
					deploymentValues.AddLocallyDeployedComponent(DeployableComponent.WebSurvey, componentVersion);
					Log.Info("Detected installed legacy component: {0}, version: {1}", DeployableComponent.WebSurvey, componentVersion);
				}
			}	

			if (!deploymentValues.IsLocallyDeployed(DeployableComponent.ApprovalWorkFlow))
			{
				// Mirrors the WebSurvey check: the Web version is borrowed and the add-in config
				// is looked up under its plain name, then its prefixed name.
				String componentVersion = deploymentValues.GetComponentVersionNumber(DeployableComponent.Web);
				String configPath = Path.Combine(deploymentValues.SystemRoot.FullName, "Track-It! Services\\ConfigurationData\\TrackIt.Application.AddIn.ProfessionalServices.ApprovalWorkFlowBusiness.xml");
				if(!File.Exists(configPath))
				{
					configPath = Path.Combine(deploymentValues.SystemRoot.FullName, "Track-It! Services\\ConfigurationData\\Quariza.TrackIt.Application.AddIn.ProfessionalServices.ApprovalWorkFlowBusiness.xml");
				}
				if (componentVersion != DeploymentValues.NotInstalledVersionNumber && File.Exists(configPath))
				{
					deploymentValues.AddLocallyDeployedComponent(DeployableComponent.ApprovalWorkFlow, componentVersion);
					Log.Info("Detected installed legacy component: {0}, version: {1}", DeployableComponent.ApprovalWorkFlow, componentVersion);
				}
			}

			// Logs the final set, including components found through the versions file and through
			// the legacy probes.
			Log.Info("Locally deployed components:");
			foreach (DeployableComponent component in deploymentValues.LocallyDeployedComponents)
			{
				Log.Info("    {0} {1}", component, deploymentValues.GetComponentVersionNumber(component));
			}
		}

		/// <summary>
		/// Steps run in this order because ReadShareName builds a UNC path from the ServerHostName
		/// set just before it. Every step opens a file path set by SetDefaultServerValues, and
		/// Refresh only calls this when Server was detected, which is when those paths are set.
		/// </summary>
		private void ReadServerValues(DeploymentValues deploymentValues)
		{
			this.ReadDataAccessValues(deploymentValues);
			this.ReadLanguageValue(deploymentValues);
			this.ReadSearchIndexDirectory(deploymentValues);
			this.ReadAuditDirectory(deploymentValues);
			this.ReadUserProfilesDirectory(deploymentValues);
			this.ReadReportsDirectory(deploymentValues);
			this.ReadServerHostName(deploymentValues);
			this.ReadShareName(deploymentValues);
			this.ReadWebUrls(deploymentValues);
			this.ReadServerInstanceGuid(deploymentValues);
			this.ReadWebServerName(deploymentValues);
			this.ReadDomainAdminCredentials(deploymentValues);
			this.ReadCacheDataDirectories(deploymentValues);
			this.ReadUpdate946551(deploymentValues);
		}
	   
		private void ReadUpdate946551(DeploymentValues deploymentValues)
		{
			// Example: an Updates/Update946551 value of "3" stores 3, and an empty or missing
			// value stores 0; a non-numeric value makes Int32.Parse throw FormatException.
			INIWrapper trackItCfgIniWrapper = new INIWrapper(deploymentValues.TrackItCfgFile.FullName);
            
			string update946551 = trackItCfgIniWrapper.GetINIValue("Updates", "Update946551");
			if (ValueUtility.IsNotEmptyOrNullString(update946551))
			{
				deploymentValues.Update946551 = Int32.Parse(update946551);
			}
			else
			{
				deploymentValues.Update946551 = 0;
			}
		}

		/// <summary>
		/// Each cache directory is replaced only when its INI value is non-empty; otherwise the
		/// property keeps whatever value it already had.
		/// </summary>
		private void ReadCacheDataDirectories(DeploymentValues deploymentValues)
		{
			INIWrapper trackItCfgIniWrapper = new INIWrapper(deploymentValues.TrackItCfgFile.FullName);
            
			string clientDataCacheDirectory = trackItCfgIniWrapper.GetINIValue("ApplicationConfiguration", "ClientDataCacheDirectory");
			if (ValueUtility.IsNotEmptyOrNullString(clientDataCacheDirectory))
			{
				deploymentValues.ClientDataCacheDirectory = new DirectoryInfo(clientDataCacheDirectory);
			}

			string webDataCacheDirectory = trackItCfgIniWrapper.GetINIValue("ApplicationConfiguration", "WebDataCacheDirectory");
			if (ValueUtility.IsNotEmptyOrNullString(webDataCacheDirectory))
			{
				deploymentValues.WebDataCacheDirectory = new DirectoryInfo(webDataCacheDirectory);
			}

			string trackItWebDataCacheDirectory = trackItCfgIniWrapper.GetINIValue("ApplicationConfiguration", "TrackItWebDataCacheDirectory");
			if (ValueUtility.IsNotEmptyOrNullString(trackItWebDataCacheDirectory))
			{
				deploymentValues.TrackItWebDataCacheDirectory = new DirectoryInfo(trackItWebDataCacheDirectory);
			}
		}

		/// <summary>
		/// ReadLegacyServerRootDirectory must run before ReadTrackItCfgFile, which builds its path
		/// from the LegacyServerRoot set there when the server is not local.
		/// </summary>
		private void ReadWebValues(DeploymentValues deploymentValues)
		{
			this.ReadAnonymousWebUserName(deploymentValues);
			this.ReadLegacyServerRootDirectory(deploymentValues);
			this.ReadTrackItCfgFile(deploymentValues);
		}

		private string GetLegacyServerVersionNumber(FileInfo legacyVersionFile)
		{
			string legacyServerVersionNumber = DeploymentValues.NotInstalledVersionNumber;
			// A missing file yields NotInstalledVersionNumber, which the caller treats as not
			// installed.
			if (File.Exists(legacyVersionFile.FullName))
			{
				legacyServerVersionNumber = XmlUtility.ReadAttribute(legacyVersionFile, "/products/product[@name='Track-It! Server']/@version");
			}

			return legacyServerVersionNumber;
		}

		private string GetLegacyWebVersionNumber(FileInfo legacyVersionFile)
		{
			string legacyWebVersionNumber = DeploymentValues.NotInstalledVersionNumber;
			if (File.Exists(legacyVersionFile.FullName))
			{
				legacyWebVersionNumber = XmlUtility.ReadAttribute(legacyVersionFile, "/tiw/install/@VERSION");
			}

			return legacyWebVersionNumber;
		}
		
		private void ReadWebServerName(DeploymentValues deploymentValues)
		{
			// The name is stored only when the WebAddOn entry is non-empty, so an earlier value
			// survives a blank entry.
			INIWrapper trackItCfgIniWrapper = new INIWrapper(deploymentValues.TrackItCfgFile.FullName);
            
			string webServerName = trackItCfgIniWrapper.GetINIValue("WebAddOn", "WebServerName");
			if (ValueUtility.IsNotEmptyOrNullString(webServerName))
			{
				deploymentValues.WebServerName = webServerName;
			}
		}

		private void ReadDomainAdminCredentials(DeploymentValues deploymentValues)
		{
			INIWrapper trackItCfgIniWrapper = new INIWrapper(deploymentValues.TrackItCfgFile.FullName);

			// these values do not get set in the registry, but they should get set in this case
			deploymentValues.DomainAdminUserName = trackItCfgIniWrapper.GetINIValue("Config", "RemoteInstallName");
			deploymentValues.DomainAdminEncryptedPassword = trackItCfgIniWrapper.GetINIValue("Config", "RemoteInstallPass");
		}

		private void ReadServerInstanceGuid(DeploymentValues deploymentValues)
		{
			INIWrapper trackItCfgIniWrapper = new INIWrapper(deploymentValues.TrackItCfgFile.FullName);
			deploymentValues.ServerInstanceGuid = trackItCfgIniWrapper.GetINIValue("Config", "RemoteID");
		}

		private void ReadAnonymousWebUserName(DeploymentValues deploymentValues)
		{
			FileInfo file = deploymentValues.AccountManagementServiceExeConfigFile;
			try
			{
				// If the first read throws, the error is logged,
				// PasswordResetPermissionsHelper.Repair runs against SystemRoot and the read is
				// tried once more. A second failure is only logged, and AnonymousWebUserName is
				// left unchanged.
				deploymentValues.AnonymousWebUserName = XmlUtility.ReadAttribute(file, "/configuration/Security/AuthorizedUsers/AuthorizedUser/@name");
			}
			catch (Exception e)
			{
				// fix up the permissions and try again
				try
				{
					Log.Error(e, "A problem occured reading the AnonymousWebUserName.");
					PasswordResetPermissionsHelper.Repair(deploymentValues.SystemRoot);
					deploymentValues.AnonymousWebUserName = XmlUtility.ReadAttribute(file, "/configuration/Security/AuthorizedUsers/AuthorizedUser/@name");
				}
				catch (Exception exception)
				{
					Log.Error(exception, "A problem occured while reattempting to read the anonymous web user name. Continuing without setting value.");
				}
			}
		}

		private void ReadLegacyServerRootDirectory(DeploymentValues deploymentValues)
		{
			// When the server is local, LegacyServerRoot was already set to the server folder
			// under SystemRoot by SetDefaultServerValues. Only a web-only install takes the root
			// from TIDirectory in the PATHS section of master.cfg.
			if (!deploymentValues.LocallyDeployedComponents.Contains(DeployableComponent.Server))
			{
				INIWrapper masterIniWrapper = new INIWrapper(deploymentValues.MasterCfgFile.FullName);
				string legacyServerRootString = masterIniWrapper.GetINIValue("PATHS", "TIDirectory");
				deploymentValues.LegacyServerRoot = new DirectoryInfo(legacyServerRootString);
			}
		}

		private void ReadTrackItCfgFile(DeploymentValues deploymentValues)
		{
			if (!deploymentValues.LocallyDeployedComponents.Contains(DeployableComponent.Server))
			{
				// For web-only installs, trackit.cfg is located under the root taken from
				// master.cfg; when the server is local, the path set by SetDefaultServerValues is
				// kept.
				deploymentValues.TrackItCfgFile = new FileInfo(Path.Combine(deploymentValues.LegacyServerRoot.FullName, "trackit.cfg"));
			}
		}

		private void ReadWebUrls(DeploymentValues deploymentValues)
		{
			INIWrapper trackItCfgIniWrapper = new INIWrapper(deploymentValues.TrackItCfgFile.FullName);
            
			string webUrl = trackItCfgIniWrapper.GetINIValue("WebAddOn", "WebServerURL");
			if (ValueUtility.IsNotEmptyOrNullString(webUrl))
			{
				// The Uri(string) constructor needs an absolute URI, so a relative or malformed
				// entry throws UriFormatException; an empty entry leaves the property unchanged.
				deploymentValues.WebUrl = new Uri(webUrl);
			}

			string clientSetupWebUrl = trackItCfgIniWrapper.GetINIValue("ApplicationConfiguration", "WebInstallURLPath");
			if (ValueUtility.IsNotEmptyOrNullString(clientSetupWebUrl))
			{
				deploymentValues.ClientSetupWebUrl = new Uri(clientSetupWebUrl);
			}
		}

		private void ReadShareName(DeploymentValues deploymentValues)
		{
			INIWrapper trackItCfgIniWrapper = new INIWrapper(deploymentValues.TrackItCfgFile.FullName);
			deploymentValues.ShareName = trackItCfgIniWrapper.GetINIValue("ServerLocation", "ShareName");
			// Example: host "HOST" and share "Share" give \\HOST\Share. This depends on
			// ReadServerHostName having run first, and an empty ShareName still produces a path
			// ending in a separator.
			deploymentValues.ShareDirectory = new DirectoryInfo(@"\\" + deploymentValues.ServerHostName + @"\" + deploymentValues.ShareName);

			string clientSetupRoot = trackItCfgIniWrapper.GetINIValue("ApplicationConfiguration", "ShareInstallPath");

			// The client setup share is taken from the INI value, not derived from the share name,
			// and is set only when the value is non-empty.
			if (ValueUtility.IsNotEmptyOrNullString(clientSetupRoot))
			{
				deploymentValues.ClientSetupShareDirectory = new DirectoryInfo(clientSetupRoot);
			}
		}

		private void ReadServerHostName(DeploymentValues deploymentValues)
		{
			// we are assuming that our server hostname is our local hostname
			deploymentValues.ServerHostName = Environment.MachineName;
		}

		private void ReadReportsDirectory(DeploymentValues deploymentValues)
		{
			string reportsDirectoryXPath = @"/configuration/appSettings/add[@key='Reports:ReportsConfig:TrackIt.Core.Configuration.MultisourceConfigurationImpl.ReportsConfigurationSource']/@value";
			// The unprefixed appSettings key is preferred and the "Quariza."-prefixed key is the
			// fallback. The fallback is not checked, so a missing key surfaces from ReadAttribute.
			if (!XmlUtility.IsDefined(deploymentValues.ServiceManagementExeConfigFile, reportsDirectoryXPath))
			{
				reportsDirectoryXPath = @"/configuration/appSettings/add[@key='Reports:ReportsConfig:Quariza.TrackIt.Core.Configuration.MultisourceConfigurationImpl.ReportsConfigurationSource']/@value";
			}
			deploymentValues.ReportsDirectory = new DirectoryInfo(XmlUtility.ReadAttribute(deploymentValues.ServiceManagementExeConfigFile, reportsDirectoryXPath));
		}

		private void ReadUserProfilesDirectory(DeploymentValues deploymentValues)
		{
			// Same plain-then-prefixed key lookup as ReadReportsDirectory, applied to the
			// technician preference source setting.
			string userProfilesDirectoryXPath = @"/configuration/appSettings/add[@key='User:TechnicianPreferences:TrackIt.Core.Configuration.MultisourceConfigurationImpl.TechnicianPreferenceSource']/@value";
			if (!XmlUtility.IsDefined(deploymentValues.ServiceManagementExeConfigFile, userProfilesDirectoryXPath))
			{
				userProfilesDirectoryXPath = @"/configuration/appSettings/add[@key='User:TechnicianPreferences:Quariza.TrackIt.Core.Configuration.MultisourceConfigurationImpl.TechnicianPreferenceSource']/@value";
			}
			deploymentValues.UserProfilesDirectory = new DirectoryInfo(XmlUtility.ReadAttribute(deploymentValues.ServiceManagementExeConfigFile, userProfilesDirectoryXPath));
		}

		private void ReadAuditDirectory(DeploymentValues deploymentValues)
		{
			INIWrapper auditIniWrapper = new INIWrapper(deploymentValues.AuditCfgIniFile.FullName);
			// Path.Combine joins CopyLocation under LegacyServerRoot; for example "Audit" under
			// C:\Root\Server gives C:\Root\Server\Audit. An absolute CopyLocation replaces the
			// root entirely.
			deploymentValues.AuditDataDirectory = new DirectoryInfo(Path.Combine(deploymentValues.LegacyServerRoot.FullName, auditIniWrapper.GetINIValue("Audit", "CopyLocation")));
		}

		private void ReadSearchIndexDirectory(DeploymentValues deploymentValues)
		{
			deploymentValues.SearchIndexDirectory = new DirectoryInfo(XmlUtility.ReadElementText(deploymentValues.SearchServiceConfigFile, "/configuration/rampComponent/section[@name='General']/DatabaseIndexLocation"));
		}

		private void ReadDataAccessValues(DeploymentValues deploymentValues)
		{
			/*
			 * Read database values
			 */
			XmlDocument dataAccessDocument = new XmlDocument();
			dataAccessDocument.Load(deploymentValues.DataAccessConfigurationFile.FullName);
			System.Xml.XPath.XPathNavigator navigator = dataAccessDocument.CreateNavigator();
			// Reads the NHibernate driver class name, the same form used as the key of
			// DatabaseTypes.
			navigator = navigator.SelectSingleNode("//rampComponent/section[@name='NHibernate']/driverClass");
			deploymentValues.ProviderDriver = navigator.Value;
			// The leading // makes this query search from the document root, so it works even
			// though the navigator now sits on the driverClass node.
			navigator = navigator.SelectSingleNode("//configuration/rampComponent/section[@name='DatabaseConnections']/Search");
			// XPathNavigator.GetAttribute returns an empty string for a missing attribute, so
			// absent attributes become empty values rather than null.
			deploymentValues.DatabaseName = navigator.GetAttribute("database", string.Empty);
			deploymentValues.EncryptedSystemDatabasePassword = navigator.GetAttribute("password", string.Empty);
			deploymentValues.SchemaOwnerDatabaseUser = navigator.GetAttribute("user", string.Empty);
			// The suffix is the last underscore-separated part of the user name: "owner_dev" gives
			// "_dev" and "a_b_c" gives "_c". A name with no underscore, including an empty one,
			// splits into one element and gives an empty suffix.
			string[] elements = deploymentValues.SchemaOwnerDatabaseUser.Split('_');
			string suffix = string.Empty;
			if (elements.Length > 1)
			{
				suffix = "_" + elements[elements.Length - 1];
			}
			deploymentValues.EnvironmentSuffix = suffix;
			deploymentValues.DatabaseServerName = navigator.GetAttribute("server", string.Empty);
		}

		private void ReadLanguageValue(DeploymentValues deploymentValues)
		{
			// The XPath selects the defaultLanguage text node; the stored name is what the static
			// language maps use as a key, such as "English".
			deploymentValues.LanguageName = XmlUtility.ReadAttribute(deploymentValues.LocalizationConfigurationFile, @"//configuration/rampComponent/section[@name='SupportedLanguages']/defaultLanguage/text()");
		}

		#endregion

		#region Default setting methods

		private void SetDefaultValues(DeploymentValues deploymentValues)
		{
			// The common files folder is set on every refresh, even when no component was
			// detected.
			deploymentValues.CommonFilesFolder = this.GetCommonFilesFolder();

			if (deploymentValues.IsLocallyDeployed(DeployableComponent.Server))
			{
				this.SetDefaultServerValues(deploymentValues);
			}

			if (deploymentValues.IsLocallyDeployed(DeployableComponent.Web))
			{
				this.SetDefaultWebValues(deploymentValues);
			}
		}

		private void SetDefaultServerValues(DeploymentValues deploymentValues)
		{
			// LegacyServerRoot and ServicesRoot must be set first because the paths after them are
			// built from those two folders. The three ConfigurationData files go through
			// LoadDeploymentFile to fall back to prefixed names.
			deploymentValues.LegacyServerRoot = new DirectoryInfo(Path.Combine(deploymentValues.SystemRoot.FullName, "Track-It! Server"));
			deploymentValues.ServicesRoot = new DirectoryInfo(Path.Combine(deploymentValues.SystemRoot.FullName, "Track-It! Services"));
			deploymentValues.FileStorageDataDirectory = new DirectoryInfo(Path.Combine(deploymentValues.ServicesRoot.FullName, "FileStorageData"));
			deploymentValues.DeploymentCatalogPackageFile = new FileInfo(Path.Combine(deploymentValues.SystemRoot.FullName, "DeploymentCatalog.dat"));
			deploymentValues.ConfigurationDataDirectory = new DirectoryInfo(Path.Combine(deploymentValues.ServicesRoot.FullName, "ConfigurationData"));
			deploymentValues.DataAccessConfigurationFile = LoadDeploymentFile(deploymentValues.ConfigurationDataDirectory, "TrackIt.Core.DataAccess.xml");
			deploymentValues.LocalizationConfigurationFile = LoadDeploymentFile(deploymentValues.ConfigurationDataDirectory, "TrackIt.Core.Localization.xml");
			deploymentValues.TranslatFile = new FileInfo(Path.Combine(deploymentValues.LegacyServerRoot.FullName, "translat.txt"));
			deploymentValues.LicenseFile = new FileInfo(Path.Combine(deploymentValues.LegacyServerRoot.FullName, "TrackIt.lic"));
			deploymentValues.TrackItCfgFile = new FileInfo(Path.Combine(deploymentValues.LegacyServerRoot.FullName, "trackit.cfg"));
			deploymentValues.AuditCfgIniFile = new FileInfo(Path.Combine(deploymentValues.LegacyServerRoot.FullName, "auditcfg.ini"));
			deploymentValues.ServiceManagementExeConfigFile = new FileInfo(Path.Combine(deploymentValues.ServicesRoot.FullName, "TIServiceManagement.exe.config"));
			deploymentValues.SearchServiceConfigFile = LoadDeploymentFile(deploymentValues.ConfigurationDataDirectory, "TrackIt.Core.Search.SERVICE.xml");
			deploymentValues.LegacyServerVersionFile = new FileInfo(Path.Combine(deploymentValues.LegacyServerRoot.FullName, AdministrationDirectoryRelativeFolderName + "versions.xml"));
		}

		/// <summary>
		/// Returns the unprefixed file if it exists, otherwise the "Quariza."-prefixed path,
		/// without checking that the prefixed file exists.
		/// </summary>
		private FileInfo LoadDeploymentFile(DirectoryInfo directory, string fileName)
		{
			string path = Path.Combine(directory.FullName, fileName);
			if (File.Exists(path))
			{
				return new FileInfo(path);
			}
			else
			{
				return new FileInfo(Path.Combine(directory.FullName, "Quariza." + fileName));
			}
		}
		/// <summary>
		/// These paths sit under SystemRoot, not LegacyServerRoot, so they can be built before the
		/// web-only steps that work out the server root from master.cfg.
		/// </summary>
		private void SetDefaultWebValues(DeploymentValues deploymentValues)
		{
			deploymentValues.LegacyWebVersionFile = new FileInfo(Path.Combine(deploymentValues.SystemRoot.FullName, WebRelativeFolderName + "tiwversion.log"));
			deploymentValues.AccountManagementServiceExeConfigFile = new FileInfo(Path.Combine(deploymentValues.SystemRoot.FullName, AccountManagementServiceRelativeFolderName + "AccountManagementService.exe.config"));
			deploymentValues.MasterCfgFile = new FileInfo(Path.Combine(deploymentValues.SystemRoot.FullName, WebRelativeFolderName + "master.cfg"));
		}

		private DirectoryInfo GetCommonFilesFolder()
		{
			// Combines the machine's common program files folder with a fixed vendor subfolder;
			// the folder is not checked for existence.
			string programFilesFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
            return new DirectoryInfo(Path.Combine(programFilesFolder, "DORVIMEX Software\\Track-It! Shared"));
		}

		#endregion

		#region supporting value maps

		internal static void InitializeDerivedValueMaps()
		{

			// Provider Dialect maps
			ProviderDialects.Add(TargetDBMS.SQLServer, "NHibernate.Dialect.MsSql2000Dialect");

			// Provider Driver maps
			ProviderDrivers.Add(TargetDBMS.SQLServer, "NHibernate.Driver.SqlClientDriver");

			// Legacy Database Type maps
			LegacyDatabaseTypes.Add(TargetDBMS.SQLServer, "SQL Server");

			// System Culture maps
			LanguageIds.Add("English", "1");
			// Each language name is a key in three maps. For example, "Portuguese" maps to id "3",
			// culture "pt-BR" and ISO code "pt". A name missing from a map makes an indexer lookup
			// on it throw KeyNotFoundException.
			LanguageIds.Add("French", "2");
			LanguageIds.Add("Portuguese", "3");
			LanguageIds.Add("German", "4");
			LanguageIds.Add("Spanish", "5");
				

			SystemCultures.Add("English", "en-US");
			SystemCultures.Add("French", "fr-FR");
			SystemCultures.Add("German", "de-DE");
			SystemCultures.Add("Portuguese", "pt-BR");
			SystemCultures.Add("Spanish", "es-ES");

			
			TwoLetterISOLanguages.Add("English", "en");
			TwoLetterISOLanguages.Add("French", "fr");
			TwoLetterISOLanguages.Add("German", "de");
			TwoLetterISOLanguages.Add("Portuguese", "pt");
			TwoLetterISOLanguages.Add("Spanish", "es");
			// DatabaseTypes is a mapping of PROVIDER -> TargetDBMS
			DatabaseTypes.Add("NHibernate.Driver.SqlClientDriver", TargetDBMS.SQLServer);
		}

		#endregion
	}
}
