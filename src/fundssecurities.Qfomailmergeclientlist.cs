/*
 * Builds and runs an Oracle query that lists the clients due for a mail-merge batch and returns
 * them as a one-table DataSet; it also holds a routine that swaps digits through a fixed key. The
 * query method needs the caller's connection already open on the shared ldclasslibrary object. It
 * narrows the client set by an optional filter or code range and checks that the mail-merge
 * directory exchange parameter exists. It reports its outcome through gcErrormessage, and on every
 * path disposes the shared adapter and connection and sets them to null, so each call needs a
 * fresh connection.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using Microsoft.VisualBasic;
using Business;
using Ldcommon;

namespace fundssecuritiesflush
{
    public partial class fundssecurities : BllDisposable
    {
        /// <summary>
        /// Returns null on any failure, with gcErrormessage holding the reason; on success that
        /// field holds a row-count message.
        /// </summary>
        public DataSet qfomailmergeclientlist(Ldcommon.ldclasslibrary loLdcommon, System.DateTime tdTodaydate, LdAddon.ldclasslibrary loLdAddon, int tnBatchnumber, string tcClientfilter, string tcStartclientcode, string tcEndclientcode, string tcMasterfilter)
        {

            // Declared outside the try so the catch block can write the SQL text built so far to
            // the error log.
            string lcSqlcommand = String.Empty;

            try
            {
                // The connection is never opened here, so the caller must open it first; message 1
                // is reported otherwise.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = (string)loLdcommon.getMessageValue(1);
                    return null;
                }

                // A 32-bit process on a 64-bit operating system is refused with message 205 before
                // any query runs.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = (string)loLdcommon.getMessageValue(205);
                    if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                    return null;
                }

                string lcClientfilter = string.Empty;
                bool lbClientrange = false;

                // A filter string containing "in" is appended after t.client_code as it stands.
                // One containing "=" has the sign turned into "<>", so the named client is
                // excluded. Anything else, including an empty client filter with a master filter
                // set, falls back to the master filter text.
                if (tcClientfilter.Trim() != string.Empty || tcMasterfilter.Trim() != string.Empty)
                {
                    if (tcClientfilter.Contains("in"))
                    {
                        lcClientfilter = " t.client_code " + tcClientfilter + " ";
                    }
                    else if (tcClientfilter.Contains("="))
                    {
                        lcClientfilter = " t.client_code " + (tcClientfilter.Replace("=", "<>")) + " ";
                    }
                    else
                    {
                        lcClientfilter = tcMasterfilter;
                    }
                }
                else if (tcStartclientcode != string.Empty)
                {
                    if (tcEndclientcode != string.Empty)
                    {
                        // Both bounds are strict, so the start and end codes themselves are not
                        // returned.
                        lcClientfilter = " t.client_code > :tcStartclientcode and t.client_code < :tcEndclientcode ";
                        lbClientrange = true;
                    }
                }

                lcSqlcommand = string.Empty;
                lcSqlcommand += "Select t.client_code,t.title,t.forename,t.lastname,u.email_addr,t.retain_units, ";
                lcSqlcommand += "t.linked_client_a,t.linked_client_b,t.linked_acct_no_b,(select count(client_code) from asi$synergy_cnt where who_signs_06 = t.mid_wsa) as cntclts,";
                lcSqlcommand += "substr(t.address_1,1,30) address_1,substr(t.address_2,1,30) address_2,substr(t.address_3,1,30) address_3,substr(t.address_4,1,30) address_4,substr(t.address_5,1,30) address_5, ";
                lcSqlcommand += "substr(t.city,1,30) as city,substr(t.county,1,30) as county,substr(t.post_code,1,30) as Post_code,substr(t.Country,1,30) as Country,a.aid_val_text, ";
                lcSqlcommand += "substr(t.login,1,30) as login,t.password,t.pass_req ";
                lcSqlcommand += "from cnt_files_synergy t ";
                lcSqlcommand += "left join agg_indm_join_synergy_cnt a on a.client_code_sfa = t.client_code ";
                lcSqlcommand += "and a.acc_aggreg_id is not null ";
                lcSqlcommand += "left join sms$client_email u on t.client_code = u.client_code ";
                lcSqlcommand += "and t.firmnumber = " + loLdcommon.gcFirmnumber + " ";
                // The mailmain join keeps only rows for this batch that are flagged as errors and
                // not unsubscribed. Combined with "m.client_code is null" below, it drops any
                // client holding such a row.
                lcSqlcommand += " left join cnt_mailmain m on m.client_code = t.client_code ";
                lcSqlcommand += "and nvl(m.error_flag,'n') = 'y'";
                lcSqlcommand += "and m.unsubscribed is null ";
                lcSqlcommand += "and m.btch_rg_id = " + tnBatchnumber.ToString() + " ";
                lcSqlcommand += "where t.maillabelprint = 'Y' ";
                lcSqlcommand += "and subscribed = '1' ";
                lcSqlcommand += "and  m.client_code is null ";
                lcSqlcommand += "and t.retain_units > 0 ";
                lcSqlcommand += "and t.marked_for_fup = 'n' ";
                // The date is written as day/month/four-digit year, matching the to_date mask, so
                // day 5 of month 3 becomes "05/03/" followed by the year.
                lcSqlcommand += "and t.last_file_update <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "','dd/mm/yyyy') ";
                lcSqlcommand += " and t.firmnumber = " + loLdcommon.gcFirmnumber + " ";

                // The chosen filter is joined with a leading "and", so every filter form must be a
                // bare condition.
                if (lcClientfilter != string.Empty) lcSqlcommand += " and " + lcClientfilter;

                // Skips clients already written to the merge output for this firm and batch, but
                // only where that output row has both title and last name.
                lcSqlcommand += " and not exists (";
                lcSqlcommand += " select 'x' from cnt_mailmergeout o";
                lcSqlcommand += " where o.firmnumber = " + loLdcommon.gcFirmnumber + " ";
                lcSqlcommand += " and o.btch_rg_id = " + tnBatchnumber.ToString();
                lcSqlcommand += " and o.client_code = t.client_code";
                lcSqlcommand += " and o.title is not null and o.lastname is not null";
                lcSqlcommand += " )";

                // The adapter is kept on the shared object so the finally block can dispose it on
                // every path.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                // Only the range bounds are bound by name; firm number, batch number and date are
                // written into the SQL text.
                if (lbClientrange)
                {
                    loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                    loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("tcStartclientcode", tcStartclientcode));
                    loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("tcEndclientcode", tcEndclientcode));
                }
                DataTable ltblClientlist = new DataTable();

                loLdcommon.moDataadapter.Fill(ltblClientlist);

                DataTable ldtResult = new DataTable();

                // The returned table is used only to confirm that the merge directory parameter
                // exists; its rows are not read further.
                ldtResult = loLdAddon.getExchangeparameter(1, 1, "", "", "MAILMERGEDEFAULTDIR", "MFCMERGEDIR", "", "", loLdcommon);

                // The first two characters of the message field are compared with the table name.
                // On a mismatch, the message left by getExchangeparameter is kept as the error.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != ldtResult.TableName)
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                    return null;
                }

                // An empty parameter table is reported as message 210 and the client list is
                // discarded.
                if (ldtResult.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = (string)loLdcommon.getMessageValue(210);
                    if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                    if (ldtResult != null) { ldtResult.Dispose(); ldtResult = null; }
                    if (ltblClientlist != null) { ltblClientlist.Dispose(); ltblClientlist = null; }
                    return null;
                }


                loLdcommon.gcErrormessage = "Finished successfully, rows found " + ltblClientlist.Rows.Count.ToString();

                if (ldtResult != null) { ldtResult.Dispose(); ldtResult = null; }


                lcSqlcommand = null;

                DataSet ldsClientlist = new DataSet();
                // The filled client table becomes the DataSet's only table.
                ldsClientlist.Tables.Add(ltblClientlist);

                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                return ldsClientlist;


            }
            catch (Exception ex)
            {
                // Stays 0 when the stack trace carries no ":line N" marker.
                Int32 lnLinenumber = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @":line\s[0-9]+"))
                {
                    if (Conversion.Val(System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @":line\s[0-9]+").Index) > 0)
                    {
                        lnLinenumber = Convert.ToInt32(Conversion.Val(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line", 0) + 6)));
                    }
                }

                loLdcommon.gcErrormessage = "Exception error, " + ex.Message + Environment.NewLine + "Linenumber " + MethodBase.GetCurrentMethod().Name + " "
                                   + lnLinenumber.ToString();


                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                // Logs the stack trace, the message, firm, user plus IP, and the SQL text, which
                // may be partial or empty if the failure came before it was built.
                loLdcommon.WriteToErrorLog("fundssecurities", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcSqlcommand);

                return null;
            }

            finally
            {
                // Runs after every return, so both the adapter and the connection end up disposed
                // and null whether the call succeeded or failed.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }

        }
        /// <summary>
        /// Returns null on any exception after logging it along with the file description and year.
        /// </summary>
        private string SubstituteLetters(string tpcCryptext, int tpnLeng, Ldcommon.ldclasslibrary loLdcommon, string mcFiledes = "", string mcFileyear = "")
        {
            try
            {
                string lcSubstituted = null;
                string lcDigits = null;
                string lcKey = null;
                string lcResult = null;
                int lnCharacter = 0;
                int lnPointer = 0;
                int lnDigit = 0;
                string lcCharacter = null;
                string lcReplacement = null;
                lcDigits = "0123456789";
                lcKey = "5732948106";
                // The first character of the input selects the starting position in the key and is
                // not itself emitted.
                lnPointer = Microsoft.VisualBasic.Strings.InStr(lcKey, tpcCryptext.Substring(0, 1), Microsoft.VisualBasic.CompareMethod.Binary); // find start ;
                // Doubling the key lets a substring starting part-way through the key still wrap
                // around into its beginning.
                lcKey += lcKey;           //    2* sample transpose                
                if (lnPointer > 0) lcKey = lcKey.Substring(lnPointer - 1, 59); // Find pointer for decryption
                lcSubstituted = "";
                // Len minus one is the last index, so the loop runs over every character after the
                // first.
                lnPointer = Microsoft.VisualBasic.Strings.Len(tpcCryptext) - 1;
                for (lnCharacter = 1; lnCharacter <= lnPointer; lnCharacter++)
                {
                    lcCharacter = Microsoft.VisualBasic.Strings.UCase(tpcCryptext.Substring(lnCharacter, 1));
                    // A digit's 1-based position in "0123456789" selects the same position in the
                    // shifted key; anything else passes through upper-cased.
                    lnDigit = Microsoft.VisualBasic.Strings.InStr(lcDigits, lcCharacter, Microsoft.VisualBasic.CompareMethod.Binary);
                    if (lnDigit != 0)
                    {
                        lcReplacement = lcKey.Substring(lnDigit - 1, 1);
                    }
                    else
                    {
                        lcReplacement = lcCharacter;
                    }

                    lcSubstituted += lcReplacement;
                }

                // Proper-casing turns upper-cased runs such as "ABC" into "Abc".
                lcResult = Microsoft.VisualBasic.Strings.StrConv(lcSubstituted, Microsoft.VisualBasic.VbStrConv.ProperCase, 0);
                return lcResult;
            }
            catch (Exception ex)
            {
                Int32 lnLinenumber = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @":line\s[0-9]+"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @":line\s[0-9]+").Index > 0)
                    {
                        lnLinenumber = Convert.ToInt32(Conversion.Val(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line", 0) + 6)));
                    }
                }

                loLdcommon.gcErrormessage = "Exception error, " + ex.Message + Environment.NewLine + "Linenumber " + MethodBase.GetCurrentMethod().Name + " "
                                   + lnLinenumber.ToString();


                // Closes the shared connection but, unlike the query method, does not dispose it.
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                loLdcommon.WriteToErrorLog("fundssecurities", ex.StackTrace, loLdcommon.gcErrormessage, "", "", "File description " + mcFiledes + " File Year" + mcFileyear);

                return null;

            }

        }

    }
}
