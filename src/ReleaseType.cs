using System;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// The types of software releases, enumerated.
    /// </summary>
    [Flags]
    public enum ReleaseType
    {
        //Changing order and names later may affect legacy deployment files.
        //Be sure to have an operator to still handle these cases.
        MajorRelease = 1,
        /// <summary>
        /// The stored numbers are persisted, so existing values must not be renumbered.
        /// </summary>
        ServicePack = 2,
        HotFix = 3,
    }
}
