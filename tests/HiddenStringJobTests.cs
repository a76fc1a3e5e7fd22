/*
 * Runs three report jobs on a database seeded with no rows and checks that each returns null with
 * a message containing Hidden string. The first job also leaves gcConn null, and the third runs
 * with gcBranchid set to H05.
 */
using System;
using Xunit;

namespace fundssecuritiesflush.Tests
{
    public class HiddenStringJobTests
    {
        [Fact]
        public void jobs_built_from_hidden_strings_stop_with_the_refusal_and_close_the_session()
        {
            using (TestDatabase loDatabase = new TestDatabase())
            {
                Ldcommon.ldclasslibrary loLdcommon = loDatabase.Session();
                Assert.Null(new fundssecurities().demattransaction(loLdcommon, "", new DateTime(2024, 3, 28), new DateTime(2024, 3, 29), 0, 1, 0, "", "", "", ""));
                Assert.Contains("Hidden string", loLdcommon.gcErrormessage);
                Assert.Null(loLdcommon.gcConn);

                loLdcommon = loDatabase.Session();
                Assert.Null(new fundssecurities().SebiInspectionqtrReport(loLdcommon, new DateTime(2024, 1, 1), new DateTime(2024, 3, 31), new DateTime(2024, 1, 1), new DateTime(2024, 3, 31), 1, 10, ""));
                Assert.Contains("Hidden string", loLdcommon.gcErrormessage);

                loLdcommon = loDatabase.Session();
                loLdcommon.gcBranchid = "H05";
                Assert.Null(new fundssecurities().SebiQtrSummaryReport(loLdcommon, new DateTime(2024, 1, 1), new DateTime(2024, 3, 31), 1, "NSE", 0));
                Assert.Contains("Hidden string", loLdcommon.gcErrormessage);
            }
        }
    }
}
