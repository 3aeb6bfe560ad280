using System;
using System.Collections.Generic;
using System.IO;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// Represents a set of backups (database and components) which can be used to reverse a deployment operation.
    /// </summary>
    public class BackupSet
    {
        private const string DatabaseDirectoryName = "Database";
        private const string ComponentsDirectoryName = "Components";
        private const string PropertiesFileName = "BackupSet.properties";
        private const string RootDirectoryNamePattern = "Track-It! Backup {0}";

        private DirectoryInfo _backupSetRoot;
        private BackupSetProperties _properties;

        /// <summary>
        /// Indicates whether the <see cref="BackupSet"/> constains a database backup.
        /// </summary>
        public bool ContainsDatabaseBackup
        {
            get
            {
                // Both the directory must exist and hold something; an empty Database folder left
                // by a failed backup counts as no backup.
                bool val = Directory.Exists(DatabaseDirectory.FullName)
                    && !FileSystemUtility.IsEmpty(DatabaseDirectory);

                return val;
            }
        }

        /// <summary>
        /// Indicates whether the <see cref="BackupSet"/> constains a components backup.
        /// </summary>
        public bool ContainsComponentsBackup
        {
            get
            {
                // Same rule as the database check: an existing but empty Components folder is
                // treated as no components backup.
                bool val = Directory.Exists(ComponentsDirectory.FullName)
                    && !FileSystemUtility.IsEmpty(ComponentsDirectory);

                return val;
            }
        }

        /// <summary>
        /// Gets the location of the <see cref="BackupSet">Track-It! Backup *</see> directory.
        /// </summary>
        public DirectoryInfo BackupSetRoot
        {
            get { return _backupSetRoot; }
            set { _backupSetRoot = value; }
        }

        /// <summary>
        /// Gets the properties of the <see cref="BackupSet"/>.
        /// </summary>
        public BackupSetProperties Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// Gets the directory where the database backup will/is be located.
        /// </summary>
        public DirectoryInfo DatabaseDirectory
        {
            get
            {
                // Derived from BackupSetRoot on every call, so changing BackupSetRoot moves this
                // location too; BackupSetRoot must be set before this is read.
                string location = Path.Combine(BackupSetRoot.FullName, DatabaseDirectoryName);
                return new DirectoryInfo(location);
            }
        }

        /// <summary>
        /// Gets the directory where the component backup will/is be located.
        /// </summary>
        public DirectoryInfo ComponentsDirectory
        {
            get
            {
                // Recomputed from BackupSetRoot on each access, like DatabaseDirectory.
                string location = Path.Combine(BackupSetRoot.FullName, ComponentsDirectoryName);
                return new DirectoryInfo(location);
            }
        }

        private BackupSet(DirectoryInfo backupSetRoot)
        {
            _backupSetRoot = backupSetRoot;
        }

        /// <summary>
        /// Creates an object representing a new <see cref="BackupSet"/>.
        /// </summary>        
        public static BackupSet Create(DirectoryInfo location, IEnumerable<KeyValuePair<string, string>> properties)
        {
            Log.Info("Creating BackupSet at location={0}", location);

            // One timestamp feeds both the folder name and the stored creation date, so the two
            // always agree.
            DateTime now = DateTime.Now;

            // The seconds-resolution stamp names the folder, e.g. "Track-It! Backup
            // 20240102030405"; two sets created in the same second under one location get the same
            // root.
            string rootDirectoryName = String.Format(RootDirectoryNamePattern, now.ToString(BackupSetProperties.DateTimePattern));
            string rootLocation = Path.Combine(location.FullName, rootDirectoryName);
            BackupSet backupSet = new BackupSet(new DirectoryInfo(rootLocation));

            // Only builds paths in memory; nothing is written to disk until Save is called.
            FileInfo propertiesFile = GetPropertiesFile(new DirectoryInfo(rootLocation));
            backupSet._properties = BackupSetProperties.Create(propertiesFile, now);
            // Caller properties go in after the creation date, so a caller key equal to the
            // creation date key throws ArgumentException from Dictionary.Add.
            backupSet.Properties.AddProperties(properties);

            return backupSet;
        }

        /// <summary>
        /// Loads an existing <see cref="BackupSet"/>.
        /// </summary>        
        public static BackupSet Load(DirectoryInfo backupSetRoot)
        {
            Log.Info("Loading backupset from backupSetRoot={0}", backupSetRoot);
            BackupSet backupSet = new BackupSet(backupSetRoot);

            FileInfo propertiesFile = GetPropertiesFile(backupSetRoot);
            // The properties file must already exist under backupSetRoot for loading to succeed.
            backupSet._properties = BackupSetProperties.Load(propertiesFile);

            return backupSet;
        }

        /// <summary>
        /// Saves the BackupSet.
        /// </summary>
        public void Save()
        {
            Log.Info("Saving BackupSet.");

            // The file path follows the current BackupSetRoot, not the path captured when the
            // properties were created or loaded.
            FileInfo file = GetPropertiesFile(BackupSetRoot);
            Properties.Save(file);
        }

        private static FileInfo GetPropertiesFile(DirectoryInfo backupSetRoot)
        {
            string location = Path.Combine(backupSetRoot.FullName, PropertiesFileName);
            return new FileInfo(location);
        }
    }
}
