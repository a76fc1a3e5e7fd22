/*
 * Fetches rows from Oracle through queries assembled from embedded resource fragments, filtered by
 * firm, dates, batch and an optional client selection, and returns them as a DataTable. The public
 * method checks the connection, the process bitness and the criteria value. It then runs a small
 * lookup query whose first row supplies a date, builds the main query from fragments, parameters
 * and a client filter, and fills the result table. Scriptparts joins runs of resource strings by
 * id into query text. Status and errors are reported through loLdcommon.gcErrormessage, and on
 * every exit the adapter and connection held on loLdcommon are disposed and set to null.
 */
using Business;
using EmbeddedResources;
using Microsoft.VisualBasic;
using System;
using System.Data;
using System.Linq;
using System.Text;
using Oracle.ManagedDataAccess.Client;
using System.Text.RegularExpressions;
using System.Data.Common;
using System.Reflection;
using System.Diagnostics;
namespace fundssecuritiesflush
{
    public partial class fundssecurities : Business.BllDisposable
    {
        /// <summary>
        /// Returns the filled table, or null with the reason in gcErrormessage. The connection on
        /// loLdcommon must be open on entry, and the finally block disposes it and sets it to null
        /// whatever the outcome, so the caller must supply a new connection before calling again.
        /// </summary>
        public System.Data.DataTable demattransaction(Ldcommon.ldclasslibrary loLdcommon, string tcDatacriteria, System.DateTime tdTodaydate, System.DateTime tdPayindate, int tnConsiderallsettle, int tnBatchnumber, int tnIgnoreSebimtfproduct, string tcClientfilter, string tcStartclientcode, string tcEndclientcode, string tcMainclientfilter)
        {
            string lcScriptname = string.Empty;
            try
            {
                if ((loLdcommon.gcConn.State != System.Data.ConnectionState.Open))
                {
                    loLdcommon.gcErrormessage = "Invalid Connection...Check the Connection Please...";
                    return null;
                }
                // A 32-bit process on a 64-bit OS is rejected; on a 32-bit OS this check is
                // skipped entirely.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "Configuration Error - Process should happen only in 64-Bit mode";
                        if ((loLdcommon.gcConn.State == System.Data.ConnectionState.Open))
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // Only four criteria values pass: two literals and two held in resources. Any
                // other value, including null, ends with an error before any query runs.
                if (tcDatacriteria != ResourceStrings.GetString(326) && tcDatacriteria != "DEMATDUMP" && tcDatacriteria != "DAILYSTMT" && tcDatacriteria != ResourceStrings.GetString(379))
                {
                    loLdcommon.gcErrormessage = "Parameter tcDataCriteria is mandatory";
                    if ((loLdcommon.gcConn.State == System.Data.ConnectionState.Open))
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                DataTable loTable = new DataTable();
                DataTable loTable2 = new DataTable();
                string lcCommand = "";
                if ((tcDatacriteria == "DEMATDUMP"))
                {
                    // Each criteria value picks a different middle fragment for the lookup query,
                    // and the else branch serves both resource-held values. The invariant culture
                    // keeps the dd-MMM-yyyy month abbreviation independent of the machine locale.
                    lcScriptname = ResourceStrings.GetString(2510) + tdTodaydate.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + ResourceStrings.GetString(2543);
                    lcScriptname = lcScriptname + ResourceStrings.GetString(2614) + tdTodaydate.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + ResourceStrings.GetString(2645);
                }
                else if ((tcDatacriteria == "DAILYSTMT"))
                {
                    lcScriptname = ResourceStrings.GetString(2510) + tdTodaydate.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + ResourceStrings.GetString(2722);
                    lcScriptname = lcScriptname + ResourceStrings.GetString(2614) + tdTodaydate.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + ResourceStrings.GetString(2645);
                }
                else
                {
                    lcScriptname = ResourceStrings.GetString(2510) + tdTodaydate.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + ResourceStrings.GetString(2795);
                    lcScriptname = lcScriptname + ResourceStrings.GetString(2614) + tdTodaydate.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + ResourceStrings.GetString(2645);
                }

                loLdcommon.moDataadapter = new OracleDataAdapter(lcScriptname, loLdcommon.gcConn);
                // Only the first row of loTable2 is read. If the lookup returns no rows, Rows[0]
                // below throws, and the catch reports it as a Data Fetch Error.
                loLdcommon.moDataadapter.Fill(loTable2);
                // lcCommand joins the pay-in date and the looked-up date, both formatted with a
                // resource-held pattern. It is spliced into the main query right after the firm
                // number.
                lcCommand = ResourceStrings.GetString(377910) + tdPayindate.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                lcCommand = lcCommand + ResourceStrings.GetString(377979) + Convert.ToDateTime(loTable2.Rows[0][ResourceStrings.GetString(31643)]).ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(4549);
                // Both counts are written as plain numbers into their own fragments of the main
                // query.
                int nSevenDaysBefore = 7;
                int nSevenDaysAfter = 17;
                string lcClientfilter = string.Empty;
                // A client or main-client filter takes precedence over the start/end range. Within
                // that branch, a comma list is inserted as given, and a value containing % has its
                // quotes doubled and % replaced by a resource string. Otherwise the main-client
                // filter text is used verbatim, which also covers a blank client filter with a
                // main filter set. With nothing supplied, the filter stays empty.
                if (tcClientfilter.Trim() != string.Empty || tcMainclientfilter.Trim() != string.Empty)
                {
                    if (tcClientfilter.Contains(","))
                    {
                        lcClientfilter = ResourceStrings.GetString(378050) + tcClientfilter + ResourceStrings.GetString(2977);
                    }
                    else if (tcClientfilter.Contains("%"))
                    {
                        lcClientfilter = ResourceStrings.GetString(378111) + tcClientfilter.Replace("'", "''").Replace("%", ResourceStrings.GetString(378162)) + ResourceStrings.GetString(2977);
                    }
                    else
                    {
                        lcClientfilter = tcMainclientfilter;
                    }
                }
                else if (tcStartclientcode != string.Empty && tcEndclientcode != string.Empty)
                {
                    // Both range ends have single quotes doubled so each stays a single SQL string
                    // literal.
                    lcClientfilter = ResourceStrings.GetString(378211) + tcStartclientcode.Replace("'", "''") + ResourceStrings.GetString(378268) + tcEndclientcode.Replace("'", "''") + ResourceStrings.GetString(2977);
                }

                // Main query assembly. Append order matters, because each fragment continues the
                // text of the one before it.
                lcScriptname = ResourceStrings.GetString(378323);
                lcScriptname = lcScriptname + Scriptparts(
                    378340, 378413, 378496, 378555, 378634, 378719, 378806, 378873, 378932, 378991,
                    379050, 379137, 379224, 379283, 379334, 379417, 125796, 379500, 379698, 379729,
                    379836, 380032, 380157, 380188, 380275, 380306, 380335, 380370, 380572, 380669,
                    233107, 380712, 145275, 37323, 51433, 380809, 380862, 380897, 353837, 354067,
                    354297, 354527, 354743, 354949, 355253, 380946, 380983, 381050, 381147, 381236,
                    381299, 381394, 381487, 381584, 381691, 381790, 381857, 381954, 382033, 382120,
                    382217, 382326, 382425, 382516, 382635, 382758, 382879, 382970, 383081);
                // A value of 1 adds fragments here and again after the batch number; any other
                // value leaves both out.
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcScriptname = lcScriptname + Scriptparts(383194, 383265, 383362);
                }

                lcScriptname = lcScriptname + ResourceStrings.GetString(383465) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612) + lcCommand + ResourceStrings.GetString(4813);
                lcScriptname = lcScriptname + ResourceStrings.GetString(383526) + nSevenDaysBefore.ToString() + ResourceStrings.GetString(4813);
                lcScriptname = lcScriptname + ResourceStrings.GetString(383526) + nSevenDaysAfter.ToString() + ResourceStrings.GetString(4813);
                lcScriptname = lcScriptname + ResourceStrings.GetString(383605) + lcClientfilter;
                lcScriptname = lcScriptname + ResourceStrings.GetString(383741);
                lcScriptname = lcScriptname + ResourceStrings.GetString(383824) + tdTodaydate.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + ResourceStrings.GetString(188537);
                // When tnConsiderallsettle is 0, an extra fragment narrows the query, and the same
                // flag later decides whether an empty result counts as an error.
                if (tnConsiderallsettle == 0)
                {
                    lcScriptname = lcScriptname + ResourceStrings.GetString(383937);
                }

                lcScriptname = lcScriptname + ResourceStrings.GetString(384101) + tnBatchnumber.ToString() + ResourceStrings.GetString(4813);
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcScriptname = lcScriptname + ResourceStrings.GetString(384188);
                }

                lcScriptname = lcScriptname + Scriptparts(
                    384279, 384300, 384361, 228909, 384412, 384614, 384649, 384744, 384944, 385074,
                    385109, 385200, 385235, 385268, 385307, 385513, 239044, 66245, 385614, 385715,
                    66665, 238518, 385780, 385835, 385874, 385897, 385952, 385999, 386042, 386085);

                loLdcommon.moDataadapter = new OracleDataAdapter(lcScriptname, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loTable);
                // An empty result is an error only when tnConsiderallsettle is 0; otherwise the
                // empty table is returned as a normal result.
                if (loTable.Rows.Count == 0 && tnConsiderallsettle == 0)
                {
                    loLdcommon.gcErrormessage = "No Records Found";
                    if ((loLdcommon.gcConn.State == System.Data.ConnectionState.Open))
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if ((loTable != null))
                    {
                        loTable.Dispose();
                    }
                    loTable = null;
                    return null;
                }

                // gcErrormessage also carries the success status, e.g. "Number of Records to be
                // uploaded:25" for 25 rows.
                loLdcommon.gcErrormessage = "Number of Records to be uploaded:" + loTable.Rows.Count.ToString();
                if ((loLdcommon.gcConn.State == System.Data.ConnectionState.Open))
                {
                    loLdcommon.gcConn.Close();
                }
                if ((loTable2 != null))
                {
                    loTable2.Dispose();
                }
                loTable2 = null;
                return loTable;
            }
            catch (System.Exception lo)
            {
                int lnLineno = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(lo.StackTrace, "line"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(lo.StackTrace, "line").Index > 0)
                    {
                        lnLineno = Convert.ToInt32(Conversion.Val(lo.StackTrace.Substring(lo.StackTrace.IndexOf(":line", 0) + 6)));
                    }
                }

                loLdcommon.gcErrormessage = "Data Fetch Error-" + lo.Message + Environment.NewLine + "While executing method-" + System.Reflection.MethodInfo.GetCurrentMethod().Name + " line no-" + lnLineno;
                if ((loLdcommon.gcConn.State == System.Data.ConnectionState.Open))
                {
                    loLdcommon.gcConn.Close();
                }
                // The query text built so far is logged with the trace, so the statement that
                // failed can be inspected.
                loLdcommon.WriteToErrorLog("demattransaction", lo.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, string.Empty, lcScriptname);
                return null;
            }
            finally
            {
                // Runs after every return, including the early validation exits, so the adapter
                // and connection on loLdcommon are always released and left null.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                if (loLdcommon.gcConn != null)
                {
                    loLdcommon.gcConn.Dispose();
                }
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Concatenates the resource strings for the given ids in argument order; an empty id list
        /// gives an empty string.
        /// </summary>
        private static string Scriptparts(params int[] taStringids)
        {
            StringBuilder loScript = new StringBuilder();
            foreach (int lnStringid in taStringids)
            {
                loScript.Append(ResourceStrings.GetString(lnStringid));
            }
            return loScript.ToString();
        }

    }
}
