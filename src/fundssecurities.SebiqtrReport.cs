/*
 * Reads a firm's saved fund-security rows for an inclusive date range from an Oracle table into a
 * DataTable. The shared connection, firm number, adapter slot and message field all come from the
 * passed Ldcommon object. Every outcome, whether rows, no rows or an exception, is reported
 * through gcErrormessage. On every exit, the method closes, disposes and nulls that object's
 * connection and adapter, so each call needs a fresh, open gcConn.
 */
using System;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.Common;
using Oracle.ManagedDataAccess.Client;

namespace fundssecuritiesflush
{
    public partial class fundssecurities : Business.BllDisposable
    {
        /// <summary>
        /// Returns the firm's saved fund holdings from the start date to the end date, or null when the
        /// connection is closed, the process is 32-bit, no row matches, or an error occurs.
        /// gcErrormessage tells these cases apart.
        /// </summary>
        public DataTable SebiqtrReport(Ldcommon.ldclasslibrary loLdcommon, DateTime tdStartdate, DateTime tdEnddate)
        {
            string lsSql = string.Empty;

            // Verify connection.
            try
            {
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Data connection is not open.";
                    return null;
                }

                // The bitness check applies only on a 64-bit OS; a 64-bit process, or any process
                // on a 32-bit OS, passes through.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Enable 32 bit application coding option.";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                            loLdcommon.gcConn.Close();
                        return null;
                    }
                }

                DataTable dt = new DataTable();
                string lsDaterange = "";

                // This fragment is appended after the ">=" in the WHERE clause, giving
                // "Trunc(Effectivedate) >= :tdStartdate And Trunc(Effectivedate) <= :tdEnddate".
                // Both bounds are therefore inclusive, and a row stamped late on the end day still
                // matches because Trunc drops its time.
                lsDaterange = " :tdStartdate";
                lsDaterange = lsDaterange + " And Trunc(fss.Effectivedate) <= :tdEnddate ";

                #region "Prepare SQL"
                lsSql += " Select";
                lsSql += "         fss.Exchange,fss.securityId, fss.firmnmbr,";
                lsSql += "         fss.FundId,1 as Avgpriceflag,fss.Datasourceupdatedby,";
                lsSql += "         TRUNC(fss.Effectivedate) AS Effectivedate,";
                lsSql += "         TRUNC(fss.itlastupdtdate) AS LastUpdatedDate,";
                lsSql += "         fss.DATASOURCECD,";
                lsSql += "         fss.itlastupdtdate AS AvgPriceDate,";
                lsSql += "         fss.Quantity,";
                lsSql += "         fss.Constituentvalue,";
                lsSql += "         fss.Localpricepershare,";
                lsSql += "         fss.Conversionrate,";
                lsSql += "         fss.Conversiondate,";
                lsSql += "         fss.SecuritySubType";
                lsSql += "         From Fundsecuritiessaved fss";
                lsSql = lsSql + "         Where fss.firmnmbr = :firmnmbr" + "         And Trunc(fss.Effectivedate) >= " + lsDaterange;
                // Only plain holding rows are kept: any row with a non-zero income or distribution
                // amount, or a set reclass or cost flag, is excluded.
                lsSql += "         And IncomeAmount = 0 And DistributionAmount = 0 And Reclassflag = 0  And Costflag = 0";
                lsSql += "         Order By fss.FundId, fss.Effectivedate";
                #endregion

                OracleDataAdapter loAdapter = new OracleDataAdapter(lsSql, loLdcommon.gcConn);
                // The firm number and the dates are bound as parameters, in the order they stand in
                // the SQL text.
                loAdapter.SelectCommand.Parameters.Add("firmnmbr", loLdcommon.gcFirmnumber);
                loAdapter.SelectCommand.Parameters.Add("tdStartdate", tdStartdate.Date);
                loAdapter.SelectCommand.Parameters.Add("tdEnddate", tdEnddate.Date);
                // The adapter is stored on the shared object so the finally block can dispose it
                // on every path.
                loLdcommon.moDataadapter = loAdapter;
                loLdcommon.moDataadapter.Fill(dt);

                if (dt.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No security record found. Hence data not included in calculation.";

                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();

                    dt.Dispose();
                    dt = null;
                    return null;
                }

                // On success the message field carries the count, for example "Total Rows: 42",
                // instead of an error.
                loLdcommon.gcErrormessage = "Total Rows: " + dt.Rows.Count.ToString();

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();

                lsSql = null;

                return dt;
            }
            catch (Exception loEx)
            {
                // The line number stays 0 unless the stack trace contains "line" somewhere past
                // its first character.
                int liLinenmbr = 0;

                // Find method line number.
                if (Regex.IsMatch(loEx.StackTrace, "line"))
                {
                    if (Regex.Match(loEx.StackTrace, "line").Index > 0)
                    {
                        liLinenmbr =
                            Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(loEx.StackTrace.Substring(loEx.StackTrace.IndexOf(":line", 0) + 6)));
                    }
                }

                loLdcommon.gcErrormessage = "SEBIQTR " + loEx.Message + Environment.NewLine +
                    "Method Name: " + System.Reflection.MethodBase.GetCurrentMethod().Name +
                    ", Line Number: " + liLinenmbr.ToString();

                // Verify the close of connection.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();

                // The log entry records the stack trace, the composed message, the firm number and
                // the SQL text built so far.
                loLdcommon.WriteToErrorLog("fundfile_generateddata",
                    loEx.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", lsSql);

                return null;
            }
            finally
            {
                // This block runs after the return in try or catch, so the caller always gets back
                // an object whose adapter and connection are null.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
