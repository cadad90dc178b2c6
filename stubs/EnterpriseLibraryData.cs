// Working replacement for Microsoft.Practices.EnterpriseLibrary.Data, which no registry here
// serves: the members the program calls, doing the work through ADO.NET with the provider
// factory's connection, command and data adapter.
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public abstract class Database
    {
        private readonly DbProviderFactory _factory;

        /// <summary>
        /// A null or empty connection string and a null factory are accepted here, unlike
        /// Enterprise Library, which throws on both; the fault only shows once a connection or
        /// command is made.
        /// </summary>
        protected Database(string connectionString, DbProviderFactory dbProviderFactory)
        {
            ConnectionString = connectionString;
            _factory = dbProviderFactory;
        }

        public string ConnectionString { get; private set; }

        public DbCommand GetSqlStringCommand(string query)
        {
            DbCommand command = _factory.CreateCommand();
            command.CommandType = CommandType.Text;
            command.CommandText = query;
            return command;
        }

        public DataSet ExecuteDataSet(CommandType commandType, string commandText)
        {
            using (DbCommand command = GetSqlStringCommand(commandText))
            {
                command.CommandType = commandType;
                return ExecuteDataSet(command);
            }
        }

        public DataSet ExecuteDataSet(DbCommand command)
        {
            using (DbConnection connection = _factory.CreateConnection())
            {
                connection.ConnectionString = ConnectionString;
                connection.Open();
                command.Connection = connection;
                DbDataAdapter adapter = _factory.CreateDataAdapter();
                adapter.SelectCommand = command;
                DataSet dataSet = new DataSet();
                adapter.Fill(dataSet);
                return dataSet;
            }
        }
    }

    public class GenericDatabase : Database
    {
        public GenericDatabase(string connectionString, DbProviderFactory dbProviderFactory)
            : base(connectionString, dbProviderFactory)
        {
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Data.Sql
{
    public class SqlDatabase : Database
    {
        public SqlDatabase(string connectionString)
            : base(connectionString, SqlClientFactory.Instance)
        {
        }
    }
}
