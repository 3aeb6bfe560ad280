using System;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// The types of target DBMS servers available.  
    /// </summary>
    [Flags]
    public enum TargetDBMS
    {
        SQLServer = 1,
        /// <summary>
        /// The stored numbers are persisted, so existing values must not be renumbered.
        /// </summary>
        Oracle    = 2,
        //Changing order and names later may affect legacy deployment files.
        //Be sure to have an operator to still handle these cases.
        ODBC = 3,
    }
}
