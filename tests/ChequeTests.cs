/*
 * Checks lastchequeno against a seeded FA_REQTRAN table. It returns the number after a stored,
 * undeleted cheque, answers YESPAY when no row matches, and keeps a text prefix and zero padding.
 * A closed connection or a database error gives null with gcErrormessage set, and gcConn is null
 * after both a successful lookup and a database error.
 */
using System;
using Xunit;

namespace fundssecuritiesflush.Tests
{
    public class ChequeTests
    {
        [Fact]
        public void lastchequeno_continues_a_stored_series_and_answers_YESPAY_without_one()
        {
            using (TestDatabase loDatabase = new TestDatabase(
                "insert into FA_REQTRAN (FIRMNO, FINYEAR, VOUCHERNO, CBCODE, DRCHQNO, CHQNO, DELETED) values ('1', 2024, 'V1', 'HDFC', 'AAB-', '100234', 0)",
                "insert into FA_REQTRAN (FIRMNO, FINYEAR, VOUCHERNO, CBCODE, DRCHQNO, CHQNO, DELETED) values ('1', 2024, 'V2', 'HDFC', 'ACD-', '500000', 1)"))
            {
                Ldcommon.ldclasslibrary loLdcommon = loDatabase.Session();
                // 100234 plus one, taken from the undeleted AAB- row.
                Assert.Equal("100235", new fundssecurities().lastchequeno("A1", "HDFC", "AB", 42, loLdcommon));
                Assert.Null(loLdcommon.gcConn);

                // The only CD row has DELETED 1, so the answer is YESPAY.
                Assert.Equal("YESPAY", new fundssecurities().lastchequeno("A1", "HDFC", "CD", 42, loDatabase.Session()));
                Assert.Equal("YESPAY", new fundssecurities().lastchequeno("A2", "HDFC", "AB", 42, loDatabase.Session()));

                loDatabase.Run("insert into FA_REQTRAN (FIRMNO, FINYEAR, VOUCHERNO, CBCODE, DRCHQNO, CHQNO, DELETED) values ('1', 2024, 'V41', 'HDFC', null, 'AXY   0000041', 0)");
                // 0000041 becomes 0000042, keeping its seven-digit width and the AXY prefix with
                // its three spaces.
                Assert.Equal("AXY   0000042", new fundssecurities().lastchequeno("A1", "HDFC", "XY", 42, loDatabase.Session()));

                loLdcommon = loDatabase.Session();
                // A session whose connection is already closed gives null and the fixed connection
                // message rather than a database error.
                loLdcommon.gcConn.Close();
                Assert.Null(new fundssecurities().lastchequeno("A1", "HDFC", "AB", 42, loLdcommon));
                Assert.Equal("Connection problem.", loLdcommon.gcErrormessage);
            }
        }

        [Fact]
        public void lastchequeno_reports_a_database_error_and_closes_the_session()
        {
            using (TestDatabase loDatabase = new TestDatabase("drop table FA_REQTRAN"))
            {
                Ldcommon.ldclasslibrary loLdcommon = loDatabase.Session();
                Assert.Null(new fundssecurities().lastchequeno("A1", "SBI", "QQ", 10, loLdcommon));
                Assert.Contains("FA_REQTRAN", loLdcommon.gcErrormessage);
                Assert.Null(loLdcommon.gcConn);
            }
        }
    }
}
