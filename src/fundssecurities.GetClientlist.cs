/*
 * Loads the open clients of the logged-in firm into a DataTable for a batch run, using the
 * connection, user and branch settings held on the passed ldclasslibrary object. getClientlist
 * checks the connection, the process bitness and the requested data option. It then builds an
 * optional branch filter from the user's branch-head or branch-code lists, appends it to a fixed
 * Oracle query and fills the table through a data adapter stored on that same object. Status and
 * error text go to gcErrormessage, and null is returned on every failure. The adapter and
 * connection are disposed and set to null whatever the outcome, so the object needs a new open
 * connection before another call.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.Collections.Generic;
using System.Reflection;
using Ldcommon;
using System.Text.RegularExpressions;
using Business;
using Microsoft.VisualBasic;

namespace fundssecuritiesflush
{
    public partial class fundssecurities : BllDisposable
    {
        /// <summary>
        /// tdTodaydate and tnBatchnumber are used only to skip branches already logged in
        /// perrorclients for that day and batch. tcDatacriteria is only validated and never reaches
        /// the query.
        /// </summary>
        public DataTable getClientlist(ldclasslibrary loLdcommon, string tcDatacriteria, DateTime tdTodaydate, int tnBatchnumber)
        {
            string lcSqlStatement = string.Empty;

            try
            {
                // An unopened connection is rejected rather than opened here, and the finally
                // block still disposes it.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Database Connection Error";
                    return null;
                }

                // Only a 32-bit process on a 64-bit OS is stopped here. A 64-bit process, or any
                // process on a 32-bit OS, passes.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "Use 32 bit executable to run G1x";
                        if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                        return null;
                    }
                }

                // The comparison is exact and case-sensitive, so only these four upper-case values
                // pass.
                if (tcDatacriteria != "POSITION" && tcDatacriteria != "GL" && tcDatacriteria != "BALANCE" && tcDatacriteria != "LEDGERS")
                {
                    loLdcommon.gcErrormessage = "Please provide valid option like POSITION/GL/BALANCE/PRHIST/LEDGERS";
                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                    return null;
                }

                string lcSubbranchho = string.Empty;
                string lcSubbranchcode = string.Empty;
                List<OracleParameter> loParameters = new List<OracleParameter>();

                // Branch filtering applies only when gcBranchid starts with A and is not ADM, and
                // any other id leaves the query open to every branch of the firm. An empty
                // gcBranchid makes Substring throw, which lands in the catch block.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "A" && loLdcommon.gcBranchid != "ADM")
                {
                    if (loLdcommon.gnSubho == 1)
                    {
                        int lnI = 1;
                        // Lists of at most 75 branch heads, or any list for an individual login,
                        // are bound one by one. Longer lists are matched through the user's rows
                        // in sh_batch instead.
                        if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                        {
                            lcSubbranchho = " and t.branchho in (";

                            // A placeholder and a parameter are bound for each entry in order.
                            // When the next entry is blank, 'ALL' is appended and the loop stops,
                            // so entries after the first blank one are never bound. The list is
                            // closed after the loop.
                            for (lnI = 0; lnI <= loLdcommon.gaSubbranchho.Length - 1; lnI++)
                            {
                                lcSubbranchho = lcSubbranchho + ":psubbranchho" + lnI.ToString() + ",";
                                loParameters.Add(new OracleParameter("psubbranchho" + lnI.ToString(), loLdcommon.gaSubbranchho[lnI]));
                                if ((lnI + 1) <= loLdcommon.gaSubbranchho.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchho[lnI + 1].Trim() != string.Empty)
                                    { lcSubbranchho = lcSubbranchho + " "; }
                                    else
                                    { lcSubbranchho = lcSubbranchho + "'ALL'"; break; }
                                }
                            }
                            // With entries H1, H2 and a blank, the text is in (:psubbranchho0,
                            // :psubbranchho1,'ALL' and only gets its closing bracket. Without a
                            // blank it ends in a comma, which TrimEnd removes before the bracket
                            // is added.
                            lcSubbranchho = lcSubbranchho.TrimEnd(',') + ")";

                            // The branch-code list is built only on this branch-head path and only
                            // when at least one of these flags is 1. It is combined with the
                            // branch-head list by AND.
                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1
                                || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                            {
                                lnI = 0;
                                lcSubbranchcode = lcSubbranchcode + " and t.branchcode in (";

                                for (lnI = 0; lnI <= loLdcommon.gaSubbranchcode.Length - 1; lnI++)
                                {
                                    // Every arm of this chain appends the same placeholder, so
                                    // which flag is set does not change the SQL text.
                                    if (loLdcommon.gnFamilyfilter == 1) { lcSubbranchcode = lcSubbranchcode + ":psubbranchcode" + lnI.ToString() + ","; }
                                    else if (loLdcommon.gnSubFamilyfilter == 1) { lcSubbranchcode = lcSubbranchcode + ":psubbranchcode" + lnI.ToString() + ","; }
                                    else if (loLdcommon.gnDealerfilter == 1) { lcSubbranchcode = lcSubbranchcode + ":psubbranchcode" + lnI.ToString() + ","; }
                                    else if (loLdcommon.gnCurDealerfilter == 1) { lcSubbranchcode = lcSubbranchcode + ":psubbranchcode" + lnI.ToString() + ","; }
                                    else if (loLdcommon.gnTeamleaderfilter == 1) { lcSubbranchcode = lcSubbranchcode + ":psubbranchcode" + lnI.ToString() + ","; }
                                    else if (loLdcommon.gnIntroducerfilter == 1) { lcSubbranchcode = lcSubbranchcode + ":psubbranchcode" + lnI.ToString() + ","; }
                                    else { lcSubbranchcode = lcSubbranchcode + ":psubbranchcode" + lnI.ToString() + ","; }
                                    loParameters.Add(new OracleParameter("psubbranchcode" + lnI.ToString(), loLdcommon.gaSubbranchcode[lnI]));
                                    // A blank next entry ends the list with 'ALL', exactly as in
                                    // the branch-head loop above.
                                    if ((lnI + 1) <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchcode[lnI + 1].Trim() != string.Empty)
                                        { lcSubbranchcode = lcSubbranchcode + " "; }
                                        else
                                        { lcSubbranchcode = lcSubbranchcode + "'ALL'"; break; }
                                    }
                                }
                                lcSubbranchcode = lcSubbranchcode.TrimEnd(',') + ")";
                            }
                        }
                        else
                        {
                            // This correlated subquery refers to the client's branchho and reuses
                            // :pfirmnumber, which is bound later together with the other
                            // parameters.
                            lcSubbranchho = " and exists (select sh_batch.branchho from sh_batch where sh_batch.firmnumber=:pfirmnumber and sh_batch.userid=:puserid and sh_batch.branchho=t.branchho)";
                            loParameters.Add(new OracleParameter("puserid", loLdcommon.gcUserid));
                        }
                    }
                    else
                    {
                        // When gnSubho is not 1, the user sees only clients of their own branch
                        // code.
                        lcSubbranchho = " and t.branchcode = :pbranchcode";
                        loParameters.Add(new OracleParameter("pbranchcode", loLdcommon.gcBranchcode));
                    }
                }

                DataTable ldtClientlist = new DataTable();

                lcSqlStatement = string.Empty;

                lcSqlStatement = lcSqlStatement + "select distinct t.clientnumber,t.clientname,t.branchcode,t.branchho,t.stafforgroup,branchhodesc,";
                // Punctuation is stripped from ldregno1, the rest is left-padded with zeros to 15
                // characters, and LPAD also cuts longer values to 15. A null result becomes
                // '0000'. For example, AB-12/3 becomes AB123 and then ten zeros followed by AB123.
                lcSqlStatement = lcSqlStatement + " nvl(lpad(regexp_replace(t.ldregno1,'[[:punct:]]',''),15,'0'),'0000') ldregno1";
                lcSqlStatement = lcSqlStatement + " FROM clientmst t left join branch b on b.firmnumber=t.firmnumber and b.branchcode=t.branchcode";
                lcSqlStatement = lcSqlStatement + " LEFT JOIN branchho ho on ho.firmnumber=t.firmnumber and ho.branchho=t.branchho";
                // The inner join keeps only clients whose recordsource names a spaceobjects group.
                // The where clause below further requires that row to be for APP_BUSINESS and the
                // client's servicedesk.
                lcSqlStatement = lcSqlStatement + " INNER JOIN spaceobjects a on t.firmnumber=a.firmnumber and t.recordsource=a.groupname";
                lcSqlStatement = lcSqlStatement + " where t.firmnumber=:pfirmnumber";
                lcSqlStatement = lcSqlStatement + " and a.businessschemaname='APP_BUSINESS' and a.businesscomponent=t.servicedesk";
                // Excludes every client whose firm and branch pair is listed in perrorclients for
                // this run. processdate is compared as text: characters 7 to 10, 4 to 5 and 1 to 2
                // are joined, which assumes a day-month-year layout, and matched to the run date
                // formatted as yyyyMMdd. The date and batch number are written into the SQL as
                // literals rather than bound.
                lcSqlStatement = lcSqlStatement + " and t.closure='N' and t.firmnumber||t.branchcode not in (select firmnumber||branchcode from perrorclients where firmnumber=:pfirmnumber and substr(processdate,7,4)||substr(processdate,4,2)||substr(processdate,1,2)='" + tdTodaydate.ToString("yyyyMMdd") + "'";
                // The bracket here closes the perrorclients subquery. The two branch filters
                // follow, and either may be empty.
                lcSqlStatement = lcSqlStatement + " and batchnumber='" + tnBatchnumber.ToString() + "')" + " " + lcSubbranchho + " " + lcSubbranchcode;
                lcSqlStatement = lcSqlStatement + " order by t.clientnumber";

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlStatement, loLdcommon.gcConn);
                // Name binding lets the single pfirmnumber parameter serve every :pfirmnumber
                // placeholder and lets loParameters be added in any order. ODP.NET binds by
                // position by default, which would not match the placeholders here.
                loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("pfirmnumber", loLdcommon.gcFirmnumber));
                foreach (OracleParameter loParameter in loParameters)
                { loLdcommon.moDataadapter.SelectCommand.Parameters.Add(loParameter); }
                loLdcommon.moDataadapter.Fill(ldtClientlist);

                // On success gcErrormessage holds the row count, so it is not set only on errors.
                // A table with no rows is still returned, not null.
                loLdcommon.gcErrormessage = "No of clients found for Positiondetails --> " + ldtClientlist.Rows.Count.ToString();

                lcSqlStatement = null;

                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }

                return ldtClientlist;
            }
            catch (Exception Ex)
            {
                int ErrLineNo = 0;
                // The line number appears in the stack trace only when debug symbols are
                // available; otherwise ErrLineNo stays 0.
                if (Regex.IsMatch(Ex.StackTrace, @"line\s[0-9].*"))
                {
                    if (Conversion.Val(Regex.Match(Ex.StackTrace, @"line\s[0-9].*").Index.ToString()) > 0)
                    { int.TryParse(Regex.Match(Ex.StackTrace, @"line\s([0-9]+)").Groups[1].Value, out ErrLineNo); }
                }

                loLdcommon.gcErrormessage = " Error : " + Ex.Message + System.Environment.NewLine + " Method Name : " + System.Reflection.MethodBase.GetCurrentMethod().Name + " Error line no : " + ErrLineNo;

                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                // lcSqlStatement is logged as built so far, which is empty when the failure
                // happens before the query text is assembled.
                loLdcommon.WriteToErrorLog("Error In loErrorAlert on variable", Ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcSqlStatement);
                return null;
            }
            finally
            {
                // This runs after every return, including the early null returns, so the caller is
                // left with gcConn and moDataadapter set to null.
                if (loLdcommon.moDataadapter != null) { loLdcommon.moDataadapter.Dispose(); }
                loLdcommon.moDataadapter = null;
                if (loLdcommon.gcConn != null) { loLdcommon.gcConn.Dispose(); }
                loLdcommon.gcConn = null;
            }
        }
    }
}
