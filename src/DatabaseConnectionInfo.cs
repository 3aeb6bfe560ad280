using System;
using System.Xml.Serialization;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// Details of a database connection
    /// </summary>
    public class DatabaseConnectionInfo : ICloneable
    {
        private DatabaseInfo _databaseInfo;
        private DatabaseCredentials _databaseCredentials;

        /// <summary>
        /// Database details
        /// </summary>
        [XmlIgnore]
        public DatabaseInfo DatabaseInfo
        {
            get { return _databaseInfo; }
            set { _databaseInfo = value; }
        }

        /// <summary>
        /// Database Credentials
        /// </summary>
        [XmlIgnore]
        public DatabaseCredentials DatabaseCredentials
        {
            get { return _databaseCredentials; }
            set { _databaseCredentials = value; }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public DatabaseConnectionInfo()
        {
            // Both parts are always created here, so the flattened properties below never
            // dereference null on a default instance.
            _databaseInfo = new DatabaseInfo();
            _databaseCredentials = new DatabaseCredentials();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="databaseInfo">Database Info</param>
        /// <param name="databaseCredentials">Database Credentials</param>
        public DatabaseConnectionInfo(DatabaseInfo databaseInfo, DatabaseCredentials databaseCredentials)
        {
            // Stored as given, not copied: the caller and this object share the same instances,
            // and null here makes the flattened properties throw.
            _databaseInfo = databaseInfo;
            _databaseCredentials = databaseCredentials;
        }

        /// <summary>
        /// Overrides ToString(), returns the database type, server, database name, user name and security mode
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            // Password is left out on purpose of the string so it can be logged; keep it out.
            string retVal = String.Format("DBMS: {0}, " +
                " ServerName: {1}, " +
                " DatabaseName: {2}, " +
                " UserName: {3}, " +
                " UseIntegratedSecurity: {4}",
                this.DatabaseInfo.DatabaseType.ToString(),
                this.DatabaseInfo.DatabaseServerName,
                this.DatabaseInfo.DatabaseName,
                this.DatabaseCredentials.UserName,
                this.DatabaseCredentials.UseIntegratedSecurity);

            return retVal;
        }

        /// <summary>
        /// Database ServerName
        /// </summary>
        public string ServerName
        {
            get { return _databaseInfo.DatabaseServerName; }
            set { _databaseInfo.DatabaseServerName = value; }
        }

        /// <summary>
        /// Database Name.
        /// </summary>
        public string DatabaseName
        {
            get { return _databaseInfo.DatabaseName; }
            set { _databaseInfo.DatabaseName = value; }
        }

        /// <summary>
        /// User Name.
        /// </summary>
        public string UserName
        {
            get { return _databaseCredentials.UserName; }
            set { _databaseCredentials.UserName = value; }
        }

        /// <summary>
        /// Password
        /// </summary>
        public string Password
        {
            get { return _databaseCredentials.Password; }
            set { _databaseCredentials.Password = value; }
        }

        /// <summary>
        /// Database Target.
        /// </summary>
        public TargetDBMS TargetDBMS
        {
            get { return _databaseInfo.DatabaseType; }
            set { _databaseInfo.DatabaseType = value; }
        }

        /// <summary>
        /// Indicates whether the user has selected integrated security.
        /// </summary>
        public bool UseIntegratedSecurity
        {
            get { return _databaseCredentials.UseIntegratedSecurity; }
            set { _databaseCredentials.UseIntegratedSecurity = value; }
        }

        #region ICloneable Members

        /// <summary>
        /// Clones a DatabaseConnection of one instance to another
        /// </summary>
        /// <returns>A DatabaseConnectionInfo</returns>
        public object Clone()
        {
            // Each part is cloned separately so the copy does not share DatabaseInfo or
            // DatabaseCredentials with the original.
            DatabaseInfo database = (DatabaseInfo)_databaseInfo.Clone();
            DatabaseCredentials credentials = (DatabaseCredentials)_databaseCredentials.Clone();

            DatabaseConnectionInfo databaseConnectionInfo = new DatabaseConnectionInfo(database, credentials);
            return databaseConnectionInfo;
        }

        #endregion
    }
}
