/*
 * Checks what the program needs before it runs: a VeldeBex.Config file beside the executable,
 * connections to the POS, system and web databases, administrator rights, and four working
 * folders. PerformPrerequisiteChecking passes one StringBuilder to CheckConnection and
 * CheckFolder, and each appends a line when its check fails. A failed connection is caught rather
 * than thrown, so the later checks still run. The POS and system checks share one provider choice
 * taken from dbType, while the web check always uses SQL Server.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Npgsql;
using Oracle.ManagedDataAccess.Client;

namespace WebDBUpdate2
{
    public static class Helper
    {
        /// <summary>
        /// Runs each check whose flag is set, in the order of the flags, and adds a line to
        /// errorMessages for each one that fails. True only when every check asked for passed.
        /// </summary>
        public static bool PerformPrerequisiteChecking(bool checkConfigFile, bool checkPOSConnection, bool checkSystemConnection,
            bool checkAdminUser, bool checkWebConnection, TordarixDBType dbType, out string errorMessages,
            bool checkLogPath, bool checkTempPath, bool checkDownloadPath, bool checkScriptOutputPath)
        {
            var errors = new StringBuilder();

            if (checkConfigFile && !File.Exists(Path.Combine(Application.StartupPath, "VeldeBex.Config")))
                errors.AppendLine("VeldeBex.Config is not found in " + Application.StartupPath + ".");
            // The connection string is passed as a lambda so that it is read inside
            // CheckConnection's try block. An exception thrown while reading it becomes an error
            // line instead of escaping.
            if (checkPOSConnection)
                CheckConnection(CreatePOSConnection(dbType), () => AppContext.ConnectionString, "POS database", errors);
            // This uses the same provider as the POS check, so both databases are expected on one
            // engine.
            if (checkSystemConnection)
                CheckConnection(CreatePOSConnection(dbType), () => AppContext.SystemConnectionString, "system database", errors);
            if (checkAdminUser && !AppContext.IsAdminUser())
                errors.AppendLine("The current user is not an administrator.");
            // This is SQL Server whatever dbType says.
            if (checkWebConnection)
                CheckConnection(new SqlConnection(), () => AppContext.WebConnectionString, "web database", errors);
            if (checkLogPath)
                CheckFolder(AppContext.ApplicationLogPath, "log", errors);
            if (checkTempPath)
                CheckFolder(AppContext.ApplicationTempPath, "temporary", errors);
            if (checkDownloadPath)
                CheckFolder(AppContext.DownloadedDBUpdatesPath, "download", errors);
            if (checkScriptOutputPath)
                CheckFolder(AppContext.ScriptRunOutputPath, "script output", errors);

            errorMessages = errors.ToString();
            // Empty text means every requested check passed. With all flags false, the result is
            // true.
            return errors.Length == 0;
        }

        private static DbConnection CreatePOSConnection(TordarixDBType dbType)
        {
            if (dbType == TordarixDBType.POSTGRESQL)
                return new NpgsqlConnection();
            // Any value other than POSTGRESQL, not only an Oracle one, gets an Oracle connection.
            return new OracleConnection();
        }

        private static void CheckConnection(DbConnection connection, Func<string> connectionString, string name, StringBuilder errors)
        {
            try
            {
                // Disposing the connection here releases it even when Open throws, so each check
                // needs a fresh connection object.
                using (connection)
                {
                    connection.ConnectionString = connectionString();
                    connection.Open();
                }
            }
            catch (Exception ex)
            {
                // GetBaseException gives the innermost exception's message, which is usually the
                // provider's own reason.
                errors.AppendLine("Unable to connect to the " + name + ": " + ex.GetBaseException().Message);
            }
        }

        private static void CheckFolder(string path, string name, StringBuilder errors)
        {
            // A null or empty path fails too. Its message then shows nothing between "folder" and
            // "does".
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                errors.AppendLine("The " + name + " folder " + path + " does not exist.");
        }
    }
}
