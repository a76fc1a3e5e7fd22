// overview: This Program is for Export Text for Transations In Securities

using Business;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Data;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;

namespace fundssecuritiesflush
{
    public partial class fundssecurities : Business.BllDisposable
    {
        #region "SEBI"
        /// <summary>
        /// Writes two pipe-delimited files from the rows of the quarterly XML file and lists their
        /// paths in tblFilename. Returns false, with gcErrormessage set, on any failure.
        /// </summary>
        public Boolean SebiQtrExport(String tcFirmfilter, String tcFilepath, out DataTable tblFilename, Ldcommon.ldclasslibrary loLdcommon, String tcQtrlyXmlfile, DateTime tdTransactiondate, String tcExchangeoperation, DateTime dtDateofsettle)
        {
            tblFilename = new DataTable();
            StreamWriter loFile = null;
            String lcSqlcommand = String.Empty;

            try
            {
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Unable to Proceed (P/U) ";
                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                    tblFilename = null;
                    return false;
                }
                // check for platform
                if (Environment.Is64BitOperatingSystem == true)
                {
                    // Only a 32-bit process on a 64-bit OS is refused. A 32-bit OS is allowed to
                    // continue.
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "9Run This Utility with 64 Bit Option using exchinterchange_x64.exe. (P/U) ";
                        if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                        tblFilename = null;
                        return false;
                    }
                }

                if (File.Exists(tcQtrlyXmlfile) == false)
                {
                    loLdcommon.gcErrormessage = "ERROR: Unable to locate specified xml file " + tcQtrlyXmlfile + " (P/U)";
                    tblFilename = null;
                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                    return false;
                }
                var loXmldata = new DataTable();
                // The XML file must carry a schema that DataTable can read, and it must hold every
                // column read below. Otherwise the exception is caught and logged.
                loXmldata.ReadXml(tcQtrlyXmlfile);
                // An XML file with no rows is treated as a failure, and no output file is created.
                if (loXmldata.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "ERROR: Unable to locate specified xml file " + tcQtrlyXmlfile + " Returned Record: [0] (P/U)";
                    tblFilename = null;
                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                    return false;
                }

                String lcFilepath;
                // A blank path falls back to the user's temp folder.
                if (tcFilepath.Trim() == "")
                {
                    lcFilepath = Path.GetTempPath();
                }
                else
                {
                    lcFilepath = tcFilepath.Trim();
                }
                if (Directory.Exists(lcFilepath) == false)
                {
                    // If the directory cannot be created, the method returns false without setting
                    // a message of its own.
                    if (loLdcommon.Createdirectory(lcFilepath) == false) { tblFilename = null; return false; }
                }

                var loFirmdetails = new DataTable();
                lcSqlcommand = string.Empty;
                lcSqlcommand = "SELECT \"FIRMNAME\", ";
                lcSqlcommand += "         (SELECT NVL (TRIM (FIELDVALUE), '') FROM propertyw WHERE lm_fieldname = 'SEBI_DPId'AND firmnumber = :firmnumber) \"SEBI_DPID\", ";
                // The firm and year values are placed into the IN lists as they stand, so they
                // must already be in valid SQL list form. The firm value is also bound to
                // :firmnumber for the propertyw lookup.
                lcSqlcommand = lcSqlcommand + "        (SELECT NVL (TRIM (FIELDVALUE), '') FROM PROPERTY WHERE lm_fieldname = 'SEBI_DPId') \"SEBI_DPIDCLM\" FROM FIRM WHERE (FIRMNUMBER) IN (" + loLdcommon.gcFirmnumber + ")";
                lcSqlcommand = lcSqlcommand + " AND (FINANCIALYEAR) IN (" + loLdcommon.gcFinancialyear + ")";
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("firmnumber", loLdcommon.gcFirmnumber);
                loLdcommon.moDataadapter.Fill(loFirmdetails);
                // Only the first firm row is used afterwards, for its SEBI DP id.
                if (loFirmdetails.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Error In Fetching the Firm Dtls and the SEBI DP Dtl Values (P/U)";
                    if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                    tblFilename = null;
                    return false;
                }

                String lcFilename = String.Empty;
                // "02", "IN" and any unrecognised operation give the same name. "ON" takes the
                // account id from the first XML row. Dates are formatted day, month, four-digit
                // year, with no separators.
                if (tcExchangeoperation.Trim() == "02" || tcExchangeoperation.Trim() == "IN")
                {
                    lcFilename = lcFilepath + @"\" + System.Convert.ToString(loFirmdetails.Rows[0]["SEBI_DPID"]).Trim() + "COFF" + tdTransactiondate.ToString("ddMMyyyy") + ".txt";
                }
                else if (tcExchangeoperation.Trim() == "08")
                {
                    lcFilename = lcFilepath + @"\BNM_" + tdTransactiondate.ToString("ddMMyyyy") + "_ISETDPLEGT.dat";
                }
                else if (tcExchangeoperation.Trim() == "ON")
                {
                    lcFilename = lcFilepath + @"\" + System.Convert.ToString(loXmldata.Rows[0]["BO_ID"]).Trim() + "COFF" + tdTransactiondate.ToString("ddMMyyyy") + "_ISETDPLEGT.dat";
                }
                else
                {
                    lcFilename = lcFilepath + @"\" + System.Convert.ToString(loFirmdetails.Rows[0]["SEBI_DPID"]).Trim() + "COFF" + tdTransactiondate.ToString("ddMMyyyy") + ".txt";
                }
                // This query only gives the result table its two columns, FILESTATUS and RECCOUNT.
                // The row it returns is cleared straight after the fill, and the rows added below
                // carry the generated file paths.
                lcSqlcommand = @"SELECT '{0}-02-25' FILESTATUS , 
                        0 RECCOUNT
                FROM  DUAL";
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(tblFilename);
                tblFilename.Rows.Clear();

                DataRow r = tblFilename.NewRow();
                r["FILESTATUS"] = lcFilename;
                r["RECCOUNT"] = 0;
                tblFilename.Rows.Add(r);

                // This overwrites any existing file of the same name.
                loFile = new StreamWriter(lcFilename);
                loFile.WriteLine("Value Date|Type|Beneficiary  CDSL A/c ID|Filler|Trade Txn Type|Filler|From Beneficiary  CDSL A/c ID for Pledge Creation|Filler|To Beneficiary  CDSL A/c ID|Filler|ISIN|Filler|Quantity|Filler|CDSL INT Ref Number");
                // Both counts equal the XML row count, unless a write throws first, in which case
                // the catch block runs instead.
                long nooftradesfiltered = loXmldata.Rows.Count;
                long norecordswritten = 0;
                for (int lnRow = 0; lnRow <= loXmldata.Rows.Count - 1; lnRow++)
                {
                    // Each line starts with the settlement date as dd/MM/yyyy, followed by the
                    // trimmed XML fields in this fixed order.
                    loFile.WriteLine(dtDateofsettle.Date.ToString("dd/MM/yyyy")
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["BO_ID"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["Trantype"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["FUNDSGCH_COLLDPID"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["FUNDSGCH_COLLCLTID"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["ISIN"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["QUANTITY"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["INTERNALREF"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["COLUMN08"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["COLUMN09"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["COLUMN10"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["COLUMN11"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["COLUMN12"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["COLUMN13"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["COLUMN14"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["COLUMN15"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["COLUMN16"]).Trim());
                    norecordswritten++;
                }  
                // The writer is closed before the statistics call so that the file length and
                // last-write time read back are those of the flushed file.
                if (loFile != null)
                {
                    loFile.Close();
                }
                loLdcommon.setUserImportFilesstat(tdTransactiondate, "02", lcFilename, "-", "-", 0, nooftradesfiltered, norecordswritten, new FileInfo(lcFilename).Length, File.GetLastWriteTime(lcFilename), 0, 0);

                // The second file is always written and always named from SEBI_DPID with
                // underscores, whatever tcExchangeoperation holds. Its name therefore never
                // matches the first file's name.
                lcFilename = lcFilepath + @"\" + System.Convert.ToString(loFirmdetails.Rows[0]["SEBI_DPID"]).Trim() + "_COFF_" + tdTransactiondate.ToString("ddMMyyyy") + ".txt";
                r = tblFilename.NewRow();
                r["FILESTATUS"] = lcFilename;
                r["RECCOUNT"] = 0;
                tblFilename.Rows.Add(r);

                loFile = new StreamWriter(lcFilename);
                loFile.WriteLine("VALUE DATE|TYPE|BENEFICIARY A/C ID PLEDGER|FILLER|TRXN TYPE|FILLER|BENEFICIARY A/C ID FOR PLEDGE CREATION|FILLER|BENEFICIARY A/C ID PLEDGEE|FILLER|ISIN|FILLER|QUANTITY|FILLER|INTERNAL REF NO");
                nooftradesfiltered = loXmldata.Rows.Count;
                norecordswritten = 0;
                for (int lnRow = 0; lnRow <= loXmldata.Rows.Count - 1; lnRow++)
                {
                    loFile.WriteLine(dtDateofsettle.Date.ToString("dd/MM/yyyy")
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["BO_ID"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["Trantype"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["FUNDSGCH_COLLDPID"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["FUNDSGCH_COLLCLTID"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["ISIN"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["QUANTITY"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["INTERNALREF"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["COLUMN08"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["COLUMN09"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["COLUMN10"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["COLUMN11"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["COLUMN12"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["COLUMN13"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["COLUMN14"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["COLUMN15"]).Trim()
                        + "|" + System.Convert.ToString(loXmldata.Rows[lnRow]["COLUMN16"]).Trim());
                    norecordswritten++;
                }
                if (loFile != null)
                {
                    loFile.Close();
                }
                loLdcommon.setUserImportFilesstat(tdTransactiondate, "02", lcFilename, "-", "-", 0, nooftradesfiltered, norecordswritten, new FileInfo(lcFilename).Length, File.GetLastWriteTime(lcFilename), 0, 0);

                if (loFile != null) 
                    loFile.Dispose();
                loFile = null;
                r = null;
                if (loXmldata != null)
                    loXmldata.Dispose();
                loXmldata = null;

                // if you are here then all okay
                loLdcommon.gcErrormessage = String.Empty;
                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                return true;
            }
            catch (System.Exception ex)
            {
                int lnError = 0;
                // A line number is found only when the stack trace carries ":line N". Without it,
                // lnError stays 0.
                if (Regex.IsMatch(ex.StackTrace, @":line\s\d+"))
                {
                    if (Regex.Match(ex.StackTrace, @":line\s\d+").Index > 0)
                    {
                        // The value is read from just past the first ":line " (6 characters), so
                        // it comes from the innermost frame. Val stops at the first non-digit.
                        lnError = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line", 0) + 6)));
                    }
                }

                // If an exception is thrown partway through writing, the partly written file stays
                // on disk, and its name is already in tblFilename.
                if (loFile != null)
                {
                    loFile.Close();
                }
                if (loFile != null)
                    loFile.Dispose();
                loFile = null;

                loLdcommon.gcErrormessage = "Error In Program:" + ex.Message + Environment.NewLine + "Error In Method:" + MethodBase.GetCurrentMethod().Name + " at Line No :" + lnError.ToString();
                // lcSqlcommand holds the last query that was built, and it is logged as context.
                loLdcommon.WriteToErrorLog("fundssecuritiesflush", ex.StackTrace, loLdcommon.gcErrormessage, tcFirmfilter, "-", lcSqlcommand);
                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                return false;

            }
            finally
            {
                // Every exit path, early returns included, ends here. The caller's shared
                // connection and adapter are disposed and set to null, so each call uses them up
                // and the caller must supply a fresh open connection before the next call.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                    loLdcommon.moDataadapter = null;
                }
                if (loLdcommon.gcConn != null)
                {
                    loLdcommon.gcConn.Dispose();
                    loLdcommon.gcConn = null;
                }
             }
        }
        #endregion 
    }
}
