/*
 * Carries a database's server name, database name, DBMS type and a suffix, all freely settable.
 * DatabaseConnectionInfo wraps one of these and passes its own server, name and DBMS properties
 * straight through to it, and Clone gives it an independent copy.
 */
using System;

namespace TrackIt.Deployment.Common
{
    public class DatabaseInfo : ICloneable
    {
        private string _databaseServerName;
        private string _databaseName;
        private TargetDBMS _databaseType;
        /// <summary>
        /// Neither constructor sets this, so it stays null until assigned.
        /// </summary>
        private string _suffix;

        public DatabaseInfo()
        {
        }

        public DatabaseInfo(string serverName, string databaseName, TargetDBMS databaseType)
        {
            DatabaseServerName = serverName;
            DatabaseName = databaseName;
            DatabaseType = databaseType;
        }

        /// <summary>
        /// Gets DatabaseServerName.
        /// </summary>
        public string DatabaseServerName
        {
            get { return _databaseServerName; }
            set { _databaseServerName = value; }
        }

        /// <summary>
        /// Gets DatabaseName.
        /// </summary>
        public string DatabaseName
        {
            get { return _databaseName; }
            set { _databaseName = value; }
        }

        /// <summary>
        /// Gets DatabaseType.
        /// </summary>
        public TargetDBMS DatabaseType
        {
            get { return _databaseType; }
            set { _databaseType = value; }
        }

        /// <summary>
        /// Gets Suffix.
        /// </summary>
        public string Suffix
        {
            get { return _suffix; }
            set { _suffix = value; }
        }

        #region ICloneable Members

        /// <summary>
        /// Clones (cretes a shallow copy of self)
        /// </summary>
        /// <returns>Clone of DatabaseInfo.</returns>
        public object Clone()
        {
            // A shallow copy is enough here because every field is either a string, which cannot
            // be changed in place, or an enum value, so assigning a property on the copy never
            // affects the original.
            return MemberwiseClone();
        }

        #endregion
    }
}
