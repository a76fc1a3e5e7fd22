/*
 * Builds and runs an Oracle query that lists invoice payments, within a date range, for clients
 * whose enrichment record has risk status 'HIGH RISK', and returns them as a DataTable or null.
 * SebiClientqtrReport first checks that the shared connection on the ldclasslibrary object is open
 * and that a 64-bit OS is running a 64-bit process. It then derives sub-broker filters from the
 * user's branch settings, adds a batch or client filter, and fills a table through an adapter
 * stored on that same object. BindValue adds almost every bound value and names each one by its
 * list position. Results and problems are reported through gcErrormessage. The finally block
 * disposes and clears both the adapter and the connection, so each call needs a freshly opened
 * gcConn.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using Ldcommon;
using Oracle.ManagedDataAccess.Client;
using Oracle.ManagedDataAccess.Types;

namespace fundssecuritiesflush
{
    public partial class fundssecurities : Business.BllDisposable
    {
        /// <summary>
        /// Appends a Varchar2 parameter and returns its placeholder text for splicing into the SQL.
        /// The name is the prefix plus the list's current count, so names stay unique even when a
        /// prefix repeats. For example, on an empty list "pFirm" becomes pFirm0 and returns
        /// ":pFirm0", and a following "pUser" becomes pUser1.
        /// </summary>
        private static string BindValue(List<OracleParameter> toParams, string tcPrefix, object toValue)
        {
            string lcName = tcPrefix + toParams.Count.ToString();
            toParams.Add(new OracleParameter(lcName, OracleDbType.Varchar2) { Value = toValue });
            return ":" + lcName;
        }
        /// <summary>
        /// Returns the filled table when rows exist. Returns null when the connection is not open,
        /// on the platform mismatch, when there are no rows, or on any exception. Each case leaves
        /// its reason in gcErrormessage. A null tcClientcode counts the same as an empty one.
        /// </summary>
        public DataTable SebiClientqtrReport(ldclasslibrary loLdcommon,DateTime tdStartdate, int tnBatchnumber = 0, string tcClientcode = "", DateTime tdEnddate = new DateTime())
        {
            // Declared outside the try so the catch block can log whatever SQL text was built
            // before a failure.
            string loSql = string.Empty;
            try
            {
                #region [Check connection with backend oracle DB connection..]
                // A connection that is not open returns at once. The finally block still runs, so
                // the connection is disposed and set to null even on this path.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Application to Oracle DB connection failure.. Option[1]..";
                    return null;
                }
                // The bitness check only applies on a 64-bit OS; a 32-bit OS skips it entirely.
                if (Environment.Is64BitOperatingSystem)
                    {
                        if (!Environment.Is64BitProcess)
                        {
                            loLdcommon.gcErrormessage = "Application is not 64bit platform..Kindly check registry setting..";
                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                                loLdcommon.gcConn.Close();
                            return null;
                        }
                    }
                #endregion
                #region[when Single branch user login]
                String lcFilter = String.Empty;
                String lcBranch = String.Empty;
                // One list collects every bound parameter for the whole statement, so the
                // count-based names from BindValue stay unique across the branch filter, the
                // higher-level filter and the firm number.
                List<OracleParameter> loParams = new List<OracleParameter>();
                // Only a branch id that starts with "T" and is not "T00000" gets a sub-broker
                // filter. Any other id leaves lcBranch and lcFilter empty, so the query covers all
                // sub-brokers of the firm. An empty gcBranchid makes Substring throw, and the
                // catch then returns null.
                if (loLdcommon.gcBranchid.Substring(0,1) == "T")
                    {
                        if (loLdcommon.gcBranchid != "T00000")
                        {
                            #region
                           

                            if (loLdcommon.gnSubho == 1)
                            {
                                #region  [For Benchmark filter in SQL..(Max 101 Node in Sql)]
                                int iLoop = 1;
                                // With more than 75 sub-branch entries, and without individual
                                // login, the literal IN list is replaced by a subquery against
                                // masvalidsubbroker keyed on firm and user. In that case lcFilter
                                // is never built.
                                if (loLdcommon.gaSubbranchho.Length > 75 && loLdcommon.gnIndividuallogin != 1)
                                {
                                    lcBranch = " and MASTRADINGMASTER.SUBBROKERCODE in (select subbrokercode from masvalidsubbroker where firmnumber = " + BindValue(loParams, "pFirm", loLdcommon.gcFirmnumber) + " and userid =" + BindValue(loParams, "pUser", loLdcommon.gcUserid) + " and subbrokercode in (";
                                    // Inside the subquery the IN list holds only gcBranchcode. In
                                    // that path the names come out as pFirm0, pUser1, pBranch2.
                                    lcBranch = lcBranch + BindValue(loParams, "pBranch", loLdcommon.gcBranchcode);
                                    lcBranch = lcBranch + "))";
                                }
                                else
                                {
                                    lcBranch = " and MASTRADINGMASTER.SUBBROKERCODE in (";
                                    iLoop = 0;
                                    // Binds entries in order and stops at the first blank entry
                                    // that follows. For ["A","B","","C"] it binds A and B, breaks
                                    // when it sees the blank after B, and yields
                                    // "(:pSubho0,:pSubho1)". The first entry is always bound, even
                                    // when it is blank.
                                    for (iLoop = 0; iLoop < loLdcommon.gaSubbranchho.Length; iLoop++)
                                    {
                                        lcBranch = lcBranch + BindValue(loParams, "pSubho", loLdcommon.gaSubbranchho[iLoop]);
                                        if (iLoop + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchho[iLoop+1].Trim() != string.Empty)
                                            {
                                                lcBranch = lcBranch + ",";
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    lcBranch = lcBranch + ")";
                                    #region [For Higher Level filter...]
                                    // Any one of these seven flags adds a second IN list built
                                    // from gaSubbranchcode. It is joined to lcBranch by AND, so a
                                    // client must appear in both lists.
                                    if ((loLdcommon.gnFamilyfilter == 1) || (loLdcommon.gnSubFamilyfilter == 1) || (loLdcommon.gnDealerfilter == 1) || (loLdcommon.gnTeamleaderfilter == 1) || (loLdcommon.gnIntroducerfilter == 1) || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        iLoop = 0;
                                        lcFilter = lcFilter + " and MASTRADINGMASTER.SUBBROKERCODE in (";
                                        for (iLoop = 0; iLoop < loLdcommon.gaSubbranchcode.Length; iLoop++)
                                        {
                                            // Every arm below binds the entry the same way, so
                                            // which flag is set changes only whether this list is
                                            // added, not its content.
                                            if (loLdcommon.gnFamilyfilter == 1)
                                            {
                                                lcFilter = lcFilter + BindValue(loParams, "pSubcd", loLdcommon.gaSubbranchcode[iLoop]);
                                            }
                                            else if (loLdcommon.gnSubFamilyfilter == 1)
                                            {
                                                lcFilter = lcFilter + BindValue(loParams, "pSubcd", loLdcommon.gaSubbranchcode[iLoop]);
                                            }
                                            else if (loLdcommon.gnDealerfilter == 1)
                                            {
                                                lcFilter = lcFilter + BindValue(loParams, "pSubcd", loLdcommon.gaSubbranchcode[iLoop]);
                                            }
                                            else if (loLdcommon.gnCurDealerfilter == 1)
                                            {
                                                lcFilter = lcFilter + BindValue(loParams, "pSubcd", loLdcommon.gaSubbranchcode[iLoop]);
                                            }
                                            else if (loLdcommon.gnTeamleaderfilter == 1)
                                            {
                                                lcFilter = lcFilter + BindValue(loParams, "pSubcd", loLdcommon.gaSubbranchcode[iLoop]);
                                            }
                                            else if (loLdcommon.gnIntroducerfilter == 1)
                                            {
                                                lcFilter = lcFilter + BindValue(loParams, "pSubcd", loLdcommon.gaSubbranchcode[iLoop]);
                                            }
                                            else
                                            {
                                                lcFilter = lcFilter + BindValue(loParams, "pSubcd", loLdcommon.gaSubbranchcode[iLoop]);
                                            }
                                            // Same stop rule as the sub-branch loop: a comma is
                                            // added only when the next entry is non-blank, and
                                            // otherwise the loop ends.
                                            if (iLoop + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                            {
                                                if (loLdcommon.gaSubbranchcode[iLoop+1].Trim() != string.Empty)
                                                {
                                                    lcFilter = lcFilter + ",";
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        lcFilter = lcFilter + ")";
                                    }
                                    #endregion
                                }
                                #endregion
                            }
                            else
                            {
                                // When gnSubho is not 1, the filter narrows to the single
                                // sub-broker in gcBranchcode.
                                lcBranch = " and MASTRADINGMASTER.SUBBROKERCODE = " + BindValue(loParams, "pBranch", loLdcommon.gcBranchcode);
                            }
                            #endregion
                        }
                    }
                #endregion
                #region [Danger Ledger Report]
                DataTable dataTable = new DataTable();
                string lcDaterange = "";
                   
                #region
                // The two query texts are identical except for the last filter. Without a client
                // code, a batch filter is used. With one, a trade-code filter is used and
                // tnBatchnumber is ignored.
                if (String.IsNullOrEmpty(tcClientcode))
                {
                    #region
                    // Invariant culture fixes the English month abbreviation whatever the machine
                    // culture is, so the fifth of March renders as 05/Mar followed by the year, to
                    // match the 'dd/mon/yyyy' mask. BETWEEN includes both end dates.
                    lcDaterange = " and bilinvoicemasmv.bilinvdate " + "between to_date('" + tdStartdate.ToString("dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "','dd/mon/yyyy')";
                    lcDaterange = lcDaterange + " and to_date('" + tdEnddate.ToString("dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "','dd/mon/yyyy') ";
                    // DECODE maps account types 1, 2 and 3 to labels; any other value yields NULL.
                    loSql = "SELECT DECODE (ENRICHED.ACCOUNTTYPE, '1', 'INDIVIDUAL', '2', 'JOINT', '3', 'PARTNER') AS ACCOUNTTYPE ,";
                    loSql += "       ENRICHED.INVESTORID AS CLIENTID,";
                    // FULLNAME chains each non-null father, mother, spouse and contact name with "
                    // / ", then the title and short name. For example, father A, title MR and
                    // short name X give "A / MR X". RTRIM drops trailing spaces.
                    loSql += "       RTRIM (                                                                                                                                                                     ";
                    loSql += " (CASE WHEN MASPERSONALINFO.CUSTOMERFATHERNAME IS NULL THEN '' ELSE MASPERSONALINFO.CUSTOMERFATHERNAME || ' / ' END)                                                                                                         ";
                    loSql += " || (CASE WHEN MASPERSONALINFO.CUSTOMERMOTHERNAME IS NULL THEN '' ELSE MASPERSONALINFO.CUSTOMERMOTHERNAME || ' / ' END)                                                                                                       ";
                    loSql += " || (CASE WHEN MASPERSONALINFO.CUSTOMERSPOUSENAME IS NULL THEN '' ELSE MASPERSONALINFO.CUSTOMERSPOUSENAME || ' / ' END)                                                                                                       ";
                    loSql += " || (CASE WHEN MASPERSONALINFO.CUSTOMERCONTACTPERSON IS NULL THEN '' ELSE MASPERSONALINFO.CUSTOMERCONTACTPERSON || ' / ' END)                                                                                                   ";
                    loSql += " || (CASE WHEN REF_OMAS.CUSTOMERTITLE IS NULL THEN '' ELSE REF_OMAS.CUSTOMERTITLE || ' ' END) || MASTRADINGMASTER.SHORTNAME)               AS FULLNAME,                 ";
                    loSql += "       TO_CHAR (MASTRADINGMASTER.BIRTHINCORPDATE, 'dd/mm/yyyy') AS DOB, ";
                    // PANGIR falls back from PANGIRNUMBER to GENNUMBER, and then to the text 'PAN
                    // NOT AVLB' when both are null.
                    loSql += "       CASE ";
                    loSql += "           WHEN MASTRADINGMASTER.PANGIRNUMBER IS NULL ";
                    loSql += "           THEN ";
                    loSql += "               NVL (MASTRADINGMASTER.GENNUMBER, 'PAN NOT AVLB') ";
                    loSql += "           ELSE ";
                    loSql += "               MASTRADINGMASTER.PANGIRNUMBER ";
                    loSql += "       END ";
                    loSql += "           AS PANGIR                               , ";
                    loSql += "       TO_CHAR (BILINVOICEMASMV.BILINVDATE, 'dd/mm/yyyy') AS FUNDSDATE , ";
                    loSql += "       BILINVOICEMASMV.PAYMENTAMOUNT AS AMOUNT ";
                    // The inline view keeps enrichment rows with type '1', default flag '1', 'HIGH
                    // RISK' status and one fixed company code. It then joins the trading master on
                    // all five key columns.
                    loSql += "  FROM (SELECT MASENRICHINFO.*, ROW_NUMBER () ";
                    loSql += "                      OVER (PARTITION BY MASENRICHINFO.INVESTORID ORDER BY MASENRICHINFO.SEBIREGDATE DESC) ";
                    loSql += "                      AS RECENTSERIALNO ";
                    loSql += "               FROM MASENRICHINFO ";
                    loSql += "              WHERE (    MASENRICHINFO.ENRICHINFOTYPE = '1' ";
                    loSql += "                     AND MASENRICHINFO.DEFAULTFLAG = '1' ";
                    loSql += "                     AND MASENRICHINFO.RISKSTATUS in ('HIGH RISK')";
                    loSql += "                     AND MASENRICHINFO.COMPANYCODE = 'E02023' ";
                    loSql += "                     )) ENRICHED ";
                    loSql += "       INNER JOIN MASTRADINGMASTER ON ENRICHED.COMPANYCODE=MASTRADINGMASTER.COMPANYCODE AND ";
                    loSql += "           ENRICHED.INVESTORID = MASTRADINGMASTER.INVESTORID AND ";
                    loSql += "           ENRICHED.FIRMNUMBER = MASTRADINGMASTER.FIRMNUMBER AND ";
                    loSql += "           ENRICHED.BRANCHCODE = MASTRADINGMASTER.BRANCHCODE AND ";
                    loSql += "           ENRICHED.SUBBROKERCODE = MASTRADINGMASTER.SUBBROKERCODE ";
                    loSql += "       INNER JOIN MASPERSONALINFO ON ENRICHED.INVESTORID = MASPERSONALINFO.INVESTORID";
                    loSql += "  LEFT OUTER JOIN REF_OMAS       ON MASPERSONALINFO.CUSTOMERCONSTITUTION = REF_OMAS.CUSTOMERCONSTITUTION";
                    loSql += "  INNER JOIN BILINVOICEMASMV ON MASTRADINGMASTER.INVESTORID = BILINVOICEMASMV.INVESTORID AND ";
                    loSql += "           MASTRADINGMASTER.COMPANYCODE = BILINVOICEMASMV.COMPANYCODE ";
                    // Rows also need a birth/incorporation date, an all-digit investor id, and an
                    // entry user not starting with SYSTEM. NOT LIKE also drops rows whose entry
                    // user is NULL.
                    loSql += " WHERE MASTRADINGMASTER.BIRTHINCORPDATE IS NOT NULL AND 	REGEXP_LIKE (MASTRADINGMASTER.investorid, '^[0-9]+$') and BILINVOICEMASMV.entryuser not like 'SYSTEM%' ";
                    // When the subquery branch already bound pFirm0, pUser1 and pBranch2, this
                    // firm value becomes pFirm3.
                    loSql = loSql + " and mastradingmaster.firmnumber = " + BindValue(loParams, "pFirm", loLdcommon.gcFirmnumber) + lcDaterange;
                    // Passing -1 disables the batch filter. The default 0 filters on batch number
                    // '0'.
                    if(tnBatchnumber != -1)
                    {
                        loSql = loSql + " and BILINVOICEMASMV.batchnumber = "+"'" + tnBatchnumber.ToString()+"'";
                    }
                    // The "<> 'X'" test also drops rows whose approval status is NULL, under SQL
                    // null rules.
                    loSql = loSql + lcBranch + lcFilter + " and BILINVOICEMASMV.mdapprovalstatus <> 'X' ";
                    loSql = loSql + " ORDER BY ENRICHED.investorid ";
                    #endregion
                }
                else
                {
                    lcDaterange = " and bilinvoicemasmv.bilinvdate " + "between to_date('" + tdStartdate.ToString("dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "','dd/mon/yyyy')";
                    lcDaterange = lcDaterange + " and to_date('" + tdEnddate.ToString("dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "','dd/mon/yyyy') ";
                    loSql = "SELECT DECODE (ENRICHED.ACCOUNTTYPE, '1', 'INDIVIDUAL', '2', 'JOINT', '3', 'PARTNER') AS ACCOUNTTYPE ,";
                    loSql += "       ENRICHED.INVESTORID AS CLIENTID,";
                    loSql += "       RTRIM (                                                                                                                                                                     ";
                    loSql += " (CASE WHEN MASPERSONALINFO.CUSTOMERFATHERNAME IS NULL THEN '' ELSE MASPERSONALINFO.CUSTOMERFATHERNAME || ' / ' END)                                                                                                         ";
                    loSql += " || (CASE WHEN MASPERSONALINFO.CUSTOMERMOTHERNAME IS NULL THEN '' ELSE MASPERSONALINFO.CUSTOMERMOTHERNAME || ' / ' END)                                                                                                       ";
                    loSql += " || (CASE WHEN MASPERSONALINFO.CUSTOMERSPOUSENAME IS NULL THEN '' ELSE MASPERSONALINFO.CUSTOMERSPOUSENAME || ' / ' END)                                                                                                       ";
                    loSql += " || (CASE WHEN MASPERSONALINFO.CUSTOMERCONTACTPERSON IS NULL THEN '' ELSE MASPERSONALINFO.CUSTOMERCONTACTPERSON || ' / ' END)                                                                                                   ";
                    loSql += " || (CASE WHEN REF_OMAS.CUSTOMERTITLE IS NULL THEN '' ELSE REF_OMAS.CUSTOMERTITLE || ' ' END) || MASTRADINGMASTER.SHORTNAME)               AS FULLNAME,                 ";
                    loSql += "       TO_CHAR (MASTRADINGMASTER.BIRTHINCORPDATE, 'dd/mm/yyyy') AS DOB, ";
                    loSql += "       CASE ";
                    loSql += "           WHEN MASTRADINGMASTER.PANGIRNUMBER IS NULL ";
                    loSql += "           THEN ";
                    loSql += "               NVL (MASTRADINGMASTER.GENNUMBER, 'PAN NOT AVLB') ";
                    loSql += "           ELSE ";
                    loSql += "               MASTRADINGMASTER.PANGIRNUMBER ";
                    loSql += "       END ";
                    loSql += "           AS PANGIR                               , ";
                    loSql += "       TO_CHAR (BILINVOICEMASMV.BILINVDATE, 'dd/mm/yyyy') AS FUNDSDATE , ";
                    loSql += "       BILINVOICEMASMV.PAYMENTAMOUNT AS AMOUNT ";
                    loSql += "  FROM (SELECT MASENRICHINFO.*, ROW_NUMBER () ";
                    loSql += "                      OVER (PARTITION BY MASENRICHINFO.INVESTORID ORDER BY MASENRICHINFO.SEBIREGDATE DESC) ";
                    loSql += "                      AS RECENTSERIALNO ";
                    loSql += "               FROM MASENRICHINFO ";
                    loSql += "              WHERE (    MASENRICHINFO.ENRICHINFOTYPE = '1' ";
                    loSql += "                     AND MASENRICHINFO.DEFAULTFLAG = '1' ";
                    loSql += "                     AND MASENRICHINFO.RISKSTATUS in ('HIGH RISK')";
                    loSql += "                     AND MASENRICHINFO.COMPANYCODE = 'E02023' ";
                    loSql += "                     )) ENRICHED ";
                    loSql += "       INNER JOIN MASTRADINGMASTER ON ENRICHED.COMPANYCODE=MASTRADINGMASTER.COMPANYCODE AND ";
                    loSql += "           ENRICHED.INVESTORID = MASTRADINGMASTER.INVESTORID AND ";
                    loSql += "           ENRICHED.FIRMNUMBER = MASTRADINGMASTER.FIRMNUMBER AND ";
                    loSql += "           ENRICHED.BRANCHCODE = MASTRADINGMASTER.BRANCHCODE AND ";
                    loSql += "           ENRICHED.SUBBROKERCODE = MASTRADINGMASTER.SUBBROKERCODE ";
                    loSql += "       INNER JOIN MASPERSONALINFO ON ENRICHED.INVESTORID = MASPERSONALINFO.INVESTORID";
                    loSql += "  LEFT OUTER JOIN REF_OMAS       ON MASPERSONALINFO.CUSTOMERCONSTITUTION = REF_OMAS.CUSTOMERCONSTITUTION";
                    loSql += "  INNER JOIN BILINVOICEMASMV ON MASTRADINGMASTER.INVESTORID = BILINVOICEMASMV.INVESTORID AND ";
                    loSql += "           MASTRADINGMASTER.COMPANYCODE = BILINVOICEMASMV.COMPANYCODE ";
                    loSql += " WHERE MASTRADINGMASTER.BIRTHINCORPDATE IS NOT NULL AND 	REGEXP_LIKE (MASTRADINGMASTER.investorid, '^[0-9]+$') and BILINVOICEMASMV.entryuser not like 'SYSTEM%' ";
                    loSql = loSql + " and mastradingmaster.firmnumber = " + BindValue(loParams, "pFirm", loLdcommon.gcFirmnumber) + lcDaterange;
                    loSql = loSql + " and BILINVOICEMASMV.trcode = :tcClientcode";
                    loSql = loSql + lcBranch + lcFilter + " and BILINVOICEMASMV.mdapprovalstatus <> 'X' ";
                    loSql = loSql + " ORDER BY ENRICHED.investorid ";

                }
                OracleCommand loCommand = new OracleCommand(loSql, loLdcommon.gcConn);
                // Name binding lets parameters match their placeholders by name. This matters
                // because the list order here differs from the placeholder order in the text, and
                // the client code is appended last.
                loCommand.BindByName = true;
                foreach (OracleParameter loParam in loParams)
                    loCommand.Parameters.Add(loParam);
                // Added only when the client code is non-empty, which is exactly when the SQL
                // contains :tcClientcode. It is bound as Char, unlike the Varchar2 values from
                // BindValue.
                if (!String.IsNullOrEmpty(tcClientcode))
                    loCommand.Parameters.Add("tcClientcode", OracleDbType.Char).Value = tcClientcode;
                // The adapter is stored on the shared object, so the finally block can dispose and
                // clear it on every path.
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
                loLdcommon.moDataadapter.Fill(dataTable);
                loCommand.Dispose();
                // Zero rows is reported as null together with a message. Callers must read
                // gcErrormessage to tell an empty result from a failure.
                if (dataTable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Records found..";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    dataTable?.Dispose();
                    dataTable = null;
                    return null;
                }
                loLdcommon.gcErrormessage = "Load Completed..Row affected By..." + dataTable.Rows.Count.ToString();
                #endregion
                #endregion
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                loSql = null;
                return dataTable;
            }
            #region [Fine Tune Error]
            catch (System.Exception e)
            {
                int errLine = 0;
                // This takes the number after the first ":line" in the stack trace. It stays 0 when
                // the trace has no "line" or the word starts the trace.
                if (System.Text.RegularExpressions.Regex.IsMatch(e.StackTrace, "line"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(e.StackTrace, "line").Index > 0)
                    {
                        errLine = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(e.StackTrace.Substring(e.StackTrace.IndexOf(":line", 0) + 6)));
                    }
                }
                // GetCurrentMethod reports this method's own name, so the message names
                // SebiClientqtrReport.
                loLdcommon.gcErrormessage = "ERROR ENTRY : " + e.Message + System.Environment.NewLine + "ERROR METHOD : " + System.Reflection.MethodBase.GetCurrentMethod().Name + " @ line " + errLine.ToString();
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                // Logs the stack trace, the composed message, the firm number, and the SQL text
                // built so far. That text is empty when the failure came before query assembly.
                loLdcommon.WriteToErrorLog("ERROR METHOD : mfapireport", e.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", loSql);
                return null;
            }
            #endregion
            finally
            {
                // Runs after every return, including the early ones. The caller's connection is
                // consumed here and left null, so it must be replaced before the next call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }

    }
}
