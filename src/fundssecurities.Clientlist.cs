/*
 * Builds the list of client security-balance rows that an export run works through, with one
 * output row for each matching DEPO_BALANCE record. It needs an open connection and a 64-bit
 * process on a 64-bit OS. It then reads the balances for the firm, date and batch, narrowed by a
 * client list, a master filter or a code range. It checks that a Security_Export upload parameter
 * exists and marks whether each row's export file is already on disk. Status text goes into
 * gcErrormessage, and the shared connection and adapter are disposed and nulled on every exit, so
 * each call needs a fresh connection.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Diagnostics;
using System.Runtime;
using Oracle.ManagedDataAccess.Client;

namespace fundssecuritiesflush
{
    public partial class fundssecurities : Business.BllDisposable
    {
        /// <summary>
        /// Returns null on every failure, leaving the reason in loLdcommon.gcErrormessage. On
        /// success it returns the built table.
        /// </summary>
        public System.Data.DataTable clientlist(Ldcommon.ldclasslibrary loLdcommon, DateTime tdTodaydate, LdAddon.ldclasslibrary loLdAddon, int tnBatchnumber, string tcClientfilter, string tcStartclientcode, string tcEndclientcode, string tcMasterfilter, string tcFilepath)
        {
            string lcSqlstatement = String.Empty;
            string lcFilter;
            // Set only when a start and an end code are both given. It decides whether the
            // :startcode and :endcode parameters are bound.
            bool llRangefilter = false;
            // Starts empty so the bind loop adds nothing when no client list is given.
            string[] laClientcodes = new string[0];
            DataTable loDatatable, loClienttable, loMastertable;
            OracleCommand loCommand;
            try
            {
                // This early return still runs the finally block, which disposes gcConn and sets
                // it to null.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Not connected to the database";
                    return null;
                }

                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Check upload's of selected client's can only be executed through 64-bit mode";
                        if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                        return null;
                    }
                }

                lcFilter = string.Empty;
                // A client or master filter takes priority over the code range. With either
                // present, the range arguments are ignored.
                if (tcClientfilter.Trim() != string.Empty || tcMasterfilter.Trim() != string.Empty)
                {
                    // Each code of the quoted list is bound: 'C1','C2' or 'C1|C2'.
                    if (tcClientfilter.Contains(','))
                    {
                        laClientcodes = tcClientfilter.Split(',');
                        // One placeholder is made per split element. For example "'C1','C2'"
                        // becomes " AND a.ccltcode IN (:client0,:client1)".
                        lcFilter = " AND a.ccltcode IN (" + string.Join(",", Enumerable.Range(0, laClientcodes.Length).Select(lnI => ":client" + lnI.ToString())) + ")";
                    }
                    else if (tcClientfilter.Contains("|"))
                    {
                        laClientcodes = tcClientfilter.Split('|');
                        lcFilter = " AND a.ccltcode IN (" + string.Join(",", Enumerable.Range(0, laClientcodes.Length).Select(lnI => ":client" + lnI.ToString())) + ")";
                    }
                    else
                        lcFilter = tcMasterfilter;
                }
                else
                {
                    if (tcStartclientcode != string.Empty)
                    {
                        // A start code without an end code leaves lcFilter empty, so all clients
                        // of the batch are read.
                        if (tcEndclientcode != string.Empty)
                        {
                            lcFilter = " AND a.ccltcode >= :startcode AND a.ccltcode <= :endcode";
                            llRangefilter = true;
                        }
                    }
                }

                lcSqlstatement = string.Empty;
                lcSqlstatement += "select 'Security Export'  cfilename,";
                lcSqlstatement += "a.ccltcode cclientcode,b.ccltname,a.ccategory,";
                // The capital-account value CAP is reported as CAS, and other values pass through
                // unchanged.
                lcSqlstatement += "case when a.ccapaccount = 'CAP' then 'CAS' else a.ccapaccount end as ccapaccount,";
                lcSqlstatement += "a.cmemberno,a.carrangementtype,";
                // The pledged quantity is made non-negative and cast to an 11-digit whole number.
                lcSqlstatement += "cast(abs(a.npledged) as number(11)) npledged,";
                lcSqlstatement += "a.isintransit,a.cisincode,";
                lcSqlstatement += "b.pan_gir_no ccltpanno,";
                lcSqlstatement += "a.ctagname,a.ccltcodetag,a.cexchangetagname,a.cexchangecltcodetag ";
                lcSqlstatement += "from ";
                lcSqlstatement += "DEPO_BALANCE a ";
                lcSqlstatement += "LEFT OUTER JOIN CLIENT_DETAILS b ON (a.nclientrefno=b.nclientrefno) ";
                lcSqlstatement = lcSqlstatement + "where a.firmno = :firmno";
                // The invariant culture keeps the month abbreviation English, so the text matches
                // Oracle's DD-Mon-yyyy mask whatever the machine's locale.
                lcSqlstatement = lcSqlstatement + " and a.dfileasondate = TO_DATE('" + tdTodaydate.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + "','DD-Mon-yyyy')";
                lcSqlstatement = lcSqlstatement + " and a.nbatchno = " + tnBatchnumber.ToString() + " " + lcFilter;
                lcSqlstatement += " order by a.ccltcode";

                loCommand = new OracleCommand(lcSqlstatement, loLdcommon.gcConn);
                // Parameters are matched by name rather than position, because the set added below
                // changes with the chosen filter.
                loCommand.BindByName = true;
                loCommand.Parameters.Add(new OracleParameter("firmno", loLdcommon.gcFirmnumber));
                if (llRangefilter)
                {
                    loCommand.Parameters.Add(new OracleParameter("startcode", tcStartclientcode));
                    loCommand.Parameters.Add(new OracleParameter("endcode", tcEndclientcode));
                }
                for (int lnI = 0; lnI < laClientcodes.Length; lnI++)
                {
                    // Each code is trimmed of spaces and then of single quotes, so 'C1' and C1
                    // bind the same value.
                    loCommand.Parameters.Add(new OracleParameter("client" + lnI.ToString(), laClientcodes[lnI].Trim().Trim('\'')));
                }
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
                loClienttable = new DataTable();
                loLdcommon.moDataadapter.Fill(loClienttable);

                loMastertable = new DataTable();
                lcSqlstatement = string.Empty;
                lcSqlstatement += "select ";
                lcSqlstatement += "asx.caltscripcode, asx.calternatescripname,asx.cbsecode,";
                lcSqlstatement += "asx.ncms,asx.csegment,asx.cscripgroup, ";
                lcSqlstatement += "asx.dissuedate, asx.ndaysholding, asx.ndaysoutstanding, asx.npdc, ";
                lcSqlstatement += "asx.capprovalid,asx.cextdata,asx.remarks,asx.cmodifyid,asx.cbranchcode,asx.cmisparam1,cmisparam2,cmisparam3,cmisparam4,asx.dmodifydate  ";
                lcSqlstatement += "from ";
                lcSqlstatement += "alternate_scripmaster asx ";
                lcSqlstatement += "left outer join ";
                lcSqlstatement += "( ";
                lcSqlstatement += "select max(drateeffectivedate) as drateeffectivedate,caltscripcode,cbsecode from alternate_scripday group by caltscripcode,cbsecode ";
                lcSqlstatement += ") x ";
                lcSqlstatement += "on  ";
                lcSqlstatement += "asx.cbsecode = x.cbsecode ";
                lcSqlstatement += "and asx.caltscripcode=x.caltscripcode ";
                // The first adapter and command are released before moDataadapter is reassigned.
                loLdcommon.moDataadapter.Dispose();
                loCommand.Dispose();
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loMastertable);
                // The client rows below go into a table of their own columns, not the scrip master's.
                loMastertable = new DataTable();
                // The result table has its own fixed layout. Only dfileasondate is typed DateTime,
                // and every other column takes any object.
                foreach (string lcColumn in "cfirmno,cfinyear,cfilename,cclientname,cclientcode,dfileasondate,cscripcode,ctypeofposition,npledged,cfilepath,cexchangecode,csegment,ctagname,ccltcodetag,cexchangetagname,nxsegcode,cexchangecltcodetag,isintransit,cisincode,cfileexists".Split(',')) loMastertable.Columns.Add(lcColumn, lcColumn == "dfileasondate" ? typeof(DateTime) : typeof(object));

                loDatatable = new DataTable();

                lcSqlstatement = string.Empty;
                lcSqlstatement = "select file_uploadpath from batch_upload x ";
                // Selects the file_uploadpath of the highest-rowid Security_Export UPLOAD row for
                // the firm. Only the row count of this result is used below.
                lcSqlstatement += "where rowid = (select max(rowid) from batch_upload x1 where x1.cfilename = 'Security_Export' and x1.cprocessid = 'UPLOAD' and x1.firmno = x.firmno) ";
                lcSqlstatement = lcSqlstatement + "and x.firmno = :firmno";

                loLdcommon.moDataadapter.Dispose();
                loCommand = new OracleCommand(lcSqlstatement, loLdcommon.gcConn);
                loCommand.BindByName = true;
                loCommand.Parameters.Add(new OracleParameter("firmno", loLdcommon.gcFirmnumber));
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
                loLdcommon.moDataadapter.Fill(loDatatable);
                // With no upload parameter row, every table is released and null is returned
                // before any client rows are built.
                if (loDatatable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Upload the Security Export Parameter for " + loLdcommon.gcFirmnumber + " and proceed";
                    if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                    loDatatable?.Dispose();
                    loDatatable = null;
                    loMastertable?.Dispose();
                    loMastertable = null;
                    loClienttable?.Dispose();
                    loClienttable = null;
                    return null;
                }

                // One output row is added per DEPO_BALANCE row, so a client with several ISINs
                // appears several times.
                for (int lnI = 0; lnI <= loClienttable.Rows.Count - 1; lnI++)
                {
                    string lcFilepath = string.Empty;
                    // cfilename is always the literal 'Security Export' from the first query. With
                    // tcFilepath "D:\exp\" the path is "D:\exp\Security
                    // Export_Securitydetail.csv".
                    lcFilepath = tcFilepath + Convert.ToString(loClienttable.Rows[lnI]["cfilename"]).Trim() + "_Securitydetail.csv";

                    DataRow loRow0 = loMastertable.NewRow();
                    loRow0["cfirmno"] = loLdcommon.gcFirmnumber;
                    loRow0["cfinyear"] = loLdcommon.gcFinancialyear;
                    loRow0["cfilename"] = loClienttable.Rows[lnI]["cfilename"];
                    loRow0["cclientname"] = loClienttable.Rows[lnI]["ccltname"];
                    // Client code, scrip code, position type, exchange and segment are left blank,
                    // and npledged and nxsegcode are set to zero. Only names, tags, transit flag
                    // and ISIN come from the query.
                    loRow0["cclientcode"] = "";
                    loRow0["dfileasondate"] = tdTodaydate;
                    loRow0["cscripcode"] = "";
                    loRow0["ctypeofposition"] = "";
                    loRow0["npledged"] = 0;
                    loRow0["cfilepath"] = lcFilepath;
                    loRow0["cexchangecode"] = "";
                    loRow0["csegment"] = "";
                    loRow0["ctagname"] = loClienttable.Rows[lnI]["ctagname"]; 
                    loRow0["ccltcodetag"] = loClienttable.Rows[lnI]["ccltcodetag"];
                    loRow0["cexchangetagname"] = loClienttable.Rows[lnI]["cexchangetagname"];
                    loRow0["nxsegcode"] = 0;
                    loRow0["cexchangecltcodetag"] = loClienttable.Rows[lnI]["cexchangecltcodetag"];
                    loRow0["isintransit"] = loClienttable.Rows[lnI]["isintransit"];
                    loRow0["cisincode"] = loClienttable.Rows[lnI]["cisincode"];
                    // The check runs on the local file system at build time, and the result is
                    // stored as the text YES or NO.
                    if (File.Exists(lcFilepath))
                    {
                        loRow0["cfileexists"] = "YES";
                    }
                    else
                    {
                        loRow0["cfileexists"] = "NO";
                    }
                    loMastertable.Rows.Add(loRow0);

                }

                loClienttable.Rows.Clear();
                loClienttable?.Dispose();
                loClienttable = null;

                // On success the message field carries the row count rather than an error.
                loLdcommon.gcErrormessage = "Total Clients " + loMastertable.Rows.Count.ToString();
                
                lcSqlstatement = null;

                // The connection is closed here and then disposed in the finally block.
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                return loMastertable;

            }
            catch (Exception loEx)
            {
                int lnlineno = 0;

                // The pattern is anchored with $ and no multiline option, so it only matches when
                // the whole trace ends in "line N".
                if (System.Text.RegularExpressions.Regex.IsMatch(loEx.StackTrace, @"line (\d+)$"))
                {
                    if (Microsoft.VisualBasic.Conversion.Val(System.Text.RegularExpressions.Regex.Match(loEx.StackTrace, @"line (\d+)$").Index) > 0)
                    {
                        lnlineno = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(loEx.StackTrace.Substring(loEx.StackTrace.IndexOf(":line", 0) + 6)));
                    }
                }

                loLdcommon.gcErrormessage = "Error : [" + loEx.Message + System.Environment.NewLine + " Method name : " + System.Reflection.MethodBase.GetCurrentMethod().Name + " Line no.= " + lnlineno.ToString();
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                // lcSqlstatement holds the last statement built before the failure. It goes to the
                // log so the failing query can be seen.
                loLdcommon.WriteToErrorLog("fundssecurities.cs", loEx.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcSqlstatement);
                return null;
            }
            finally
            {
                // This block runs on every return path, including the early returns. It leaves
                // moDataadapter and gcConn null for the caller.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

    }
}
