// Stand-in for Oracle's managed provider (Oracle.ManagedDataAccess), which no registry here
// serves for net48. No Oracle server can be had here either: Open always fails and says so.
// The POS database runs on PostgreSQL here.
using System;
using System.Data;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    /// <summary>
    /// Only CreateConnection is overridden. CreateCommand, CreateDataAdapter and the rest keep
    /// DbProviderFactory's null result, whereas Oracle's factory returns its own objects.
    /// </summary>
    public sealed class OracleClientFactory : DbProviderFactory
    {
        public static readonly OracleClientFactory Instance = new OracleClientFactory();

        public override DbConnection CreateConnection()
        {
            return new OracleConnection();
        }
    }

    public sealed class OracleConnection : DbConnection
    {
        public OracleConnection()
        {
        }

        public OracleConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString { get; set; }
        public override string Database { get { return string.Empty; } }
        public override string DataSource { get { return string.Empty; } }
        public override string ServerVersion { get { return string.Empty; } }
        public override ConnectionState State { get { return ConnectionState.Closed; } }

        protected override DbProviderFactory DbProviderFactory
        {
            get { return OracleClientFactory.Instance; }
        }

        public override void Open()
        {
            throw new InvalidOperationException("No Oracle server is here: this is a stand-in for Oracle's provider. Set DatabaseType to POSTGRESQL.");
        }

        public override void Close()
        {
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new NotSupportedException();
        }

        protected override DbCommand CreateDbCommand()
        {
            throw new NotSupportedException();
        }
    }
}
