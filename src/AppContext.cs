/*
 * Holds process-wide settings for the updater as static members. It opens one mapped configuration
 * file from the executable's folder on first use and serves app settings, named connection strings
 * and the database type from it, caching each loaded value in a static field. The path, caption
 * and format properties are plain slots that other code must fill before reading them. IsAdminUser
 * checks the current Windows account against the Administrators role.
 */
using System;
using System.Configuration;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;

namespace WebDBUpdate2
{
    public static class AppContext
    {
        public enum DBTypes
        {
            SQLServer,
            Oracle
        }

        private static TordarixDBType _dbType;
        private static Configuration _config;
        private static ExeConfigurationFileMap _fileMap;
        private static String _WebConnectionString;

        static AppContext()
        {
            ApplicationName = null;
            ApplicationLogFileName = null;
            WinFormWarningMessageCaption = null;
            WinFormDefaultMessageCaption = null;
            ShortDateFormat = null;
            ShortDateTimeFormat = null;
            ApplicationLogPath = null;
            ApplicationTempPath = null;
        }

          public static Configuration CurrentConfiguration
        {
            get
            {
                // The file is opened on first access and the same Configuration object is reused
                // afterwards, so edits made to the file after that are not seen by this process.
                // The path comes from Application.StartupPath, the folder of the executable.
                if (_config == null)
                { 
                    _fileMap = new ExeConfigurationFileMap();
                    _fileMap.ExeConfigFilename = Path.Combine(Application.StartupPath, "VeldeBex.Config");
                    _config = ConfigurationManager.OpenMappedExeConfiguration(_fileMap, ConfigurationUserLevel.None);
                }
                return _config;
            }
        }

        public static AppSettingsSection AppSettings
        {
            get { return CurrentConfiguration.AppSettings; }
        }

        public static string ConnectionString
        {
            // If no entry has this name, the collection indexer returns null and ToString throws
            // NullReferenceException; SystemConnectionString below follows the same rule.
            get { return CurrentConfiguration.ConnectionStrings.ConnectionStrings["POSLiteSQL"].ToString(); }
        }

        public static string SystemConnectionString
        {
            get { return CurrentConfiguration.ConnectionStrings.ConnectionStrings["SysConn"].ToString(); }
        }

        public static string ApplicationPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public static TordarixDBType DatabaseType
        {
            get
            {
                // ReadDBType returns only ORACLE or POSTGRESQL, or else throws. After a successful
                // read the field no longer equals NONE, so the cached value is returned from then
                // on. A throw leaves the field unchanged, so the next call tries again.
                if (_dbType == TordarixDBType.NONE)
                {
                    _dbType = ReadDBType();
                }
                return _dbType;
            }
        }

        public static System.Data.DataRow Store { get; set; }
        public static string ApplicationName { get; set; }
        public static string ApplicationLogFileName { get; set; }
        public static string ApplicationLogPath { get; set; }
        public static string ApplicationTempPath { get; set; }
        public static string ScriptRunOutputPath { get; set; }

        public static string DownloadedDBUpdatesPath { get; set; }
        public static string DownloadedSWUpdatesPath { get; set; }
        public static string DownloadedThirdPartyAssembliesPathLoose { get; set; }
        public static string DownloadedThirdPartyAssembliesPathFull { get; set; }
        public static string DownloadedReleaseNotesPath { get; set; }

        public static string RemoteDBUpdatesPath { get; set; }
        public static string RemoteSWUpdatesPath { get; set; }
        public static string RemoteThirdPartyAssembliesPathLoose { get; set; }
        public static string RemoteThirdPartyAssembliesPathFull { get; set; }
        public static string RemoteAutoUpdatePath { get; set; }
        public static string RemoteRootPath { get; set; }
        public static string RemoteReleaseNotesPath { get; set; }
        public static string SWExtractPath { get; set; }

        public static string WinFormErrorMessageCaption { get; set; }
        public static string WinFormWarningMessageCaption { get; set; }
        public static string WinFormDefaultMessageCaption { get; set; }
        public static string ShortDateFormat { get; set; }
        public static string ShortDateTimeFormat { get; set; }

        /// <summary>
        /// Returns true only when the current Windows identity is in the built-in Administrators
        /// role. Any exception, access denial included, gives false instead of propagating. Under
        /// UAC a process that is not elevated usually reports false.
        /// </summary>
        public static bool IsAdminUser()
        {
            try
            {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                WindowsPrincipal wp = new WindowsPrincipal(identity);
                return wp.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static DBTypes AppDatabaseType
        {
            get
            {
                // The setting is upper-cased before the compare, so sql or Sql also match; every
                // other value, such as POSTGRESQL, maps to Oracle. A missing key makes the indexer
                // return null and Value throw, unlike ReadDBType, which falls back when the key is
                // absent.
                if (AppContext.AppSettings.Settings["DatabaseType"].Value.ToUpper() == "SQL")
                    return DBTypes.SQLServer;
                else
                    return DBTypes.Oracle;
            }
        }

        public static String WebConnectionString
        {
            get
            {
                // Only a non-empty result is kept. A null or empty string is not cached, so
                // WebConfiguration.GetWebConnectionString runs again on each access until it
                // returns a value.
                if (String.IsNullOrEmpty(_WebConnectionString))
                {
                    _WebConnectionString = WebConfiguration.GetWebConnectionString();
                }
                return _WebConnectionString;
            }
        }

        /// <summary>
        /// Maps the DatabaseType setting without regard to case: ORACLE or POSTGRESQL selects that
        /// type, a missing key falls back to ORACLE, and any other text, for example SQL, raises an
        /// ApplicationException.
        /// </summary>
        private static TordarixDBType ReadDBType()
        {
            try
            {
                var dbType = CurrentConfiguration.AppSettings.Settings["DatabaseType"];
                var databaseType = TordarixDBType.ORACLE;
                if (dbType != null)
                {
                    if (dbType.Value.Equals("ORACLE", StringComparison.InvariantCultureIgnoreCase))
                    {
                        databaseType = TordarixDBType.ORACLE;
                    }
                    else if (dbType.Value.Equals("POSTGRESQL", StringComparison.InvariantCultureIgnoreCase))
                    {
                        databaseType = TordarixDBType.POSTGRESQL;
                    }
                    else
                    {
                        throw new ApplicationException("Invalid Database Type");
                    }
                }
                return databaseType;
            }
            catch (Exception ex)
            {
                // Every failure in the try block is rethrown wrapped in one generic exception that
                // keeps the original as InnerException. This includes the invalid-type exception
                // above and any error opening the file.
                throw new Exception("Unable to read VeldeBex.config.", ex);
            }
        }
    }
}
