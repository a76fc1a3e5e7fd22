/*
 * Builds and runs an Oracle query that returns a client stock report as a DataTable, using the
 * caller's Ldcommon object for the connection, the login's branch scope and error reporting. The
 * SQL text is put together from resource strings looked up by integer key: a fixed list of query
 * parts, then firm, date, optional batch, branch and relation filters, and for one client a
 * client-code clause. Text values pass through SqlText before they are spliced in. When the method
 * returns, the adapter and connection held on the Ldcommon object have been disposed and set to
 * null, and gcErrormessage holds either a status text or error details.
 */
using EmbeddedResources;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.Reflection;

namespace fundssecuritiesflush
{
    public partial class fundssecurities : Business.BllDisposable
    {
        /// <summary>
        /// Resource keys whose strings, joined in this order, form the fixed head of the query when
        /// no client code is given. The single-client list repeats this list's first four keys and
        /// the run from 439992 to 441418, so an edit to any of those parts changes both report
        /// paths.
        /// </summary>
        private static readonly int[] gaAllClientsQueryParts =
        {
            439772, 439889, 424677, 424758, 424833, 424908, 424991, 425092, 425169, 425248,
            425357, 425464, 425571, 425674, 425777, 425872, 425963, 426066, 426157, 426284,
            426411, 426551, 426691, 426831, 426971, 427111, 427269, 427427, 427561, 427695,
            427841, 427987, 428121, 428255, 428389, 439992, 440093, 440184, 440283, 279684,
            440382, 440489, 440604, 440697, 440810, 440919, 441014, 431864, 441081, 441194,
            326321, 441303, 441418, 433362, 433437, 433536, 433627, 433738, 433857, 433962,
            434069, 434207, 434328, 434403, 434502, 434589, 434676, 434781, 434880, 434955,
            435054, 435149, 435252, 435367, 435492, 435595, 435710, 435844, 435955, 436074,
            436220, 436327, 436465, 436623, 436730, 436866, 437022, 437137, 437277, 437445,
            437552, 437692, 437852, 437975, 438119, 438299, 438410, 438556, 438718, 438829,
            438969
        };

        /// <summary>
        /// Keys joined in order to form the query head when a client code is given; the order
        /// matters because the strings are concatenated as they are, with nothing added between
        /// them.
        /// </summary>
        private static readonly int[] gaSingleClientQueryParts =
        {
            439772, 439889, 424677, 424758, 439992, 440093, 440184, 440283, 279684, 440382,
            440489, 440604, 440697, 440810, 440919, 441014, 431864, 441081, 441194, 326321,
            441303, 441418
        };

        /// <summary>
        /// Returns the report rows, or null on any failure. A null or empty tcClientcode selects
        /// the all-clients query; tnBatchnumber of -1 means no batch filter, and the batch number
        /// is used only on the all-clients path. The caller must pass an already open connection in
        /// gcConn, because the method never opens it and disposes it before returning.
        /// </summary>
        public DataTable SebiClientStockReport(Ldcommon.ldclasslibrary loLdcommon, DateTime tdStartTransactiondate, int tnBatchnumber, string tcClientcode, DateTime tdEndTransactiondate)
        {
            string lcSqlcommand = string.Empty;
            try
            {
                // The finally block still runs on this early return, so the connection is disposed
                // and nulled here too.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = ResourceStrings.GetString(1);
                    return null;
                }
                // A 32-bit process on a 64-bit OS is rejected before any SQL is built, with the
                // connection closed first.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = ResourceStrings.GetString(205);
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
                string lcSubBranchCodeFilter = string.Empty;
                string lcRelationsFilter = string.Empty;
                // Branch and relation filters are built only when the branch id starts with the
                // character from key 554 and differs from the value of key 557; otherwise both
                // stay empty and the rows are limited only by firm, dates, batch and client.
                if (loLdcommon.gcBranchid.Substring(0, 1) == ResourceStrings.GetString(554))
                {
                    if (loLdcommon.gcBranchid != ResourceStrings.GetString(557))
                    {
                        if (loLdcommon.gnSubho == 1)
                        {
                            // An explicit list of sub-branch codes is used when there are 75 or
                            // fewer entries or the login is individual; longer lists for
                            // non-individual logins are filtered by firm number and user id in the
                            // else branch instead.
                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                            {
                                lcSubBranchCodeFilter = ResourceStrings.GetString(568);
                                // Each code is quoted and followed by a separator when the next
                                // entry is non-blank. A blank next entry ends the list: for
                                // {"A","B",""} the text gets A, separator, B, then the closing
                                // string from key 801, and the loop stops.
                                for (int lnIndex = 0; lnIndex <= loLdcommon.gaSubbranchho.Length - 1; lnIndex++)
                                {
                                    lcSubBranchCodeFilter = lcSubBranchCodeFilter + ResourceStrings.GetString(648) + SqlText(loLdcommon.gaSubbranchho[lnIndex]) + ResourceStrings.GetString(612);
                                    if (lnIndex + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[lnIndex + 1].Trim() != string.Empty)
                                        {
                                            lcSubBranchCodeFilter += ResourceStrings.GetString(792);
                                        }
                                        else
                                        {
                                            lcSubBranchCodeFilter += ResourceStrings.GetString(801);
                                            break;
                                        }
                                    }
                                }
                                // Relation filtering is added only on the explicit-list path and
                                // only when at least one of these flags is 1.
                                if ((loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 ||
                                     loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1))
                                {
                                    lcRelationsFilter += ResourceStrings.GetString(568);
                                    for (int lnIndex = 0; lnIndex <= loLdcommon.gaSubbranchcode.Length - 1; lnIndex++)
                                    {
                                        string lcCode = SqlText(loLdcommon.gaSubbranchcode[lnIndex]);
                                        // One prefix is used for every code, picked by the first
                                        // flag set in this order: family, sub-family, dealer,
                                        // current dealer, team leader, introducer, and otherwise
                                        // the relationship prefix.
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcRelationsFilter = lcRelationsFilter + ResourceStrings.GetString(804) + lcCode + ResourceStrings.GetString(612);
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcRelationsFilter = lcRelationsFilter + ResourceStrings.GetString(837) + lcCode + ResourceStrings.GetString(612);
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcRelationsFilter = lcRelationsFilter + ResourceStrings.GetString(876) + lcCode + ResourceStrings.GetString(612);
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcRelationsFilter = lcRelationsFilter + ResourceStrings.GetString(917) + lcCode + ResourceStrings.GetString(612);
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcRelationsFilter = lcRelationsFilter + ResourceStrings.GetString(966) + lcCode + ResourceStrings.GetString(612);
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcRelationsFilter = lcRelationsFilter + ResourceStrings.GetString(1009) + lcCode + ResourceStrings.GetString(612);
                                        }
                                        else
                                        {
                                            lcRelationsFilter = lcRelationsFilter + ResourceStrings.GetString(1060) + lcCode + ResourceStrings.GetString(612);
                                        }
                                        // The same blank-entry rule as the sub-branch loop ends
                                        // this list and appends the closing string.
                                        if (lnIndex + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[lnIndex + 1].Trim() != string.Empty)
                                            {
                                                lcRelationsFilter += ResourceStrings.GetString(792);
                                            }
                                            else
                                            {
                                                lcRelationsFilter += ResourceStrings.GetString(801);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The sub-branch codes are not listed here; the clause is scoped
                                // by the firm number and the user id.
                                lcSubBranchCodeFilter = ResourceStrings.GetString(423874);
                                lcSubBranchCodeFilter = lcSubBranchCodeFilter + ResourceStrings.GetString(424048) + SqlText(loLdcommon.gcFirmnumber) + ResourceStrings.GetString(424121) + SqlText(loLdcommon.gcUserid) + ResourceStrings.GetString(612);
                                lcSubBranchCodeFilter += ResourceStrings.GetString(424182);
                            }
                        }
                        else
                        {
                            // A login that is not a sub-HO login is limited to its own branch
                            // code.
                            lcSubBranchCodeFilter = ResourceStrings.GetString(1193) + SqlText(loLdcommon.gcBranchcode) + ResourceStrings.GetString(612);
                        }
                    }
                }
                DataTable dtbl = new DataTable();

                //condition according to Transaction Date
                string lcTransDateCondition = "";
                // Both dates use the same format key and the same closing text, so both bounds
                // keep the same textual shape and differ only in their lead-in strings.
                lcTransDateCondition = ResourceStrings.GetString(439590) + tdStartTransactiondate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                lcTransDateCondition = lcTransDateCondition + ResourceStrings.GetString(439681) + tdEndTransactiondate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                //End condition according to Transaction Date

                if (string.IsNullOrEmpty(tcClientcode))
                {
                    foreach (int lnQueryPart in gaAllClientsQueryParts)
                        lcSqlcommand += ResourceStrings.GetString(lnQueryPart);

                    lcSqlcommand = lcSqlcommand + ResourceStrings.GetString(441527) + SqlText(loLdcommon.gcFirmnumber) + ResourceStrings.GetString(612) + lcTransDateCondition;
                    // -1 is the sentinel that leaves out the batch clause.
                    if (tnBatchnumber != -1)
                    {
                        lcSqlcommand = lcSqlcommand + ResourceStrings.GetString(441606) + tnBatchnumber.ToString() + ResourceStrings.GetString(4813);
                    }
                    // The filters come after the fixed text from key 441685; when they are empty
                    // strings, only that fixed text is added.
                    lcSqlcommand = lcSqlcommand + ResourceStrings.GetString(441685) + lcSubBranchCodeFilter + lcRelationsFilter;
                    lcSqlcommand += ResourceStrings.GetString(423687);
                    lcSqlcommand += ResourceStrings.GetString(441788);
                    lcSqlcommand += ResourceStrings.GetString(441839);
                }
                else
                {
                    // Single-client path: same firm, date and branch filters as above, plus a
                    // clause for the quoted client code, and no batch clause.
                    foreach (int lnQueryPart in gaSingleClientQueryParts)
                        lcSqlcommand += ResourceStrings.GetString(lnQueryPart);

                    lcSqlcommand = lcSqlcommand + ResourceStrings.GetString(441527) + SqlText(loLdcommon.gcFirmnumber) + ResourceStrings.GetString(612) + lcTransDateCondition;
                    lcSqlcommand = lcSqlcommand + ResourceStrings.GetString(441685) + lcSubBranchCodeFilter + lcRelationsFilter;
                    lcSqlcommand = lcSqlcommand + ResourceStrings.GetString(441890) + SqlText(tcClientcode) + ResourceStrings.GetString(612);
                    lcSqlcommand += ResourceStrings.GetString(423687);
                    lcSqlcommand += ResourceStrings.GetString(441969);
                    lcSqlcommand += ResourceStrings.GetString(442022);
                }
                // The adapter is stored on loLdcommon so the finally block can dispose it on every
                // exit path.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);

                loLdcommon.moDataadapter.Fill(dtbl);

                // gcErrormessage is set on success too, to a prefix followed by the row count; for
                // 42 rows it ends in "42".
                loLdcommon.gcErrormessage = ResourceStrings.GetString(275581) + dtbl.Rows.Count.ToString();
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();

                lcSqlcommand = null;

                return dtbl;
            }
            catch (Exception ex)
            {
                // row stays 0 unless the stack trace matches the pattern from key 275588 at a
                // position after the start.
                int row = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, ResourceStrings.GetString(275588)))
                {
                    // Val reads the leading digits found six characters past the marker from key
                    // 275599; for text starting "57 ..." row becomes 57, and text without leading
                    // digits gives 0.
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, ResourceStrings.GetString(275588)).Index > 0)
                        row = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(ex.StackTrace.Substring(ex.StackTrace.IndexOf(ResourceStrings.GetString(275599), 0) + 6)));
                }
                // The message joins the exception text, the name of this method and the extracted
                // row number.
                loLdcommon.gcErrormessage = ResourceStrings.GetString(275612) + ex.Message + Environment.NewLine + ResourceStrings.GetString(275659) + MethodBase.GetCurrentMethod().Name + ResourceStrings.GetString(275678) + row.ToString();
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                // The log receives whatever SQL had been built when the exception was thrown,
                // which is an empty string if nothing had been appended yet.
                loLdcommon.WriteToErrorLog(ResourceStrings.GetString(442065), ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", lcSqlcommand);
                return null;
            }
            finally
            {
                // The ?. covers exits before the adapter was created. gcConn is disposed and
                // nulled on every path, so the caller must assign and open a new connection before
                // the next call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
        /// O'Neil becomes O''Neil; a null input returns null.
        /// </summary>
        private static string SqlText(string tcValue)
        {
            return tcValue?.Replace("'", "''");
        }
    }
}
