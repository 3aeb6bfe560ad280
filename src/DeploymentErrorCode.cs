/*
 * Defines a fixed catalogue of deployment error codes. Each one is a shared static instance that
 * pairs a unique code string with a default message template, and the template's numbered
 * placeholders show how many values a thrower must supply. Callers pass one of these fields to
 * DeploymentException, along with those values in placeholder order, and the exception forwards
 * both to its base class. The constructor is private, so the static fields below are the only
 * instances that can exist.
 */
using TrackIt.Framework.ErrorHandling;   

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// Derives from ErrorCode so that any API taking an ErrorCode accepts these values, including
    /// every DeploymentException constructor that takes a code.
    /// </summary>
    public class DeploymentErrorCode : ErrorCode
    {
        /// <summary>
        /// Only this class can call this constructor. A new error therefore means a new static
        /// field here. Its suffix should follow the last one in use, 032, so that no two fields
        /// share a code string and become indistinguishable by code.
        /// </summary>
        private DeploymentErrorCode(string code) : base(code)
        {
        }

        /// <summary>
        /// The template uses composite format placeholders. Supply two parameters, in order, when
        /// raising this code; the template itself does not say what either one holds.
        /// </summary>
        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Serialization Error {0} {1}")]
        public static readonly DeploymentErrorCode SerializationError = new DeploymentErrorCode("Deployment.Database.001");

        /// <summary>
        /// This template has no placeholders, so no parameters are needed when raising this code.
        /// </summary>
        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - SQL Server 2000 Syntax does not allow inline default in Modify Column Properties")]
        public static readonly DeploymentErrorCode SQL2000SyntaxViolation = new DeploymentErrorCode("Deployment.Database.002");

        /// <summary>
        /// Pass the provider first and the connection string second. The connection string is
        /// placed into the message text exactly as given.
        /// </summary>
        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Cannot Connect to the Database: Provider='{0}', Connection String='{1}'")]
        public static readonly DeploymentErrorCode DatabaseConnectionError = new DeploymentErrorCode("Deployment.Database.003");

        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Database not found on Server when expected")]
        public static readonly DeploymentErrorCode DatabaseNotExistsError = new DeploymentErrorCode("Deployment.Database.004");

        /// <summary>
        /// The dash is already in the template, so pass the bare parameter name. For example, the
        /// parameters ("path", "Install") give "The parameter -path is required for command Install
        /// but was not supplied."
        /// </summary>
        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - The parameter -{0} is required for command {1} but was not supplied.")]
        public static readonly DeploymentErrorCode MissingRequiredParameter = new DeploymentErrorCode("Deployment.Database.005");

        /// <summary>
        /// The order is the version found, then the version expected.
        /// </summary>
        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Invalid version of {0} detected when {1} expected")]
        public static readonly DeploymentErrorCode InvalidTrackitProductVersion = new DeploymentErrorCode("Deployment.Database.006");

        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Invalid command '{0}'.")]
        public static readonly DeploymentErrorCode InvalidCommand = new DeploymentErrorCode("Deployment.Database.007");

        /// <summary>
        /// This code takes the value first and the parameter name second, which is the reverse of
        /// InvalidParameterValue below. Keep the order straight when switching between the two.
        /// </summary>
        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - The value {0} for parameter {1} is not supported.")]
        public static readonly DeploymentErrorCode UnsupportedOptionValue = new DeploymentErrorCode("Deployment.Database.008");

        /// <summary>
        /// Three parameters are expected, in the order parameter name, offending value, command.
        /// For example, ("timeout", "abc", "Install") gives "Parameter timeout has invalid value
        /// abc for command Install."
        /// </summary>
        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Parameter {0} has invalid value {1} for command {2}.")]
        public static readonly DeploymentErrorCode InvalidParameterValue = new DeploymentErrorCode("Deployment.Database.009");

        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Invalid file or file contents for {0}, fileName '{1}'.")]
        public static readonly DeploymentErrorCode InvalidFileContents = new DeploymentErrorCode("Deployment.Database.010");

        /// <summary>
        /// Command-line arguments are expected as pairs of -name value. Pass the argument that
        /// breaks the pairing as {0}.
        /// </summary>
        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Arguments must be pairs of -argumentName argumentValue, bad argument {0}")]
        public static readonly DeploymentErrorCode UnpairedArgumentDetected = new DeploymentErrorCode("Deployment.Database.011");

        /// <summary>
        /// The third placeholder is free trailing text, such as a hint listing the supported
        /// options; pass an empty string if there is nothing to add.
        /// </summary>
        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - The option '{0}' used as parameter is not supported for the command {1}. {2}")]
        public static readonly DeploymentErrorCode UnsupportedOption = new DeploymentErrorCode("Deployment.Database.012");

        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - The database connection must be a system administrator connection")]
        public static readonly DeploymentErrorCode DatabaseConnectionIsNotSysadminError = new DeploymentErrorCode("Deployment.Database.013");

        /// <summary>
        /// Raised only when a command option requests an exception on SQL errors. Since the detail
        /// lives in the logs, this template takes no parameters.
        /// </summary>
        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Actual value for this string is defined in the ApplicationErrors resource DLL - Errors occurred in the SQL of the Deployment, and the command option to throw an exception was set. Check the logs for details.")]
        public static readonly DeploymentErrorCode SQLErrorDetected = new DeploymentErrorCode("Deployment.Database.014");

        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Invalid Track-It Server Path.")]
        public static readonly DeploymentErrorCode InvalidTrackItServerPath = new DeploymentErrorCode("Deployment.Database.015");

        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Unknown database type in trackit.cfg.")]
        public static readonly DeploymentErrorCode UnknownLegacyDatabaseType = new DeploymentErrorCode("Deployment.Database.016");

        /// <summary>
        /// Pass the folder that was inspected, so the message shows where the version lookup
        /// failed.
        /// </summary>
        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Unable to determine version of Track-It! in folder:  {0}")]
        public static readonly DeploymentErrorCode UnknownTrackItVersion = new DeploymentErrorCode("Deployment.Database.017");

        /// <summary>
        /// Pass the source path first and the destination path second, as the arrow in the template
        /// reads.
        /// </summary>
        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Failed to copy backupset file to the SQL Server: {0} -> {1}")]
        public static readonly DeploymentErrorCode CopyToSqlServerFailed = new DeploymentErrorCode("Deployment.Database.018");

        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Unable to restore backup to specified Sql Server: {0}.  Check the log for specific reasons.")]
        public static readonly DeploymentErrorCode TargetSqlServerNotValid = new DeploymentErrorCode("Deployment.Database.019");

        /// <summary>
        /// Pass the name of the database that blocked the restore.
        /// </summary>
        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Database to restore to already exists: {0}.")]
        public static readonly DeploymentErrorCode DatabaseAlreadyExists = new DeploymentErrorCode("Deployment.Database.020");

        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Oracle applications imp.exe and exp.exe not found.")]
        public static readonly DeploymentErrorCode OracleImpExpApplicationsMissing = new DeploymentErrorCode("Deployment.Database.021");

        /// <summary>
        /// Pass the exit code returned by the external export process. OracleImportError below does
        /// the same for the import process.
        /// </summary>
        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Oracle export exited with error code: {0}")]
        public static readonly DeploymentErrorCode OracleExportError = new DeploymentErrorCode("Deployment.Database.022");

        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Oracle import exited with error code: {0}")]
        public static readonly DeploymentErrorCode OracleImportError = new DeploymentErrorCode("Deployment.Database.023");

        /// <summary>
        /// Pass the suffix that is already taken.
        /// </summary>
        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Environment suffix already in use: {0}")]
        public static readonly DeploymentErrorCode EnvironementSuffixAlreadyInUse = new DeploymentErrorCode("Deployment.Database.024");

        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Error creating tablespace: {0}")]
        public static readonly DeploymentErrorCode TablespaceCreationError = new DeploymentErrorCode("Deployment.Database.025");

        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Pre-creating Oracle objects failed.")]
        public static readonly DeploymentErrorCode PreCreatingObjectsError = new DeploymentErrorCode("Deployment.Database.026");

        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Error creating users and roles.")]
        public static readonly DeploymentErrorCode CreatingUsersAndRolesError = new DeploymentErrorCode("Deployment.Database.027");

        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Unable to locate an Oracle Client compatible with the current operation.")]
        public static readonly DeploymentErrorCode IncompatibleOracleClient = new DeploymentErrorCode("Deployment.Database.028");

        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Oracle client is not installed.")]
        public static readonly DeploymentErrorCode OracleClientNotInstalled = new DeploymentErrorCode("Deployment.Database.029");

        /// <summary>
        /// This code covers failing to find the server's backup directory at all.
        /// BackupFileNotAvailableOnSqlServer covers a known directory that lacks the file.
        /// </summary>
        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Unable to determine backup file location on the SQL Server.")]
        public static readonly DeploymentErrorCode UnableToDetermineSqlServerBackupDirectory = new DeploymentErrorCode("Deployment.Database.030");

        /// <summary>
        /// Pass the local backup file as {0} and the server directory as {1}, so the message tells
        /// the user exactly what to copy and where.
        /// </summary>
        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - Database backup file not available on the SQL Server.  Please copy {0} to the following location on the target SQL Server and try again: {1}.")]
        public static readonly DeploymentErrorCode BackupFileNotAvailableOnSqlServer = new DeploymentErrorCode("Deployment.Database.031");

        /// <summary>
        /// Pass the backup set's version first and the target server's version second.
        /// </summary>
        [DefaultErrorMessage("Actual value for this string is defined in the ApplicationErrors resource DLL - The backup set version ({0}) does not match the target server version ({1}).")]
        public static readonly DeploymentErrorCode BackupSetVersionDoesNotMatchTargetVersion = new DeploymentErrorCode("Deployment.Database.032");
    }
}
