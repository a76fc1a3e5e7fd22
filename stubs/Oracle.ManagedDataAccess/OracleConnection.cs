// Stand-in for the Oracle client and server (Oracle.ManagedDataAccess.Client): no Oracle server can
// run here, so the connection hands the work to SQLite through Microsoft.Data.Sqlite. The connection
// string's Data Source names the SQLite database file; the schemas INV and DBUSER1 are the files
// <name>.inv.db and <name>.dbuser1.db beside it, attached under those names; DUAL is a temporary
// one-row table. The Oracle functions the SQL uses are listed in OracleSql.cs.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using Microsoft.Data.Sqlite;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleConnection : DbConnection
    {
        private static readonly string[] maSchemas = { "INV", "DBUSER1" };
        private string mcConnectionString = string.Empty;
        internal SqliteConnection Sqlite;
        internal OracleTransaction ActiveTransaction;

        public OracleConnection(string tcConnectionString) { mcConnectionString = tcConnectionString; }

        public override string ConnectionString
        {
            get { return mcConnectionString; }
            set { mcConnectionString = value; }
        }

        public override string Database { get { return string.Empty; } }

        public override string DataSource { get { return Convert.ToString(new DbConnectionStringBuilder { ConnectionString = mcConnectionString }["Data Source"]); } }

        /// <summary>
        /// Reports the SQLite version after a "SQLite " prefix, where the Oracle client reports the
        /// database server's version.
        /// </summary>
        public override string ServerVersion { get { return "SQLite " + (Sqlite == null ? string.Empty : Sqlite.ServerVersion); } }

        public override ConnectionState State { get { return Sqlite == null ? ConnectionState.Closed : Sqlite.State; } }

        public override void Open()
        {
            // Opening a connection that is already open returns quietly here, whereas the Oracle
            // client throws InvalidOperationException.
            if (State == ConnectionState.Open) return;
            string lcFile = DataSource;
            // Pooling is off, so each Open builds a new SQLite connection; the Oracle client pools
            // connections by default.
            Sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = lcFile, Pooling = false }.ToString());
            Sqlite.Open();
            OracleSql.AddFunctions(Sqlite);
            Run("create temp table dual (dummy varchar2(1)); insert into dual values ('X')");
            foreach (string lcSchema in maSchemas)
            {
                Run("attach database '" + Path.ChangeExtension(lcFile, "." + lcSchema.ToLowerInvariant() + Path.GetExtension(lcFile)).Replace("'", "''") + "' as " + lcSchema);
            }
        }

        private void Run(string tcSql)
        {
            using (SqliteCommand loCommand = new SqliteCommand(tcSql, Sqlite)) loCommand.ExecuteNonQuery();
        }

        public override void Close()
        {
            if (Sqlite == null) return;
            ActiveTransaction = null;
            Sqlite.Dispose();
            Sqlite = null;
        }

        public override void ChangeDatabase(string tcDatabaseName) { throw new NotSupportedException(); }

        public new OracleCommand CreateCommand() { return new OracleCommand(string.Empty, this); }

        protected override DbCommand CreateDbCommand() { return CreateCommand(); }

        public new OracleTransaction BeginTransaction() { return (OracleTransaction)BeginDbTransaction(IsolationLevel.Unspecified); }

        protected override DbTransaction BeginDbTransaction(IsolationLevel tnIsolationLevel)
        {
            ActiveTransaction = new OracleTransaction(this, Sqlite.BeginTransaction());
            return ActiveTransaction;
        }

        protected override void Dispose(bool tlDisposing)
        {
            if (tlDisposing) Close();
            base.Dispose(tlDisposing);
        }
    }

    public sealed class OracleTransaction : DbTransaction
    {
        private OracleConnection moConnection;
        internal SqliteTransaction Sqlite;

        internal OracleTransaction(OracleConnection toConnection, SqliteTransaction toTransaction)
        {
            moConnection = toConnection;
            Sqlite = toTransaction;
        }

        /// <summary>Null once the transaction has been committed or rolled back.</summary>
        public new OracleConnection Connection { get { return moConnection; } }

        protected override DbConnection DbConnection { get { return moConnection; } }

        public override IsolationLevel IsolationLevel { get { return Sqlite.IsolationLevel; } }

        public override void Commit() { Sqlite.Commit(); End(); }

        public override void Rollback() { Sqlite.Rollback(); End(); }

        private void End()
        {
            if (moConnection != null && moConnection.ActiveTransaction == this) moConnection.ActiveTransaction = null;
            moConnection = null;
        }

        protected override void Dispose(bool tlDisposing)
        {
            if (tlDisposing) { Sqlite.Dispose(); End(); }
            base.Dispose(tlDisposing);
        }
    }

    public sealed class OracleException : DbException
    {
        internal OracleException(int tnNumber, string tcMessage, Exception toInner) : base(tcMessage, toInner)
        {
            Number = tnNumber;
            HResult = tnNumber;
        }

        public int Number { get; private set; }
    }
}
