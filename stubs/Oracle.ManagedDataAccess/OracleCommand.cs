// Stand-in for the Oracle client's command, parameters and data adapter: statements run on the
// SQLite connection of OracleConnection, after OracleSql has bound the :name placeholders (by name,
// or by position when BindByName is off) and turned ROWNUM filters into LIMIT. A stored procedure
// call is recorded as a row of the table named after the procedure, one column a input parameter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace Oracle.ManagedDataAccess.Client
{
    public enum OracleDbType { Char, Varchar2, Date, Int32 }

    public sealed class OracleCommand : DbCommand
    {
        private readonly OracleParameterCollection moParameters = new OracleParameterCollection();

        public OracleCommand() { CommandText = string.Empty; }

        public OracleCommand(string tcCommandText, OracleConnection toConnection) { CommandText = tcCommandText; Connection = toConnection; }

        public bool BindByName { get; set; }

        /// <summary>When above zero, each parameter value is an array and the statement runs once a element.</summary>
        public int ArrayBindCount { get; set; }

        public override string CommandText { get; set; }
        /// <summary>
        /// This value is stored but never passed to the SQLite command, so no timeout applies,
        /// whereas the Oracle client stops a statement that runs past it.
        /// </summary>
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new OracleConnection Connection { get; set; }
        protected override DbConnection DbConnection { get { return Connection; } set { Connection = (OracleConnection)value; } }

        public new OracleParameterCollection Parameters { get { return moParameters; } }
        protected override DbParameterCollection DbParameterCollection { get { return moParameters; } }

        public new OracleTransaction Transaction { get; set; }
        protected override DbTransaction DbTransaction { get { return Transaction; } set { Transaction = (OracleTransaction)value; } }

        /// <summary>
        /// Both methods do nothing in this stub; the Oracle client's Cancel stops a statement that
        /// is running on the connection.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return new OracleParameter(); }

        private SqliteCommand Build(int tnArrayIndex)
        {
            if (Connection == null || Connection.State != ConnectionState.Open) throw new InvalidOperationException("Connection must be open for this operation");
            SqliteCommand loCommand = Connection.Sqlite.CreateCommand();
            loCommand.Transaction = Connection.ActiveTransaction == null ? null : Connection.ActiveTransaction.Sqlite;
            List<OracleParameter> laInputs = moParameters.Items.Where(loParam => loParam.Direction != ParameterDirection.Output && loParam.Direction != ParameterDirection.ReturnValue).ToList();
            if (CommandType == CommandType.StoredProcedure)
            {
                loCommand.CommandText = "insert into " + CommandText + " (" + string.Join(", ", laInputs.Select(loParam => OracleSql.Name(loParam.ParameterName)))
                    + ") values (" + string.Join(", ", laInputs.Select((loParam, lnI) => "@p" + lnI.ToString())) + ")";
                for (int lnI = 0; lnI < laInputs.Count; lnI++) loCommand.Parameters.AddWithValue("@p" + lnI.ToString(), OracleSql.ToSqlite(laInputs[lnI].Value, tnArrayIndex));
                // Output and return value parameters come back as DBNull, where the Oracle client
                // fills them with what the procedure sets.
                foreach (OracleParameter loParam in moParameters.Items.Except(laInputs)) loParam.Value = DBNull.Value;
                return loCommand;
            }
            loCommand.CommandText = OracleSql.Translate(CommandText, BindByName, laInputs, tnArrayIndex, loCommand.Parameters);
            return loCommand;
        }

        private static OracleException Wrap(SqliteException toException)
        {
            // Number carries the SQLite error code, not the ORA- error number the Oracle client
            // gives.
            return new OracleException(toException.SqliteErrorCode, toException.Message, toException);
        }

        public override int ExecuteNonQuery()
        {
            int lnRows = 0;
            for (int lnI = 0; lnI < Math.Max(1, ArrayBindCount); lnI++)
            {
                using (SqliteCommand loCommand = Build(ArrayBindCount > 0 ? lnI : -1))
                {
                    try { lnRows += loCommand.ExecuteNonQuery(); }
                    catch (SqliteException loEx) { throw Wrap(loEx); }
                }
            }
            return lnRows;
        }

        public override object ExecuteScalar()
        {
            DataTable ldtResult = Query();
            return ldtResult.Rows.Count == 0 || ldtResult.Columns.Count == 0 ? null : ldtResult.Rows[0][0];
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior tnBehavior)
        {
            // The behavior argument is ignored, so CommandBehavior.CloseConnection does not close
            // the connection when the reader closes, unlike the Oracle client. All rows are read
            // before the reader is handed back.
            return Query().CreateDataReader();
        }

        private DataTable Query()
        {
            using (SqliteCommand loCommand = Build(-1))
            {
                try
                {
                    using (SqliteDataReader loReader = loCommand.ExecuteReader()) return OracleSql.Read(loReader);
                }
                catch (SqliteException loEx) { throw Wrap(loEx); }
            }
        }
    }

    public sealed class OracleParameter : DbParameter, IDisposable
    {
        public OracleParameter() { ParameterName = string.Empty; SourceColumn = string.Empty; }

        public OracleParameter(string tcName, object toValue) : this() { ParameterName = tcName; Value = toValue; }

        public OracleParameter(string tcName, OracleDbType tnType) : this() { ParameterName = tcName; OracleDbType = tnType; }

        public OracleParameter(string tcName, OracleDbType tnType, int tnSize) : this(tcName, tnType) { Size = tnSize; }

        public OracleParameter(string tcName, OracleDbType tnType, int tnSize, ParameterDirection tnDirection) : this(tcName, tnType, tnSize) { Direction = tnDirection; }

        public OracleDbType OracleDbType { get; set; } = OracleDbType.Varchar2;
        public override DbType DbType { get; set; } = DbType.String;
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() { DbType = DbType.String; }
        public void Dispose() { }
    }

    public sealed class OracleParameterCollection : DbParameterCollection
    {
        internal readonly List<OracleParameter> Items = new List<OracleParameter>();

        public OracleParameter Add(OracleParameter toParameter) { Items.Add(toParameter); return toParameter; }
        public OracleParameter Add(string tcName, object toValue) { return Add(new OracleParameter(tcName, toValue)); }
        public OracleParameter Add(string tcName, OracleDbType tnType) { return Add(new OracleParameter(tcName, tnType)); }

        public override int Add(object toValue) { Add((OracleParameter)toValue); return Items.Count - 1; }
        public override void AddRange(Array taValues) { foreach (object loValue in taValues) Add(loValue); }
        public override void Clear() { Items.Clear(); }
        public override bool Contains(object toValue) { return Items.Contains(toValue); }
        public override bool Contains(string tcName) { return IndexOf(tcName) >= 0; }
        public override void CopyTo(Array taArray, int tnIndex) { ((ICollection)Items).CopyTo(taArray, tnIndex); }
        public override int Count { get { return Items.Count; } }
        public override IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
        public override int IndexOf(object toValue) { return Items.IndexOf((OracleParameter)toValue); }
        public override int IndexOf(string tcName) { return Items.FindIndex(loParam => OracleSql.Name(loParam.ParameterName).Equals(OracleSql.Name(tcName), StringComparison.OrdinalIgnoreCase)); }
        public override void Insert(int tnIndex, object toValue) { Items.Insert(tnIndex, (OracleParameter)toValue); }
        public override void Remove(object toValue) { Items.Remove((OracleParameter)toValue); }
        public override void RemoveAt(int tnIndex) { Items.RemoveAt(tnIndex); }
        public override void RemoveAt(string tcName) { Items.RemoveAt(IndexOf(tcName)); }
        public override object SyncRoot { get { return Items; } }
        protected override DbParameter GetParameter(int tnIndex) { return Items[tnIndex]; }
        protected override DbParameter GetParameter(string tcName) { return Items[IndexOf(tcName)]; }
        protected override void SetParameter(int tnIndex, DbParameter toValue) { Items[tnIndex] = (OracleParameter)toValue; }
        protected override void SetParameter(string tcName, DbParameter toValue) { Items[IndexOf(tcName)] = (OracleParameter)toValue; }
    }

    public sealed class OracleDataAdapter : DbDataAdapter
    {
        public OracleDataAdapter(OracleCommand toCommand) { SelectCommand = toCommand; }

        public OracleDataAdapter(string tcSelectCommandText, OracleConnection toConnection) : this(new OracleCommand(tcSelectCommandText, toConnection)) { }

        public new OracleCommand SelectCommand
        {
            get { return (OracleCommand)base.SelectCommand; }
            set { base.SelectCommand = value; }
        }
    }
}
