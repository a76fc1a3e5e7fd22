/*
 * Exercises the payment side of fundssecurities against a throwaway database. findemexport reads a
 * balances XML written here, writes finance, stock and margin files and advances the cheque
 * series. CopyFiletoServer copies files to a server folder and registers them, and
 * Duplicatereceiptchequeno checks whether a cheque number is already in use. Each test seeds its
 * own TestDatabase and takes a fresh Session for every call it checks. It then reads outcomes from
 * the session's message fields, the returned data and direct table queries.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace fundssecuritiesflush.Tests
{
    public class PaymentTests
    {
        /// <summary>
        /// Seed rows for a successful export. The cqddet serial 120 is the last one used, so the
        /// first cheque becomes 121. The risk_master row gives mastercode M1 and fathername FATHER
        /// to the second payment. The bank details row supplies the bank name that reaches
        /// MFBankdetails.
        /// </summary>
        private static readonly string[] maSeries =
        {
            "insert into cqddet values ('1', 2024, 'AB', 'CQ', 120, 5000)",
            "insert into risk_master (firmcode, riskno, mastercode, fathername, isheadoffice, branchcode, location) values ('1', 7, 'M1', 'FATHER', 'Y', 'B1', 'MUMBAI')",
            "insert into Bankdetails values ('1', 'B1', 2024, 3, 'HDFC BANK', 'FORT', 'F01', 'HDFC0000001', '999', 'CA', '2024-01-01 00:00:00', '2025-03-31 00:00:00', 0, 0, 10, 0, 10, 0, 10, 100, 12, 0, 0, 1, 1)",
        };

        /// <summary>
        /// Adds one balance row. Every string column is first set to its own upper-cased name, so
        /// any text column that reaches an output file is recognisable, as SHAREHOLDER and
        /// OURINSTNAME are in the asserts. payableamt is credit minus debit, so 300 and 10 give
        /// 290.
        /// </summary>
        private static void Balance(DataTable tdtBalances, string tcAccount, double tnCredit, double tnDebit, string tcInstcode, string tcBranchno, bool tlUnpledged)
        {
            DataRow loRow = tdtBalances.NewRow();
            foreach (DataColumn loColumn in tdtBalances.Columns) if (loColumn.DataType == typeof(string)) loRow[loColumn] = loColumn.ColumnName.ToUpperInvariant();
            loRow["ourbankaccountno"] = tcAccount;
            loRow["credit"] = tnCredit;
            loRow["debit"] = tnDebit;
            loRow["payableamt"] = tnCredit - tnDebit;
            loRow["ourinstcode"] = tcInstcode;
            loRow["ourbankbranchno"] = tcBranchno;
            loRow["cmasterpan"] = "PAN" + tcAccount;
            // tlUnpledged puts DateTime.MinValue in both date columns; accounts 111 and 333 are
            // built this way, and their PANs are the ones that head the margin file lines.
            loRow["dsplmts15"] = tlUnpledged ? DateTime.MinValue : new DateTime(2024, 3, 1);
            loRow["dspunmts15"] = tlUnpledged ? DateTime.MinValue : new DateTime(2024, 3, 2);
            loRow["lsplmts15"] = 4;
            loRow["lspunmts15"] = 4;
            tdtBalances.Rows.Add(loRow);
        }

        /// <summary>
        /// Calls findemexport with fixed header lines, bank code, amount 300 and dates, reading
        /// balances.xml from the database folder. It joins the three output paths with '|', so a
        /// refused call returns "||".
        /// </summary>
        private static string Export(TestDatabase toDatabase, Ldcommon.ldclasslibrary loLdcommon, DateTime tdVoucherdate, string tcSeriestag, out DataSet tdsExport)
        {
            string lcFin, lcStk, lcMar;
            tdsExport = new fundssecurities().findemexport(tdVoucherdate, new DateTime(2024, 4, 1), loLdcommon, toDatabase.Folder + "/", "balances.xml", "AB", tcSeriestag,
                "LINE1", "LINE2", "LINE3", "LINE4", "HDFC", 300, new DateTime(2024, 6, 10), 0, 0, out lcFin, out lcStk, out lcMar);
            return lcFin + "|" + lcStk + "|" + lcMar;
        }

        [Fact]
        public void findemexport_writes_the_payment_files_for_payable_rows_and_advances_the_series()
        {
            using (TestDatabase loDatabase = new TestDatabase(maSeries))
            {
                DataTable ldtBalances = new DataTable("balance");
                foreach (string lcColumn in new[] { "ourbankaccountno", "micr", "ifsc", "ourinstcode", "ourinstname", "ourbankbranchno", "shareholder", "cmasterpan", "clients15", "cisin15", "cisin",
                    "cscripname", "dspmardate", "nspmarqty", "dexpirydate", "csegment_f", "csegment_t", "ctrxno", "ccmbrcd", "ctmid", "ctmname", "cgrouptype", "ccomments", "sharecat_name",
                    "cshareacctype", "cgsttype", "cbensallocmethod", "cbensallocmmarinepost" }) ldtBalances.Columns.Add(lcColumn);
                ldtBalances.Columns.Add("credit", typeof(double));
                ldtBalances.Columns.Add("debit", typeof(double));
                ldtBalances.Columns.Add("payableamt", typeof(double));
                ldtBalances.Columns.Add("dsplmts15", typeof(DateTime));
                ldtBalances.Columns.Add("dspunmts15", typeof(DateTime));
                ldtBalances.Columns.Add("lsplmts15", typeof(int));
                ldtBalances.Columns.Add("lspunmts15", typeof(int));
                // In the asserts only 111 and 222 get cheques; 333 (net 290), 444 (zero) and the
                // blank account do not.
                Balance(ldtBalances, "111", 1000, 0, "-1", "0", true);
                Balance(ldtBalances, "222", 500, 0, "m1", "777", false);
                Balance(ldtBalances, "333", 300, 10, "-1", "0", true);
                Balance(ldtBalances, "444", 0, 0, "-1", "0", false);
                Balance(ldtBalances, "", 200, 0, "-1", "0", false);
                ldtBalances.WriteXml(Path.Combine(loDatabase.Folder, "balances.xml"), XmlWriteMode.WriteSchema);

                DataSet ldsExport;
                Ldcommon.ldclasslibrary loLdcommon = loDatabase.Session();
                string[] laFiles = Export(loDatabase, loLdcommon, new DateTime(2024, 6, 10), "CQ", out ldsExport).Split('|');
                // On success findemexport leaves the session's connection null.
                Assert.Equal("(*)Downloaded Files will be opened now.", loLdcommon.gcErrormessage);
                Assert.Null(loLdcommon.gcConn);

                string lcMaster = Convert.ToString(ldsExport.Tables["Export"].Select("fname is not null")[0]["fname"]);
                string[] laMaster = File.ReadAllLines(lcMaster);
                // Four lines for two payments, with the payment rows at 0 and 2.
                Assert.Equal(4, laMaster.Length);
                // A cheque reference is the series tag, the AB argument padded and a seven-digit
                // serial. For 111, whose branch number is "0", the 300 argument fills the field
                // where 222 shows its own 777.
                Assert.StartsWith("CQAB   0000121\",\"10/06/2024\",\"HDFC\",\"111\",\"SHAREHOLDER\",\"300\",\"1000\",", laMaster[0]);
                Assert.StartsWith("CQAB   0000122\",\"10/06/2024\",\"HDFC\",\"222\",\"SHAREHOLDER\",\"777\",\"500\",", laMaster[2]);
                // Row 222's lower-case code m1 appears as M1 and brings in FATHER from the
                // risk_master seed row.
                Assert.Contains("\"M1 OURINSTNAME MICR OURINSTNAME 777 500\",\"FATHER OURINSTNAME", laMaster[2]);
                Assert.Contains("\"LINE1\",\"LINE2\",\"LINE3\",\"LINE4\"", laMaster[0]);
                // The finance file has one line per cheque.
                Assert.Equal(new[] { "1000\",\"CQAB   0000121\",\"300\",\"1000\",\"", "500\",\"CQAB   0000122\",\"777\",\"500\",\"" }, File.ReadAllLines(laFiles[0]));
                Assert.Equal("", File.ReadAllText(laFiles[1]));
                Assert.Equal(new[] { "PAN111", "PAN333" }, File.ReadAllLines(laFiles[2]).Select(lcLine => lcLine.Split(',')[0]));
                Assert.Equal("HDFC BANK", ldsExport.Tables["MFBankdetails"].Rows[0]["bankin"]);
                // Two cheques moved the stored serial from 120 to 122.
                Assert.Equal(122m, loDatabase.Query("select cqdsrl from cqddet").Rows[0][0]);
            }
        }

        [Fact]
        public void findemexport_refuses_an_early_voucher_date_another_tag_a_locked_date_and_a_missing_series()
        {
            // The lock covers the date of the second and third calls. No cqddet row is seeded, so
            // a date outside the lock fails at the series lookup.
            using (TestDatabase loDatabase = new TestDatabase("insert into lockstatus values ('1', 'CQ', '2024-06-01 00:00:00', '2024-06-30 00:00:00')"))
            {
                DataSet ldsExport;
                Ldcommon.ldclasslibrary loLdcommon = loDatabase.Session();
                Assert.Equal("||", Export(loDatabase, loLdcommon, new DateTime(2024, 3, 31), "CQ", out ldsExport));
                Assert.Null(ldsExport);
                Assert.Equal("(*)Voucher date cant be less than financial year start date", loLdcommon.gcErrormessage);

                // A fresh session per call keeps one call's message out of the next assert.
                loLdcommon = loDatabase.Session();
                // This date is inside the lock, yet the tag message answers, so the tag is checked
                // before the lock.
                Export(loDatabase, loLdcommon, new DateTime(2024, 6, 10), "DD", out ldsExport);
                Assert.Equal("(*)CheckBook Series Tag Must be CQ", loLdcommon.gcErrormessage);

                loLdcommon = loDatabase.Session();
                Export(loDatabase, loLdcommon, new DateTime(2024, 6, 10), "CQ", out ldsExport);
                Assert.Null(ldsExport);
                Assert.Equal("(*)CQ is locked for 10/06/2024", loLdcommon.gcErrormessage);

                loLdcommon = loDatabase.Session();
                // A date after the lock passes that check and then fails on the missing series
                // row.
                Export(loDatabase, loLdcommon, new DateTime(2024, 7, 1), "CQ", out ldsExport);
                Assert.Null(ldsExport);
                Assert.Equal("(*)Check Book Series Record Not Found.cant continue.", loLdcommon.gcErrormessage);
            }
        }

        /// <summary>
        /// The server folder is given to gcOracledmpdir as a file URI, and each upload is read back
        /// from rows in Stp_ftpserverfileupload.
        /// </summary>
        [Fact]
        public void CopyFiletoServer_uploads_both_files_and_registers_them_together_or_stops_at_a_failed_upload()
        {
            using (TestDatabase loDatabase = new TestDatabase())
            {
                string lcServer = Path.Combine(loDatabase.Folder, "server");
                Directory.CreateDirectory(lcServer);
                string lcFin = Path.Combine(loDatabase.Folder, "PaymFIN.txt"), lcMar = Path.Combine(loDatabase.Folder, "PaymMAR.txt");
                File.WriteAllText(lcFin, "finance");
                File.WriteAllText(lcMar, "margin");
                Ldcommon.ldclasslibrary loLdcommon = loDatabase.Session();
                loLdcommon.gcOracledmpdir = new Uri(lcServer).AbsoluteUri;
                // The empty middle path produces no upload row; batch 4 and both dates are written
                // with the two files.
                Assert.True(new fundssecurities().CopyFiletoServer(new DateTime(2024, 6, 10), lcFin, "", lcMar, loLdcommon, new DateTime(2024, 6, 11), 4));
                Assert.Equal("NO ERROR", loLdcommon.gcErrormessage);

                DataTable ldtCalls = loDatabase.Query("select pcFirmnumber, pdFromdate, pcTmpfilename, pnBatchnumber from Stp_ftpserverfileupload order by rowid");
                // Row 0 carries firm 1, the first date and batch 4, and row 1 carries the second
                // date. Each pcTmpfilename names the copy in the server folder.
                Assert.Equal(new object[] { "1", new DateTime(2024, 6, 10), 4m }, new[] { 0, 1, 3 }.Select(lnI => ldtCalls.Rows[0][lnI]));
                Assert.Equal(new DateTime(2024, 6, 11), ldtCalls.Rows[1]["pdFromdate"]);
                Assert.Equal("finance", File.ReadAllText(Path.Combine(lcServer, Convert.ToString(ldtCalls.Rows[0]["pcTmpfilename"]))));
                Assert.Equal("margin", File.ReadAllText(Path.Combine(lcServer, Convert.ToString(ldtCalls.Rows[1]["pcTmpfilename"]))));

                loLdcommon = loDatabase.Session();
                loLdcommon.gcOracledmpdir = new Uri(lcServer).AbsoluteUri;
                // The first file is missing, so the call fails and names that path. The table
                // still has two rows, so the existing margin file is not registered either.
                Assert.False(new fundssecurities().CopyFiletoServer(new DateTime(2024, 6, 10), lcFin + ".missing", "", lcMar, loLdcommon, new DateTime(2024, 6, 11), 4));
                Assert.StartsWith("Upload of " + lcFin + ".missing failed", loLdcommon.gcErrormessage);
                Assert.Equal(2, loDatabase.Query("select * from Stp_ftpserverfileupload").Rows.Count);
            }
        }

        [Fact]
        public void Duplicatereceiptchequeno_flags_a_used_cheque_and_passes_a_new_one_or_no_bank()
        {
            // V1 holds cheque 100234 live; V3 holds 100235 but is marked deleted.
            using (TestDatabase loDatabase = new TestDatabase("insert into FA_REQTRAN (FIRMNO, FINYEAR, VOUCHERNO, CBCODE, DRCHQNO, CHQNO, DELETED) values ('1', 2024, 'V1', 'HDFC', 'AAB-', '100234', 0)",
                "insert into FA_REQTRAN (FIRMNO, FINYEAR, VOUCHERNO, CBCODE, DRCHQNO, CHQNO, DELETED) values ('1', 2024, 'V3', 'HDFC', 'AAB-', '100235', 1)"))
            {
                Ldcommon.ldclasslibrary loLdcommon = loDatabase.Session();
                // The padded number still matches 100234. V2 is a different voucher, so the match
                // counts as a duplicate and a warning is set.
                Assert.False(new fundssecurities().Duplicatereceiptchequeno("HDFC BANK", "HDFC", " 100234 ", "V2", loLdcommon));
                Assert.Equal("Duplicate Cheque number exist", loLdcommon.gcWarningmessage);

                loLdcommon = loDatabase.Session();
                // 100235 exists only on a deleted row, so it passes.
                Assert.True(new fundssecurities().Duplicatereceiptchequeno("HDFC BANK", "HDFC", "100235", "V2", loLdcommon));
                Assert.Equal("Record saved", loLdcommon.gcErrormessage);
                // The cheque's own voucher V1 is not counted against itself.
                Assert.True(new fundssecurities().Duplicatereceiptchequeno("HDFC BANK", "HDFC", "100234", "V1", loDatabase.Session()));

                // An empty bank name passes, while an empty cheque number fails.
                Assert.True(new fundssecurities().Duplicatereceiptchequeno("", "HDFC", "100234", "V1", loDatabase.Session()));
                Assert.False(new fundssecurities().Duplicatereceiptchequeno("HDFC BANK", "HDFC", "", "V1", loDatabase.Session()));
            }
        }
    }
}
