/*
 * Checks the report and export methods of fundssecurities against seeded databases. The methods
 * are SebiqtrReport over saved fund holdings, SebiClientqtrReport over high-risk client invoices,
 * SebiClientFinanceReport over contract charges and trades, and SebiQtrExport, which turns a
 * pledge XML into text files. Small helpers build insert statements, and seed rows are placed just
 * inside and just outside each date range, firm, batch or flag so every filter is pinned. Each
 * call gets a fresh Session, and the outcome text is read from gcErrormessage. An empty result
 * comes back as null or as an empty table, depending on the method.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace fundssecuritiesflush.Tests
{
    public class SebiTests
    {
        /// <summary>
        /// Builds one holding row. The security id is SEC plus the fund id, quantity is 10 and both
        /// flags are 0, so only fund, firm, date and income vary.
        /// </summary>
        private static string Fund(string tcFund, string tcFirm, string tcDate, int tnIncome = 0)
        {
            return "insert into Fundsecuritiessaved (Exchange, securityId, firmnmbr, FundId, Effectivedate, itlastupdtdate, Quantity, IncomeAmount, DistributionAmount, Reclassflag, Costflag) values "
                + "('NSE', 'SEC" + tcFund + "', '" + tcFirm + "', '" + tcFund + "', '" + tcDate + "', '" + tcDate + "', 10, " + tnIncome.ToString() + ", 0, 0, 0)";
        }

        [Fact]
        public void SebiqtrReport_returns_the_firms_unflagged_holdings_of_the_date_range_by_fund()
        {
            // F1 sits on the range start and F3 on its end day at 15:30. F2 and F4 fall a day
            // outside the range, F5 belongs to firm 2 and F6 carries income 5.
            using (TestDatabase loDatabase = new TestDatabase(
                Fund("F3", "1", "2024-03-31 15:30:00"), Fund("F1", "1", "2024-03-01 00:00:00"), Fund("F2", "1", "2024-02-29 00:00:00"),
                Fund("F4", "1", "2024-04-01 00:00:00"), Fund("F5", "2", "2024-03-10 00:00:00"), Fund("F6", "1", "2024-03-10 00:00:00", 5)))
            {
                Ldcommon.ldclasslibrary loLdcommon = loDatabase.Session();
                DataTable ldtResult = new fundssecurities().SebiqtrReport(loLdcommon, new DateTime(2024, 3, 1), new DateTime(2024, 3, 31));
                // Only F1 and F3 come back, in fund order although F3 was inserted first. The end
                // day counts in full, and the nonzero income drops F6.
                Assert.Equal(new[] { "F1", "F3" }, ldtResult.Rows.Cast<DataRow>().Select(loRow => Convert.ToString(loRow["FundId"])));
                Assert.Equal("Total Rows: 2", loLdcommon.gcErrormessage);
                // The report leaves the session's connection null.
                Assert.Null(loLdcommon.gcConn);

                loLdcommon = loDatabase.Session();
                // A range with no holdings returns null and sets the no-record message.
                Assert.Null(new fundssecurities().SebiqtrReport(loLdcommon, new DateTime(2025, 3, 1), new DateTime(2025, 3, 31)));
                Assert.Equal("No security record found. Hence data not included in calculation.", loLdcommon.gcErrormessage);
            }
        }

        /// <summary>
        /// Three clients: 1001 (type 1) and 1002 (type 2) are HIGH RISK, and 1003 is LOW RISK. Only
        /// 1001 has a personal-info value and a PAN. 1001 has batch 1 on the range start, batch 2
        /// on the range end and one invoice after the range. 1002 has a CLERK invoice, one by
        /// SYSTEM1 and one with status X.
        /// </summary>
        private static TestDatabase HighRiskClients()
        {
            return new TestDatabase(
                "insert into MASENRICHINFO values ('E02023', '1001', '1', 'B1', 'S1', '1', '2020-01-01 00:00:00', '1', '1', 'HIGH RISK')",
                "insert into MASENRICHINFO values ('E02023', '1002', '1', 'B1', 'S1', '2', '2020-01-01 00:00:00', '1', '1', 'HIGH RISK')",
                "insert into MASENRICHINFO values ('E02023', '1003', '1', 'B1', 'S1', '1', '2020-01-01 00:00:00', '1', '1', 'LOW RISK')",
                "insert into MASTRADINGMASTER values ('E02023', '1001', '1', 'B1', 'S1', 'RAVI', '1980-05-06 00:00:00', 'ABCDE1234F', 'G1')",
                "insert into MASTRADINGMASTER values ('E02023', '1002', '1', 'B1', 'S1', 'ASHA', '1985-07-08 00:00:00', null, null)",
                "insert into MASTRADINGMASTER values ('E02023', '1003', '1', 'B1', 'S1', 'JOHN', '1990-01-01 00:00:00', 'PQRST1234Z', null)",
                "insert into MASPERSONALINFO values ('1001', 'KUMAR', null, null, null, 'IND')",
                "insert into MASPERSONALINFO values ('1002', null, null, null, null, 'IND')",
                "insert into MASPERSONALINFO values ('1003', null, null, null, null, 'IND')",
                "insert into REF_OMAS values ('IND', 'MR')",
                "insert into BILINVOICEMASMV values ('1001', 'E02023', 'C1001', '2024-03-01 00:00:00', 500, 'CLERK', 1, 'A')",
                "insert into BILINVOICEMASMV values ('1001', 'E02023', 'C1001', '2024-03-31 00:00:00', 600, 'CLERK', 2, 'A')",
                "insert into BILINVOICEMASMV values ('1001', 'E02023', 'C1001', '2024-04-01 00:00:00', 700, 'CLERK', 1, 'A')",
                "insert into BILINVOICEMASMV values ('1002', 'E02023', 'C1002', '2024-03-15 00:00:00', 800, 'CLERK', 1, 'A')",
                "insert into BILINVOICEMASMV values ('1002', 'E02023', 'C1002', '2024-03-16 00:00:00', 900, 'SYSTEM1', 1, 'A')",
                "insert into BILINVOICEMASMV values ('1002', 'E02023', 'C1002', '2024-03-17 00:00:00', 950, 'CLERK', 1, 'X')",
                "insert into BILINVOICEMASMV values ('1003', 'E02023', 'C1003', '2024-03-15 00:00:00', 1000, 'CLERK', 1, 'A')");
        }

        [Fact]
        public void SebiClientqtrReport_lists_high_risk_payments_of_the_batch_with_decoded_type_full_name_and_pan()
        {
            using (TestDatabase loDatabase = HighRiskClients())
            {
                Ldcommon.ldclasslibrary loLdcommon = loDatabase.Session();
                // Batch 1 with no client filter drops 1001's batch 2 and out-of-range invoices. It
                // also drops 1002's SYSTEM1 and status X invoices, and leaves out the low-risk
                // 1003.
                DataTable ldtResult = new fundssecurities().SebiClientqtrReport(loLdcommon, new DateTime(2024, 3, 1), 1, "", new DateTime(2024, 3, 31));
                Assert.Equal(2, ldtResult.Rows.Count);
                // Type 1 reads INDIVIDUAL and type 2 reads JOINT. The name is the personal-info
                // value, " / ", the REF_OMAS salutation and the name; without that value it is
                // just salutation and name. Dates are dd/MM/yyyy, and a null PAN reads PAN NOT
                // AVLB.
                Assert.Equal(new object[] { "INDIVIDUAL", "1001", "KUMAR / MR RAVI", "06/05/1980", "ABCDE1234F", "01/03/2024", 500m }, ldtResult.Rows[0].ItemArray);
                Assert.Equal(new object[] { "JOINT", "1002", "MR ASHA", "08/07/1985", "PAN NOT AVLB", "15/03/2024", 800m }, ldtResult.Rows[1].ItemArray);
                Assert.Equal("Load Completed..Row affected By...2", loLdcommon.gcErrormessage);
            }
        }

        [Fact]
        public void SebiClientqtrReport_takes_every_batch_for_minus_one_one_client_by_trcode_and_a_branch_login_by_subbroker()
        {
            using (TestDatabase loDatabase = HighRiskClients())
            {
                // Batch -1 takes every batch, which adds 1001's batch 2 invoice of 600.
                DataTable ldtResult = new fundssecurities().SebiClientqtrReport(loDatabase.Session(), new DateTime(2024, 3, 1), -1, "", new DateTime(2024, 3, 31));
                Assert.Equal(new object[] { 500m, 600m, 800m }, ldtResult.Rows.Cast<DataRow>().Select(loRow => loRow["AMOUNT"]).OrderBy(loAmount => loAmount));

                // With a client code the batch number is not applied: batch 5 has no invoices, yet
                // both in-range invoices of C1001 come back.
                ldtResult = new fundssecurities().SebiClientqtrReport(loDatabase.Session(), new DateTime(2024, 3, 1), 5, "C1001", new DateTime(2024, 3, 31));
                Assert.Equal(new object[] { 500m, 600m }, ldtResult.Rows.Cast<DataRow>().Select(loRow => loRow["AMOUNT"]).OrderBy(loAmount => loAmount));

                Ldcommon.ldclasslibrary loLdcommon = loDatabase.Session();
                // C1003 is low risk, so the result is null.
                Assert.Null(new fundssecurities().SebiClientqtrReport(loLdcommon, new DateTime(2024, 3, 1), 1, "C1003", new DateTime(2024, 3, 31)));
                Assert.Equal("No Records found..", loLdcommon.gcErrormessage);

                loLdcommon = loDatabase.Session();
                loLdcommon.gcBranchid = "T00001";
                // A branch login whose code matches subbroker S1 sees both high-risk clients.
                loLdcommon.gcBranchcode = "S1";
                Assert.Equal(2, new fundssecurities().SebiClientqtrReport(loLdcommon, new DateTime(2024, 3, 1), 1, "", new DateTime(2024, 3, 31)).Rows.Count);
                loLdcommon = loDatabase.Session();
                loLdcommon.gcBranchid = "T00001";
                loLdcommon.gnSubho = 1;
                loLdcommon.gnFamilyfilter = 1;
                loLdcommon.gaSubbranchho = new[] { "S1", "S2" };
                loLdcommon.gaSubbranchcode = new[] { "S2" };
                // With the sub-HO and family flags set, the sub-branch list holds only S2 and
                // gcBranchcode stays HO, so no client matches.
                Assert.Null(new fundssecurities().SebiClientqtrReport(loLdcommon, new DateTime(2024, 3, 1), 1, "", new DateTime(2024, 3, 31)));
                Assert.Equal("No Records found..", loLdcommon.gcErrormessage);
            }
        }

        /// <summary>
        /// Builds one firm-1 trade in settlement N 24001 at rate 10, so the amount is ten times the
        /// quantity; the ISIN is INE plus the scrip.
        /// </summary>
        private static string Trade(string tcParty, string tcScrip, string tcTrsno, int tnQty, string tcDate)
        {
            return "insert into RDETL (FIRM_NO, MAIN_CLIENT_CD, SETT_TYPE, SETT_NO, MAIN_AUTHORISE, SCRIP_CD, SERIES, ISIN, TRANS_CAT, TRSNO, QTY, RATE, AMOUNT, TRANS_DT) values ('1', '"
                + tcParty + "', 'N', '24001', 'AUTH', '" + tcScrip + "', 'EQ', 'INE" + tcScrip + "', 'N-C', '" + tcTrsno + "', " + tnQty.ToString() + ", 10, " + (tnQty * 10).ToString() + ", '" + tcDate + "')";
        }

        [Fact]
        public void SebiClientFinanceReport_gives_trade_types_and_charges_per_client_and_scrip()
        {
            // P1's bill is batch 1 and P2's is batch 2, both on branch B1. Only P1's contract C1
            // has charges, with brokerage -10, and BLOCK is listed in SECURITIES. P1 trades INFY
            // with TRSNO BF on the start day, INFY again on the last day, TCS and BLOCK mid-range,
            // and WIPRO after the range.
            using (TestDatabase loDatabase = new TestDatabase(
                "insert into RCBILL (FIRM_NO, FIRM_CD, PARTY_CODE, SETT_TYPE, SETT_NO, SETT_CODE, AUTHORISE_BY, CONTRACTTYPE, CONNO, BRANCH_CD, NETTRAN_MTM_FALG, BATCH_NO) values ('1', 'F', 'P1', 'N', '24001', 'S24001', 'AUTH', 1, 'C1', 'B1', 'N', 1)",
                "insert into RCBILL (FIRM_NO, FIRM_CD, PARTY_CODE, SETT_TYPE, SETT_NO, SETT_CODE, AUTHORISE_BY, CONTRACTTYPE, CONNO, BRANCH_CD, NETTRAN_MTM_FALG, BATCH_NO) values ('1', 'F', 'P2', 'N', '24001', 'S24001', 'AUTH', 1, 'C2', 'B1', 'N', 2)",
                "insert into RMST values ('P1', 'PARTY ONE', null)",
                "insert into RMST values ('P2', 'PARTY TWO', null)",
                "insert into RCONT (FIRM_NO, FIRM_CD, CONNO, SETT_NO, SETT_TYPE, PARTY_CODE, BROKERAGE, TURNOVER_TAX, STAMP_DUTY, TRANS_CHRG, IPFTAX, BROKERAGE_GST, EXCHANGE_GST, EXCHANGE_CHARGES, NET_AMOUNT) "
                    + "values ('1', 'F', 'C1', '24001', 'N', 'P1', -10, 1, 2, 3, 4, 5, 6, 7, 8)",
                "insert into SECURITIES values ('BLOCK', 'EQ')",
                Trade("P1", "INFY", "BF", 100, "2024-03-01 00:00:00"), Trade("P1", "INFY", "1001", 50, "2024-03-31 00:00:00"), Trade("P1", "TCS", "2001", 30, "2024-03-15 00:00:00"),
                Trade("P1", "BLOCK", "3001", 20, "2024-03-15 00:00:00"), Trade("P1", "WIPRO", "4001", 20, "2024-04-01 00:00:00"), Trade("P2", "TCS", "5001", 40, "2024-03-15 00:00:00")))
            {
                Ldcommon.ldclasslibrary loLdcommon = loDatabase.Session();
                DataTable ldtResult = new fundssecurities().SebiClientFinanceReport(loLdcommon, new DateTime(2024, 3, 1), 1, "", new DateTime(2024, 3, 31));
                // BLOCK and the out-of-range WIPRO trade drop, leaving three rows.
                Assert.Equal("No. Of Rows:3", loLdcommon.gcErrormessage);
                // TRSNO BF yields BF, the last-day INFY trade yields CL and the mid-range TCS
                // trade yields CF.
                Assert.Equal(new[] { "P1 INFY 100 BF", "P1 INFY 50 CL", "P1 TCS 30 CF" }, ldtResult.Rows.Cast<DataRow>()
                    .Select(loRow => loRow["PARTY_CODE"] + " " + loRow["SCRIP_CD"] + " " + loRow["QUANTITY"] + " " + loRow["TRADE_TYPE"]).OrderBy(lcRow => lcRow));
                DataRow loTcs = ldtResult.Select("SCRIP_CD = 'TCS'")[0];
                // Brokerage shows as 10 from the stored -10. The 25 total comes from contract C1's
                // charge columns.
                Assert.Equal(10m, loTcs["BROKERAGE_VALUE"]);
                Assert.Equal(25m, loTcs["Total_Charges"]);
                Assert.Equal("15/03/2024", loTcs["TRANSACTION_DATE"]);

                ldtResult = new fundssecurities().SebiClientFinanceReport(loDatabase.Session(), new DateTime(2024, 3, 1), -1, "", new DateTime(2024, 3, 31));
                // Batch -1 adds P2's TCS trade even though P2 has no contract charges.
                Assert.Equal(4, ldtResult.Rows.Count);

                ldtResult = new fundssecurities().SebiClientFinanceReport(loDatabase.Session(), new DateTime(2024, 3, 1), 2, "P2", new DateTime(2024, 3, 31));
                Assert.Equal("P2 TCS 40 CF", string.Join(",", ldtResult.Rows.Cast<DataRow>().Select(loRow => loRow["PARTY_CODE"] + " " + loRow["SCRIP_CD"] + " " + loRow["QUANTITY"] + " " + loRow["TRADE_TYPE"])));
                // Unlike SebiClientqtrReport, a client code does not lift the batch filter here.
                // P2's bill is batch 2, so batch 1 yields an empty table rather than null.
                Assert.Empty(new fundssecurities().SebiClientFinanceReport(loDatabase.Session(), new DateTime(2024, 3, 1), 1, "P2", new DateTime(2024, 3, 31)).Rows);

                loLdcommon = loDatabase.Session();
                loLdcommon.gcBranchid = "51234";
                loLdcommon.gnSubho = 1;
                loLdcommon.gnFamilyfilter = 1;
                loLdcommon.gaSubbranchho = new[] { "B1", "B2" };
                loLdcommon.gaSubbranchcode = new[] { "B1", "" };
                // The sub-branch code list includes B1, so all three batch-1 rows remain.
                Assert.Equal(3, new fundssecurities().SebiClientFinanceReport(loLdcommon, new DateTime(2024, 3, 1), 1, "", new DateTime(2024, 3, 31)).Rows.Count);

                loLdcommon = loDatabase.Session();
                loLdcommon.gcConn.Close();
                // A closed connection gives null and a connection message.
                Assert.Null(new fundssecurities().SebiClientFinanceReport(loLdcommon, new DateTime(2024, 3, 1), 1, "", new DateTime(2024, 3, 31)));
                Assert.Equal("Connection Problem", loLdcommon.gcErrormessage);
            }
        }

        [Fact]
        public void SebiQtrExport_writes_both_pledge_files_for_operations_02_and_08_and_records_them()
        {
            // Firm 1's SEBI_DPId property is 12345678 and firm 2's differs, so the file names show
            // whose value was used.
            using (TestDatabase loDatabase = new TestDatabase(
                "insert into FIRM values (1, 2024, 'FIRM ONE')", "insert into propertyw values (1, 'SEBI_DPId', '12345678')", "insert into propertyw values (2, 'SEBI_DPId', '87654321')"))
            {
                DataTable ldtPledges = new DataTable("pledge");
                foreach (string lcColumn in new[] { "BO_ID", "Trantype", "FUNDSGCH_COLLDPID", "FUNDSGCH_COLLCLTID", "ISIN", "QUANTITY", "INTERNALREF" }) ldtPledges.Columns.Add(lcColumn);
                // Nine empty columns, COLUMN08 to COLUMN16, follow the seven filled ones.
                for (int lnI = 8; lnI <= 16; lnI++) ldtPledges.Columns.Add("COLUMN" + lnI.ToString("00"));
                ldtPledges.Rows.Add("1201", "PC", "DP1", "CL1", "INE001", "10", "R1");
                ldtPledges.Rows.Add("1202", "PC", "DP2", "CL2", "INE002", "20", "R2");
                string lcXml = Path.Combine(loDatabase.Folder, "pledge.xml");
                ldtPledges.WriteXml(lcXml, XmlWriteMode.WriteSchema);
                // This folder is never created here, so the export must create it.
                string lcOut = Path.Combine(loDatabase.Folder, "out");

                DataTable ldtFiles;
                Ldcommon.ldclasslibrary loLdcommon = loDatabase.Session();
                // Operation 02 names its files from the first date as ddMMyyyy and starts each
                // data line with the second date.
                Assert.True(new fundssecurities().SebiQtrExport("1", lcOut, out ldtFiles, loLdcommon, lcXml, new DateTime(2024, 3, 28), "02", new DateTime(2024, 3, 29)));
                Assert.Equal("", loLdcommon.gcErrormessage);
                string[] laFiles = ldtFiles.Rows.Cast<DataRow>().Select(loRow => Convert.ToString(loRow["FILESTATUS"])).ToArray();
                // Operation 02 writes two files, named with and without underscores; FILESTATUS
                // holds each path.
                Assert.EndsWith("12345678COFF28032024.txt", laFiles[0]);
                Assert.EndsWith("12345678_COFF_28032024.txt", laFiles[1]);
                string[] laLines = File.ReadAllLines(laFiles[0]);
                // Each file has a header plus one line per pledge row, fields joined by '|'. The
                // nine empty columns leave nine trailing separators.
                Assert.Equal(3, laLines.Length);
                Assert.StartsWith("Value Date|Type|", laLines[0]);
                Assert.Equal("29/03/2024|1201|PC|DP1|CL1|INE001|10|R1|||||||||", laLines[1]);
                Assert.Equal("29/03/2024|1202|PC|DP2|CL2|INE002|20|R2|||||||||", File.ReadAllLines(laFiles[1])[2]);
                // Every written file is recorded in userimportfilesstat in the same order.
                Assert.Equal(laFiles, loDatabase.Query("select filename from userimportfilesstat order by rowid").Rows.Cast<DataRow>().Select(loRow => Convert.ToString(loRow[0])));

                // Operation 08 writes a single .dat file with the same three lines.
                Assert.True(new fundssecurities().SebiQtrExport("1", lcOut, out ldtFiles, loDatabase.Session(), lcXml, new DateTime(2024, 3, 28), "08", new DateTime(2024, 3, 29)));
                Assert.EndsWith("BNM_28032024_ISETDPLEGT.dat", Convert.ToString(ldtFiles.Rows[0]["FILESTATUS"]));
                Assert.Equal(3, File.ReadAllLines(Convert.ToString(ldtFiles.Rows[0]["FILESTATUS"])).Length);

                loLdcommon = loDatabase.Session();
                // A missing XML returns false with an error message and no file table.
                Assert.False(new fundssecurities().SebiQtrExport("1", lcOut, out ldtFiles, loLdcommon, Path.Combine(loDatabase.Folder, "missing.xml"), new DateTime(2024, 3, 28), "02", new DateTime(2024, 3, 29)));
                Assert.StartsWith("ERROR: Unable to locate specified xml file", loLdcommon.gcErrormessage);
                Assert.Null(ldtFiles);
            }
        }
    }
}
