/*
 * Reads per-client rows from Oracle for the given date, then fills each row's DIVIDENDADJUSTMENT
 * text, either from fixed resource fragments or from a per-company template in which placeholders
 * are replaced with row values. The shared loLdcommon object supplies the session state
 * (connection, firm, user, branch and filter settings) and receives the outcome: the data adapter
 * in use, and gcErrormessage set on every path. Control runs through a connection check and a
 * 64-bit process check, then builds the branch and filter clauses. Three queries fill three
 * tables: client rows, a closing value, and the company's parameters. The rows are then rewritten
 * one by one. On failure the method returns null with gcErrormessage set, and the finally block
 * always disposes the connection, so the caller must give loLdcommon a new gcConn before calling
 * again.
 */
using System;
using System.Data;
using System.Text;
 
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Linq;
using System.Reflection;


using Oracle.ManagedDataAccess.Client;

using Ldcommon;

using EmbeddedResources;

namespace fundssecuritiesflush
{
    public partial class fundssecurities : Business.BllDisposable
    {
        /// <summary>
        /// To Create Qfos file
        /// </summary>
        /// <param name="loLdcommon"></param>
        /// <param name="tdTodaydate"></param>
        /// <param name="tnBatchnumber"></param>
        /// <returns></returns>
        public DataTable getQfosmsdetails(ldclasslibrary loLdcommon, DateTime tdTodaydate, Int32 tnBatchnumber)
        {
            // Declared outside the try so the catch block can pass the last SQL text to the error
            // log.
            String lcSql = String.Empty;

            try
            {
                // Any early return inside the try still runs the finally block, so the connection
                // is disposed and set to null even here.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Qfos Generation Failed As There Is No Connection With Server";
                    return null;
                }

                // Fails only when a 32-bit process runs on a 64-bit OS; a 32-bit OS passes this
                // check.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Please compile application for 64-bit architecture before running";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // Both clauses stay empty unless the branch id starts with "H" and is not exactly
                // "HO", so those users get no branch or filter restriction text. An empty
                // gcBranchid makes Substring throw, which ends in the catch block.
                String lcBranchwhere = string.Empty;
                string lcFilterwhere = string.Empty;
                if(loLdcommon.gcBranchid.Substring(0,1) == "H")
                {
                    if (loLdcommon.gcBranchid != "HO")
                    {
                        if (loLdcommon.gnSubho == 1)
                        {
                            Int32 lni=1;
                                // With 75 or fewer sub-branches, or on an individual login, the
                                // branches are listed literally. Larger sets are resolved by a
                                // hierarchical subquery in the else branch.
                                if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                                {

                                    lcBranchwhere = " in(";
                                    lni = 0;
                                    // Builds " in('H..' , 'H..')" and stops at the first blank
                                    // entry. For {"01","02",""}: 'H01', then " , " because "02" is
                                    // not blank, then 'H02', then ")" and break, giving " in('H01'
                                    // , 'H02')".
                                    for (lni = 0; lni <= (loLdcommon.gaSubbranchho.Length - 1); lni++)
                                    {
                                        lcBranchwhere += "'H" + loLdcommon.gaSubbranchho[lni] + "'";
                                        if ((lni + 1) <= (loLdcommon.gaSubbranchho.Length - 1))
                                        {
                                            if (loLdcommon.gaSubbranchho[(lni + 1)].Trim() != String.Empty)
                                            {
                                                lcBranchwhere += " , ";
                                            }
                                            else
                                            {
                                                lcBranchwhere += ")";
                                                break;
                                            }
                                        }
                                    }
                                    // With no blank entry the loop runs to the end without
                                    // closing. For {"01","02"}, lni ends at 2, equal to Length, so
                                    // ")" is added here. After a break, lni is smaller than Length
                                    // and nothing is added.
                                    if (lni == loLdcommon.gaSubbranchho.Length) lcBranchwhere += ")";

                                    // The filter list is built only when a filter flag is set.
                                    // Each code gets one prefix, chosen by the first set flag in
                                    // this order: FAM, SFM, TRA, CTR, TML, INT, otherwise BMG.
                                    if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1)
                                    {
                                        lni = 0;
                                        lcFilterwhere += " in(";
                                        lni = 0;
                                        // Uses the same separator and blank-terminator rule as the
                                        // branch loop, applied to gaSubbranchcode instead.
                                        for (lni = 0; lni <= (loLdcommon.gaSubbranchcode.Length - 1); lni++)
                                        {
                                            if (loLdcommon.gnFamilyfilter == 1)
                                            {
                                                lcFilterwhere += "'FAM" + loLdcommon.gaSubbranchcode[lni] + "'";
                                            }
                                            else if (loLdcommon.gnSubFamilyfilter == 1)
                                            {
                                                lcFilterwhere += "'SFM" + loLdcommon.gaSubbranchcode[lni] + "'";
                                            }
                                            else if (loLdcommon.gnDealerfilter == 1)
                                            {
                                                lcFilterwhere += "'TRA" + loLdcommon.gaSubbranchcode[lni] + "'";
                                            }
                                            else if (loLdcommon.gnCurDealerfilter == 1)
                                            {
                                                lcFilterwhere += "'CTR" + loLdcommon.gaSubbranchcode[lni] + "'";
                                            }
                                            else if (loLdcommon.gnTeamleaderfilter == 1)
                                            {
                                                lcFilterwhere += "'TML" + loLdcommon.gaSubbranchcode[lni] + "'";
                                            }
                                            else if (loLdcommon.gnIntroducerfilter == 1)
                                            {
                                                lcFilterwhere += "'INT" + loLdcommon.gaSubbranchcode[lni] + "'";
                                            }
                                            else
                                            {
                                                lcFilterwhere += "'BMG" + loLdcommon.gaSubbranchcode[lni] + "'";
                                            }
                                            if ((lni + 1) <= (loLdcommon.gaSubbranchcode.Length - 1))
                                            {
                                                if (loLdcommon.gaSubbranchcode[(lni + 1)].Trim() != String.Empty)
                                                {
                                                    lcFilterwhere += " , ";
                                                }
                                                else
                                                {
                                                    lcFilterwhere += ")";
                                                    break;
                                                }
                                            }
                                        }
                                        // The closing check is the same as for lcBranchwhere: ")"
                                        // is appended only when the loop did not break on a blank
                                        // entry.
                                        if (lni == loLdcommon.gaSubbranchcode.Length) lcFilterwhere += ")";

                                    }
                                }
                                else
                                {
                                    // Oracle's START WITH / CONNECT BY PRIOR walks the hierarchy
                                    // down from the user's own branch, looked up in USERMASTER by
                                    // firm and user id. It returns the MAXHIERARCHYVALUE of every
                                    // descendant, so no literal list is needed.
                                    lcBranchwhere = " in (SELECT MAXHIERARCHYVALUE  FROM RMS.STUSHIERARCHYDESCRIPTION WHERE HIERARCHYTYPECODE = 5 ";
                                    lcBranchwhere += " AND HIERARCHYDESCCODE IN(SELECT HIERARCHYDESCCODE FROM RMS.STUSHIERARCHYDESCRIPTION ";
                                    lcBranchwhere += " START WITH HIERARCHYDESCCODE = 'H' || (SELECT BRANCHCODE  FROM RMS.USERMASTER  ";
                                    lcBranchwhere += " WHERE FIRMNUMBER = " + loLdcommon.gcFirmnumber + " AND USERID = '" + loLdcommon.gcUserid + "'  ) ";
                                    lcBranchwhere += " CONNECT BY PRIOR HIERARCHYDESCCODE = PARENTHIERARCHYDESCCODE))";
                                }
                        }
                        else
                        {
                            // When not in sub-HO mode, the restriction is a single equality on
                            // this login's own branch code.
                            lcBranchwhere = "= 'H" + loLdcommon.gcBranchcode + "' ";
                        }
                    }
                }

                // The main query is assembled from resource fragments in a fixed order; reordering
                // them would change the SQL text.
                DataTable loQfos = new DataTable();
                lcSql = String.Empty;
                lcSql += ResourceStrings.GetString(556361);
                lcSql += ResourceStrings.GetString(556436);
                lcSql += ResourceStrings.GetString(556505);
                lcSql += ResourceStrings.GetString(556572);
                lcSql += ResourceStrings.GetString(556639);
                lcSql += ResourceStrings.GetString(556710);
                lcSql += ResourceStrings.GetString(556767);
                lcSql += ResourceStrings.GetString(556850);
                lcSql += ResourceStrings.GetString(556941);
                lcSql += ResourceStrings.GetString(557012);
                lcSql += ResourceStrings.GetString(557085);
                lcSql += ResourceStrings.GetString(557156);
                lcSql += ResourceStrings.GetString(557201);
                lcSql += ResourceStrings.GetString(557256);
                lcSql += ResourceStrings.GetString(557339);
                lcSql += ResourceStrings.GetString(557418);
                lcSql += ResourceStrings.GetString(557473);
                // The financial year is inserted as text between fragments.
                lcSql += ResourceStrings.GetString(557556) + loLdcommon.gnFinancialyear + ResourceStrings.GetString(4813);
                lcSql += ResourceStrings.GetString(557619);
                lcSql += ResourceStrings.GetString(557702);
                lcSql += ResourceStrings.GetString(557777);
                lcSql += ResourceStrings.GetString(557860);
                lcSql += ResourceStrings.GetString(557943);
                lcSql += ResourceStrings.GetString(558022);
                lcSql += ResourceStrings.GetString(558103);
                lcSql += ResourceStrings.GetString(558188);
                lcSql += ResourceStrings.GetString(558273);
                // The firm number, branch clause and filter clause are inserted as text. An empty
                // lcBranchwhere or lcFilterwhere leaves only the surrounding fragments.
                lcSql += ResourceStrings.GetString(558342) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612) + lcBranchwhere + ResourceStrings.GetString(4813) + lcFilterwhere;
                // The report date is inserted in yyyy-MM-dd form.
                lcSql += ResourceStrings.GetString(558393) + tdTodaydate.ToString("yyyy-MM-dd") + ResourceStrings.GetString(188537);
                lcSql += ResourceStrings.GetString(556257);
                // Each Fill replaces loLdcommon.moDataadapter with a new adapter on the same open
                // connection; only the last adapter is disposed in finally.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loQfos);

                // Only the first row's CLOSING value is read later, and only on the template path.
                DataTable loClosing = new DataTable();
                lcSql = ResourceStrings.GetString(272869);
                lcSql += ResourceStrings.GetString(272966);
                lcSql += ResourceStrings.GetString(273053) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loClosing);

                // Only the first row of this parameter table is used. It supplies the MAXQFOSDATE
                // code, the optional template, and the text placed around the template.
                DataTable loDatefilter = new DataTable();
                lcSql = ResourceStrings.GetString(273128);
                lcSql += ResourceStrings.GetString(273239);
                lcSql += ResourceStrings.GetString(273373);
                lcSql += ResourceStrings.GetString(273507);
                lcSql += ResourceStrings.GetString(273630);
                lcSql += ResourceStrings.GetString(273733);
                lcSql += ResourceStrings.GetString(273865);
                lcSql += ResourceStrings.GetString(273910);
                lcSql += ResourceStrings.GetString(273993) + loLdcommon.gcFirmnumber + ResourceStrings.GetString(612);
                lcSql += ResourceStrings.GetString(274070) + loLdcommon.gcFinancialyear + ResourceStrings.GetString(612);
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDatefilter);

                // With no parameter row, the method closes the connection, disposes all three
                // tables and returns null.
                if (loDatefilter.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Can't Generate Margin file.As there are no record found in company parameter for this company";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loDatefilter?.Dispose();
                    loDatefilter = null;
                    loClosing?.Dispose();
                    loClosing = null;
                    loQfos?.Dispose();
                    loQfos = null;
                    return null;
                }

  
                String lcBillno = String.Empty;
                // Maps the first parameter row's MAXQFOSDATE code to a two-letter token: 5 gives
                // "ON", 2, 6, 7, 10 or 11 give "SN", and any other number gives "OD". A value that
                // cannot convert to UInt32 throws into the catch block.
                UInt32 lnDate = Convert.ToUInt32(loDatefilter.Rows[0]["MAXQFOSDATE"]);
                switch (lnDate)
                {
                    case 5:
                        lcBillno = "ON";
                        break;
                    case 7:
                    case 6:
                    case 10:
                    case 11:
                    case 2:
                        lcBillno = "SN";
                        break;
                    default:
                        lcBillno = "OD";
                        break;
                }

                // Walks rows from last to first and edits them in place; no row is removed, so
                // every row returned by the query is returned.
                for (Int32 lnRow = loQfos.Rows.Count - 1; lnRow >= 0; lnRow--)
                {
                    // Rows whose QUANTITY is null or empty keep their queried DIVIDENDADJUSTMENT
                    // value.
                    if (!String.IsNullOrEmpty(Convert.ToString(loQfos.Rows[lnRow]["QUANTITY"])))
                    {
                        if (Convert.ToDouble(loQfos.Rows[lnRow]["QUANTITY"]) >= Convert.ToDouble(loQfos.Rows[lnRow]["QUANTITY"]))
                        {
                            // An empty or whitespace template selects the fixed-fragment text;
                            // otherwise the company template is used.
                            if (loDatefilter.Rows.Count == 0 || String.IsNullOrWhiteSpace(Convert.ToString(loDatefilter.Rows[0]["DIVIDENDADJUSTMENT"])))
                            {
                                // On the fixed path, a row with both NV and TAMT equal to zero is
                                // left unchanged.
                                if (Convert.ToDouble(loQfos.Rows[lnRow]["NV"]) == 0 && Convert.ToDouble(loQfos.Rows[lnRow]["TAMT"]) == 0)
                                {
                                    continue;
                                }
                                // Joins fragments with DELIQTY, the token, the date, optionally
                                // the amount, and VRNO. The amount part appears only when NV is
                                // non-zero and uses the absolute TAMT, so TAMT -250 becomes "250".
                                loQfos.Rows[lnRow]["DIVIDENDADJUSTMENT"] = ResourceStrings.GetString(274678) + Convert.ToString(loQfos.Rows[lnRow]["DELIQTY"]) + ResourceStrings.GetString(4813) + lcBillno + ResourceStrings.GetString(274712) + lcBillno + ResourceStrings.GetString(274856) + tdTodaydate.ToString("yyyy-MM-dd") + lcBillno + (Convert.ToDouble(loQfos.Rows[lnRow]["NV"]) == 0 ? "" : ResourceStrings.GetString(274922) + Convert.ToString(Math.Abs(Convert.ToDouble(loQfos.Rows[lnRow]["TAMT"]))) + ResourceStrings.GetString(4813)) + lcBillno + ResourceStrings.GetString(558470) + Convert.ToString(loQfos.Rows[lnRow]["VRNO"]) + lcBillno;
                            }
                            else
                            {
                                // The template is wrapped between ACCOUNTCLOSEDATE and BILLDATE
                                // from the parameter row. LD_DATE is replaced with the first
                                // CLOSING value, so an empty loClosing makes Rows[0] throw into
                                // the catch block.
                                String lcWholeSalesFile = Convert.ToString(loDatefilter.Rows[0]["ACCOUNTCLOSEDATE"]) + Convert.ToString(loDatefilter.Rows[0]["DIVIDENDADJUSTMENT"]).Replace("LD_DATE", Convert.ToString(loClosing.Rows[0]["CLOSING"])) + Convert.ToString(loDatefilter.Rows[0]["BILLDATE"]);
                                // On this path the date is written as dd-MMM-yyyy, while the fixed
                                // path uses yyyy-MM-dd.
                                lcWholeSalesFile = lcWholeSalesFile.Replace("LD_TODAYDATE", tdTodaydate.ToString("dd-MMM-yyyy"));
                                lcWholeSalesFile = lcWholeSalesFile.Replace("LD_DELIQTY", Convert.ToString(loQfos.Rows[lnRow]["DELIQTY"]));
                                lcWholeSalesFile = lcWholeSalesFile.Replace("LD_SALEQTY", Convert.ToString(loQfos.Rows[lnRow]["QUANTITY"]));
                                lcWholeSalesFile = lcWholeSalesFile.Replace("LD_ISIN", Convert.ToString(loQfos.Rows[lnRow]["ISIN"]));
                                lcWholeSalesFile = lcWholeSalesFile.Replace("LD_BILLNO", Convert.ToString(loQfos.Rows[lnRow]["TAMT"]));
                                // LD_VRNO falls back to the NV value when VRNO is blank after
                                // trimming.
                                lcWholeSalesFile = lcWholeSalesFile.Replace("LD_VRNO", (String.IsNullOrEmpty(Convert.ToString(loQfos.Rows[lnRow]["VRNO"]).Trim()) ? Convert.ToString(loQfos.Rows[lnRow]["NV"]) : Convert.ToString(loQfos.Rows[lnRow]["VRNO"])));

                                loQfos.Rows[lnRow]["DIVIDENDADJUSTMENT"] = lcWholeSalesFile;
                            }
                        }
                    }
                }
                // gcErrormessage also carries the success status, here the number of rows
                // returned.
                loLdcommon.gcErrormessage = "No of clients shown in the grid:" + loQfos.Rows.Count;

                lcSql = null;
                // Closes before returning; finally then disposes the connection and sets it to
                // null.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return loQfos;

            }
            catch (System.Exception e)
            {
                // Stays 0 when the stack trace does not end in "line N", which happens when no
                // line information is present.
                Int32 Currentlinenumber = 0;

                if (Regex.IsMatch(e.StackTrace, "line [0-9]*$"))
                {
                    if ((Conversion.Val(Regex.Match(e.StackTrace, "line [0-9]*$").Index) > 0))
                    {
                        Currentlinenumber = Convert.ToInt32((e.StackTrace.Substring((e.StackTrace.LastIndexOf("line ") + 5))));
                    }
                }

                // The message combines the exception text, this method's name and the parsed line
                // number. It replaces any earlier gcErrormessage.
                loLdcommon.gcErrormessage = "Error occured -" + e.Message + Environment.NewLine + "Method name is " + MethodBase.GetCurrentMethod().Name.ToString() + " ,at line -" + Currentlinenumber;

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // Logs the stack trace, the message, the firm, the user id joined with the login
                // IP, and the SQL text last assigned to lcSql.
                loLdcommon.WriteToErrorLog("FundsSecurities", e.StackTrace, (loLdcommon.gcErrormessage), loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcSql);
                return null;
            }
            finally
            {
                // Runs on every exit path. The adapter and connection are disposed and both
                // references set to null, so loLdcommon holds neither afterwards.
                loLdcommon.moDataadapter?.Dispose(); 
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }

}
