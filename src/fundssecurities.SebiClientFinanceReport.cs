/*
 * Builds and runs a grouped Oracle report of client trade rows for one firm over an inclusive date
 * range, optionally narrowed to one client and one batch, and returns it as a DataTable. The
 * caller passes an already open connection inside loLdcommon, and the method reads that object's
 * branch, sub-branch and filter settings to build a bound branch condition. That condition is
 * appended to one of two nearly identical SELECT statements, chosen by whether a client code was
 * given. After the fill, some amount columns may be rewritten through SubstituteLetters. Status
 * and errors come back through gcErrormessage, failures return null, and the adapter and
 * connection are disposed and cleared on every exit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Reflection;
using Ldcommon;
using Oracle.ManagedDataAccess.Client;
using Business;


namespace fundssecuritiesflush
{
    public partial class fundssecurities : BllDisposable
        {
            /// <summary>
            /// A tnBatchnumber of -1 means no batch filter, and a null or empty tcClientcode means
            /// all clients. Both dates are used at day precision only. The return value is null on
            /// a closed connection, a 32-bit process on a 64-bit OS, or any exception; otherwise it
            /// is the filled table.
            /// </summary>
            public DataTable SebiClientFinanceReport(Ldcommon.ldclasslibrary loLdcommon, DateTime tdStartTransactiondate, int tnBatchnumber, string tcClientcode, DateTime tdEndTransactiondate)
            {
                // Declared outside the try so the catch block can pass the query text built so far
                // to the error log; it is still empty if the failure happens before the query is
                // built.
                string lcSqlSelect = string.Empty;
                try
                {


                    // The method never opens the connection itself, so the caller must open it
                    // first. The finally block still disposes it after this early return.
                    if (loLdcommon.gcConn.State != ConnectionState.Open)
                    {
                        loLdcommon.gcErrormessage = "Connection Problem";
                        return null;
                    }
                    // A 32-bit process on a 64-bit OS is turned away here. Returning from inside
                    // the try still runs the finally block, so the connection is disposed and set
                    // to null on this path as well.
                    if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "This Application only runs on x64 systems";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }

                    // These two fragments stay empty unless the branch rule below applies, and in
                    // that case the WHERE clause gets no branch restriction. Each fragment carries
                    // its own leading AND, so it can be joined on directly.
                    string lcSubbranchcode = string.Empty;
                    string lcFilterParams = string.Empty;
                    List<OracleParameter> loParameters = new List<OracleParameter>();

                    // Only branch ids whose first character is "5", other than "57777", get a
                    // branch restriction. An empty gcBranchid makes Substring throw, and the catch
                    // block then returns null.
                    if (loLdcommon.gcBranchid.Substring(0, 1) == "5" && (loLdcommon.gcBranchid) != "57777")
                    {
                        if (loLdcommon.gnSubho == 1)
                        {
                            // Lists of up to 75 entries, or any list when gnIndividuallogin is 1,
                            // are bound one placeholder per entry. Longer lists take the else
                            // branch, which binds only the firm number and user id.
                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                            {
                                lcSubbranchcode = "AND RCBILL.BRANCH_CD IN (";
                                // Worked example: for {"A","B"} the loop builds "IN (:SUBBRANCH0,
                                // :SUBBRANCH1," and the trim after the loop gives "IN
                                // (:SUBBRANCH0, :SUBBRANCH1) ". For {"A","B",""} the break leaves
                                // "IN (:SUBBRANCH0, :SUBBRANCH1,''", which the trim does not
                                // change before ") " is added.
                                for (int i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                                {
                                    lcSubbranchcode = lcSubbranchcode + ":SUBBRANCH" + i.ToString() + ",";
                                    loParameters.Add(new OracleParameter("SUBBRANCH" + i.ToString(), loLdcommon.gaSubbranchho[i]));
                                    // The list stops at the first blank entry, and entries after
                                    // it are not bound. An empty literal ends the list in that
                                    // case, and the parenthesis after the loop closes it.
                                    if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty) { lcSubbranchcode = lcSubbranchcode + " "; }
                                        else { lcSubbranchcode = lcSubbranchcode + "''"; break; }
                                    }
                                }
                                // TrimEnd removes the trailing comma and space that the last bound
                                // entry leaves behind. It does not touch the quoted empty literal,
                                // because that ends with a quote.
                                lcSubbranchcode = lcSubbranchcode.TrimEnd(',', ' ') + ") ";

                                // Any one of these filter flags adds a second IN list built from
                                // gaSubbranchcode. The two lists are joined with AND, so a row's
                                // BRANCH_CD must appear in both.
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                                {
                                    int lnCode = 0;
                                    lcFilterParams = lcFilterParams + "AND RCBILL.BRANCH_CD IN (";

                                    for (lnCode = 0; lnCode <= loLdcommon.gaSubbranchcode.Length - 1; lnCode++)
                                    {
                                        // Every branch of this chain appends the same placeholder
                                        // text. The flags only decide whether the block runs at
                                        // all, not what it produces.
                                        if (loLdcommon.gnFamilyfilter == 1) { lcFilterParams = lcFilterParams + ":FILTER" + lnCode.ToString() + ","; }
                                        else if (loLdcommon.gnSubFamilyfilter == 1) { lcFilterParams = lcFilterParams + ":FILTER" + lnCode.ToString() + ","; }
                                        else if (loLdcommon.gnDealerfilter == 1) { lcFilterParams = lcFilterParams + ":FILTER" + lnCode.ToString() + ","; }
                                        else if (loLdcommon.gnCurDealerfilter == 1) { lcFilterParams = lcFilterParams + ":FILTER" + lnCode.ToString() + ","; }
                                        else if (loLdcommon.gnTeamleaderfilter == 1) { lcFilterParams = lcFilterParams + ":FILTER" + lnCode.ToString() + ","; }
                                        else if (loLdcommon.gnIntroducerfilter == 1) { lcFilterParams = lcFilterParams + ":FILTER" + lnCode.ToString() + ","; }
                                        else { lcFilterParams = lcFilterParams + ":FILTER" + lnCode.ToString() + ","; }
                                        loParameters.Add(new OracleParameter("FILTER" + lnCode.ToString(), loLdcommon.gaSubbranchcode[lnCode]));


                                        // This uses the same stop-at-first-blank rule as the
                                        // sub-branch list, checking the next gaSubbranchcode entry
                                        // for a blank.
                                        if (lnCode + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[lnCode + 1].Trim() != string.Empty) { lcFilterParams = lcFilterParams + " "; }
                                            else { lcFilterParams = lcFilterParams + "''"; break; }
                                        }
                                    }
                                    lcFilterParams = lcFilterParams.TrimEnd(',', ' ') + ") ";
                                }
                            }
                            else
                            {
                                // In this branch only the firm number and user id are bound, as
                                // ENTITYFIRM and ENTITYUSER. The branch test itself is the text
                                // ending in "IN (SELECT * FROM TABLE (TMP))", with no per-branch
                                // placeholders.
                                lcSubbranchcode = "Entityloginmapping";
                                lcSubbranchcode = lcSubbranchcode + "@dbuser1.ENTITY_ENTRY E WHERE E.ENTITY_CD=:ENTITYFIRM AND E.USER_ID=:ENTITYUSER)";
                                loParameters.Add(new OracleParameter("ENTITYFIRM", (object)loLdcommon.gcFirmnumber ?? DBNull.Value));
                                loParameters.Add(new OracleParameter("ENTITYUSER", (object)loLdcommon.gcUserid ?? DBNull.Value));
                                lcSubbranchcode = lcSubbranchcode + "AND RCBILL.BRANCH_CD IN (SELECT * FROM TABLE (TMP))";
                            }
                        }
                        else
                        {
                            // When gnSubho is not 1, the report is limited to the single branch in
                            // gcBranchcode. A null code is bound as DBNull, and BRANCH_CD = NULL
                            // matches no rows.
                            lcSubbranchcode = "AND RCBILL.BRANCH_CD =:BRANCHCODE";
                            loParameters.Add(new OracleParameter("BRANCHCODE", (object)loLdcommon.gcBranchcode ?? DBNull.Value));
                        }
                    }

                    DataTable loResult = new DataTable();
                    string lcTransdaterange = "";
                    // Each date is formatted as dd/MM/yyyy and read back by TO_DATE with the
                    // matching mask, so any time of day in the arguments is dropped. Both ends of
                    // the range are inclusive.
                    lcTransdaterange = "AND RCDETL.TRANS_DT >= TO_DATE('" + tdStartTransactiondate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY') ";
                    lcTransdaterange = lcTransdaterange + "AND RCDETL.TRANS_DT <= TO_DATE('" + tdEndTransactiondate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY') ";
                    // The two query variants differ in four ways. The client variant adds
                    // MAIN_CLIENT_CD = :CLIENTCODE, selects and groups QTY per row instead of
                    // summing it, leaves RCBILL.SETT_NO out of the GROUP BY, and has no ORDER BY.
                    // A whitespace-only client code still takes the client branch.
                    if (string.IsNullOrEmpty(tcClientcode))
                    {
                        // SETT_TYPE is replaced by SETT_CODE when the settlement type is 'L' or
                        // 'C'; any other type passes through unchanged.
                        lcSqlSelect = "SELECT RCBILL.SETT_CODE,DECODE(RCBILL.SETT_TYPE,'L',RCBILL.SETT_CODE,'C',RCBILL.SETT_CODE,RCBILL.SETT_TYPE) SETT_TYPE,RCMST.PARTY_CODE,"; // key columns
                        lcSqlSelect = lcSqlSelect + "RCDETL.SCRIP_CD,RCDETL.SERIES,RCDETL.ISIN,RCMST.SHORT_NAME PARTY_NAME,RCCTA.CERTNO,RCCTA.DISTINCTIVE_FROM_NO,RCCTA.DISTINCTIVE_TO_NO,"; // main table columns
                        lcSqlSelect = lcSqlSelect + "DECODE(RCDETL.TRANS_CAT,'F-I','FUT-IDX','S-I','OPT-IDX',RCDETL.TRANS_CAT) SEC_TYPE,"; // main table columns
                        lcSqlSelect = lcSqlSelect + "DECODE(RCDETL.TRANS_CAT,'S-I','CE','F-I','XX',RCCONT.OPTION_TYPE) OPTION_TYPE,"; // left joined table columns
                        // Strike prices for 'S-I' rows are divided by 100, so a stored 1500000 is
                        // reported as 15000. For 'F-I' rows the strike price is 0, and every other
                        // category uses the contract value as stored.
                        lcSqlSelect = lcSqlSelect + "DECODE(RCDETL.TRANS_CAT,'S-I',RCCONT.STRIKE_PRICE/100,'F-I',0,RCCONT.STRIKE_PRICE) STRIKE_PRICE,RCCONT.EXPIRYDATE EXPIRYDAT,RCCONT.EXPIRYDATE,"; // left joined table columns
                        // TRSNO values of 'BF', or values starting with '8', make the row 'BF'.
                        // Otherwise the window sums those rows' quantities for the same scrip,
                        // series and party: a total of 0 gives 'CF', and anything else gives 'CL'.
                        lcSqlSelect = lcSqlSelect + "(CASE WHEN RCDETL.TRSNO = 'BF' OR SUBSTR(RCDETL.TRSNO,1,1) = '8' THEN 'BF'"; //derieved fields
                        lcSqlSelect = lcSqlSelect + "  WHEN SUM(case when RCDETL.TRSNO = 'BF' OR SUBSTR(RCDETL.TRSNO,1,1) = '8' then RCDETL.QTY"; //derieved fields
                        // The window is ordered by the same columns it is partitioned on, so every
                        // row in a partition is a peer of every other. The RANGE frame up to
                        // CURRENT ROW therefore covers the whole partition, not a running prefix.
                        // Example: one 'BF' row with quantity 100 makes every other row for that
                        // scrip, series and party 'CL'.
                        lcSqlSelect = lcSqlSelect + "  ELSE 0 END) OVER (PARTITION BY RCDETL.SCRIP_CD, RCDETL.SERIES, RCMST.PARTY_CODE ORDER BY RCDETL.SCRIP_CD,RCDETL.SERIES, RCMST.PARTY_CODE"; //derieved fields
                        lcSqlSelect = lcSqlSelect + "        RANGE BETWEEN UNBOUNDED PRECEDING AND CURRENT ROW) = 0 THEN 'CF'"; //derieved fields
                        lcSqlSelect = lcSqlSelect + " ELSE 'CL' END) AS TRADE_TYPE,"; //derieved fields
                        lcSqlSelect = lcSqlSelect + "TO_CHAR(RCDETL.TRANS_DT, 'dd/mm/yyyy') AS TRANSACTION_DATE,"; // main table columns

                        lcSqlSelect = lcSqlSelect + "sum(abs(RCCONT.Brokerage)) as BROKERAGE_VALUE,";
                        lcSqlSelect = lcSqlSelect + "SUM(RCCONT.TURNOVER_TAX) TURNOVER_TAX,SUM(RCCONT.STAMP_DUTY) SEBI_TURNOVER_FEES,SUM(RCCONT.TRANS_CHRG) TRANSACTION_CHARGES,";	// contract columns
                        // Unlike the SUM columns around it, Total_Charges adds up one contract
                        // row's values. This is allowed because each column it uses is in the
                        // GROUP BY. If any of those columns is NULL, for example when the RCONT
                        // join finds no match, the whole total is NULL.
                        lcSqlSelect = lcSqlSelect + "SUM(RCCONT.IPFTAX) IPFTAX,((abs(RCCONT.Brokerage)) + RCCONT.TURNOVER_TAX + RCCONT.STAMP_DUTY + RCCONT.TRANS_CHRG + RCCONT.IPFTAX + RCCONT.Brokerage_gst) As Total_Charges,";
                        lcSqlSelect = lcSqlSelect + "SUM(abs(RCCONT.Brokerage_gst)) as Brokerage_gst,SUM(RCCONT.Exchange_gst) as Exchange_gst,SUM(RCCONT.Exchange_Charges) as Exchange_Charges,SUM(RCCONT.Net_Amount) as Net_Charges,";
                        // SQUARED is selected as the constant 'N', and the loop after the fill
                        // tests this column.
                        lcSqlSelect = lcSqlSelect + "RCCONT.VAL_PERC val_perc,sum(RCDETL.rate)rate_val,sum(RCDETL.QTY)quantity,'N' SQUARED,sum(RCDETL.amount)as Net_Amt,";
                        lcSqlSelect = lcSqlSelect + "s.SCHEMECODE,"; // scheme code selected from table tmp_untaggedscheme          
                        lcSqlSelect = lcSqlSelect + "''CLIENT_BRANCH,''CLI_CONTRACT_NOT,";
                        // Each OTHER_ column falls back to the RCBILL value when the OTHER join
                        // found no row. The test is on PARENT_CODE, so a matched OTHER row with a
                        // null PARENT_CODE also falls back.
                        lcSqlSelect = lcSqlSelect + "(CASE WHEN OTHER.PARENT_CODE IS NULL THEN rcbill.BRANCH_CD ELSE other.BRANCH_CD END) as OTHER_BRANCH,";

                        lcSqlSelect = lcSqlSelect + "(CASE WHEN OTHER.PARENT_CODE IS NULL THEN rcbill.PARENT_CODE ELSE other.parent_code END) as OTHER_FAMILY,";
                        lcSqlSelect = lcSqlSelect + "(CASE WHEN OTHER.PARENT_CODE IS NULL THEN rcbill.SUB_BROKER ELSE other.sub_broker END) as OTHER_SUBFAMILY,";
                        lcSqlSelect = lcSqlSelect + "(CASE WHEN OTHER.PARENT_CODE IS NULL THEN rcbill.TRADER ELSE other.TRADER END) as OTHER_DEALER,";
                        // These are fixed placeholder values. They give every row the same set of
                        // columns regardless of the data found.
                        lcSqlSelect = lcSqlSelect + "'NA'TAXSTATUS,'NA'BIRNO,'OT'CTCLMAP,''POASTATUS,'NA'KYCSTATUS,'N'MFOVERRIDE,0 as Other_AWAL,";
                        // The settlement name comes from a scalar subquery on INV.SETT_MST. It
                        // uses OTHER's settlement type when an OTHER row matched, and RCBILL's
                        // type otherwise.
                        lcSqlSelect = lcSqlSelect + "(CASE WHEN OTHER.PARENT_CODE IS NULL THEN (SELECT NAME FROM INV.SETT_MST WHERE SETT_TYPE=RCBILL.SETT_TYPE) ELSE  ( SELECT NAME FROM INV.SETT_MST WHERE SETT_TYPE=other.SETT_TYPE) END) AS OTHER_SUBBROKER ";

                        #region ------ FROM & JOINS---
                        lcSqlSelect = lcSqlSelect + " FROM RDETL RCDETL";

                        // The inner join drops detail rows that have no matching bill for the same
                        // party, settlement type and number, and authoriser. It also requires
                        // CONTRACTTYPE to be 1.
                        lcSqlSelect = lcSqlSelect + " INNER JOIN RCBILL RCBILL";
                        lcSqlSelect = lcSqlSelect + " ON RCDETL.MAIN_CLIENT_CD =RCBILL.PARTY_CODE";
                        lcSqlSelect = lcSqlSelect + " AND RCDETL.SETT_TYPE = RCBILL.SETT_TYPE";
                        lcSqlSelect = lcSqlSelect + " AND RCDETL.SETT_NO = RCBILL.SETT_NO";
                        lcSqlSelect = lcSqlSelect + " AND RCDETL.MAIN_AUTHORISE = RCBILL.AUTHORISE_BY AND 1 = RCBILL.CONTRACTTYPE";

                        lcSqlSelect = lcSqlSelect + " LEFT OUTER JOIN RMST RCMST";
                        lcSqlSelect = lcSqlSelect + " ON RCDETL.MAIN_CLIENT_CD = RCMST.PARTY_CODE";

                        // The contract and certificate tables are left joined, so their columns
                        // come back NULL for detail rows without a match. The detail rows
                        // themselves are kept.
                        lcSqlSelect = lcSqlSelect + " LEFT OUTER JOIN RCONT RCCONT";
                        lcSqlSelect = lcSqlSelect + " ON RCBILL.FIRM_NO = RCCONT.FIRM_NO";
                        lcSqlSelect = lcSqlSelect + " AND RCBILL.FIRM_CD = RCCONT.FIRM_CD";
                        lcSqlSelect = lcSqlSelect + " AND RCBILL.CONNO = RCCONT.CONNO AND RCBILL.SETT_NO = RCCONT.SETT_NO AND RCBILL.SETT_TYPE = RCCONT.SETT_TYPE";
                        lcSqlSelect = lcSqlSelect + " AND RCBILL.PARTY_CODE = RCCONT.PARTY_CODE";

                        lcSqlSelect = lcSqlSelect + " LEFT OUTER JOIN RCTA RCCTA";
                        lcSqlSelect = lcSqlSelect + " ON RCDETL.FIRM_NO = RCCTA.FIRM_NO  AND RCDETL.SETT_NO = RCCTA.SETT_NO AND RCDETL.SETT_TYPE = RCCTA.SETT_TYPE";
                        lcSqlSelect = lcSqlSelect + " AND RCDETL.MAIN_TAGGING_NO = RCCTA.TAGGING_NO AND RCDETL.TRANS_NO = RCCTA.TRANS_NO AND RCDETL.STT = RCCTA.STT AND RCDETL.MAIN_AUTHORISE = RCCTA.AUTHORISE_BY";
                        lcSqlSelect = lcSqlSelect + " AND RCDETL.BILL_NO = RCCTA.BILL_NO";
                        lcSqlSelect = lcSqlSelect + " AND RCDETL.SERIES = RCCTA.SERIES";

                        lcSqlSelect = lcSqlSelect + " LEFT OUTER JOIN";
                        // SCHEMECODE is NULL when no untagged-scheme row matches the party's
                        // scheme code. Several matching rows repeat the detail rows before
                        // grouping.
                        lcSqlSelect = lcSqlSelect + "(SELECT sm.scheme_cd,sm.schemecode,sm.party_code FROM dbuser1.tmp_UntaggedScheme sm)s";
                        lcSqlSelect = lcSqlSelect + " ON RCMST.scheme_cd=S.SCHEME_CD AND RCMST.PARTY_CODE=S.PARTY_CODE";
                        // The OTHER row is picked by settlement type: 'C' when the detail's
                        // settlement type is longer than one character, and 'N' otherwise.
                        lcSqlSelect = lcSqlSelect + " LEFT OUTER JOIN (SELECT rcdeal.party_code,rklp.branch_cd,rklp.parent_code,rklp.sub_broker,rklp.trader,rcdeal.sett_type FROM inv.rds_klientplus rklp JOIN inv.rclient_dealer rcdeal";
                        lcSqlSelect = lcSqlSelect + " ON rcdeal.party_code=rklp.party_code WHERE 1 = 1 )OTHER";
                        lcSqlSelect = lcSqlSelect + " ON rcmst.party_code = other.party_code AND other.sett_type = (CASE WHEN length(rcdetl.sett_type) > 1 THEN 'C' ELSE 'N' END)";

                        // The branch and filter fragments built above are appended here with their
                        // own AND prefixes. Their placeholders are already in loParameters.
                        lcSqlSelect = lcSqlSelect + " WHERE RCBILL.CONTRACTTYPE = 1 " + lcSubbranchcode + lcFilterParams;
                        lcSqlSelect = lcSqlSelect + " AND RCDETL.TRANS_CAT IN ('N-C', 'N-D', 'N-E', 'A5', 'A6', 'AD', 'AF', 'AG', 'AH', 'AI', 'AJ', 'B5', 'B6', 'BD', 'BF', 'BG', 'BH', 'BI', 'BJ', 'DA', 'EA', 'HA', 'OP', 'ON', 'OC', 'OA', 'OB', 'OF')";
                        // Rows with a NULL NETTRAN_MTM_FALG are also excluded, because <> against
                        // NULL is never true in SQL.
                        lcSqlSelect = lcSqlSelect + " AND RCBILL.NETTRAN_MTM_FALG <> 'S'";
                        lcSqlSelect = lcSqlSelect + " AND (RCDETL.SCRIP_CD, RCDETL.SERIES) NOT IN (SELECT SYMBOL, SERIES FROM SECURITIES)"; // Requirement from brokers to block security from the SEBI LRCA reports

                        // The firm number is bound as DBNull when null, and FIRM_NO = NULL matches
                        // nothing, so the report comes back empty.
                        lcSqlSelect = lcSqlSelect + " AND RCBILL.FIRM_NO = :FIRMNO " + lcTransdaterange;
                        loParameters.Add(new OracleParameter("FIRMNO", (object)loLdcommon.gcFirmnumber ?? DBNull.Value));
                        // The batch number goes into the SQL as literal text rather than as a
                        // bound parameter. Any value other than -1 narrows the report to that
                        // batch.
                        if (tnBatchnumber != -1)
                        {
                            lcSqlSelect = lcSqlSelect + " AND RCBILL.BATCH_NO = " + tnBatchnumber.ToString() + " ";
                        }
                        // TRSNO is part of the group key, so rows with different TRSNO values stay
                        // in separate groups. That keeps TRSNO available to the TRADE_TYPE CASE.
                        // RCBILL.SETT_TYPE and SETT_NO are grouped so the ORDER BY below can use
                        // them.
                        lcSqlSelect = lcSqlSelect + " GROUP BY RCBILL.SETT_CODE,DECODE(RCBILL.SETT_TYPE,'L',RCBILL.SETT_CODE,'C',RCBILL.SETT_CODE,RCBILL.SETT_TYPE),RCMST.PARTY_CODE,";
                        lcSqlSelect = lcSqlSelect + "RCDETL.SCRIP_CD,RCDETL.SERIES,RCDETL.ISIN,RCMST.SHORT_NAME,RCCTA.CERTNO,RCCTA.DISTINCTIVE_FROM_NO,RCCTA.DISTINCTIVE_TO_NO,DECODE(RCDETL.TRANS_CAT,'F-I','FUT-IDX','S-I','OPT-IDX',RCDETL.TRANS_CAT),";
                        lcSqlSelect = lcSqlSelect + "DECODE(TRANS_CAT,'S-I','CE','F-I','XX',RCCONT.OPTION_TYPE),DECODE(RCDETL.TRANS_CAT,'S-I',RCCONT.STRIKE_PRICE/100,'F-I',0,RCCONT.STRIKE_PRICE),RCCONT.EXPIRYDATE,RCCONT.EXPIRYDATE,RCCONT.VAL_PERC,RCDETL.TRSNO,";
                        lcSqlSelect = lcSqlSelect + "RCCONT.Brokerage,RCCONT.TURNOVER_TAX,RCCONT.STAMP_DUTY,RCCONT.TRANS_CHRG,RCCONT.IPFTAX,RCCONT.Total_Charges,";
                        lcSqlSelect = lcSqlSelect + "TO_CHAR(RCDETL.TRANS_DT, 'dd/mm/yyyy'),RCCONT.Brokerage_gst,RCCONT.Exchange_gst,RCCONT.Exchange_Charges,RCCONT.Net_Amount,";
                        lcSqlSelect = lcSqlSelect + "rcbill.BRANCH_CD,other.BRANCH_CD,rcbill.PARENT_CODE,other.parent_code,rcbill.SUB_BROKER,other.sub_broker,rcbill.TRADER,other.trader,s.SCHEMECODE,";
                        lcSqlSelect = lcSqlSelect + "other.SETT_TYPE,OTHER.PARENT_CODE,RCBILL.SETT_TYPE,RCBILL.SETT_NO";
                        // The rows come back ordered by party, settlement type and number, then
                        // scrip and series. The client variant has no ORDER BY, so its row order
                        // is not fixed.
                        lcSqlSelect = lcSqlSelect + " ORDER BY RCMST.PARTY_CODE,RCBILL.SETT_TYPE,RCBILL.SETT_NO,RCDETL.SCRIP_CD,RCDETL.SERIES";
                        #endregion ------ FROM & JOINS---

                    }
                    else
                    {
                        // This variant builds the same columns as the all-clients query. The
                        // differences are that QUANTITY is the raw RCDETL.QTY instead of a sum,
                        // and Total_Charges lists its terms in a different order but gives the
                        // same value.
                        lcSqlSelect = "SELECT RCBILL.SETT_CODE,DECODE(RCBILL.SETT_TYPE,'L',RCBILL.SETT_CODE,'C',RCBILL.SETT_CODE,RCBILL.SETT_TYPE) SETT_TYPE,RCMST.PARTY_CODE,"; // key columns
                        lcSqlSelect = lcSqlSelect + "RCDETL.SCRIP_CD,RCDETL.SERIES,RCDETL.ISIN,RCMST.SHORT_NAME PARTY_NAME,RCCTA.CERTNO,RCCTA.DISTINCTIVE_FROM_NO,RCCTA.DISTINCTIVE_TO_NO,"; // main table columns
                        lcSqlSelect = lcSqlSelect + "DECODE(RCDETL.TRANS_CAT,'F-I','FUT-IDX','S-I','OPT-IDX',RCDETL.TRANS_CAT) SEC_TYPE,"; // main table columns
                        lcSqlSelect = lcSqlSelect + "DECODE(RCDETL.TRANS_CAT,'S-I','CE','F-I','XX',RCCONT.OPTION_TYPE) OPTION_TYPE,"; // left joined table columns
                        lcSqlSelect = lcSqlSelect + "DECODE(RCDETL.TRANS_CAT,'S-I',RCCONT.STRIKE_PRICE/100,'F-I',0,RCCONT.STRIKE_PRICE) STRIKE_PRICE,RCCONT.EXPIRYDATE EXPIRYDAT,RCCONT.EXPIRYDATE,"; // left joined table columns
                        lcSqlSelect = lcSqlSelect + "(CASE WHEN RCDETL.TRSNO = 'BF' OR SUBSTR(RCDETL.TRSNO,1,1) = '8' THEN 'BF'"; //derieved fields
                        lcSqlSelect = lcSqlSelect + "  WHEN SUM(case when RCDETL.TRSNO = 'BF' OR SUBSTR(RCDETL.TRSNO,1,1) = '8' then RCDETL.QTY"; //derieved fields
                        lcSqlSelect = lcSqlSelect + "  ELSE 0 END) OVER (PARTITION BY RCDETL.SCRIP_CD, RCDETL.SERIES, RCMST.PARTY_CODE ORDER BY RCDETL.SCRIP_CD,RCDETL.SERIES, RCMST.PARTY_CODE"; //derieved fields
                        lcSqlSelect = lcSqlSelect + "        RANGE BETWEEN UNBOUNDED PRECEDING AND CURRENT ROW) = 0 THEN 'CF'"; //derieved fields
                        lcSqlSelect = lcSqlSelect + " ELSE 'CL' END) AS TRADE_TYPE,"; //derieved fields
                        lcSqlSelect = lcSqlSelect + "TO_CHAR(RCDETL.TRANS_DT, 'dd/mm/yyyy') AS TRANSACTION_DATE,"; // main table columns
                        lcSqlSelect = lcSqlSelect + "sum(abs(RCCONT.Brokerage)) as BROKERAGE_VALUE,";
                        lcSqlSelect = lcSqlSelect + "SUM(RCCONT.TURNOVER_TAX) TURNOVER_TAX,SUM(RCCONT.STAMP_DUTY) SEBI_TURNOVER_FEES,SUM(RCCONT.TRANS_CHRG) TRANSACTION_CHARGES,";	// contract columns
                        lcSqlSelect = lcSqlSelect + "SUM(RCCONT.IPFTAX) IPFTAX,((RCCONT.Brokerage_gst+RCCONT.TURNOVER_TAX+RCCONT.STAMP_DUTY+RCCONT.TRANS_CHRG+RCCONT.IPFTAX+abs(RCCONT.Brokerage))) As Total_Charges,";
                        lcSqlSelect = lcSqlSelect + "SUM(abs(RCCONT.Brokerage_gst)) as Brokerage_gst,SUM(RCCONT.Exchange_gst) as Exchange_gst,SUM(RCCONT.Exchange_Charges) as Exchange_Charges,SUM(RCCONT.Net_Amount) as Net_Charges,";
                        // QTY is not aggregated here, so rows that differ only in quantity come
                        // back as separate lines. That is why RCDETL.QTY is added to the GROUP BY
                        // below.
                        lcSqlSelect = lcSqlSelect + "RCCONT.VAL_PERC val_perc,sum(RCDETL.rate)rate_val,RCDETL.QTY QUANTITY,'N' SQUARED,sum(RCDETL.amount)as Net_Amt,";
                        lcSqlSelect = lcSqlSelect + "s.SCHEMECODE,"; // scheme code selected from table tmp_untaggedscheme
                        lcSqlSelect = lcSqlSelect + "''CLIENT_BRANCH,''CLI_CONTRACT_NOT,";
                        lcSqlSelect = lcSqlSelect + "(CASE WHEN OTHER.PARENT_CODE IS NULL THEN rcbill.BRANCH_CD ELSE other.BRANCH_CD END) as OTHER_BRANCH,";
                        lcSqlSelect = lcSqlSelect + "(CASE WHEN OTHER.PARENT_CODE IS NULL THEN rcbill.PARENT_CODE ELSE other.parent_code END) as OTHER_FAMILY,";
                        lcSqlSelect = lcSqlSelect + "(CASE WHEN OTHER.PARENT_CODE IS NULL THEN rcbill.SUB_BROKER ELSE other.sub_broker END) as OTHER_SUBFAMILY,";
                        lcSqlSelect = lcSqlSelect + "(CASE WHEN OTHER.PARENT_CODE IS NULL THEN rcbill.TRADER ELSE other.TRADER END) as OTHER_DEALER,";
                        lcSqlSelect = lcSqlSelect + "'NA'TAXSTATUS,'NA'BIRNO,'OT'CTCLMAP,''POASTATUS,'NA'KYCSTATUS,'N'MFOVERRIDE,0 as Other_AWAL,";
                        lcSqlSelect = lcSqlSelect + "(CASE WHEN OTHER.PARENT_CODE IS NULL THEN (SELECT NAME FROM INV.SETT_MST WHERE SETT_TYPE=RCBILL.SETT_TYPE) ELSE  ( SELECT NAME FROM INV.SETT_MST WHERE SETT_TYPE=other.SETT_TYPE) END) AS OTHER_SUBBROKER ";

                        #region ------ FROM & JOINS---

                        lcSqlSelect = lcSqlSelect + " FROM RDETL RCDETL";

                        lcSqlSelect = lcSqlSelect + " INNER JOIN RCBILL RCBILL";
                        lcSqlSelect = lcSqlSelect + " ON RCDETL.MAIN_CLIENT_CD =RCBILL.PARTY_CODE";
                        lcSqlSelect = lcSqlSelect + " AND RCDETL.SETT_TYPE = RCBILL.SETT_TYPE";
                        lcSqlSelect = lcSqlSelect + " AND RCDETL.SETT_NO = RCBILL.SETT_NO";
                        lcSqlSelect = lcSqlSelect + " AND RCDETL.MAIN_AUTHORISE = RCBILL.AUTHORISE_BY AND 1 = RCBILL.CONTRACTTYPE";

                        lcSqlSelect = lcSqlSelect + " LEFT OUTER JOIN RMST RCMST";
                        lcSqlSelect = lcSqlSelect + " ON RCDETL.MAIN_CLIENT_CD = RCMST.PARTY_CODE";

                        lcSqlSelect = lcSqlSelect + " LEFT OUTER JOIN RCONT RCCONT";
                        lcSqlSelect = lcSqlSelect + " ON RCBILL.FIRM_NO = RCCONT.FIRM_NO";
                        lcSqlSelect = lcSqlSelect + " AND RCBILL.FIRM_CD = RCCONT.FIRM_CD";
                        lcSqlSelect = lcSqlSelect + " AND RCBILL.CONNO = RCCONT.CONNO AND RCBILL.SETT_NO = RCCONT.SETT_NO AND RCBILL.SETT_TYPE = RCCONT.SETT_TYPE";
                        lcSqlSelect = lcSqlSelect + " AND RCBILL.PARTY_CODE = RCCONT.PARTY_CODE";

                        lcSqlSelect = lcSqlSelect + " LEFT OUTER JOIN RCTA RCCTA";
                        lcSqlSelect = lcSqlSelect + " ON RCDETL.FIRM_NO = RCCTA.FIRM_NO  AND RCDETL.SETT_NO = RCCTA.SETT_NO AND RCDETL.SETT_TYPE = RCCTA.SETT_TYPE";
                        lcSqlSelect = lcSqlSelect + " AND RCDETL.MAIN_TAGGING_NO = RCCTA.TAGGING_NO AND RCDETL.TRANS_NO = RCCTA.TRANS_NO AND RCDETL.STT = RCCTA.STT AND RCDETL.MAIN_AUTHORISE = RCCTA.AUTHORISE_BY";
                        lcSqlSelect = lcSqlSelect + " AND RCDETL.BILL_NO = RCCTA.BILL_NO";
                        lcSqlSelect = lcSqlSelect + " AND RCDETL.SERIES = RCCTA.SERIES";

                        lcSqlSelect = lcSqlSelect + " LEFT OUTER JOIN";
                        lcSqlSelect = lcSqlSelect + "(SELECT sm.scheme_cd,sm.schemecode,sm.party_code FROM dbuser1.tmp_UntaggedScheme sm)s";
                        lcSqlSelect = lcSqlSelect + " ON RCMST.scheme_cd=S.SCHEME_CD AND RCMST.PARTY_CODE=S.PARTY_CODE";
                        lcSqlSelect = lcSqlSelect + " LEFT OUTER JOIN (SELECT rcdeal.party_code,rklp.branch_cd,rklp.parent_code,rklp.sub_broker,rklp.trader,rcdeal.sett_type FROM inv.rds_klientplus rklp JOIN inv.rclient_dealer rcdeal";
                        lcSqlSelect = lcSqlSelect + " ON rcdeal.party_code=rklp.party_code WHERE 1 = 1 ) OTHER";
                        lcSqlSelect = lcSqlSelect + " ON rcmst.party_code = other.party_code AND other.sett_type = (CASE WHEN length(rcdetl.sett_type) > 1 THEN 'C' ELSE 'N' END)";

                        lcSqlSelect = lcSqlSelect + " WHERE RCBILL.CONTRACTTYPE = 1 " + lcSubbranchcode + lcFilterParams;
                        lcSqlSelect = lcSqlSelect + " AND RCDETL.TRANS_CAT IN ('N-C', 'N-D', 'N-E', 'A5', 'A6', 'AD', 'AF', 'AG', 'AH', 'AI', 'AJ', 'B5', 'B6', 'BD', 'BF', 'BG', 'BH', 'BI', 'BJ', 'DA', 'EA', 'HA', 'OP', 'ON', 'OC', 'OA', 'OB', 'OF')";
                        lcSqlSelect = lcSqlSelect + " AND RCBILL.NETTRAN_MTM_FALG <> 'S'";
                        lcSqlSelect = lcSqlSelect + " AND (RCDETL.SCRIP_CD, RCDETL.SERIES) NOT IN (SELECT SYMBOL, SERIES FROM SECURITIES)"; // Requirement from brokers to block security from the SEBI LRCA reports

                        lcSqlSelect = lcSqlSelect + " AND RCBILL.FIRM_NO = :FIRMNO " + lcTransdaterange;
                        loParameters.Add(new OracleParameter("FIRMNO", (object)loLdcommon.gcFirmnumber ?? DBNull.Value));
                        // The client code is bound as a parameter. Its name joins FIRMNO and any
                        // branch or filter placeholders, which binding by name resolves.
                        lcSqlSelect = lcSqlSelect + " AND RCDETL.MAIN_CLIENT_CD = :CLIENTCODE";
                        loParameters.Add(new OracleParameter("CLIENTCODE", tcClientcode));
                        if (tnBatchnumber != -1)
                        {
                            lcSqlSelect = lcSqlSelect + " AND RCBILL.BATCH_NO = " + tnBatchnumber.ToString() + " ";
                        }

                        // The GROUP BY matches the all-clients version, with two differences:
                        // RCDETL.QTY is added, and RCBILL.SETT_NO is left out because this variant
                        // has no ORDER BY that needs it.
                        lcSqlSelect = lcSqlSelect + " GROUP BY RCBILL.SETT_CODE,DECODE(RCBILL.SETT_TYPE,'L',RCBILL.SETT_CODE,'C',RCBILL.SETT_CODE,RCBILL.SETT_TYPE),RCMST.PARTY_CODE,";
                        lcSqlSelect = lcSqlSelect + "RCDETL.SCRIP_CD,RCDETL.SERIES,RCDETL.ISIN,RCMST.SHORT_NAME,RCCTA.CERTNO,RCCTA.DISTINCTIVE_FROM_NO,RCCTA.DISTINCTIVE_TO_NO,DECODE(RCDETL.TRANS_CAT,'F-I','FUT-IDX','S-I','OPT-IDX',RCDETL.TRANS_CAT),";
                        lcSqlSelect = lcSqlSelect + "DECODE(TRANS_CAT,'S-I','CE','F-I','XX',RCCONT.OPTION_TYPE),DECODE(RCDETL.TRANS_CAT,'S-I',RCCONT.STRIKE_PRICE/100,'F-I',0,RCCONT.STRIKE_PRICE),RCCONT.EXPIRYDATE,RCCONT.EXPIRYDATE,RCCONT.VAL_PERC,RCDETL.TRSNO,";
                        lcSqlSelect = lcSqlSelect + "RCCONT.Brokerage,RCCONT.TURNOVER_TAX,RCCONT.STAMP_DUTY,RCCONT.TRANS_CHRG,RCCONT.IPFTAX,RCCONT.Total_Charges,";
                        lcSqlSelect = lcSqlSelect + "TO_CHAR(RCDETL.TRANS_DT, 'dd/mm/yyyy'),RCCONT.Brokerage_gst,RCCONT.Exchange_gst,RCCONT.Exchange_Charges,RCCONT.Net_Amount,";
                        lcSqlSelect = lcSqlSelect + "RCDETL.QTY,";
                        lcSqlSelect = lcSqlSelect + "rcbill.BRANCH_CD,other.BRANCH_CD,rcbill.PARENT_CODE,other.parent_code,rcbill.SUB_BROKER,other.sub_broker,rcbill.TRADER,other.trader,s.SCHEMECODE,";
                        lcSqlSelect = lcSqlSelect + "other.SETT_TYPE,OTHER.PARENT_CODE,RCBILL.SETT_TYPE";
                        #endregion ------ FROM & JOINS---

                    }

                    // The adapter is stored on loLdcommon and is disposed and cleared in the
                    // finally block. Fill uses the connection that is already open, and that
                    // connection is closed explicitly below.
                    loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlSelect, loLdcommon.gcConn);
                    // Binding by name matches each :NAME placeholder to the parameter with the
                    // same name, instead of relying on the order in which parameters were added.
                    loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                    loLdcommon.moDataadapter.SelectCommand.Parameters.AddRange(loParameters.ToArray());
                    loLdcommon.moDataadapter.Fill(loResult);
                    string lcNetamount = string.Empty;
                    string lcOtherawal = string.Empty;
                    string lcTurnovertax = string.Empty;
                    string lcExchangecharges = string.Empty;


                    // Only rows whose squared value reads "1" are changed. For those rows,
                    // Net_Amt, Other_AWAL, TURNOVER_TAX and Exchange_Charges are each passed
                    // through SubstituteLetters with mode 1 and written back into the same row.
                    for (int i = 0; i <= loResult.Rows.Count - 1; i++)
                    {
                        if (Convert.ToString(loResult.Rows[i]["squared"]) == "1")
                        {
                            lcNetamount = SubstituteLetters(Convert.ToString(loResult.Rows[i]["Net_Amt"]), 1, loLdcommon, "", "");
                            lcOtherawal = SubstituteLetters(Convert.ToString(loResult.Rows[i]["Other_AWAL"]), 1, loLdcommon, "", "");
                            lcTurnovertax = SubstituteLetters(Convert.ToString(loResult.Rows[i]["TURNOVER_TAX"]), 1, loLdcommon, "", "");
                            lcExchangecharges = SubstituteLetters(Convert.ToString(loResult.Rows[i]["Exchange_Charges"]), 1, loLdcommon, "", "");
                            loResult.Rows[i]["Net_Amt"] = lcNetamount;
                            loResult.Rows[i]["Other_AWAL"] = lcOtherawal;
                            loResult.Rows[i]["TURNOVER_TAX"] = lcTurnovertax;
                            loResult.Rows[i]["Exchange_Charges"] = lcExchangecharges;
                        }
                    }

                    // On success gcErrormessage carries the row count, so callers read it as a
                    // status message and not only as an error.
                    loLdcommon.gcErrormessage = "No. Of Rows:" + loResult.Rows.Count.ToString();
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    lcSqlSelect = null;
                    return loResult;

                }
                catch (Exception ex)
                {
                    int lnLinenumber = 0;
                    if (Regex.IsMatch(ex.StackTrace, @":line\s\d+"))
                    {
                        if (Regex.Match(ex.StackTrace, @":line\s\d+").Index > 0)
                        {
                            lnLinenumber = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line") + 6)));
                        }
                    }
                    // The message combines the exception text, the method name and the extracted
                    // line number. It is also what gets logged next.
                    loLdcommon.gcErrormessage = "!- Error: " + ex.Message + Environment.NewLine + "Method Name: " + MethodBase.GetCurrentMethod().Name + "Line No. " + lnLinenumber.ToString();
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    // The log call receives the SQL built so far. That text is empty if the
                    // failure came before the query was built.
                    loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", lcSqlSelect);
                    return null;
                }
                finally
                {
                    // This runs on every exit, including the early returns. Afterwards
                    // loLdcommon.gcConn is null, so each call needs a freshly assigned, opened
                    // connection.
                    loLdcommon.moDataadapter?.Dispose();
                    loLdcommon.moDataadapter = null;
                    loLdcommon.gcConn.Dispose();
                    loLdcommon.gcConn = null;

                }
        }
     }
    }
