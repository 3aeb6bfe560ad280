/*
 * Declares two entry points into a native installer library through platform invoke, each taking a
 * configuration file name and a share name, plus a shared logging category for user-facing
 * deployment messages.
 */
using System.Runtime.InteropServices;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Deployment.Common
{
    public static class DeploymentConstants
    {
        [DllImport("ITMAInstall.dll")]
        public static extern void ITMAPopulateInitialServerURLs(string auditCfgIniFileName,string shareName);

        [DllImport("ITMAInstall.dll")]
        public static extern void ITMAGenerateInitialMacAuditPackage(string auditCfgIniFileName,string shareName);

        public static readonly LoggingCategory UserMessageLoggingCategory = new LoggingCategory("DeploymentUserMessage");
    }
}
