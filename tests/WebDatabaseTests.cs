/*
 * Tests the data access for the web database against a live server. The tests read the stored
 * version, hide the version table to check that a missing table gives no version, and check that
 * the tests' own session appears among the connected users.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using WebDBUpdate2.SQL;
using Xunit;

namespace WebDBUpdate2.Tests
{
    public class WebDatabaseTests
    {
        public WebDatabaseTests()
        {
            TestEnvironment.Init();
        }

        [Fact]
        public void WebVersionIsReadFromWebInfo()
        {
            var dataAccess = new WebVersionUpdateDataAccess();

            DataRow row = dataAccess.GetWebVersion_Web().Tables[0].Rows[0];
            // ToString lets the test compare WebCP as text, whatever column type holds it.
            Assert.Equal("45", row["WebCP"].ToString());
            Assert.Equal("4.5.0", row["WebVersion"]);
            Assert.Equal("4.5.0", dataAccess.GetUpdatedWebVersion_Web());
        }

        [Fact]
        public void AMissingWebInfoTableGivesNoVersion()
        {
            var dataAccess = new WebVersionUpdateDataAccess();
            // Renaming the table hides it from the data access without deleting its row.
            TestEnvironment.ExecuteOnWebDatabase("ALTER TABLE Web_Info RENAME TO Web_Info_Hidden");
            try
            {
                Assert.False(dataAccess.IsWebInfoTableExists());
                Assert.Null(dataAccess.GetWebVersion_Web());
                Assert.Equal("", dataAccess.GetUpdatedWebVersion_Web());
            }
            finally
            {
                // Restores the table even after a failed assertion, because the other tests expect
                // WebCP 45 and version 4.5.0 in it.
                TestEnvironment.ExecuteOnWebDatabase("ALTER TABLE Web_Info_Hidden RENAME TO Web_Info");
            }
        }

        [Fact]
        public void ConnectedUsersListTheTestsOwnConnection()
        {
            // A distinct application name lets the test pick out its own session among all the
            // rows returned.
            var builder = new SqlConnectionStringBuilder(AppContext.WebConnectionString) { ApplicationName = "WebDBUpdate2 connected users test" };
            using (var connection = new SqlConnection(builder.ConnectionString))
            {
                // The connection must stay open while the query runs, or its session would not be
                // listed.
                connection.Open();
                DataTable users = new WebVersionUpdateDataAccess()
                    .GetConnectedUsersAndApplications("Select hostname, program_name, loginame from sys.sysprocesses where dbid = db_id('{0}')").Tables[0];

                Assert.Contains(users.Rows.Cast<DataRow>(), r => (string)r["program_name"] == builder.ApplicationName && (string)r["loginame"] == builder.UserID);
            }
        }
    }
}
