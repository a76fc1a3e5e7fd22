// The host's part, and no more: a database from the schema with a few rows, a session, a fresh
// open connection for each call, and the results printed.
using System;
using System.IO;
using Oracle.ManagedDataAccess.Client;

namespace example
{
    public static class Program
    {
        public static void Main()
        {
            string lcDatabase = Path.Combine(Path.GetTempPath(), "fundssecuritiesflush-example.db");
            foreach (string lcFile in Directory.GetFiles(Path.GetTempPath(), "fundssecuritiesflush-example.*")) File.Delete(lcFile);
            string lcConnection = "Data Source=" + lcDatabase;

            using (OracleConnection loConnection = new OracleConnection(lcConnection))
            {
                loConnection.Open();
                string lcSchema = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql"));
                foreach (string lcStatement in lcSchema.Split(';'))
                {
                    // Splitting on semicolons leaves a blank piece after the last statement; blank
                    // pieces are skipped, not run.
                    if (lcStatement.Trim() != string.Empty) new OracleCommand(lcStatement, loConnection).ExecuteNonQuery();
                }
                // One voucher row for firm 1 and year 2024, matching the session values set below.
                new OracleCommand("insert into FA_REQTRAN (FIRMNO, FINYEAR, VOUCHERNO, CBCODE, DRCHQNO, CHQNO, DELETED) values ('1', 2024, 'V1', 'HDFC', 'AAB-', '100234', 0)", loConnection).ExecuteNonQuery();
            }

            Ldcommon.ldclasslibrary loLdcommon = new Ldcommon.ldclasslibrary();
            loLdcommon.gcFirmnumber = "1";
            loLdcommon.gnFinancialyear = 2024;
            loLdcommon.gcFinancialyear = "2024";
            loLdcommon.gcUserid = "ADMIN";
            loLdcommon.gcBranchid = "HO";

            foreach (string lcSeries in new[] { "AB", "CD" })
            {
                // A new connection is opened for each series because the call works through
                // gcConn, and the commands it runs refuse a connection that is not open.
                loLdcommon.gcConn = new OracleConnection(lcConnection);
                loLdcommon.gcConn.Open();
                string lcChequeno = new fundssecuritiesflush.fundssecurities().lastchequeno("A1", "HDFC", lcSeries, 42, loLdcommon);
                Console.WriteLine("lastchequeno series " + lcSeries + ": " + (lcChequeno ?? "(null)") + "  message: " + loLdcommon.gcErrormessage);
            }
        }
    }
}
