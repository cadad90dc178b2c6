/*
 * Reads version data from two databases: the web database, through an Enterprise Library
 * SqlDatabase, and the local POS database, through a GenericDatabase whose provider (Oracle or
 * PostgreSQL) follows AppContext.DatabaseType. The constructor fixes the command timeout and both
 * connections. Most queries go through one of two private helpers that apply the timeout, indent
 * the logger for the call, and log the query and error before rethrowing. Reads of Web_Info first
 * confirm the table exists through the sys.Tables view of the web database's catalog.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Management;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using Npgsql;
using Oracle.ManagedDataAccess.Client;

namespace WebDBUpdate2.SQL
{
    public class WebVersionUpdateDataAccess
    {        
        //Connection reference holders
        private SqlDatabase WebDB;
        /// <summary>
        /// Left unset when DatabaseType is neither ORACLE nor POSTGRESQL.
        /// </summary>
        private Database POSDB;        

        private int _commandTimeout;
        private bool _serverMachineResolutionDone;
        private bool _isServerMachine;
        
        public WebVersionUpdateDataAccess()
        {
            // The value is in seconds, as DbCommand.CommandTimeout expects; an empty setting gives
            // 300 and a non-numeric one makes Convert.ToInt32 throw.
            var cto = AppContext.AppSettings.Settings["CommandTimeout"].Value;
            if (!string.IsNullOrEmpty(cto))
            {
                _commandTimeout = Convert.ToInt32(cto);
            }
            else
            {
                _commandTimeout = 300;
            }

            // Resets the indent so the helpers' increments start from zero for this instance.
            Logger.IndentLevel = 0;
            var webConnectionString = AppContext.WebConnectionString;
            WebDB = new SqlDatabase(webConnectionString);

            var posConnectionString = AppContext.CurrentConfiguration.ConnectionStrings.ConnectionStrings["POSLiteSQL"].ConnectionString;

            if (AppContext.DatabaseType == TordarixDBType.ORACLE)
            {
                // The connection object only identifies the provider whose factory is returned;
                // GenericDatabase then opens its own connections from the string.
                DbProviderFactory factory = DbProviderFactories.GetFactory(new OracleConnection(posConnectionString));
                POSDB = new GenericDatabase(posConnectionString, factory);
            }

            if (AppContext.DatabaseType == TordarixDBType.POSTGRESQL)
            {
                var pgb = new NpgsqlConnectionStringBuilder(posConnectionString);
                // With pooling off, each command opens a new physical PostgreSQL connection, and
                // closing it releases that connection.
                pgb.Pooling = false;
                DbProviderFactory factory = DbProviderFactories.GetFactory(new NpgsqlConnection(pgb.ConnectionString));
                POSDB = new GenericDatabase(pgb.ConnectionString, factory);
            }
        }

        /// <summary>
        /// Returns the first row's WebVersion, or an empty string when Web_Info is missing or has
        /// no rows.
        /// </summary>
        public string GetUpdatedWebVersion_Web()
        {
            DataSet ds = null;
            string version = "";            

            if (IsWebInfoTableExists())
            {
                string selectQuery = "Select WebVersion from Web_Info";
                ds = LoggedGetDataSet_Web(selectQuery);

                if (ds.Tables[0].Rows.Count > 0)
                    return Convert.ToString(ds.Tables[0].Rows[0]["WebVersion"]);
            }            

            return version;
        }

        /// <summary>
        /// Returns null rather than an empty DataSet when Web_Info is missing; the form checks for
        /// that null.
        /// </summary>
        public DataSet GetWebVersion_Web()
        {
            DataSet ds = null;            

            if (IsWebInfoTableExists())
            {
                string selectQuery = "Select WebCP, WebVersion from Web_Info";
                ds = LoggedGetDataSet_Web(selectQuery);
            }

            return ds;
        }

        public DataSet GetWebPatchDetails_Local()
        {
            string packDefQuery = "Select CP, WebCP from gateway.packdef";
            return LoggedGetDataSet_Local(packDefQuery);
        }

        /// <summary>
        /// Unlike the web helper, this one writes the query to the log only when it fails; finally
        /// restores the indent even on a throw, and throw keeps the original stack trace.
        /// </summary>
        private DataSet LoggedGetDataSet_Local(string query)
        {
            try
            {
                Logger.IndentLevel++;
                DbCommand command = POSDB.GetSqlStringCommand(query);
                command.CommandTimeout = _commandTimeout;
                return POSDB.ExecuteDataSet(command);
            }
            catch (Exception ex)
            {
                Logger.LogToFile(query);
                Logger.LogError(ex);
                throw;
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        /// <summary>
        /// Logs each query before running it, one indent level deeper than the caller.
        /// </summary>
        private DataSet LoggedGetDataSet_Web(string query)
        {
            try
            {
                Logger.IndentLevel++;
                Logger.LogToFile(query);
                DbCommand command = WebDB.GetSqlStringCommand(query);
                command.CommandTimeout = _commandTimeout;
                return WebDB.ExecuteDataSet(command);
            }
            catch (Exception ex)
            {
                Logger.LogToFile(query);
                Logger.LogError(ex);
                throw;
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }        

        /// <summary>
        /// The query's {0} is filled with the web connection's catalog name, so for catalog WebDB
        /// the form's query asks for db_id('WebDB'); it runs without the logging helper.
        /// </summary>
        public DataSet GetConnectedUsersAndApplications(string query)
        {
            var builder = new SqlConnectionStringBuilder(WebDB.ConnectionString);
            var initialCatalog = builder.InitialCatalog;

            query = string.Format(query, initialCatalog);
            DbCommand command = WebDB.GetSqlStringCommand(query);
            command.CommandTimeout = _commandTimeout;
            return WebDB.ExecuteDataSet(command);
        }

        public bool IsWebInfoTableExists()
        {
            var builder = new SqlConnectionStringBuilder() { ConnectionString = AppContext.WebConnectionString };
            var initialCatalog = builder.InitialCatalog;

            // Brackets quote the catalog with any ] doubled, so a catalog named a]b becomes
            // [a]]b].
            string webInfoTableCheckQuery = "Select * from [" + initialCatalog.Replace("]", "]]") + "].sys.Tables where name = 'Web_Info'";
            return WebDB.ExecuteDataSet(CommandType.Text, webInfoTableCheckQuery).Tables[0].Rows.Count > 0;
        }
    }
}
