/*
 * Gives each test its own database file in a new temp folder, built by running schema.sql from the
 * output folder and then the test's seed statements. Run and Query each use a short-lived
 * connection, while Session hands out one that is already open and left to the code under test.
 */
using System;
using System.Data;
using System.IO;
using Oracle.ManagedDataAccess.Client;

namespace fundssecuritiesflush.Tests
{
    /// <summary>
    /// A database file of the stand-in, made from the shipped schema in a folder of its own, and
    /// sessions on it as the host fills them.
    /// </summary>
    internal sealed class TestDatabase : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps instances off each other's files.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "fsf-" + Guid.NewGuid().ToString("N"));
        public readonly string ConnectionString;

        public TestDatabase(params string[] taStatements)
        {
            Directory.CreateDirectory(Folder);
            ConnectionString = "Data Source=" + Path.Combine(Folder, "test.db");
            // Each ';'-separated piece runs as one statement, and blank pieces such as the one
            // after the final ';' are skipped.
            Run(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")).Split(';'));
            Run(taStatements);
        }

        public void Run(params string[] taStatements)
        {
            using (OracleConnection loConnection = new OracleConnection(ConnectionString))
            {
                loConnection.Open();
                foreach (string lcStatement in taStatements)
                {
                    if (lcStatement.Trim() != string.Empty) new OracleCommand(lcStatement, loConnection).ExecuteNonQuery();
                }
            }
        }

        public DataTable Query(string tcSql)
        {
            DataTable ldtResult = new DataTable();
            using (OracleConnection loConnection = new OracleConnection(ConnectionString))
            {
                // Fill opens and closes the connection itself.
                new OracleDataAdapter(tcSql, loConnection).Fill(ldtResult);
            }
            return ldtResult;
        }

        /// <summary>A signed-in session of firm 1, year 2024, on a fresh open connection.</summary>
        public Ldcommon.ldclasslibrary Session()
        {
            Ldcommon.ldclasslibrary loLdcommon = new Ldcommon.ldclasslibrary();
            loLdcommon.gcFirmnumber = "1";
            loLdcommon.gnFinancialyear = 2024;
            loLdcommon.gcFinancialyear = "2024";
            loLdcommon.gcUserid = "ADMIN";
            loLdcommon.gcBranchid = "HO";
            loLdcommon.gcBranchcode = "HO";
            loLdcommon.gcConn = new OracleConnection(ConnectionString);
            loLdcommon.gcConn.Open();
            return loLdcommon;
        }

        public void Dispose()
        {
            // An IOException while deleting is ignored, so cleanup cannot fail a test.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
