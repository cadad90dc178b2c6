/*
 * Sets the application's paths once, under a folder in the temp directory, so that in-process
 * tests log and download there. It also runs SQL against the web database for tests that change it
 * and then restore it.
 */
using System.Data.SqlClient;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebDBUpdate2.Tests
{
    /// <summary>
    /// Sets the paths that Program.Main sets before the first log write, under a folder of the
    /// test run's own.
    /// </summary>
    public static class TestEnvironment
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "WebDBUpdate2Tests");

        /// <summary>
        /// A static constructor runs once per process, before the class's first use, so every path
        /// is set before any test touches it.
        /// </summary>
        static TestEnvironment()
        {
            AppContext.ApplicationName = "Web Database Updates";
            AppContext.ApplicationLogPath = Path.Combine(Root, "Logs");
            AppContext.ApplicationTempPath = Path.Combine(Root, "Temp");
            AppContext.DownloadedDBUpdatesPath = Path.Combine(AppContext.ApplicationTempPath, "DBUpdates");
            AppContext.ScriptRunOutputPath = Path.Combine(AppContext.ApplicationTempPath, "ScriptOutput");
            AppContext.RemoteDBUpdatesPath = @"\WebUpdates\DBUpdates";
            // CreateDirectory also creates missing parent folders, and it does nothing for a
            // folder that already exists.
            Directory.CreateDirectory(AppContext.ApplicationLogPath);
            Directory.CreateDirectory(AppContext.DownloadedDBUpdatesPath);
            Directory.CreateDirectory(AppContext.ScriptRunOutputPath);
        }

        /// <summary>
        /// Has no body. Calling it from each test class's constructor is enough to force the static
        /// constructor to run first.
        /// </summary>
        public static void Init()
        {
        }

        public static void ExecuteOnWebDatabase(string sql)
        {
            // Both using blocks dispose the command and the connection, even when the SQL throws.
            using (var connection = new SqlConnection(AppContext.WebConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
