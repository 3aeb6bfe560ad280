/*
 * Decides whether the file permissions on the Password Reset configuration files should be reset,
 * and performs the reset. ShouldAttemptRepair reads versions.txt under the system root. It answers
 * yes when the Web version equals DeploymentValues.ThurstonVersionNumber, when the file is
 * missing, or when any exception occurs. It answers no for a null root, a file without a Web
 * entry, or any other version. Repair resets the access rules on web.config and
 * AccountManagementService.exe.config, then grants read access on web.config to ASPNET and to
 * Network Service. At every level, failures are logged rather than thrown.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// Only static members, so no instance state is shared between calls.
    /// </summary>
    public class PasswordResetPermissionsHelper
    {

        #region Properties

        /// <summary>
        /// This account is named directly rather than resolved from a well-known SID, so it works
        /// only where an account with this name exists.
        /// </summary>
        private static readonly string AspNetUser = "ASPNET";

        #endregion

        #region Public Methods

        /// <summary>
        /// Every path returns a value instead of throwing. An exception anywhere inside the try
        /// sets the result to true.
        /// </summary>
        public static bool ShouldAttemptRepair(DirectoryInfo systemRoot)
        {
            bool repair = false;

            try
            {
                Log.Info("Determining whether repair should be attempted on Password Reset configuration file permissions.");

                // A null root is logged as an error and gives false, because repair starts as
                // false and is never set on this path.
                if (systemRoot == null)
                {
                    Log.Error("SystemRoot is null.");
                }
                else
                {
                    string versionFilePath = Path.Combine(systemRoot.FullName, "versions.txt");

                    if (File.Exists(versionFilePath))
                    {
                        var versions = PropertiesFile.Read(new FileInfo(versionFilePath));
                        if (versions.ContainsKey(DeployableComponent.Web.ToString()))
                        {
                            string currentDeployedWebVersion = versions[DeployableComponent.Web.ToString()];
                            Log.Info("Web version detected as {0}", currentDeployedWebVersion);

                            // This is an exact string equality test, so only that one version
                            // string triggers a repair; any other recorded Web version gives
                            // false.
                            if (currentDeployedWebVersion == DeploymentValues.ThurstonVersionNumber)
                            {
                                Log.Info("Assume permissions need repairing.");
                                repair = true;
                            }
                            else
                            {
                                Log.Info("Web version determined to be 9.0 or later and thus permissions do not need to be repaired.");
                            }

                            
                        }
                        else
                        {
                            Log.Info("Versions file did not contain web and thus permissions do not need to be repaired.");
                        }
                    }
                    else
                    {
                        // Assume the versions file is just missing. Repair permissions anyway.
                        Log.Info("Versions file not found.  Assume permissions need repairing.");
                        // A missing versions file gives true.
                        repair = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "A problem occured while determining whether to repair Password Reset file permissions.  Continue and assume they should be repaired.");
                repair = true;
            }
            
            return repair;
        }

        /// <summary>
        /// web.config is handled before the account management config. Each helper catches its own
        /// errors, so the outer catch only sees what escapes them.
        /// </summary>
        public static void Repair(DirectoryInfo systemRoot)
        {
            try
            {
                RepairWebConfig(systemRoot);
                RepairAccountManagementServiceConfig(systemRoot);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "A problem occured repairing permissions on Password Reset configuration files.");
            }
        }

        #endregion

        #region Private Method

        private static void RepairAccountManagementServiceConfig(DirectoryInfo systemRoot)
        {
            // Only the access rules are reset here; unlike web.config, no read grants are added
            // afterwards.
            FileInfo passwordResetWebConfigFile = new FileInfo(Path.Combine(systemRoot.FullName, @"Web Add-On\Password Reset\Account Management Service\AccountManagementService.exe.config"));

            try
            {
                if (File.Exists(passwordResetWebConfigFile.FullName))
                {
                    Log.Info("Begin repairing permissions on file={0}", passwordResetWebConfigFile);
                    ReplaceAccessControl(passwordResetWebConfigFile);
                    Log.Info("End repairing permissions on file={0}", passwordResetWebConfigFile);
                }
                else
                {
                    Log.Warn("File {0} does not exist. Permissions not repaired.", passwordResetWebConfigFile);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An unexpected problem occured repairing permisions on file={0}. Continuing anyway.", passwordResetWebConfigFile);
            }
        }

        private static void RepairWebConfig(DirectoryInfo systemRoot)
        {
            // The target is web.config under the Password Reset web application folder inside the
            // system root.
            FileInfo passwordResetWebConfigFile = new FileInfo(Path.Combine(systemRoot.FullName, @"Web Add-On\Password Reset\WebApplication\web.config"));

            try
            {
                if (File.Exists(passwordResetWebConfigFile.FullName))
                {
                    Log.Info("Begin repairing permissions on file={0}", passwordResetWebConfigFile);
                    // The reset must come first: it replaces the whole access rule set, so it
                    // would discard grants added before it.
                    ReplaceAccessControl(passwordResetWebConfigFile);
                    GrantAspNetReadPermission(passwordResetWebConfigFile);
                    GrantNetworkServiceReadPermission(passwordResetWebConfigFile);
                    Log.Info("End repairing permissions on file={0}", passwordResetWebConfigFile);
                }
                else
                {
                    Log.Warn("File {0} does not exist. Permissions not repaired.", passwordResetWebConfigFile);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An unexpected problem occured repairing permisions on file={0} Continuing anyway.", passwordResetWebConfigFile);
            }   
        }

        /// <summary>
        /// The new FileSecurity has no explicit rules. With protection turned off, the file keeps
        /// only the rules it inherits from its parent folder.
        /// </summary>
        private static void ReplaceAccessControl(FileInfo file)
        {
            FileSecurity fileSecurity = new FileSecurity();
            //Old permissions are not retained
            fileSecurity.SetAccessRuleProtection(false, false);
            File.SetAccessControl(file.FullName, fileSecurity);
        }

        private static void GrantNetworkServiceReadPermission(FileInfo webConfigFile)
        {
            String networkService = null;

            try
            {
                // The well-known SID is translated to the local account name, so the lookup does
                // not rely on the account's display name.
                SecurityIdentifier networkServiceSecurityId = new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null);
                networkService = networkServiceSecurityId.Translate(typeof(NTAccount)).ToString();

                FileSecurity fileSecurity = webConfigFile.GetAccessControl();
                FileSystemAccessRule fileSystemAccessRule = new FileSystemAccessRule(networkService, FileSystemRights.Read, AccessControlType.Allow);
                fileSecurity.AddAccessRule(fileSystemAccessRule);
                // The current rules are read, one allow-read rule is added, and the full set is
                // written back, so existing rules are kept.
                File.SetAccessControl(webConfigFile.FullName, fileSecurity);
            }
            catch (Exception ex)
            {
                // If the translation itself failed, networkService is still null when it is
                // written into this message.
                Log.Warn
                (
                    ex,
                    "A problem occured while trying to grant permissions to {0}. Continue since this may not cause problems. File={1}",
                    networkService,
                    webConfigFile
                );
            }
        }

        private static void GrantAspNetReadPermission(FileInfo webConfigFile)
        {
            try
            {
                FileSecurity fileSecurity = webConfigFile.GetAccessControl();
                // Same read-modify-write as the Network Service grant, but this account is given
                // by name.
                FileSystemAccessRule fileSystemAccessRule = new FileSystemAccessRule(AspNetUser, FileSystemRights.Read, AccessControlType.Allow);
                fileSecurity.AddAccessRule(fileSystemAccessRule);
                File.SetAccessControl(webConfigFile.FullName, fileSecurity);
            }
            catch (Exception ex)
            {
                Log.Warn
                (
                    ex, 
                    "A problem occured while trying to grant permissions to {0}.  Continue since this may be expected and may not cause problems. File={1}",
                    AspNetUser,
                    webConfigFile
                );
            }
        }

        #endregion
    }
}
