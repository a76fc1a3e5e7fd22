/*
 * Exercises three client-list queries of fundssecurities against seeded tables: clientlist over
 * DEPO_BALANCE, qfomailmergeclientlist over cnt_files_synergy, and getClientlist over clientmst.
 * Each test seeds rows so that a single differing column keeps or drops each client. It calls the
 * method with a fresh session and compares the returned codes or names as comma-joined text. Each
 * test ends with a case that returns null and leaves its message in gcErrormessage.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace fundssecuritiesflush.Tests
{
    public class ClientListTests
    {
        /// <summary>
        /// Joins one column of every row with commas, so an empty value shows as an empty field;
        /// three rows named ONE, TWO and nothing give ONE,TWO, for example.
        /// </summary>
        private static string Codes(DataTable tdtClients, string tcColumn)
        {
            return string.Join(",", tdtClients.Rows.Cast<DataRow>().Select(loRow => Convert.ToString(loRow[tcColumn])));
        }

        /// <summary>
        /// Builds one DEPO_BALANCE row. The code without its first letter becomes nclientrefno, so
        /// C1 and C2 carry 1 and 2 and meet CLIENT_DETAILS ids 1 and 2. The ISIN and tag columns
        /// take the code as a suffix, e.g. INEC1 and CTC1. An empty code makes Substring(1) throw.
        /// </summary>
        private static string Balance(string tcClient, int tnBatch, string tcDate)
        {
            return "insert into DEPO_BALANCE (firmno, nbatchno, dfileasondate, ccltcode, nclientrefno, npledged, isintransit, cisincode, ctagname, ccltcodetag, cexchangetagname, cexchangecltcodetag) values ('1', "
                + tnBatch.ToString() + ", '" + tcDate + "', '" + tcClient + "', " + tcClient.Substring(1) + ", -5, 'N', 'INE" + tcClient + "', 'TAG', 'CT" + tcClient + "', 'XTAG', 'XT" + tcClient + "')";
        }

        [Fact]
        public void clientlist_gives_a_row_per_client_with_its_file_path_and_whether_it_exists()
        {
            // C1 to C3 share batch 1 and 28 March. C4 differs only by batch 2 and C5 only by its
            // date of the 27th, so both should drop out. batch_upload holds the Security_Export
            // entry the file name comes from.
            using (TestDatabase loDatabase = new TestDatabase(
                Balance("C1", 1, "2024-03-28 00:00:00"), Balance("C2", 1, "2024-03-28 00:00:00"), Balance("C3", 1, "2024-03-28 00:00:00"), Balance("C4", 2, "2024-03-28 00:00:00"),
                Balance("C5", 1, "2024-03-27 00:00:00"), "insert into CLIENT_DETAILS values (1, 'ONE', 'P1')", "insert into CLIENT_DETAILS values (2, 'TWO', 'P2')",
                "insert into alternate_scripmaster (caltscripcode, cbsecode) values ('S1', '500001')",
                "insert into batch_upload values ('1', 'Security_Export', 'UPLOAD', '/upload')"))
            {
                string lcPath = loDatabase.Folder + "/";
                Ldcommon.ldclasslibrary loLdcommon = loDatabase.Session();
                DataTable ldtClients = new fundssecurities().clientlist(loLdcommon, new DateTime(2024, 3, 28), new LdAddon.ldclasslibrary(), 1, "", "", "", "", lcPath);
                // Three rows come back: C3 stays although no CLIENT_DETAILS id 3 gives it a name,
                // which is why the names end in an empty field.
                Assert.Equal("Total Clients 3", loLdcommon.gcErrormessage);
                Assert.Equal("ONE,TWO,", Codes(ldtClients, "cclientname"));
                DataRow loRow = ldtClients.Rows[0];
                // The stored Security_Export comes back with a space. The path is the folder
                // passed in plus that name and _Securitydetail.csv, and it reads NO because the
                // file does not exist yet.
                Assert.Equal(new object[] { "1", "2024", "Security Export", lcPath + "Security Export_Securitydetail.csv", "NO", "INEC1", "TAG", "CTC1", "XTAG", "XTC1" },
                    new[] { "cfirmno", "cfinyear", "cfilename", "cfilepath", "cfileexists", "cisincode", "ctagname", "ccltcodetag", "cexchangetagname", "cexchangecltcodetag" }.Select(lcColumn => loRow[lcColumn]));

                // Creating an empty file at that path is enough to turn cfileexists to YES for
                // both rows below.
                File.WriteAllText(lcPath + "Security Export_Securitydetail.csv", "");
                ldtClients = new fundssecurities().clientlist(loDatabase.Session(), new DateTime(2024, 3, 28), new LdAddon.ldclasslibrary(), 1, "'C1','C3'", "", "", "", lcPath);
                Assert.Equal("ONE,", Codes(ldtClients, "cclientname"));
                Assert.Equal("YES,YES", Codes(ldtClients, "cfileexists"));
                // Pipe-separated codes are accepted with or without surrounding quotes, giving two
                // rows each time.
                Assert.Equal(2, new fundssecurities().clientlist(loDatabase.Session(), new DateTime(2024, 3, 28), new LdAddon.ldclasslibrary(), 1, "'C1|C2'", "", "", "", lcPath).Rows.Count);
                Assert.Equal(2, new fundssecurities().clientlist(loDatabase.Session(), new DateTime(2024, 3, 28), new LdAddon.ldclasslibrary(), 1, "C1|C3", "", "", "", lcPath).Rows.Count);
                // With C2 and C3 in the next two arguments, only C2 and C3 come back, shown as TWO
                // and an empty name.
                Assert.Equal("TWO,", Codes(new fundssecurities().clientlist(loDatabase.Session(), new DateTime(2024, 3, 28), new LdAddon.ldclasslibrary(), 1, "", "C2", "C3", "", lcPath), "cclientname"));

                loDatabase.Run("delete from batch_upload");
                loLdcommon = loDatabase.Session();
                // With batch_upload empty, the call returns null and its message names the missing
                // Security Export parameter.
                Assert.Null(new fundssecurities().clientlist(loLdcommon, new DateTime(2024, 3, 28), new LdAddon.ldclasslibrary(), 1, "", "", "", "", lcPath));
                Assert.Equal("Upload the Security Export Parameter for 1 and proceed", loLdcommon.gcErrormessage);
            }
        }

        /// <summary>
        /// Builds a cnt_files_synergy holder with 10 retained units and a last update on 1 March
        /// unless told otherwise, so the merge picks the client up when nothing else excludes it.
        /// </summary>
        private static string Holder(string tcClient, int tnUnits = 10, string tcUpdated = "2024-03-01 00:00:00")
        {
            return "insert into cnt_files_synergy (firmnumber, client_code, title, forename, lastname, retain_units, maillabelprint, subscribed, marked_for_fup, last_file_update) values ('1', '"
                + tcClient + "', 'MR', 'F" + tcClient + "', 'L" + tcClient + "', " + tnUnits.ToString() + ", 'Y', '1', 'n', '" + tcUpdated + "')";
        }

        [Fact]
        public void qfomailmergeclientlist_lists_the_clients_due_for_the_merge_with_the_client_filters()
        {
            // Only Q1 and Q5 are plain holders. Q2 has a cnt_mailmain row, Q3 a cnt_mailmergeout
            // row, Q4 zero retained units, and Q6 an update on 29 March, after the 28 March run
            // date.
            using (TestDatabase loDatabase = new TestDatabase(
                Holder("Q1"), Holder("Q2"), Holder("Q3"), Holder("Q4", 0), Holder("Q5"), Holder("Q6", 10, "2024-03-29 00:00:00"),
                "insert into cnt_mailmain values ('Q2', 'y', null, 1)", "insert into cnt_mailmergeout values ('1', 1, 'Q3', 'MR', 'LQ3')",
                "insert into exchangeparameter (firmnumber, exchangeno, segmentno, parametername, parametercode, parametervalue) values ('1', 1, 1, 'MAILMERGEDEFAULTDIR', 'MFCMERGEDIR', '/merge')"))
            {
                LdAddon.ldclasslibrary loLdAddon = new LdAddon.ldclasslibrary();
                Ldcommon.ldclasslibrary loLdcommon = loDatabase.Session();
                DataSet ldsClients = new fundssecurities().qfomailmergeclientlist(loLdcommon, new DateTime(2024, 3, 28), loLdAddon, 1, "", "", "", "");
                Assert.Equal("Q1,Q5", Codes(ldsClients.Tables[0], "client_code"));
                Assert.Equal("Finished successfully, rows found 2", loLdcommon.gcErrormessage);

                // The client filter is passed as a raw clause fragment; of Q5 and Q6, only Q5 is
                // due.
                ldsClients = new fundssecurities().qfomailmergeclientlist(loDatabase.Session(), new DateTime(2024, 3, 28), loLdAddon, 1, "in ('Q5','Q6')", "", "", "");
                Assert.Equal("Q5", Codes(ldsClients.Tables[0], "client_code"));
                // The codes Q0 and Q5 keep only Q1; Q5 itself does not come back.
                ldsClients = new fundssecurities().qfomailmergeclientlist(loDatabase.Session(), new DateTime(2024, 3, 28), loLdAddon, 1, "", "Q0", "Q5", "");
                Assert.Equal("Q1", Codes(ldsClients.Tables[0], "client_code"));

                // Without the MAILMERGEDEFAULTDIR parameter, the call returns null with a message
                // containing Hidden string 210.
                loDatabase.Run("delete from exchangeparameter");
                loLdcommon = loDatabase.Session();
                Assert.Null(new fundssecurities().qfomailmergeclientlist(loLdcommon, new DateTime(2024, 3, 28), loLdAddon, 1, "", "", "", ""));
                Assert.Contains("Hidden string 210", loLdcommon.gcErrormessage);
            }
        }

        [Fact]
        public void getClientlist_gives_open_clients_less_the_branches_in_error_for_valid_criteria_only()
        {
            // The last clientmst column marks K3 with Y. K2's branch B2 has a perrorclients row
            // for 28/03/2024 carrying 7, and K4 has a null registration number.
            using (TestDatabase loDatabase = new TestDatabase(
                "insert into clientmst values ('1', 'K1', 'KAY ONE', 'B1', 'H1', 'S', 'AB-12/3', 'GRP', 'DESK', 'N')",
                "insert into clientmst values ('1', 'K2', 'KAY TWO', 'B2', 'H1', 'S', 'X1', 'GRP', 'DESK', 'N')",
                "insert into clientmst values ('1', 'K3', 'KAY THREE', 'B1', 'H1', 'S', 'X2', 'GRP', 'DESK', 'Y')",
                "insert into clientmst values ('1', 'K4', 'KAY FOUR', 'B1', 'H1', 'S', null, 'GRP', 'DESK', 'N')",
                "insert into branch values ('1', 'B1')", "insert into branchho values ('1', 'H1', 'HEAD ONE')",
                "insert into spaceobjects values ('1', 'GRP', 'APP_BUSINESS', 'DESK')",
                "insert into perrorclients values ('1', 'B2', '28/03/2024', 7)"))
            {
                Ldcommon.ldclasslibrary loLdcommon = loDatabase.Session();
                DataTable ldtClients = new fundssecurities().getClientlist(loLdcommon, "POSITION", new DateTime(2024, 3, 28), 7);
                // K2, on the branch with the error row, and K3, flagged Y, are left out.
                Assert.Equal("K1,K4", Codes(ldtClients, "clientnumber"));
                // AB-12/3 loses its dash and slash and is left-padded with zeros to 15 characters;
                // K4's null number gives 0000.
                Assert.Equal("0000000000AB123,0000", Codes(ldtClients, "ldregno1"));
                Assert.Equal("HEAD ONE", ldtClients.Rows[0]["branchhodesc"]);
                Assert.Equal("No of clients found for Positiondetails --> 2", loLdcommon.gcErrormessage);

                // K2 returns for LEDGERS with 8, while the error row for B2 carries 7.
                Assert.Equal("K1,K2,K4", Codes(new fundssecurities().getClientlist(loDatabase.Session(), "LEDGERS", new DateTime(2024, 3, 28), 8), "clientnumber"));

                loLdcommon = loDatabase.Session();
                loLdcommon.gcBranchid = "A01";
                loLdcommon.gcBranchcode = "B1";
                // A session with a branch id and branch code B1 sees only the B1 clients.
                Assert.Equal("K1,K4", Codes(new fundssecurities().getClientlist(loLdcommon, "LEDGERS", new DateTime(2024, 3, 28), 8), "clientnumber"));
                loLdcommon = loDatabase.Session();
                loLdcommon.gcBranchid = "A01";
                loLdcommon.gnSubho = 1;
                loLdcommon.gnDealerfilter = 1;
                loLdcommon.gaSubbranchho = new[] { "H1" };
                loLdcommon.gaSubbranchcode = new[] { "B2", "" };
                // A sub-head-office session listing H1 and branch B2 narrows the list to K2.
                Assert.Equal("K2", Codes(new fundssecurities().getClientlist(loLdcommon, "LEDGERS", new DateTime(2024, 3, 28), 8), "clientnumber"));
                loDatabase.Run("insert into sh_batch values ('1', 'ADMIN', 'H1')");
                loLdcommon = loDatabase.Session();
                loLdcommon.gcBranchid = "A01";
                loLdcommon.gnSubho = 1;
                loLdcommon.gaSubbranchho = Enumerable.Repeat("H9", 76).ToArray();
                // With an sh_batch row for H1 and 76 sub-head-office codes, none of them H1, the
                // list is not narrowed and all three open clients return.
                Assert.Equal("K1,K2,K4", Codes(new fundssecurities().getClientlist(loLdcommon, "LEDGERS", new DateTime(2024, 3, 28), 8), "clientnumber"));

                loLdcommon = loDatabase.Session();
                // PRHIST is refused, with the list of options left in gcErrormessage.
                Assert.Null(new fundssecurities().getClientlist(loLdcommon, "PRHIST", new DateTime(2024, 3, 28), 7));
                Assert.Equal("Please provide valid option like POSITION/GL/BALANCE/PRHIST/LEDGERS", loLdcommon.gcErrormessage);
            }
        }
    }
}
