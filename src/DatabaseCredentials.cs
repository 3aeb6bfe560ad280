using System;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// Holds a user name, password and integrated security flag for one database connection.
    /// </summary>
    public class DatabaseCredentials : ICloneable
    {
        private bool _useIntegratedSecurity;
        private string _userName;
        private string _password;

        /// <summary>
        /// Integrated security defaults to false with this constructor.
        /// </summary>
        public DatabaseCredentials(string username, string password)
        {
            UserName = username;
            Password = password;
        }

        public DatabaseCredentials()
        {
        }

        /// <summary>
        /// Gets or sets UseIntegratedSecurity.
        /// </summary>
        public bool UseIntegratedSecurity
        {
            get { return _useIntegratedSecurity; }
            set { _useIntegratedSecurity = value; }
        }
        /// <summary>
        /// Gets or sets UserName.
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }
        /// <summary>
        /// Gets and sets Password.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        #region ICloneable Members

        /// <summary>
        /// Clones (cretes a shallow copy of self)
        /// </summary>
        /// <returns>Clone of DatabaseCredentials.</returns>
        public object Clone()
        {
            // A memberwise copy is enough here because every field is a string or a bool, and
            // strings cannot be changed in place.
            return MemberwiseClone();
        }

        #endregion
    }
}
