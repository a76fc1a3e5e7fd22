/*
 * Assembles a set of result tables for the client selected by tcClientcode and tcBranchcode by
 * running a fixed sequence of Oracle queries over the one connection held in loLdcommon. Each
 * query is built by joining embedded resource fragments with formatted dates, the firm number, the
 * financial year, escaped codes and numeric switches. After validation, two lookup queries run
 * first because their rows shape later work: the row in loTablefirmparam decides whether a
 * subquery is built, and the row in loTablefinancialyear bounds the last query. The client
 * details, optional interest, flushout, ledger, trades, holdings, obligation, margin and opening
 * queries follow in that order. Nine tables are returned, and any failure yields null with a
 * message in loLdcommon.gcErrormessage. On every exit the adapter and connection in loLdcommon are
 * disposed and set to null.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using EmbeddedResources;
using Oracle.ManagedDataAccess.Client;

namespace fundssecuritiesflush
{
    public partial class fundssecurities : Business.BllDisposable
    {
        /// <summary>
        /// Only some parameters are read below. The integer switches are compared with 1, so any
        /// other value takes the off path. tnSetoff is the exception: it is compared with 0, so any
        /// nonzero value takes the on path. tnScripvarmargin and tnIgnoreIlliquid are also written
        /// into the query text as numbers, so callers should keep them at 0 or 1. Because the
        /// finally block disposes loLdcommon.gcConn and sets it to null on every exit, the caller
        /// must supply a newly opened connection before each call.
        /// </summary>
        public DataSet clifundsecflushout(int tnDatasessionid, string tcBackend, string tcMainstring, string tcSubstring, string tcLedgerFilter, DateTime tdTodaydate, int tnAngleselection, string tcClientFilter, string tcCollateralFilter, string tcDbfalias, int tnScripvarmargin, int tnClearbalance, int tnEntireexchange, DateTime tdMarketdate, DateTime tdPoadate, DateTime tdMaxdate, int tnIgnoreIlliquid, double tnCloseout, double tnAdditionalmargin, string tcDatacriteria, string tcFinancialyear, int tnChargeInterest, int tnCreditInterest, DateTime tdIntstartdate, DateTime tdIntenddate, int tnIncludemargin, int tnExcludefo, int tnSetoff, string tcExchangecode, Ldcommon.ldclasslibrary loLdcommon, double tnChargeabove, string tcClientcode, string tcBranchcode, int tnIgnorehaircut, DateTime tdIlliquiddate, int tnIgnoreSebimtfproduct, DateTime tdPayindate)
        {
            // The DataSet is created before the try block. Every failure path returns null
            // instead, so the caller gets this object only when all the queries have succeeded.
            var loDataset = new DataSet();
            // lcSqlcommand starts as an empty string so that the catch block can always pass it to
            // the error log, even when a failure happens before any query is built. Each query
            // section resets it before appending fragments. At the moment of a failure it
            // therefore holds the query text that was being built or run.
            string lcSqlcommand = string.Empty;
            // These are declared here but created only after the early checks pass, so a rejected
            // call allocates no tables. Two of them, loTablefirmparam and loTablefinancialyear,
            // are lookups used inside this method and never returned. The other nine become the
            // returned tables.
            DataTable loTablefirmparam, loTablefinancialyear, loTableclientdets, loTableinterest, loTableflushout, loTableopening, loTablemargin, loTableobligation, loTabletrades, loTableholdings, loTableledger;
            string lcFilterclient, lcSubquery;
            try
            {
                // The method needs an already open connection. It does not open one itself. When
                // the connection is not open it returns null at once with message 1, and the
                // finally block still disposes the connection object and sets it to null.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = ResourceStrings.GetString(1);
                    return null;
                }

                // The method refuses to run in a 32-bit process on a 64-bit operating system. It
                // closes the open connection and returns null before any query is sent. A 64-bit
                // process, or any process on a 32-bit operating system, passes this check.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = ResourceStrings.GetString(205);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                // tcDatacriteria must equal one of four resource values, compared by exact string
                // match, or the call ends with message 412 before any query runs. Two of these
                // values get their own financial-year query below. The other two both fall into
                // the shared else branch, so adding a fifth accepted value here also means
                // deciding which of those queries it should reach.
                if (tcDatacriteria != ResourceStrings.GetString(326)
                    && tcDatacriteria != ResourceStrings.GetString(345)
                    && tcDatacriteria != ResourceStrings.GetString(360)
                    && tcDatacriteria != ResourceStrings.GetString(379))
                {
                    loLdcommon.gcErrormessage = ResourceStrings.GetString(412);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                // Client, branch and exchange codes are later spliced between fragments of the
                // query text. Doubling any single quote keeps a value such as O'Brien intact as
                // one literal. tcCollateralFilter, the firm number and the numeric switches are
                // appended as given, so callers pass them already in the form the query expects.
                tcClientcode = EscapeLiteral(tcClientcode);
                tcBranchcode = EscapeLiteral(tcBranchcode);
                tcExchangecode = EscapeLiteral(tcExchangecode);

                // Each table is created empty before its query. A query that is skipped, such as
                // the interest query when tnChargeInterest is not 1, still leaves an empty table
                // with no columns. That table is named and returned like the rest.
                loTablefirmparam = new DataTable();
                loTablefinancialyear = new DataTable();
                loTableclientdets = new DataTable();
                loTableinterest = new DataTable();
                loTableflushout = new DataTable();
                loTableopening = new DataTable();
                loTablemargin = new DataTable();
                loTableobligation = new DataTable();
                loTabletrades = new DataTable();
                loTableholdings = new DataTable();
                loTableledger = new DataTable();

                // There are three forms of the financial-year lookup. The first two branches match
                // two of the accepted criteria values. The else branch serves both remaining
                // accepted values, since unknown values were already rejected above. Each form
                // inserts tdTodaydate twice, formatted with format string 1917 rather than the
                // 4528 format used by the later queries.
                if (tcDatacriteria == ResourceStrings.GetString(345))
                {
                    lcSqlcommand = ResourceStrings.GetString(1844) + tdTodaydate.ToString(ResourceStrings.GetString(1917)) + ResourceStrings.GetString(1940);
                    lcSqlcommand += ResourceStrings.GetString(275766) + tdTodaydate.ToString(ResourceStrings.GetString(1917)) + ResourceStrings.GetString(2068);
                }
                else if (tcDatacriteria == ResourceStrings.GetString(360))
                {
                    lcSqlcommand = ResourceStrings.GetString(1844) + tdTodaydate.ToString(ResourceStrings.GetString(1917)) + ResourceStrings.GetString(2147);
                    lcSqlcommand += ResourceStrings.GetString(2019) + tdTodaydate.ToString(ResourceStrings.GetString(1917)) + ResourceStrings.GetString(2068);
                }
                else
                {
                    lcSqlcommand = ResourceStrings.GetString(2226) + tdTodaydate.ToString(ResourceStrings.GetString(1917)) + ResourceStrings.GetString(2271);
                    lcSqlcommand += ResourceStrings.GetString(275803) + tdTodaydate.ToString(ResourceStrings.GetString(1917)) + ResourceStrings.GetString(275856);
                }
                // Each query gets a fresh OracleDataAdapter on the shared connection, stored in
                // loLdcommon.moDataadapter so that the finally block can dispose whichever adapter
                // is current. Fill adds whatever columns the result has. The later code reads row
                // 0 of this table by two column names, so this query must return at least one row.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loTablefinancialyear);

                // lcSubquery stays empty unless the firm-parameter check below fills it. It is
                // appended to the flushout query in both cases, so the empty string is a valid
                // state for it.
                lcFilterclient = string.Empty;
                lcSubquery = string.Empty;

                // The firm-parameter lookup is filtered only by loLdcommon.gcFirmnumber, taken
                // from the shared object rather than from the parameters. Its single row decides
                // below whether the extra subquery is built.
                lcSqlcommand = string.Empty;
                lcSqlcommand += ResourceStrings.GetString(275957);
                lcSqlcommand += ResourceStrings.GetString(276169) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loTablefirmparam);

                if (Convert.ToDouble(loTablefirmparam.Rows[0][ResourceStrings.GetString(215034)]) != 0d)
                {
                    // The subquery is assembled once here and pasted whole into the flushout query
                    // later. It must stay a complete piece of query text in both the flag-on and
                    // flag-off variants.
                    lcSubquery += ResourceStrings.GetString(276240);
                    lcSubquery += ResourceStrings.GetString(276263);
                    lcSubquery += ResourceStrings.GetString(276344);
                    lcSubquery += ResourceStrings.GetString(276423);
                    lcSubquery += ResourceStrings.GetString(58136);
                    lcSubquery += ResourceStrings.GetString(276474);
                    lcSubquery += ResourceStrings.GetString(276660);
                    lcSubquery += ResourceStrings.GetString(276830);
                    lcSubquery += ResourceStrings.GetString(181926);
                    lcSubquery += ResourceStrings.GetString(276869);
                    lcSubquery += ResourceStrings.GetString(276930);
                    lcSubquery += ResourceStrings.GetString(58136);
                    lcSubquery += ResourceStrings.GetString(276979);
                    lcSubquery += ResourceStrings.GetString(276660);
                    lcSubquery += ResourceStrings.GetString(276830);
                    lcSubquery += ResourceStrings.GetString(181926);
                    lcSubquery += ResourceStrings.GetString(277165);
                    lcSubquery += ResourceStrings.GetString(277224);
                    lcSubquery += ResourceStrings.GetString(277271);
                    lcSubquery += ResourceStrings.GetString(277320);
                    lcSubquery += ResourceStrings.GetString(277363);
                    lcSubquery += ResourceStrings.GetString(277410);
                    lcSubquery += ResourceStrings.GetString(277453);
                    lcSubquery += ResourceStrings.GetString(277522);
                    lcSubquery += ResourceStrings.GetString(277623);
                    // This flag-driven block adds three fragments here and one more after the date
                    // condition below. Both insertions test the same flag, so either both appear
                    // or neither does. Every later query repeats this pairing with its own
                    // fragments.
                    if (tnIgnoreSebimtfproduct == 1)
                    {
                        lcSubquery += ResourceStrings.GetString(277708);
                        lcSubquery += ResourceStrings.GetString(277777);
                        lcSubquery += ResourceStrings.GetString(277876);
                    }
                    lcSubquery += ResourceStrings.GetString(277981);
                    lcSubquery += ResourceStrings.GetString(278050);
                    lcSubquery += ResourceStrings.GetString(278123);
                    lcSubquery += ResourceStrings.GetString(278208);
                    lcSubquery += ResourceStrings.GetString(278283);
                    lcSubquery += ResourceStrings.GetString(278358);
                    // The subquery is filtered by firm, by the escaped client code and branch
                    // code, and by tdTodaydate in format 4528. If a code is null, C# concatenation
                    // treats it as an empty string, so only the surrounding fragments remain.
                    lcSubquery += ResourceStrings.GetString(278496) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                    lcSubquery += ResourceStrings.GetString(278567);
                    lcSubquery += ResourceStrings.GetString(278759) + tcClientcode + ResourceStrings.GetString(612);
                    lcSubquery += ResourceStrings.GetString(278826) + tcBranchcode + ResourceStrings.GetString(612);
                    lcSubquery += ResourceStrings.GetString(278889);
                    lcSubquery += ResourceStrings.GetString(278968) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                    if (tnIgnoreSebimtfproduct == 1)
                    {
                        lcSubquery += ResourceStrings.GetString(279053);
                    }
                    lcSubquery += ResourceStrings.GetString(125777);
                    lcSubquery += ResourceStrings.GetString(279142);
                    lcSubquery += ResourceStrings.GetString(279191);
                }

                // The client-details query becomes the first returned table. It uses the same
                // firm, date, client and branch filters as the subquery, plus the same flag
                // pairing.
                lcSqlcommand = string.Empty;
                lcSqlcommand += ResourceStrings.GetString(279238);
                lcSqlcommand += ResourceStrings.GetString(279315);
                lcSqlcommand += ResourceStrings.GetString(279386);
                lcSqlcommand += ResourceStrings.GetString(279463);
                lcSqlcommand += ResourceStrings.GetString(279536);
                lcSqlcommand += ResourceStrings.GetString(279609);
                lcSqlcommand += ResourceStrings.GetString(279684);
                lcSqlcommand += ResourceStrings.GetString(279763);
                lcSqlcommand += ResourceStrings.GetString(279884);
                lcSqlcommand += ResourceStrings.GetString(279919);
                lcSqlcommand += ResourceStrings.GetString(279984);
                lcSqlcommand += ResourceStrings.GetString(280079);
                lcSqlcommand += ResourceStrings.GetString(280158);
                lcSqlcommand += ResourceStrings.GetString(280243);
                lcSqlcommand += ResourceStrings.GetString(280308);
                lcSqlcommand += ResourceStrings.GetString(280395);
                // The first part of the flag pairing, matching fragment 279053 after the filters.
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlcommand += ResourceStrings.GetString(277708);
                    lcSqlcommand += ResourceStrings.GetString(280490);
                    lcSqlcommand += ResourceStrings.GetString(280585);
                }
                // The filters are firm number, tdTodaydate, client code and branch code, in that
                // order. The fragments around each value determine how it is quoted, which is why
                // the codes were escaped earlier.
                lcSqlcommand += ResourceStrings.GetString(280686) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(280749) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                lcSqlcommand += ResourceStrings.GetString(280832) + tcClientcode + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(280895) + tcBranchcode + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(280954);
                lcSqlcommand += ResourceStrings.GetString(281025);
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlcommand += ResourceStrings.GetString(279053);
                }
                // The trailing fragments repeat two groups, 281240 to 281330 and 281240 to 281420.
                // The repeated text belongs to the finished statement, so the two groups should
                // not be merged into one.
                lcSqlcommand += ResourceStrings.GetString(126632);
                lcSqlcommand += ResourceStrings.GetString(281150);
                lcSqlcommand += ResourceStrings.GetString(281195);
                lcSqlcommand += ResourceStrings.GetString(281240);
                lcSqlcommand += ResourceStrings.GetString(281289);
                lcSqlcommand += ResourceStrings.GetString(281330);
                lcSqlcommand += ResourceStrings.GetString(281375);
                lcSqlcommand += ResourceStrings.GetString(281420);
                lcSqlcommand += ResourceStrings.GetString(272785);
                lcSqlcommand += ResourceStrings.GetString(281467);
                lcSqlcommand += ResourceStrings.GetString(281240);
                lcSqlcommand += ResourceStrings.GetString(281289);
                lcSqlcommand += ResourceStrings.GetString(281330);
                lcSqlcommand += ResourceStrings.GetString(281420);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loTableclientdets);

                // Interest is queried only when tnChargeInterest is exactly 1. For any other value
                // loTableinterest stays empty with no columns but is still added to the result
                // under its name. Callers should therefore check the row count rather than test
                // for the table's presence.
                if (tnChargeInterest == 1)
                {
                    lcSqlcommand = string.Empty;
                    lcSqlcommand += ResourceStrings.GetString(281514);
                    lcSqlcommand += ResourceStrings.GetString(281617);
                    lcSqlcommand += ResourceStrings.GetString(281712);
                    lcSqlcommand += ResourceStrings.GetString(281815);
                    lcSqlcommand += ResourceStrings.GetString(281910);
                    lcSqlcommand += ResourceStrings.GetString(282027);
                    lcSqlcommand += ResourceStrings.GetString(282146);
                    lcSqlcommand += ResourceStrings.GetString(282199);
                    lcSqlcommand += ResourceStrings.GetString(282333);
                    lcSqlcommand += ResourceStrings.GetString(282531);
                    lcSqlcommand += ResourceStrings.GetString(282681);
                    lcSqlcommand += ResourceStrings.GetString(131824);
                    lcSqlcommand += ResourceStrings.GetString(107324);
                    lcSqlcommand += ResourceStrings.GetString(282813);
                    lcSqlcommand += ResourceStrings.GetString(82439);
                    // tnCreditInterest chooses between two fragment groups, seven fragments when
                    // it is 1 and two otherwise. Both groups end with 283582, so the text that
                    // follows joins on in the same way either way. A second choice on the same
                    // flag appears near the end of this query.
                    if (tnCreditInterest == 1)
                    {
                        lcSqlcommand += ResourceStrings.GetString(282896);
                        lcSqlcommand += ResourceStrings.GetString(283086);
                        lcSqlcommand += ResourceStrings.GetString(283228);
                        lcSqlcommand += ResourceStrings.GetString(283351);
                        lcSqlcommand += ResourceStrings.GetString(283422);
                        lcSqlcommand += ResourceStrings.GetString(283497);
                        lcSqlcommand += ResourceStrings.GetString(283582);
                    }
                    else
                    {
                        lcSqlcommand += ResourceStrings.GetString(78030);
                        lcSqlcommand += ResourceStrings.GetString(283582);
                    }
                    lcSqlcommand += ResourceStrings.GetString(283667);
                    lcSqlcommand += ResourceStrings.GetString(283794);
                    lcSqlcommand += ResourceStrings.GetString(283913);
                    lcSqlcommand += ResourceStrings.GetString(284030);
                    lcSqlcommand += ResourceStrings.GetString(284254);
                    lcSqlcommand += ResourceStrings.GetString(284305);
                    lcSqlcommand += ResourceStrings.GetString(284420);
                    lcSqlcommand += ResourceStrings.GetString(284539);
                    lcSqlcommand += ResourceStrings.GetString(284695);
                    lcSqlcommand += ResourceStrings.GetString(284883);
                    lcSqlcommand += ResourceStrings.GetString(285017);
                    lcSqlcommand += ResourceStrings.GetString(285132);
                    lcSqlcommand += ResourceStrings.GetString(285247);
                    lcSqlcommand += ResourceStrings.GetString(285356);
                    lcSqlcommand += ResourceStrings.GetString(285457);
                    lcSqlcommand += ResourceStrings.GetString(285580);
                    // tdIntenddate and tdIntstartdate bound the interest window. Both are
                    // formatted with 4528, as in the other queries. The start date is spliced
                    // several times below with different closing fragments, so every occurrence
                    // must use the same format.
                    lcSqlcommand += ResourceStrings.GetString(285707) + tdIntenddate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(285812);
                    lcSqlcommand += ResourceStrings.GetString(285849);
                    lcSqlcommand += ResourceStrings.GetString(285976);
                    lcSqlcommand += ResourceStrings.GetString(286043);
                    lcSqlcommand += ResourceStrings.GetString(286156);
                    lcSqlcommand += ResourceStrings.GetString(286292);
                    lcSqlcommand += ResourceStrings.GetString(286383);
                    lcSqlcommand += ResourceStrings.GetString(286420) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(286517);
                    lcSqlcommand += ResourceStrings.GetString(286562) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(188537);
                    lcSqlcommand += ResourceStrings.GetString(286623);
                    lcSqlcommand += ResourceStrings.GetString(286666);
                    lcSqlcommand += ResourceStrings.GetString(286741);
                    lcSqlcommand += ResourceStrings.GetString(77523);
                    lcSqlcommand += ResourceStrings.GetString(286804) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(56452);
                    lcSqlcommand += ResourceStrings.GetString(286909);
                    lcSqlcommand += ResourceStrings.GetString(286970);
                    lcSqlcommand += ResourceStrings.GetString(287112);
                    lcSqlcommand += ResourceStrings.GetString(287239);
                    lcSqlcommand += ResourceStrings.GetString(37380);
                    lcSqlcommand += ResourceStrings.GetString(287306);
                    lcSqlcommand += ResourceStrings.GetString(125058);
                    lcSqlcommand += ResourceStrings.GetString(287365);
                    lcSqlcommand += ResourceStrings.GetString(287446);
                    lcSqlcommand += ResourceStrings.GetString(77523);
                    lcSqlcommand += ResourceStrings.GetString(286804) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(56452);
                    lcSqlcommand += ResourceStrings.GetString(286909);
                    lcSqlcommand += ResourceStrings.GetString(287525);
                    lcSqlcommand += ResourceStrings.GetString(287667);
                    lcSqlcommand += ResourceStrings.GetString(287239);
                    lcSqlcommand += ResourceStrings.GetString(37380);
                    lcSqlcommand += ResourceStrings.GetString(287306);
                    lcSqlcommand += ResourceStrings.GetString(125058);
                    lcSqlcommand += ResourceStrings.GetString(287794);
                    lcSqlcommand += ResourceStrings.GetString(287875);
                    lcSqlcommand += ResourceStrings.GetString(287954);
                    lcSqlcommand += ResourceStrings.GetString(287993) + tdIntenddate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(188537);
                    // Firm number and financial year come from loLdcommon, not from the
                    // parameters. gnFinancialyear is converted with ToString() and closed with
                    // fragment 4813, while the client code uses 612. Each value's closing fragment
                    // has to stay paired with it.
                    lcSqlcommand += ResourceStrings.GetString(288072) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                    lcSqlcommand += ResourceStrings.GetString(288137) + loLdcommon.gnFinancialyear.ToString() + ResourceStrings.GetString(4813);
                    lcSqlcommand += ResourceStrings.GetString(288208) + tcClientcode + ResourceStrings.GetString(612);
                    // When tnExcludefo is 1, one extra fragment is added. The same test recurs at
                    // each place where this filter set is repeated, so the parts of the query stay
                    // consistent.
                    if (tnExcludefo == 1)
                    {
                        lcSqlcommand += ResourceStrings.GetString(288265);
                    }
                    // The exchange code is added as a filter only when tnSetoff is 0. With any
                    // nonzero tnSetoff no exchange filter is added, and tcExchangecode is not used
                    // in this query.
                    if (tnSetoff == 0)
                    {
                        lcSqlcommand += ResourceStrings.GetString(288376) + tcExchangecode + ResourceStrings.GetString(612);
                    }
                    lcSqlcommand += ResourceStrings.GetString(126632);
                    lcSqlcommand += ResourceStrings.GetString(288425);
                    lcSqlcommand += ResourceStrings.GetString(288472);
                    lcSqlcommand += ResourceStrings.GetString(288493) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(286517);
                    lcSqlcommand += ResourceStrings.GetString(288576) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(188537);
                    lcSqlcommand += ResourceStrings.GetString(144153);
                    lcSqlcommand += ResourceStrings.GetString(288623);
                    lcSqlcommand += ResourceStrings.GetString(288684);
                    // With tnIncludemargin equal to 1, a large extra section is spliced in. It
                    // repeats the start-date, end-date, firm, financial-year, client, F&O and
                    // set-off filters, so any change to those filters above must be mirrored in
                    // both copies here.
                    if (tnIncludemargin == 1)
                    {
                        lcSqlcommand += ResourceStrings.GetString(288707);
                        lcSqlcommand += ResourceStrings.GetString(288728);
                        lcSqlcommand += ResourceStrings.GetString(228909);
                        lcSqlcommand += ResourceStrings.GetString(288821) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(286517);
                        lcSqlcommand += ResourceStrings.GetString(288906) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(188537);
                        lcSqlcommand += ResourceStrings.GetString(143913);
                        lcSqlcommand += ResourceStrings.GetString(288955);
                        lcSqlcommand += ResourceStrings.GetString(289018);
                        lcSqlcommand += ResourceStrings.GetString(58136);
                        lcSqlcommand += ResourceStrings.GetString(289069) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(56452);
                        lcSqlcommand += ResourceStrings.GetString(289162);
                        lcSqlcommand += ResourceStrings.GetString(289211);
                        lcSqlcommand += ResourceStrings.GetString(289341);
                        lcSqlcommand += ResourceStrings.GetString(289456);
                        lcSqlcommand += ResourceStrings.GetString(289511);
                        lcSqlcommand += ResourceStrings.GetString(289570);
                        lcSqlcommand += ResourceStrings.GetString(276830);
                        lcSqlcommand += ResourceStrings.GetString(289617);
                        lcSqlcommand += ResourceStrings.GetString(289686);
                        lcSqlcommand += ResourceStrings.GetString(58136);
                        lcSqlcommand += ResourceStrings.GetString(289069) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(56452);
                        lcSqlcommand += ResourceStrings.GetString(289162);
                        lcSqlcommand += ResourceStrings.GetString(289753);
                        lcSqlcommand += ResourceStrings.GetString(289883);
                        lcSqlcommand += ResourceStrings.GetString(289456);
                        lcSqlcommand += ResourceStrings.GetString(289511);
                        lcSqlcommand += ResourceStrings.GetString(289570);
                        lcSqlcommand += ResourceStrings.GetString(276830);
                        lcSqlcommand += ResourceStrings.GetString(289998);
                        lcSqlcommand += ResourceStrings.GetString(290067);
                        lcSqlcommand += ResourceStrings.GetString(290134);
                        lcSqlcommand += ResourceStrings.GetString(290229) + tdIntenddate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(290306);
                        // These two firm-number insertions close with fragment 31440, while the
                        // firm filter at 388 closes with 612. The closing fragment of each
                        // insertion differs by position and should not be swapped for another.
                        lcSqlcommand += ResourceStrings.GetString(290349) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(31440);
                        lcSqlcommand += ResourceStrings.GetString(290414) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(31440);
                        lcSqlcommand += ResourceStrings.GetString(290493) + loLdcommon.gnFinancialyear.ToString() + ResourceStrings.GetString(290564);
                        lcSqlcommand += ResourceStrings.GetString(290575) + tcClientcode + ResourceStrings.GetString(612);
                        // This repeats the tnExcludefo and tnSetoff tests from the main filter, so
                        // the margin section is filtered the same way as the base section.
                        if (tnExcludefo == 1)
                        {
                            lcSqlcommand += ResourceStrings.GetString(288265);
                        }
                        if (tnSetoff == 0)
                        {
                            lcSqlcommand += ResourceStrings.GetString(288376) + tcExchangecode + ResourceStrings.GetString(612);
                        }
                        lcSqlcommand += ResourceStrings.GetString(290646);
                        lcSqlcommand += ResourceStrings.GetString(126632);
                        lcSqlcommand += ResourceStrings.GetString(290751);
                        lcSqlcommand += ResourceStrings.GetString(228909);
                        lcSqlcommand += ResourceStrings.GetString(288821) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(286517);
                        lcSqlcommand += ResourceStrings.GetString(288906) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(188537);
                        lcSqlcommand += ResourceStrings.GetString(143913);
                        lcSqlcommand += ResourceStrings.GetString(288955);
                        lcSqlcommand += ResourceStrings.GetString(290814);
                        lcSqlcommand += ResourceStrings.GetString(288707);
                        lcSqlcommand += ResourceStrings.GetString(288728);
                        lcSqlcommand += ResourceStrings.GetString(228909);
                        lcSqlcommand += ResourceStrings.GetString(288821) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(286517);
                        lcSqlcommand += ResourceStrings.GetString(288906) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(188537);
                        lcSqlcommand += ResourceStrings.GetString(143913);
                        lcSqlcommand += ResourceStrings.GetString(288955);
                        lcSqlcommand += ResourceStrings.GetString(289018);
                        lcSqlcommand += ResourceStrings.GetString(58136);
                        lcSqlcommand += ResourceStrings.GetString(289069) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(56452);
                        lcSqlcommand += ResourceStrings.GetString(289162);
                        lcSqlcommand += ResourceStrings.GetString(289211);
                        lcSqlcommand += ResourceStrings.GetString(289341);
                        lcSqlcommand += ResourceStrings.GetString(289456);
                        lcSqlcommand += ResourceStrings.GetString(289511);
                        lcSqlcommand += ResourceStrings.GetString(289570);
                        lcSqlcommand += ResourceStrings.GetString(276830);
                        lcSqlcommand += ResourceStrings.GetString(289617);
                        lcSqlcommand += ResourceStrings.GetString(289686);
                        lcSqlcommand += ResourceStrings.GetString(58136);
                        lcSqlcommand += ResourceStrings.GetString(289069) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(56452);
                        lcSqlcommand += ResourceStrings.GetString(289162);
                        lcSqlcommand += ResourceStrings.GetString(289753);
                        lcSqlcommand += ResourceStrings.GetString(289883);
                        lcSqlcommand += ResourceStrings.GetString(289456);
                        lcSqlcommand += ResourceStrings.GetString(289511);
                        lcSqlcommand += ResourceStrings.GetString(289570);
                        lcSqlcommand += ResourceStrings.GetString(276830);
                        lcSqlcommand += ResourceStrings.GetString(289998);
                        lcSqlcommand += ResourceStrings.GetString(290067);
                        lcSqlcommand += ResourceStrings.GetString(290134);
                        // The second copy closes the end date with 188537, where the first copy at
                        // 334 uses 290306. Each copy keeps its own ending.
                        lcSqlcommand += ResourceStrings.GetString(290229) + tdIntenddate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(188537);
                        lcSqlcommand += ResourceStrings.GetString(288072) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                        lcSqlcommand += ResourceStrings.GetString(290839) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                        lcSqlcommand += ResourceStrings.GetString(288137) + loLdcommon.gnFinancialyear.ToString() + ResourceStrings.GetString(4813);
                        lcSqlcommand += ResourceStrings.GetString(290918) + tcClientcode + ResourceStrings.GetString(612);
                        if (tnExcludefo == 1)
                        {
                            lcSqlcommand += ResourceStrings.GetString(288265);
                        }
                        if (tnSetoff == 0)
                        {
                            lcSqlcommand += ResourceStrings.GetString(288376) + tcExchangecode + ResourceStrings.GetString(612);
                        }
                        lcSqlcommand += ResourceStrings.GetString(290989);
                        lcSqlcommand += ResourceStrings.GetString(126632);
                        lcSqlcommand += ResourceStrings.GetString(291094);
                        lcSqlcommand += ResourceStrings.GetString(144064);
                        lcSqlcommand += ResourceStrings.GetString(288493) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(286517);
                        lcSqlcommand += ResourceStrings.GetString(288576) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(188537);
                        lcSqlcommand += ResourceStrings.GetString(144153);
                        lcSqlcommand += ResourceStrings.GetString(288623);
                        lcSqlcommand += ResourceStrings.GetString(288684);
                        // Both branches of the tnIncludemargin test end with fragment 291155. The
                        // text after this if/else therefore joins on in the same way whether or
                        // not the margin section was added.
                        lcSqlcommand += ResourceStrings.GetString(291155);
                    }
                    else
                    {
                        lcSqlcommand += ResourceStrings.GetString(291155);
                    }
                    // The interest window is applied again with tdIntstartdate and tdIntenddate.
                    // Together with the earlier insertions, a single call uses the same two dates
                    // throughout this query.
                    lcSqlcommand += ResourceStrings.GetString(291186) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(290306);
                    lcSqlcommand += ResourceStrings.GetString(291269) + tdIntenddate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(188537);
                    lcSqlcommand += ResourceStrings.GetString(125777);
                    lcSqlcommand += ResourceStrings.GetString(291352);
                    lcSqlcommand += ResourceStrings.GetString(291417);
                    lcSqlcommand += ResourceStrings.GetString(272785);
                    lcSqlcommand += ResourceStrings.GetString(291352);
                    lcSqlcommand += ResourceStrings.GetString(291476);
                    lcSqlcommand += ResourceStrings.GetString(291583);
                    // The firm number and client code are inserted again, closed with 31440 here,
                    // for the part of the query after the window.
                    lcSqlcommand += ResourceStrings.GetString(291678) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(31440);
                    lcSqlcommand += ResourceStrings.GetString(291737);
                    lcSqlcommand += ResourceStrings.GetString(291816) + tcClientcode + ResourceStrings.GetString(31440);
                    lcSqlcommand += ResourceStrings.GetString(291867);
                    lcSqlcommand += ResourceStrings.GetString(291997) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(31440);
                    lcSqlcommand += ResourceStrings.GetString(292066);
                    lcSqlcommand += ResourceStrings.GetString(126632);
                    lcSqlcommand += ResourceStrings.GetString(292198);
                    lcSqlcommand += ResourceStrings.GetString(292281);
                    lcSqlcommand += ResourceStrings.GetString(292360);
                    lcSqlcommand += ResourceStrings.GetString(292423);
                    lcSqlcommand += ResourceStrings.GetString(272785);
                    lcSqlcommand += ResourceStrings.GetString(292198);
                    lcSqlcommand += ResourceStrings.GetString(292486);
                    lcSqlcommand += ResourceStrings.GetString(292597) + tdIntstartdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(290306);
                    lcSqlcommand += ResourceStrings.GetString(292686) + tdIntenddate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(188537);
                    lcSqlcommand += ResourceStrings.GetString(126632);
                    lcSqlcommand += ResourceStrings.GetString(292775);
                    lcSqlcommand += ResourceStrings.GetString(292846);
                    lcSqlcommand += ResourceStrings.GetString(292913);
                    lcSqlcommand += ResourceStrings.GetString(292984);
                    lcSqlcommand += ResourceStrings.GetString(293051);
                    lcSqlcommand += ResourceStrings.GetString(293130);
                    lcSqlcommand += ResourceStrings.GetString(293209);
                    lcSqlcommand += ResourceStrings.GetString(293254);
                    lcSqlcommand += ResourceStrings.GetString(293379);
                    lcSqlcommand += ResourceStrings.GetString(293569);
                    lcSqlcommand += ResourceStrings.GetString(293701);
                    lcSqlcommand += ResourceStrings.GetString(66665);
                    lcSqlcommand += ResourceStrings.GetString(238518);
                    lcSqlcommand += ResourceStrings.GetString(293814);
                    lcSqlcommand += ResourceStrings.GetString(77979);
                    // This is the second choice on tnCreditInterest. When it is 1, six fragments
                    // come before the tnChargeabove value. Otherwise a single fragment comes
                    // before it. In both cases tnChargeabove is written as its default string
                    // form, so a value of 500 appears in the text as 500.
                    if (tnCreditInterest == 1)
                    {
                        lcSqlcommand += ResourceStrings.GetString(293889);
                        lcSqlcommand += ResourceStrings.GetString(294071);
                        lcSqlcommand += ResourceStrings.GetString(294194);
                        lcSqlcommand += ResourceStrings.GetString(42340);
                        lcSqlcommand += ResourceStrings.GetString(226780);
                        lcSqlcommand += ResourceStrings.GetString(294299);
                        // tnChargeabove is a double and is converted with ToString(). A whole
                        // number such as 1000 is written with no decimal part.
                        lcSqlcommand += ResourceStrings.GetString(294366) + tnChargeabove.ToString();
                    }
                    else
                    {
                        lcSqlcommand += ResourceStrings.GetString(294415) + tnChargeabove.ToString();
                    }
                    lcSqlcommand += ResourceStrings.GetString(294448);
                    // The interest result fills loTableinterest only when this branch ran.
                    loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                    loLdcommon.moDataadapter.Fill(loTableinterest);
                }

                // The flushout query is the largest statement. It takes tnCloseout,
                // tnScripvarmargin, tnIgnoreIlliquid, the prebuilt lcSubquery, tdTodaydate,
                // tdPayindate, tdPoadate, tdMarketdate and tdIlliquiddate, together with firm,
                // client and branch. Its result becomes the returned flushout table.
                lcSqlcommand = string.Empty;
                lcSqlcommand += ResourceStrings.GetString(294471);
                lcSqlcommand += ResourceStrings.GetString(294564);
                lcSqlcommand += ResourceStrings.GetString(294655);
                lcSqlcommand += ResourceStrings.GetString(294746);
                lcSqlcommand += ResourceStrings.GetString(294857);
                lcSqlcommand += ResourceStrings.GetString(294958);
                lcSqlcommand += ResourceStrings.GetString(58136);
                lcSqlcommand += ResourceStrings.GetString(295069);
                lcSqlcommand += ResourceStrings.GetString(295170);
                lcSqlcommand += ResourceStrings.GetString(58976);
                lcSqlcommand += ResourceStrings.GetString(181926);
                lcSqlcommand += ResourceStrings.GetString(295259);
                // tnCloseout is a double written with its default ToString(), so 75 appears as 75
                // and 12.5 as 12.5.
                lcSqlcommand += ResourceStrings.GetString(295322) + tnCloseout.ToString() + ResourceStrings.GetString(295443);
                lcSqlcommand += ResourceStrings.GetString(295498);
                lcSqlcommand += ResourceStrings.GetString(295648);
                lcSqlcommand += ResourceStrings.GetString(295739);
                lcSqlcommand += ResourceStrings.GetString(295826);
                lcSqlcommand += ResourceStrings.GetString(295911);
                lcSqlcommand += ResourceStrings.GetString(296006);
                lcSqlcommand += ResourceStrings.GetString(296099);
                lcSqlcommand += ResourceStrings.GetString(296196);
                lcSqlcommand += ResourceStrings.GetString(296285);
                lcSqlcommand += ResourceStrings.GetString(228909);
                // tnScripvarmargin is written as a number inside the query. The same value later
                // chooses the holdings query, so one input drives both the flushout figures and
                // the choice of holdings query.
                lcSqlcommand += ResourceStrings.GetString(143405) + tnScripvarmargin.ToString() + ResourceStrings.GetString(48945);
                lcSqlcommand += ResourceStrings.GetString(296378);
                lcSqlcommand += ResourceStrings.GetString(143913);
                lcSqlcommand += ResourceStrings.GetString(143944);
                lcSqlcommand += ResourceStrings.GetString(296467);
                lcSqlcommand += ResourceStrings.GetString(228909);
                // tnIgnoreIlliquid is also inlined as a number. It appears again at 523 and 856,
                // so a value other than 0 or 1 would reach the query text in three places.
                lcSqlcommand += ResourceStrings.GetString(296520) + tnIgnoreIlliquid.ToString() + ResourceStrings.GetString(131741);
                lcSqlcommand += ResourceStrings.GetString(181515);
                lcSqlcommand += ResourceStrings.GetString(143913);
                lcSqlcommand += ResourceStrings.GetString(296555);
                lcSqlcommand += ResourceStrings.GetString(296590);
                lcSqlcommand += ResourceStrings.GetString(296641);
                lcSqlcommand += ResourceStrings.GetString(228909);
                lcSqlcommand += ResourceStrings.GetString(296732);
                lcSqlcommand += ResourceStrings.GetString(296902);
                lcSqlcommand += ResourceStrings.GetString(297038);
                lcSqlcommand += ResourceStrings.GetString(297208);
                lcSqlcommand += ResourceStrings.GetString(297333);
                lcSqlcommand += ResourceStrings.GetString(297376) + tnScripvarmargin.ToString() + ResourceStrings.GetString(48945);
                lcSqlcommand += ResourceStrings.GetString(297431);
                lcSqlcommand += ResourceStrings.GetString(53348);
                lcSqlcommand += ResourceStrings.GetString(297538);
                lcSqlcommand += ResourceStrings.GetString(297647);
                lcSqlcommand += ResourceStrings.GetString(143457);
                lcSqlcommand += ResourceStrings.GetString(297692) + tnIgnoreIlliquid.ToString() + ResourceStrings.GetString(131741);
                lcSqlcommand += ResourceStrings.GetString(221027);
                lcSqlcommand += ResourceStrings.GetString(143728);
                lcSqlcommand += ResourceStrings.GetString(297743);
                lcSqlcommand += ResourceStrings.GetString(143874);
                lcSqlcommand += ResourceStrings.GetString(297794);
                lcSqlcommand += ResourceStrings.GetString(234734);
                lcSqlcommand += ResourceStrings.GetString(297825);
                lcSqlcommand += ResourceStrings.GetString(298023);
                lcSqlcommand += ResourceStrings.GetString(298227);
                lcSqlcommand += ResourceStrings.GetString(298425);
                lcSqlcommand += ResourceStrings.GetString(298615);
                lcSqlcommand += ResourceStrings.GetString(239091);
                lcSqlcommand += ResourceStrings.GetString(298660);
                lcSqlcommand += ResourceStrings.GetString(298699);
                lcSqlcommand += ResourceStrings.GetString(228909);
                lcSqlcommand += ResourceStrings.GetString(298802);
                lcSqlcommand += ResourceStrings.GetString(298974);
                lcSqlcommand += ResourceStrings.GetString(219634);
                lcSqlcommand += ResourceStrings.GetString(299097);
                lcSqlcommand += ResourceStrings.GetString(299212);
                lcSqlcommand += ResourceStrings.GetString(53348);
                lcSqlcommand += ResourceStrings.GetString(86136);
                lcSqlcommand += ResourceStrings.GetString(299313);
                lcSqlcommand += ResourceStrings.GetString(299370);
                lcSqlcommand += ResourceStrings.GetString(299542);
                lcSqlcommand += ResourceStrings.GetString(219634);
                lcSqlcommand += ResourceStrings.GetString(299097);
                lcSqlcommand += ResourceStrings.GetString(299212);
                lcSqlcommand += ResourceStrings.GetString(53348);
                lcSqlcommand += ResourceStrings.GetString(86136);
                lcSqlcommand += ResourceStrings.GetString(221078);
                lcSqlcommand += ResourceStrings.GetString(297794);
                lcSqlcommand += ResourceStrings.GetString(219634);
                lcSqlcommand += ResourceStrings.GetString(299672);
                lcSqlcommand += ResourceStrings.GetString(299212);
                lcSqlcommand += ResourceStrings.GetString(53348);
                lcSqlcommand += ResourceStrings.GetString(86136);
                lcSqlcommand += ResourceStrings.GetString(221078);
                lcSqlcommand += ResourceStrings.GetString(299787);
                lcSqlcommand += ResourceStrings.GetString(299890);
                lcSqlcommand += ResourceStrings.GetString(300044);
                lcSqlcommand += ResourceStrings.GetString(299890);
                lcSqlcommand += ResourceStrings.GetString(300224);
                lcSqlcommand += ResourceStrings.GetString(127525);
                lcSqlcommand += ResourceStrings.GetString(300412);
                lcSqlcommand += ResourceStrings.GetString(300491);
                lcSqlcommand += ResourceStrings.GetString(300568);
                lcSqlcommand += ResourceStrings.GetString(59113);
                lcSqlcommand += ResourceStrings.GetString(300621);
                lcSqlcommand += ResourceStrings.GetString(300803);
                lcSqlcommand += ResourceStrings.GetString(300874);
                lcSqlcommand += ResourceStrings.GetString(233107);
                lcSqlcommand += ResourceStrings.GetString(300917);
                lcSqlcommand += ResourceStrings.GetString(301109);
                lcSqlcommand += ResourceStrings.GetString(301285);
                lcSqlcommand += ResourceStrings.GetString(51433);
                lcSqlcommand += ResourceStrings.GetString(301342);
                lcSqlcommand += ResourceStrings.GetString(301391);
                lcSqlcommand += ResourceStrings.GetString(301454);
                lcSqlcommand += ResourceStrings.GetString(59113);
                lcSqlcommand += ResourceStrings.GetString(301505);
                lcSqlcommand += ResourceStrings.GetString(301687);
                lcSqlcommand += ResourceStrings.GetString(301764);
                lcSqlcommand += ResourceStrings.GetString(233107);
                lcSqlcommand += ResourceStrings.GetString(301805);
                lcSqlcommand += ResourceStrings.GetString(301109);
                lcSqlcommand += ResourceStrings.GetString(301285);
                lcSqlcommand += ResourceStrings.GetString(51433);
                lcSqlcommand += ResourceStrings.GetString(301342);
                lcSqlcommand += ResourceStrings.GetString(301997);
                lcSqlcommand += ResourceStrings.GetString(302058);
                lcSqlcommand += ResourceStrings.GetString(302107);
                lcSqlcommand += ResourceStrings.GetString(302158);
                lcSqlcommand += ResourceStrings.GetString(302203);
                lcSqlcommand += ResourceStrings.GetString(279884);
                // This is the flag pairing for the first section of the flushout query. The filter
                // fragment 279053 at 614 completes it.
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlcommand += ResourceStrings.GetString(277708);
                    lcSqlcommand += ResourceStrings.GetString(280490);
                    lcSqlcommand += ResourceStrings.GetString(280585);
                }
                lcSqlcommand += ResourceStrings.GetString(302252);
                lcSqlcommand += ResourceStrings.GetString(302367) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(302426);
                lcSqlcommand += ResourceStrings.GetString(302553);
                lcSqlcommand += ResourceStrings.GetString(302717);
                // Client code and branch code are placed in a single expression, separated by
                // fragment 302899. Both values were escaped at the start.
                lcSqlcommand += ResourceStrings.GetString(302844) + tcClientcode + ResourceStrings.GetString(302899) + tcBranchcode + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(302940) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlcommand += ResourceStrings.GetString(279053);
                }
                lcSqlcommand += ResourceStrings.GetString(125777);
                lcSqlcommand += ResourceStrings.GetString(281150);
                lcSqlcommand += ResourceStrings.GetString(303013);
                // lcSubquery is inserted here, followed by fragment 4813. When the firm-parameter
                // value was 0, lcSubquery is empty and only 4813 is added, so the statement has to
                // remain complete without the subquery.
                lcSqlcommand += lcSubquery + ResourceStrings.GetString(4813);
                lcSqlcommand += ResourceStrings.GetString(288707);
                lcSqlcommand += ResourceStrings.GetString(303056);
                lcSqlcommand += ResourceStrings.GetString(303137);
                lcSqlcommand += ResourceStrings.GetString(58136);
                lcSqlcommand += ResourceStrings.GetString(303212);
                lcSqlcommand += ResourceStrings.GetString(303410);
                lcSqlcommand += ResourceStrings.GetString(303600);
                lcSqlcommand += ResourceStrings.GetString(303754);
                lcSqlcommand += ResourceStrings.GetString(276830);
                lcSqlcommand += ResourceStrings.GetString(181926);
                lcSqlcommand += ResourceStrings.GetString(303934);
                lcSqlcommand += ResourceStrings.GetString(303995);
                lcSqlcommand += ResourceStrings.GetString(58136);
                lcSqlcommand += ResourceStrings.GetString(304042);
                lcSqlcommand += ResourceStrings.GetString(304258);
                lcSqlcommand += ResourceStrings.GetString(304440);
                lcSqlcommand += ResourceStrings.GetString(289162);
                lcSqlcommand += ResourceStrings.GetString(304604);
                lcSqlcommand += ResourceStrings.GetString(304832);
                lcSqlcommand += ResourceStrings.GetString(289456);
                lcSqlcommand += ResourceStrings.GetString(289511);
                lcSqlcommand += ResourceStrings.GetString(289570);
                lcSqlcommand += ResourceStrings.GetString(276830);
                lcSqlcommand += ResourceStrings.GetString(289162);
                lcSqlcommand += ResourceStrings.GetString(304913);
                lcSqlcommand += ResourceStrings.GetString(289511);
                lcSqlcommand += ResourceStrings.GetString(289456);
                lcSqlcommand += ResourceStrings.GetString(304832);
                lcSqlcommand += ResourceStrings.GetString(289570);
                lcSqlcommand += ResourceStrings.GetString(305137);
                lcSqlcommand += ResourceStrings.GetString(305200);
                lcSqlcommand += ResourceStrings.GetString(58136);
                lcSqlcommand += ResourceStrings.GetString(305245);
                lcSqlcommand += ResourceStrings.GetString(305383);
                lcSqlcommand += ResourceStrings.GetString(305510);
                lcSqlcommand += ResourceStrings.GetString(305629);
                lcSqlcommand += ResourceStrings.GetString(305791);
                lcSqlcommand += ResourceStrings.GetString(233107);
                lcSqlcommand += ResourceStrings.GetString(305939);
                lcSqlcommand += ResourceStrings.GetString(306171);
                lcSqlcommand += ResourceStrings.GetString(301285);
                lcSqlcommand += ResourceStrings.GetString(51433);
                lcSqlcommand += ResourceStrings.GetString(301342);
                lcSqlcommand += ResourceStrings.GetString(276830);
                lcSqlcommand += ResourceStrings.GetString(289162);
                lcSqlcommand += ResourceStrings.GetString(306260);
                lcSqlcommand += ResourceStrings.GetString(306414);
                lcSqlcommand += ResourceStrings.GetString(306558);
                lcSqlcommand += ResourceStrings.GetString(306696);
                lcSqlcommand += ResourceStrings.GetString(306852);
                lcSqlcommand += ResourceStrings.GetString(307028);
                lcSqlcommand += ResourceStrings.GetString(289456);
                lcSqlcommand += ResourceStrings.GetString(48958);
                lcSqlcommand += ResourceStrings.GetString(307117);
                lcSqlcommand += ResourceStrings.GetString(307313);
                lcSqlcommand += ResourceStrings.GetString(307432);
                lcSqlcommand += ResourceStrings.GetString(307509);
                lcSqlcommand += ResourceStrings.GetString(307582);
                lcSqlcommand += ResourceStrings.GetString(307687);
                lcSqlcommand += ResourceStrings.GetString(289570);
                lcSqlcommand += ResourceStrings.GetString(307752);
                lcSqlcommand += ResourceStrings.GetString(58136);
                lcSqlcommand += ResourceStrings.GetString(307813);
                lcSqlcommand += ResourceStrings.GetString(307949);
                lcSqlcommand += ResourceStrings.GetString(308074);
                lcSqlcommand += ResourceStrings.GetString(308191);
                lcSqlcommand += ResourceStrings.GetString(308288);
                lcSqlcommand += ResourceStrings.GetString(308405);
                lcSqlcommand += ResourceStrings.GetString(276830);
                lcSqlcommand += ResourceStrings.GetString(181926);
                lcSqlcommand += ResourceStrings.GetString(308500);
                lcSqlcommand += ResourceStrings.GetString(277320);
                lcSqlcommand += ResourceStrings.GetString(58136);
                lcSqlcommand += ResourceStrings.GetString(307813);
                lcSqlcommand += ResourceStrings.GetString(307949);
                lcSqlcommand += ResourceStrings.GetString(308074);
                lcSqlcommand += ResourceStrings.GetString(308563);
                lcSqlcommand += ResourceStrings.GetString(308405);
                lcSqlcommand += ResourceStrings.GetString(276830);
                lcSqlcommand += ResourceStrings.GetString(181926);
                lcSqlcommand += ResourceStrings.GetString(308680);
                lcSqlcommand += ResourceStrings.GetString(308741);
                lcSqlcommand += ResourceStrings.GetString(308776);
                lcSqlcommand += ResourceStrings.GetString(308871);
                lcSqlcommand += ResourceStrings.GetString(308982);
                lcSqlcommand += ResourceStrings.GetString(309083);
                // Another section begins with its own flag pairing, using fragments 309176/309271
                // and the later filter 310029.
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlcommand += ResourceStrings.GetString(277708);
                    lcSqlcommand += ResourceStrings.GetString(309176);
                    lcSqlcommand += ResourceStrings.GetString(309271);
                }
                lcSqlcommand += ResourceStrings.GetString(309372);
                lcSqlcommand += ResourceStrings.GetString(309437);
                lcSqlcommand += ResourceStrings.GetString(309502);
                lcSqlcommand += ResourceStrings.GetString(309567) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(309626) + tcClientcode + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(309687);
                lcSqlcommand += ResourceStrings.GetString(309760);
                lcSqlcommand += ResourceStrings.GetString(309839);
                // tdPayindate is used only in this section of the flushout query.
                lcSqlcommand += ResourceStrings.GetString(309948) + tdPayindate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlcommand += ResourceStrings.GetString(310029);
                }
                lcSqlcommand += ResourceStrings.GetString(125777);
                lcSqlcommand += ResourceStrings.GetString(310110);
                lcSqlcommand += ResourceStrings.GetString(310161);
                lcSqlcommand += ResourceStrings.GetString(288707);
                lcSqlcommand += ResourceStrings.GetString(310204);
                lcSqlcommand += ResourceStrings.GetString(310291);
                lcSqlcommand += ResourceStrings.GetString(310376);
                lcSqlcommand += ResourceStrings.GetString(276423);
                lcSqlcommand += ResourceStrings.GetString(310459);
                lcSqlcommand += ResourceStrings.GetString(276930);
                lcSqlcommand += ResourceStrings.GetString(305200);
                lcSqlcommand += ResourceStrings.GetString(277224);
                lcSqlcommand += ResourceStrings.GetString(277271);
                lcSqlcommand += ResourceStrings.GetString(310506);
                lcSqlcommand += ResourceStrings.GetString(277363);
                lcSqlcommand += ResourceStrings.GetString(310613);
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlcommand += ResourceStrings.GetString(277708);
                    lcSqlcommand += ResourceStrings.GetString(310664);
                    lcSqlcommand += ResourceStrings.GetString(310767);
                }
                // tdPoadate filters this section and the next. Both sections close the date with
                // 43876 rather than 4549.
                lcSqlcommand += ResourceStrings.GetString(310876) + tdPoadate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(43876);
                lcSqlcommand += ResourceStrings.GetString(310959) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(311030) + tcClientcode + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(311093);
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlcommand += ResourceStrings.GetString(310029);
                }
                lcSqlcommand += ResourceStrings.GetString(125777);
                lcSqlcommand += ResourceStrings.GetString(311178);
                lcSqlcommand += ResourceStrings.GetString(311231);
                lcSqlcommand += ResourceStrings.GetString(288707);
                lcSqlcommand += ResourceStrings.GetString(311282);
                lcSqlcommand += ResourceStrings.GetString(311297);
                lcSqlcommand += ResourceStrings.GetString(311400);
                lcSqlcommand += ResourceStrings.GetString(276423);
                lcSqlcommand += ResourceStrings.GetString(310459);
                lcSqlcommand += ResourceStrings.GetString(276930);
                lcSqlcommand += ResourceStrings.GetString(305200);
                lcSqlcommand += ResourceStrings.GetString(277224);
                lcSqlcommand += ResourceStrings.GetString(277271);
                lcSqlcommand += ResourceStrings.GetString(311499);
                lcSqlcommand += ResourceStrings.GetString(277363);
                lcSqlcommand += ResourceStrings.GetString(311618);
                // The third flag pairing in this part of the statement. Its filter at 782 uses the
                // same fragment 310029 as the two sections above.
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlcommand += ResourceStrings.GetString(277708);
                    lcSqlcommand += ResourceStrings.GetString(311693);
                    lcSqlcommand += ResourceStrings.GetString(311810);
                }
                lcSqlcommand += ResourceStrings.GetString(311931) + tdPoadate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(43876);
                lcSqlcommand += ResourceStrings.GetString(312028) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(312113) + tcClientcode + ResourceStrings.GetString(612);
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlcommand += ResourceStrings.GetString(310029);
                }
                lcSqlcommand += ResourceStrings.GetString(125777);
                lcSqlcommand += ResourceStrings.GetString(312194);
                lcSqlcommand += ResourceStrings.GetString(312265);
                lcSqlcommand += ResourceStrings.GetString(288707);
                lcSqlcommand += ResourceStrings.GetString(311282);
                lcSqlcommand += ResourceStrings.GetString(125796);
                lcSqlcommand += ResourceStrings.GetString(125817);
                lcSqlcommand += ResourceStrings.GetString(125932);
                lcSqlcommand += ResourceStrings.GetString(125251);
                lcSqlcommand += ResourceStrings.GetString(125995);
                lcSqlcommand += ResourceStrings.GetString(312332);
                lcSqlcommand += ResourceStrings.GetString(312383);
                lcSqlcommand += ResourceStrings.GetString(312460);
                lcSqlcommand += ResourceStrings.GetString(312507);
                lcSqlcommand += ResourceStrings.GetString(125796);
                lcSqlcommand += ResourceStrings.GetString(312550);
                lcSqlcommand += ResourceStrings.GetString(125278);
                lcSqlcommand += ResourceStrings.GetString(125251);
                lcSqlcommand += ResourceStrings.GetString(312692);
                lcSqlcommand += ResourceStrings.GetString(312755);
                lcSqlcommand += ResourceStrings.GetString(59113);
                lcSqlcommand += ResourceStrings.GetString(312790);
                lcSqlcommand += ResourceStrings.GetString(173139);
                lcSqlcommand += ResourceStrings.GetString(301764);
                lcSqlcommand += ResourceStrings.GetString(312917);
                lcSqlcommand += ResourceStrings.GetString(312994);
                lcSqlcommand += ResourceStrings.GetString(313029);
                lcSqlcommand += ResourceStrings.GetString(313050);
                lcSqlcommand += ResourceStrings.GetString(313071);
                lcSqlcommand += ResourceStrings.GetString(313120);
                lcSqlcommand += ResourceStrings.GetString(125796);
                lcSqlcommand += ResourceStrings.GetString(313161);
                lcSqlcommand += ResourceStrings.GetString(125278);
                lcSqlcommand += ResourceStrings.GetString(125251);
                lcSqlcommand += ResourceStrings.GetString(313305);
                lcSqlcommand += ResourceStrings.GetString(313378);
                lcSqlcommand += ResourceStrings.GetString(77523);
                lcSqlcommand += ResourceStrings.GetString(124918);
                lcSqlcommand += ResourceStrings.GetString(78030);
                lcSqlcommand += ResourceStrings.GetString(125058);
                lcSqlcommand += ResourceStrings.GetString(125109);
                lcSqlcommand += ResourceStrings.GetString(125206);
                lcSqlcommand += ResourceStrings.GetString(125251);
                lcSqlcommand += ResourceStrings.GetString(125278);
                lcSqlcommand += ResourceStrings.GetString(125309);
                lcSqlcommand += ResourceStrings.GetString(125356);
                lcSqlcommand += ResourceStrings.GetString(125448);
                lcSqlcommand += ResourceStrings.GetString(313419);
                lcSqlcommand += ResourceStrings.GetString(125585);
                lcSqlcommand += ResourceStrings.GetString(313462) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(313531) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                // The client code appears twice in one filter. Both copies come from the same
                // escaped value.
                lcSqlcommand += ResourceStrings.GetString(313618) + tcClientcode + ResourceStrings.GetString(313687) + tcClientcode + ResourceStrings.GetString(2977);
                lcSqlcommand += ResourceStrings.GetString(313736);
                lcSqlcommand += ResourceStrings.GetString(313759);
                lcSqlcommand += ResourceStrings.GetString(313882);
                lcSqlcommand += ResourceStrings.GetString(313981);
                lcSqlcommand += ResourceStrings.GetString(314042);
                lcSqlcommand += ResourceStrings.GetString(314252) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                // tdMarketdate is formatted with 4528 and applied with the firm number.
                lcSqlcommand += ResourceStrings.GetString(314317) + tdMarketdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                lcSqlcommand += ResourceStrings.GetString(314390);
                lcSqlcommand += ResourceStrings.GetString(314465);
                lcSqlcommand += ResourceStrings.GetString(314633);
                lcSqlcommand += ResourceStrings.GetString(314805) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(31440);
                // tdIlliquiddate closes with 314965. The firm number just before it closes with
                // 31440, and the one after closes with 315325.
                lcSqlcommand += ResourceStrings.GetString(314882) + tdIlliquiddate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(314965);
                lcSqlcommand += ResourceStrings.GetString(315026);
                lcSqlcommand += ResourceStrings.GetString(315230) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(315325);
                lcSqlcommand += ResourceStrings.GetString(315354);
                lcSqlcommand += ResourceStrings.GetString(315443);
                lcSqlcommand += ResourceStrings.GetString(315550);
                lcSqlcommand += ResourceStrings.GetString(315659);
                // tnScripvarmargin and tnIgnoreIlliquid are written into the query a final time,
                // with closing fragments that differ from those used earlier.
                lcSqlcommand += ResourceStrings.GetString(315849) + tnScripvarmargin.ToString() + ResourceStrings.GetString(315878);
                lcSqlcommand += ResourceStrings.GetString(315949);
                lcSqlcommand += ResourceStrings.GetString(316034) + tnIgnoreIlliquid.ToString() + ResourceStrings.GetString(316059);
                lcSqlcommand += ResourceStrings.GetString(316132);
                lcSqlcommand += ResourceStrings.GetString(316169);
                lcSqlcommand += ResourceStrings.GetString(316335);
                lcSqlcommand += ResourceStrings.GetString(316440);
                lcSqlcommand += ResourceStrings.GetString(316594);
                lcSqlcommand += ResourceStrings.GetString(316663);
                lcSqlcommand += ResourceStrings.GetString(316728);
                // The finished flushout statement is run in a single Fill.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loTableflushout);

                // This ledger query is filtered by firm, gnFinancialyear, tdMaxdate and client
                // code, with the usual flag pairing.
                lcSqlcommand = string.Empty;
                lcSqlcommand += ResourceStrings.GetString(316886);
                lcSqlcommand += ResourceStrings.GetString(316965);
                lcSqlcommand += ResourceStrings.GetString(317040);
                lcSqlcommand += ResourceStrings.GetString(317129);
                lcSqlcommand += ResourceStrings.GetString(58136);
                lcSqlcommand += ResourceStrings.GetString(317220);
                // lcFilterclient is spliced between fragments here and again at 886. Whatever it
                // holds at this point is inserted into the text.
                lcSqlcommand += ResourceStrings.GetString(58262) + lcFilterclient + ResourceStrings.GetString(49983);
                lcSqlcommand += ResourceStrings.GetString(317305);
                lcSqlcommand += ResourceStrings.GetString(58600);
                lcSqlcommand += ResourceStrings.GetString(58976);
                lcSqlcommand += ResourceStrings.GetString(59783);
                lcSqlcommand += ResourceStrings.GetString(317477);
                lcSqlcommand += ResourceStrings.GetString(317544);
                lcSqlcommand += ResourceStrings.GetString(317639);
                lcSqlcommand += ResourceStrings.GetString(317738);
                lcSqlcommand += ResourceStrings.GetString(317829);
                lcSqlcommand += ResourceStrings.GetString(317995);
                lcSqlcommand += ResourceStrings.GetString(318084);
                lcSqlcommand += ResourceStrings.GetString(318125) + lcFilterclient + ResourceStrings.GetString(49983);
                lcSqlcommand += ResourceStrings.GetString(318246);
                lcSqlcommand += ResourceStrings.GetString(318382);
                lcSqlcommand += ResourceStrings.GetString(143728);
                lcSqlcommand += ResourceStrings.GetString(318493);
                lcSqlcommand += ResourceStrings.GetString(318550);
                lcSqlcommand += ResourceStrings.GetString(318593);
                lcSqlcommand += ResourceStrings.GetString(318684);
                lcSqlcommand += ResourceStrings.GetString(318769);
                lcSqlcommand += ResourceStrings.GetString(318929);
                lcSqlcommand += ResourceStrings.GetString(287954);
                lcSqlcommand += ResourceStrings.GetString(319044);
                lcSqlcommand += ResourceStrings.GetString(319105);
                lcSqlcommand += ResourceStrings.GetString(319204);
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlcommand += ResourceStrings.GetString(277708);
                    lcSqlcommand += ResourceStrings.GetString(319295);
                    lcSqlcommand += ResourceStrings.GetString(319392);
                }
                lcSqlcommand += ResourceStrings.GetString(319495) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(288137) + loLdcommon.gnFinancialyear.ToString() + ResourceStrings.GetString(4813);
                // tdMaxdate is used only in this query. It is formatted with 4528 and closed with
                // 4549 in the same way as the other dates.
                lcSqlcommand += ResourceStrings.GetString(319560) + tdMaxdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                lcSqlcommand += ResourceStrings.GetString(319639);
                lcSqlcommand += ResourceStrings.GetString(288208) + tcClientcode + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(319815);
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlcommand += ResourceStrings.GetString(310029);
                }
                lcSqlcommand += ResourceStrings.GetString(125777);
                lcSqlcommand += ResourceStrings.GetString(288425);
                lcSqlcommand += ResourceStrings.GetString(319904);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                // The ledger result fills loTableledger, which is added to the result last.
                loLdcommon.moDataadapter.Fill(loTableledger);

                // The trades query is filtered by firm, by tdTodaydate twice with different
                // leading fragments, and by client code. Branch code is not applied here.
                lcSqlcommand = string.Empty;
                lcSqlcommand += ResourceStrings.GetString(319949);
                lcSqlcommand += ResourceStrings.GetString(320036);
                lcSqlcommand += ResourceStrings.GetString(320121);
                lcSqlcommand += ResourceStrings.GetString(320228);
                lcSqlcommand += ResourceStrings.GetString(320319);
                lcSqlcommand += ResourceStrings.GetString(320418);
                lcSqlcommand += ResourceStrings.GetString(320537);
                lcSqlcommand += ResourceStrings.GetString(320624);
                lcSqlcommand += ResourceStrings.GetString(320711);
                // The flag pairing for trades uses fragments 320766/320871. The holdings variants
                // below reuse the same join fragments.
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlcommand += ResourceStrings.GetString(277708);
                    lcSqlcommand += ResourceStrings.GetString(320766);
                    lcSqlcommand += ResourceStrings.GetString(320871);
                }
                lcSqlcommand += ResourceStrings.GetString(320982) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(321055);
                lcSqlcommand += ResourceStrings.GetString(321128) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                lcSqlcommand += ResourceStrings.GetString(321219) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                lcSqlcommand += ResourceStrings.GetString(321306) + tcClientcode + ResourceStrings.GetString(612);
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlcommand += ResourceStrings.GetString(310029);
                }
                lcSqlcommand += ResourceStrings.GetString(272785);
                lcSqlcommand += ResourceStrings.GetString(321371);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loTabletrades);

                // The holdings query has four variants chosen by tnScripvarmargin,
                // tnIgnoreIlliquid and tnIgnorehaircut, tested in that order of precedence. Only
                // one variant is built, and all of them fill the same table.
                lcSqlcommand = string.Empty;
                string lcIlliquidfilter;
                // When tnScripvarmargin is 1, this variant is used and tnIgnorehaircut is never
                // examined. For example, the inputs 1/1/1 and 1/0/0 both land here, and they
                // differ only in lcIlliquidfilter. This variant does not use tcCollateralFilter.
                if (tnScripvarmargin == 1)
                {
                    lcIlliquidfilter = string.Empty;
                    if (tnIgnoreIlliquid == 1)
                    {
                        lcIlliquidfilter = ResourceStrings.GetString(62169);
                    }
                    lcSqlcommand += ResourceStrings.GetString(319949);
                    lcSqlcommand += ResourceStrings.GetString(321428);
                    lcSqlcommand += ResourceStrings.GetString(279684);
                    lcSqlcommand += ResourceStrings.GetString(321517);
                    lcSqlcommand += ResourceStrings.GetString(321612);
                    lcSqlcommand += ResourceStrings.GetString(321701);
                    lcSqlcommand += ResourceStrings.GetString(321802);
                    lcSqlcommand += ResourceStrings.GetString(321956);
                    lcSqlcommand += ResourceStrings.GetString(320711);
                    lcSqlcommand += ResourceStrings.GetString(322170);
                    lcSqlcommand += ResourceStrings.GetString(322259);
                    lcSqlcommand += ResourceStrings.GetString(322376);
                    // This variant uses both tdMarketdate and tdIlliquiddate.
                    lcSqlcommand += ResourceStrings.GetString(322481) + tdMarketdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                    lcSqlcommand += ResourceStrings.GetString(322568);
                    lcSqlcommand += ResourceStrings.GetString(322677);
                    lcSqlcommand += ResourceStrings.GetString(322804);
                    lcSqlcommand += ResourceStrings.GetString(322936) + tdIlliquiddate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                    lcSqlcommand += ResourceStrings.GetString(280243);
                    lcSqlcommand += ResourceStrings.GetString(323043);
                    lcSqlcommand += ResourceStrings.GetString(323148);
                    if (tnIgnoreSebimtfproduct == 1)
                    {
                        lcSqlcommand += ResourceStrings.GetString(277708);
                        lcSqlcommand += ResourceStrings.GetString(320766);
                        lcSqlcommand += ResourceStrings.GetString(320871);
                    }
                    lcSqlcommand += ResourceStrings.GetString(323249) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                    lcSqlcommand += ResourceStrings.GetString(323318);
                    // tdTodaydate closes with 31664 here and with 64564 on the next line. These
                    // endings differ from the 4549 used in the other variants.
                    lcSqlcommand += ResourceStrings.GetString(323393) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(31664);
                    lcSqlcommand += ResourceStrings.GetString(323488) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(64564);
                    lcSqlcommand += ResourceStrings.GetString(323583);
                    lcSqlcommand += ResourceStrings.GetString(4813) + lcIlliquidfilter + ResourceStrings.GetString(323678) + tcClientcode + ResourceStrings.GetString(612);
                    if (tnIgnoreSebimtfproduct == 1)
                    {
                        lcSqlcommand += ResourceStrings.GetString(279053);
                    }
                    lcSqlcommand += ResourceStrings.GetString(125777);
                    lcSqlcommand += ResourceStrings.GetString(323731);
                    lcSqlcommand += ResourceStrings.GetString(323786);
                    lcSqlcommand += ResourceStrings.GetString(323845);
                    lcSqlcommand += ResourceStrings.GetString(323894);
                    lcSqlcommand += ResourceStrings.GetString(323949);
                    lcSqlcommand += ResourceStrings.GetString(272785);
                    lcSqlcommand += ResourceStrings.GetString(281420);
                }
                else if (tnIgnoreIlliquid == 1)
                {
                    // This branch is reached only when tnScripvarmargin is not 1 and
                    // tnIgnoreIlliquid is 1. tnIgnorehaircut then picks between two near-identical
                    // texts. They differ in fragments 324101/324255 versus 325559/320711 and in
                    // 325188 versus 325751.
                    if (tnIgnorehaircut == 1)
                    {
                        lcSqlcommand += ResourceStrings.GetString(319949);
                        lcSqlcommand += ResourceStrings.GetString(321428);
                        lcSqlcommand += ResourceStrings.GetString(279684);
                        lcSqlcommand += ResourceStrings.GetString(321517);
                        lcSqlcommand += ResourceStrings.GetString(321612);
                        lcSqlcommand += ResourceStrings.GetString(324022);
                        lcSqlcommand += ResourceStrings.GetString(321802);
                        lcSqlcommand += ResourceStrings.GetString(324101);
                        lcSqlcommand += ResourceStrings.GetString(324255);
                        lcSqlcommand += ResourceStrings.GetString(322170);
                        lcSqlcommand += ResourceStrings.GetString(324310);
                        // tcCollateralFilter is appended directly after the market date and before
                        // fragment 4813. It must already be written as query text, because an
                        // empty value adds nothing.
                        lcSqlcommand += ResourceStrings.GetString(322481) + tdMarketdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549) + tcCollateralFilter + ResourceStrings.GetString(4813);
                        lcSqlcommand += ResourceStrings.GetString(324415);
                        lcSqlcommand += ResourceStrings.GetString(280243);
                        lcSqlcommand += ResourceStrings.GetString(323043);
                        lcSqlcommand += ResourceStrings.GetString(323148);
                        lcSqlcommand += ResourceStrings.GetString(322568);
                        lcSqlcommand += ResourceStrings.GetString(324532);
                        // Both ignore-illiquid variants apply tdIlliquiddate. The two variants
                        // reached without tnIgnoreIlliquid do not.
                        lcSqlcommand += ResourceStrings.GetString(324662) + tdIlliquiddate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                        lcSqlcommand += ResourceStrings.GetString(324767);
                        if (tnIgnoreSebimtfproduct == 1)
                        {
                            lcSqlcommand += ResourceStrings.GetString(277708);
                            lcSqlcommand += ResourceStrings.GetString(320766);
                            lcSqlcommand += ResourceStrings.GetString(320871);
                        }
                        lcSqlcommand += ResourceStrings.GetString(324894) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                        lcSqlcommand += ResourceStrings.GetString(324953);
                        lcSqlcommand += ResourceStrings.GetString(325018) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                        lcSqlcommand += ResourceStrings.GetString(325103) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                        lcSqlcommand += ResourceStrings.GetString(325188);
                        lcSqlcommand += ResourceStrings.GetString(325283);
                        lcSqlcommand += ResourceStrings.GetString(325366) + tcClientcode + ResourceStrings.GetString(612);
                        if (tnIgnoreSebimtfproduct == 1)
                        {
                            lcSqlcommand += ResourceStrings.GetString(325429);
                        }
                        lcSqlcommand += ResourceStrings.GetString(125777);
                        lcSqlcommand += ResourceStrings.GetString(323731);
                        lcSqlcommand += ResourceStrings.GetString(323786);
                        lcSqlcommand += ResourceStrings.GetString(323845);
                        lcSqlcommand += ResourceStrings.GetString(323894);
                        lcSqlcommand += ResourceStrings.GetString(325508);
                        lcSqlcommand += ResourceStrings.GetString(272785);
                        lcSqlcommand += ResourceStrings.GetString(281420);
                    }
                    else
                    {
                        // tnIgnorehaircut is 0 here. The text matches the branch above except for
                        // the fragments noted at 1008.
                        lcSqlcommand += ResourceStrings.GetString(319949);
                        lcSqlcommand += ResourceStrings.GetString(321428);
                        lcSqlcommand += ResourceStrings.GetString(279684);
                        lcSqlcommand += ResourceStrings.GetString(321517);
                        lcSqlcommand += ResourceStrings.GetString(321612);
                        lcSqlcommand += ResourceStrings.GetString(324022);
                        lcSqlcommand += ResourceStrings.GetString(321802);
                        lcSqlcommand += ResourceStrings.GetString(325559);
                        lcSqlcommand += ResourceStrings.GetString(320711);
                        lcSqlcommand += ResourceStrings.GetString(322170);
                        lcSqlcommand += ResourceStrings.GetString(324310);
                        lcSqlcommand += ResourceStrings.GetString(322481) + tdMarketdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549) + tcCollateralFilter + ResourceStrings.GetString(4813);
                        lcSqlcommand += ResourceStrings.GetString(324415);
                        lcSqlcommand += ResourceStrings.GetString(280243);
                        lcSqlcommand += ResourceStrings.GetString(323043);
                        lcSqlcommand += ResourceStrings.GetString(323148);
                        lcSqlcommand += ResourceStrings.GetString(322568);
                        lcSqlcommand += ResourceStrings.GetString(324532);
                        lcSqlcommand += ResourceStrings.GetString(324662) + tdIlliquiddate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                        lcSqlcommand += ResourceStrings.GetString(324767);
                        if (tnIgnoreSebimtfproduct == 1)
                        {
                            lcSqlcommand += ResourceStrings.GetString(277708);
                            lcSqlcommand += ResourceStrings.GetString(320766);
                            lcSqlcommand += ResourceStrings.GetString(320871);
                        }
                        lcSqlcommand += ResourceStrings.GetString(324894) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                        lcSqlcommand += ResourceStrings.GetString(324953);
                        lcSqlcommand += ResourceStrings.GetString(325018) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                        lcSqlcommand += ResourceStrings.GetString(325103) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                        lcSqlcommand += ResourceStrings.GetString(325751);
                        lcSqlcommand += ResourceStrings.GetString(325283);
                        lcSqlcommand += ResourceStrings.GetString(325366) + tcClientcode + ResourceStrings.GetString(612);
                        if (tnIgnoreSebimtfproduct == 1)
                        {
                            lcSqlcommand += ResourceStrings.GetString(325429);
                        }
                        lcSqlcommand += ResourceStrings.GetString(125777);
                        lcSqlcommand += ResourceStrings.GetString(323731);
                        lcSqlcommand += ResourceStrings.GetString(323786);
                        lcSqlcommand += ResourceStrings.GetString(323845);
                        lcSqlcommand += ResourceStrings.GetString(323894);
                        lcSqlcommand += ResourceStrings.GetString(325508);
                        lcSqlcommand += ResourceStrings.GetString(272785);
                        lcSqlcommand += ResourceStrings.GetString(281420);
                    }
                }
                else if (tnIgnorehaircut == 1)
                {
                    // This branch is reached when tnScripvarmargin and tnIgnoreIlliquid are both
                    // not 1 and tnIgnorehaircut is 1. For example, the inputs 0/0/1 land here. It
                    // uses tdMarketdate and tcCollateralFilter but no illiquid date, and it builds
                    // its filter section from its own fragments.
                    lcSqlcommand += ResourceStrings.GetString(319949);
                    lcSqlcommand += ResourceStrings.GetString(321428);
                    lcSqlcommand += ResourceStrings.GetString(279684);
                    lcSqlcommand += ResourceStrings.GetString(321517);
                    lcSqlcommand += ResourceStrings.GetString(321612);
                    lcSqlcommand += ResourceStrings.GetString(324022);
                    lcSqlcommand += ResourceStrings.GetString(321802);
                    lcSqlcommand += ResourceStrings.GetString(324101);
                    lcSqlcommand += ResourceStrings.GetString(325848);
                    lcSqlcommand += ResourceStrings.GetString(325907);
                    lcSqlcommand += ResourceStrings.GetString(326000);
                    lcSqlcommand += ResourceStrings.GetString(326121);
                    lcSqlcommand += ResourceStrings.GetString(326230) + tdMarketdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549) + tcCollateralFilter + ResourceStrings.GetString(4813);
                    lcSqlcommand += ResourceStrings.GetString(326321);
                    lcSqlcommand += ResourceStrings.GetString(326390);
                    lcSqlcommand += ResourceStrings.GetString(326499);
                    if (tnIgnoreSebimtfproduct == 1)
                    {
                        lcSqlcommand += ResourceStrings.GetString(277708);
                        lcSqlcommand += ResourceStrings.GetString(320766);
                        lcSqlcommand += ResourceStrings.GetString(320871);
                    }
                    // Here the firm filter uses fragment 74214, and the today-date pair uses
                    // 326675/326766 instead of the 325018/325103 used in the other variants.
                    lcSqlcommand += ResourceStrings.GetString(74214) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                    lcSqlcommand += ResourceStrings.GetString(326604);
                    lcSqlcommand += ResourceStrings.GetString(326675) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                    lcSqlcommand += ResourceStrings.GetString(326766) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                    lcSqlcommand += ResourceStrings.GetString(326857);
                    lcSqlcommand += ResourceStrings.GetString(326958) + tcClientcode + ResourceStrings.GetString(612);
                    if (tnIgnoreSebimtfproduct == 1)
                    {
                        lcSqlcommand += ResourceStrings.GetString(327027);
                    }
                    lcSqlcommand += ResourceStrings.GetString(125777);
                    lcSqlcommand += ResourceStrings.GetString(323731);
                    lcSqlcommand += ResourceStrings.GetString(323786);
                    lcSqlcommand += ResourceStrings.GetString(323845);
                    lcSqlcommand += ResourceStrings.GetString(323894);
                    lcSqlcommand += ResourceStrings.GetString(325508);
                    lcSqlcommand += ResourceStrings.GetString(272785);
                    lcSqlcommand += ResourceStrings.GetString(281420);
                }
                else
                {
                    // This is the fallback when none of the three switches is 1, for example the
                    // inputs 0/0/0. It uses the market date and tcCollateralFilter, but not the
                    // illiquid date or a haircut fragment.
                    lcSqlcommand += ResourceStrings.GetString(319949);
                    lcSqlcommand += ResourceStrings.GetString(321428);
                    lcSqlcommand += ResourceStrings.GetString(279684);
                    lcSqlcommand += ResourceStrings.GetString(321517);
                    lcSqlcommand += ResourceStrings.GetString(321612);
                    lcSqlcommand += ResourceStrings.GetString(324022);
                    lcSqlcommand += ResourceStrings.GetString(321802);
                    lcSqlcommand += ResourceStrings.GetString(325559);
                    lcSqlcommand += ResourceStrings.GetString(320711);
                    lcSqlcommand += ResourceStrings.GetString(322170);
                    lcSqlcommand += ResourceStrings.GetString(322259);
                    lcSqlcommand += ResourceStrings.GetString(322376);
                    lcSqlcommand += ResourceStrings.GetString(322481) + tdMarketdate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549) + tcCollateralFilter + ResourceStrings.GetString(4813);
                    lcSqlcommand += ResourceStrings.GetString(280243);
                    lcSqlcommand += ResourceStrings.GetString(323043);
                    lcSqlcommand += ResourceStrings.GetString(323148);
                    if (tnIgnoreSebimtfproduct == 1)
                    {
                        lcSqlcommand += ResourceStrings.GetString(277708);
                        lcSqlcommand += ResourceStrings.GetString(320766);
                        lcSqlcommand += ResourceStrings.GetString(320871);
                    }
                    lcSqlcommand += ResourceStrings.GetString(327112) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                    lcSqlcommand += ResourceStrings.GetString(324953);
                    lcSqlcommand += ResourceStrings.GetString(325018) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                    lcSqlcommand += ResourceStrings.GetString(325103) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                    lcSqlcommand += ResourceStrings.GetString(327179);
                    lcSqlcommand += ResourceStrings.GetString(325366) + tcClientcode + ResourceStrings.GetString(612);
                    if (tnIgnoreSebimtfproduct == 1)
                    {
                        lcSqlcommand += ResourceStrings.GetString(325429);
                    }
                    lcSqlcommand += ResourceStrings.GetString(125777);
                    lcSqlcommand += ResourceStrings.GetString(323731);
                    lcSqlcommand += ResourceStrings.GetString(323786);
                    lcSqlcommand += ResourceStrings.GetString(323845);
                    lcSqlcommand += ResourceStrings.GetString(323894);
                    lcSqlcommand += ResourceStrings.GetString(325508);
                    lcSqlcommand += ResourceStrings.GetString(272785);
                    lcSqlcommand += ResourceStrings.GetString(281420);
                }
                // Whichever variant was built fills loTableholdings.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loTableholdings);

                // The obligation query is filtered by firm, tdTodaydate, client code and branch
                // code, together with the flag pairing. Its result becomes the returned obligation
                // table.
                lcSqlcommand = string.Empty;
                lcSqlcommand += ResourceStrings.GetString(327270);
                lcSqlcommand += ResourceStrings.GetString(327351);
                lcSqlcommand += ResourceStrings.GetString(279386);
                lcSqlcommand += ResourceStrings.GetString(327428);
                lcSqlcommand += ResourceStrings.GetString(327505);
                lcSqlcommand += ResourceStrings.GetString(327628);
                lcSqlcommand += ResourceStrings.GetString(327671);
                lcSqlcommand += ResourceStrings.GetString(327732);
                lcSqlcommand += ResourceStrings.GetString(327833);
                lcSqlcommand += ResourceStrings.GetString(327926);
                lcSqlcommand += ResourceStrings.GetString(328017);
                lcSqlcommand += ResourceStrings.GetString(328102);
                lcSqlcommand += ResourceStrings.GetString(328171);
                lcSqlcommand += ResourceStrings.GetString(328276);
                lcSqlcommand += ResourceStrings.GetString(279919);
                lcSqlcommand += ResourceStrings.GetString(328373);
                lcSqlcommand += ResourceStrings.GetString(328476);
                lcSqlcommand += ResourceStrings.GetString(328559);
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlcommand += ResourceStrings.GetString(277708);
                    lcSqlcommand += ResourceStrings.GetString(328648);
                    lcSqlcommand += ResourceStrings.GetString(328747);
                }
                lcSqlcommand += ResourceStrings.GetString(328852) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(328919);
                lcSqlcommand += ResourceStrings.GetString(328986);
                lcSqlcommand += ResourceStrings.GetString(329111) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                lcSqlcommand += ResourceStrings.GetString(329194) + tcClientcode + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(329253) + tcBranchcode + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(329308);
                lcSqlcommand += ResourceStrings.GetString(329415);
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlcommand += ResourceStrings.GetString(325429);
                }
                lcSqlcommand += ResourceStrings.GetString(125777);
                lcSqlcommand += ResourceStrings.GetString(329486);
                lcSqlcommand += ResourceStrings.GetString(329537);
                lcSqlcommand += ResourceStrings.GetString(329588);
                lcSqlcommand += ResourceStrings.GetString(329639);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loTableobligation);

                // The margin query applies the same firm, today-date and client filters twice, at
                // 1245–1247 and again at 1270–1272, followed by a third filtered section at
                // 1287–1289. A change to one of these filters has to be repeated in all three
                // places.
                lcSqlcommand = string.Empty;
                lcSqlcommand += ResourceStrings.GetString(329684);
                lcSqlcommand += ResourceStrings.GetString(329731);
                lcSqlcommand += ResourceStrings.GetString(329760);
                lcSqlcommand += ResourceStrings.GetString(329881);
                lcSqlcommand += ResourceStrings.GetString(330019);
                lcSqlcommand += ResourceStrings.GetString(330124) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(330231) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                lcSqlcommand += ResourceStrings.GetString(330352) + tcClientcode + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(330455);
                lcSqlcommand += ResourceStrings.GetString(39863);
                lcSqlcommand += ResourceStrings.GetString(330500);
                lcSqlcommand += ResourceStrings.GetString(330603);
                lcSqlcommand += ResourceStrings.GetString(330692);
                lcSqlcommand += ResourceStrings.GetString(330727);
                lcSqlcommand += ResourceStrings.GetString(330848);
                lcSqlcommand += ResourceStrings.GetString(330869);
                lcSqlcommand += ResourceStrings.GetString(330918);
                lcSqlcommand += ResourceStrings.GetString(331023);
                lcSqlcommand += ResourceStrings.GetString(331136);
                lcSqlcommand += ResourceStrings.GetString(65981);
                lcSqlcommand += ResourceStrings.GetString(331221);
                lcSqlcommand += ResourceStrings.GetString(330848);
                lcSqlcommand += ResourceStrings.GetString(85303);
                lcSqlcommand += ResourceStrings.GetString(329731);
                lcSqlcommand += ResourceStrings.GetString(331310);
                lcSqlcommand += ResourceStrings.GetString(331504);
                lcSqlcommand += ResourceStrings.GetString(331724);
                lcSqlcommand += ResourceStrings.GetString(330019);
                lcSqlcommand += ResourceStrings.GetString(331854);
                lcSqlcommand += ResourceStrings.GetString(331975);
                lcSqlcommand += ResourceStrings.GetString(330124) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(330231) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                lcSqlcommand += ResourceStrings.GetString(330352) + tcClientcode + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(39863);
                lcSqlcommand += ResourceStrings.GetString(332131);
                lcSqlcommand += ResourceStrings.GetString(332305);
                lcSqlcommand += ResourceStrings.GetString(332326);
                lcSqlcommand += ResourceStrings.GetString(332419);
                lcSqlcommand += ResourceStrings.GetString(332530);
                lcSqlcommand += ResourceStrings.GetString(332637);
                lcSqlcommand += ResourceStrings.GetString(332925);
                // The flag pairing appears only in the third section of the margin query. The
                // first two sections are not affected by tnIgnoreSebimtfproduct.
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlcommand += ResourceStrings.GetString(277708);
                    lcSqlcommand += ResourceStrings.GetString(332996);
                    lcSqlcommand += ResourceStrings.GetString(333111);
                }
                lcSqlcommand += ResourceStrings.GetString(333230) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(333313) + tdTodaydate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                lcSqlcommand += ResourceStrings.GetString(333408) + tcClientcode + ResourceStrings.GetString(612);
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlcommand += ResourceStrings.GetString(325429);
                }
                lcSqlcommand += ResourceStrings.GetString(126632);
                lcSqlcommand += ResourceStrings.GetString(333487);
                lcSqlcommand += ResourceStrings.GetString(288707);
                lcSqlcommand += ResourceStrings.GetString(333550);
                lcSqlcommand += ResourceStrings.GetString(333641);
                lcSqlcommand += ResourceStrings.GetString(333740);
                lcSqlcommand += ResourceStrings.GetString(333845);
                lcSqlcommand += ResourceStrings.GetString(333995);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loTablemargin);

                // The opening query runs last because it reads row 0 of loTablefinancialyear,
                // using columns 31643 and 31907 as its two date bounds. That table must therefore
                // have been filled first. A DBNull in either column makes Convert.ToDateTime
                // throw, which leads to the catch.
                lcSqlcommand = string.Empty;
                lcSqlcommand += ResourceStrings.GetString(334064);
                lcSqlcommand += ResourceStrings.GetString(334181);
                lcSqlcommand += ResourceStrings.GetString(334270);
                lcSqlcommand += ResourceStrings.GetString(334333) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(31440);
                // Both bounds come from the lookup row rather than from parameters. They are
                // reformatted with 4528 so that they match the date format used by every other
                // query.
                lcSqlcommand += ResourceStrings.GetString(334408) + Convert.ToDateTime(loTablefinancialyear.Rows[0][ResourceStrings.GetString(31643)]).ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(31664);
                lcSqlcommand += ResourceStrings.GetString(334511) + Convert.ToDateTime(loTablefinancialyear.Rows[0][ResourceStrings.GetString(31907)]).ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(31664);
                lcSqlcommand += ResourceStrings.GetString(334614) + tcClientcode + ResourceStrings.GetString(612);
                lcSqlcommand += ResourceStrings.GetString(126632);
                lcSqlcommand += ResourceStrings.GetString(334689);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loTableopening);

                // Each table is given its resource name before it goes into the DataSet. The order
                // of Tables.Add sets the index order callers see: client details, interest,
                // flushout, opening, margin, obligation, trades, holdings and ledger.
                loTableclientdets.TableName = ResourceStrings.GetString(334762);
                loDataset.Tables.Add(loTableclientdets);
                loTableinterest.TableName = ResourceStrings.GetString(334779);
                loDataset.Tables.Add(loTableinterest);
                loTableflushout.TableName = ResourceStrings.GetString(334796);
                loDataset.Tables.Add(loTableflushout);
                loTableopening.TableName = ResourceStrings.GetString(334813);
                loDataset.Tables.Add(loTableopening);
                loTablemargin.TableName = ResourceStrings.GetString(334828);
                loDataset.Tables.Add(loTablemargin);
                loTableobligation.TableName = ResourceStrings.GetString(334847);
                loDataset.Tables.Add(loTableobligation);
                loTabletrades.TableName = ResourceStrings.GetString(334872);
                loDataset.Tables.Add(loTabletrades);
                loTableholdings.TableName = ResourceStrings.GetString(334903);
                loDataset.Tables.Add(loTableholdings);
                loTableledger.TableName = ResourceStrings.GetString(334924);
                loDataset.Tables.Add(loTableledger);

                // Even on success, gcErrormessage is set to a status text. It is prefix 275581
                // followed by the total of the Rows.Count values of the tables looked up by name.
                // For example, counts of 1, 0, 12, 2, 3, 4, 6, 10 and 20 give 58.
                loLdcommon.gcErrormessage = ResourceStrings.GetString(275581) + (loDataset.Tables[ResourceStrings.GetString(334762)].Rows.Count
                    + loDataset.Tables[ResourceStrings.GetString(334779)].Rows.Count
                    + loDataset.Tables[ResourceStrings.GetString(334796)].Rows.Count
                    + loDataset.Tables[ResourceStrings.GetString(334813)].Rows.Count
                    + loDataset.Tables[ResourceStrings.GetString(334828)].Rows.Count
                    + loDataset.Tables[ResourceStrings.GetString(334847)].Rows.Count
                    + loDataset.Tables[ResourceStrings.GetString(334943)].Rows.Count
                    + loDataset.Tables[ResourceStrings.GetString(334903)].Rows.Count
                    + loDataset.Tables[ResourceStrings.GetString(334924)].Rows.Count).ToString();

                // The connection is closed before the return. The finally block then disposes it
                // and sets it to null.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Only the two lookup tables are disposed. The nine returned tables belong to the
                // DataSet handed to the caller, so they are left alive.
                loTablefirmparam?.Dispose();
                loTablefinancialyear?.Dispose();
                return loDataset;
            }
            catch (Exception ex)
            {
                // lnLinenumber stays 0 unless a match is found in the stack trace, in which case
                // the error text reports the number read from it.
                int lnLinenumber = 0;
                if (Regex.IsMatch(ex.StackTrace, ResourceStrings.GetString(275588)))
                {
                    // A match at position 0 is treated like no match, so the number is read only
                    // when the pattern occurs later in the trace.
                    if (Regex.Match(ex.StackTrace, ResourceStrings.GetString(275588)).Index > 0)
                    {
                        // The number is read starting 6 characters past the start of marker
                        // 275599. Conversion.Val parses leading numeric text and returns 0 when
                        // none is found. For example, if the text at that offset begins with 57,
                        // lnLinenumber becomes 57.
                        lnLinenumber = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(ex.StackTrace.Substring(ex.StackTrace.IndexOf(ResourceStrings.GetString(275599), 0) + 6)));
                    }
                }
                // The message combines ex.Message, a newline, the method name obtained by
                // reflection, and the line number, each separated by its own fragment.
                loLdcommon.gcErrormessage = ResourceStrings.GetString(275612) + ex.Message + Environment.NewLine + ResourceStrings.GetString(275659) + MethodBase.GetCurrentMethod().Name + ResourceStrings.GetString(275678) + lnLinenumber.ToString();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // The log call receives the stack trace, the composed message, the firm number,
                // the user id joined directly to the login IP address, and lcSqlcommand. This
                // places the query text that was being built or run when the failure happened in
                // the log.
                loLdcommon.WriteToErrorLog(ResourceStrings.GetString(334974), ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcSqlcommand);
                // Callers tell failure apart by the null return and then read gcErrormessage for
                // the reason.
                return null;
            }
            finally
            {
                // This cleanup runs after every return above, including the early validation
                // exits. Only the adapter currently stored on loLdcommon is disposed here.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                // The connection is disposed and set to null on every path. Any later use of
                // loLdcommon.gcConn without assigning a new connection will find it null.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted literal in the assembled
        /// query text. For example, D'Souza becomes D''Souza, and a value with no quotes comes back
        /// unchanged. null is returned as null, and concatenating null later adds nothing to the
        /// query text.
        /// </summary>
        private static string EscapeLiteral(string tcValue)
        {
            return tcValue == null ? null : tcValue.Replace("'", "''");
        }
    }
}
