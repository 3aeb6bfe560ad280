/*
 * Holds a backup set's properties as a string-keyed dictionary, with the creation timestamp kept
 * as one more string entry under a fixed key. Create seeds a new instance with only that
 * timestamp, Load fills one from a properties file through PropertiesFile.Read, and Save writes
 * every entry back through PropertiesFile.Write. Entries are added with Dictionary.Add, so a
 * repeated key throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TrackIt.Utility.Common;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// Represents the properties of the <see cref="BackupSet"/>.
    /// </summary>
    public class BackupSetProperties : Dictionary<string, string>
    {
        /// <summary>
        /// Four-digit year, then month, day, 24-hour hour, minute and second: fourteen digits with
        /// no separators. BackupSet also uses it to name its root directory, which ties that name
        /// to the stored created date.
        /// </summary>
        public const string DateTimePattern = "yyyyMMddHHmmss";

        private const string BackupSetCreatedDateKey = "BackupSetCreatedDate";
        private FileInfo _location;

        public FileInfo Location
        {
            get { return _location; }
            set { _location = value; }
        }

        public DateTime BackupSetCreatedDate
        {
            get
            {
                string dateTimeAsString = this[BackupSetCreatedDateKey];
                // Throws KeyNotFoundException if the entry is missing, and FormatException if the
                // stored text does not match the pattern exactly.
                DateTime retVal = DateTime.ParseExact(dateTimeAsString, DateTimePattern, new DateTimeFormatInfo());
                return retVal;
            }
            set
            {
                this[BackupSetCreatedDateKey] = value.ToString(DateTimePattern);
            }
        }
        
        private BackupSetProperties(FileInfo location)
        {
            _location = location;
        }

        public static BackupSetProperties Create(FileInfo location, DateTime backupSetCreatedDate)
        {
            BackupSetProperties properties = new BackupSetProperties(location);
            properties.BackupSetCreatedDate = backupSetCreatedDate;
            return properties;
        }

        public static BackupSetProperties Load(FileInfo location)
        {
            BackupSetProperties properties = new BackupSetProperties(location);

            foreach (KeyValuePair<string, string> pair in PropertiesFile.Read(location))
            {
                properties.Add(pair.Key, pair.Value);
            }

            return properties;
        }

        public void Save(FileInfo location)
        {
            PropertiesFile.Write(location, this);
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on any key already present, including the
        /// created-date key set by Create.
        /// </summary>
        public void AddProperties(IEnumerable<KeyValuePair<string, string>> properties)
        {
            foreach (KeyValuePair<string, string> property in properties)
            {
                this.Add(property.Key, property.Value);
            }
        }
    }
}
