/*
 * Writes margin rows to a comma-separated text stream, then uploads two files to a server and
 * registers each upload with the database. Marginstatusfilewrite filters rows from a DataTable and
 * appends one line per kept row to a StreamWriter that the caller owns. CopyFiletoServer uploads
 * the finance file and the margin file, each under a fresh random ".dmp" name, and calls the same
 * stored procedure once per file inside a single transaction. Both methods report their outcome
 * through loLdcommon.gcErrormessage, which is "NO ERROR" on success. On failure they log the error
 * and close the shared connection, so the caller must reopen it before doing more database work.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.IO;
using System.Text.RegularExpressions;//regular expression.
using global::ftpservertransfer;
using System.Net; //for net credentials.
using System.Net.Sockets; //Used for tcp protocol.
using Microsoft.VisualBasic;

namespace fundssecuritiesflush
{
    public partial class fundssecurities : Business.BllDisposable
    {
        //***************************This writes records into securities. .**********
        public void Marginstatusfilewrite(Ldcommon.ldclasslibrary loLdcommon, DataTable tblMardata, StreamWriter tnStkfilepointer)
        {
            try
            {
                // Each row is checked on its own, and rows that fail the filter produce no output.
                // An empty table writes nothing but still sets "NO ERROR".
                for (int lnLoopcnt = 0; lnLoopcnt <= tblMardata.Rows.Count - 1; lnLoopcnt += 1)
                {
                    // A row is kept when both date columns equal DateTime.MinValue, or when both
                    // integer columns are zero. Because || short-circuits, a row whose two dates
                    // are both MinValue is kept without its integer columns being read.
                    if ((Convert.ToDateTime(tblMardata.Rows[lnLoopcnt]["dsplmts15"]) == DateTime.MinValue && Convert.ToDateTime(tblMardata.Rows[lnLoopcnt]["dspunmts15"]) == DateTime.MinValue) || (Convert.ToInt32(tblMardata.Rows[lnLoopcnt]["lsplmts15"]) == 0 && Convert.ToInt32(tblMardata.Rows[lnLoopcnt]["lspunmts15"]) == 0))
                    {
                        // A null or empty comment becomes "", so the Trim below is never called on
                        // null. Comments are the only field that is trimmed.
                        string lcColumnvalue = (string.IsNullOrEmpty(Convert.ToString(tblMardata.Rows[lnLoopcnt]["ccomments"])) ? "" : Convert.ToString(tblMardata.Rows[lnLoopcnt]["ccomments"]));
                        // Writes 21 fields in a fixed column order and ends the line with a comma
                        // after the last field. Any reader of this file depends on that order and
                        // on that trailing comma.
                        tnStkfilepointer.WriteLine(Convert.ToString(tblMardata.Rows[lnLoopcnt]["cmasterpan"]) + "," + Convert.ToString(tblMardata.Rows[lnLoopcnt]["clients15"]) + "," + Convert.ToString(tblMardata.Rows[lnLoopcnt]["cisin15"]) + "," + Convert.ToString(tblMardata.Rows[lnLoopcnt]["cisin"]) + "," + Convert.ToString(tblMardata.Rows[lnLoopcnt]["cscripname"]) + "," + Convert.ToString(tblMardata.Rows[lnLoopcnt]["dspmardate"]) + "," + Convert.ToString(tblMardata.Rows[lnLoopcnt]["nspmarqty"]) + "," + Convert.ToString(tblMardata.Rows[lnLoopcnt]["dexpirydate"]) + "," + Convert.ToString(tblMardata.Rows[lnLoopcnt]["csegment_f"]) + "," + Convert.ToString(tblMardata.Rows[lnLoopcnt]["csegment_t"]) + "," + Convert.ToString(tblMardata.Rows[lnLoopcnt]["ctrxno"]) + "," + Convert.ToString(tblMardata.Rows[lnLoopcnt]["ccmbrcd"]) + "," + Convert.ToString(tblMardata.Rows[lnLoopcnt]["ctmid"]) + "," + Convert.ToString(tblMardata.Rows[lnLoopcnt]["ctmname"]) + "," + Convert.ToString(tblMardata.Rows[lnLoopcnt]["cgrouptype"]) + "," + lcColumnvalue.Trim() + "," + Convert.ToString(tblMardata.Rows[lnLoopcnt]["sharecat_name"]) + "," + Convert.ToString(tblMardata.Rows[lnLoopcnt]["cshareacctype"]) + "," + Convert.ToString(tblMardata.Rows[lnLoopcnt]["cgsttype"]) + "," + Convert.ToString(tblMardata.Rows[lnLoopcnt]["cbensallocmethod"]) + "," + Convert.ToString(tblMardata.Rows[lnLoopcnt]["cbensallocmmarinepost"]) + ",");
                    }
                }
                // The writer is not flushed or closed here; the caller does that.
                loLdcommon.gcErrormessage = "NO ERROR";
            }
            catch (Exception loException)
            {
                // The exception is not rethrown. The caller learns of it only through
                // gcErrormessage and the error log.
                string lcLinenumber = string.Empty;
                //Regularexpression is pattern for matching.
                if (Regex.IsMatch(loException.StackTrace, @"line\s(\d+)"))
                {
                    //this is pattern in the stacktrace 'line 50'.
                    if (Regex.Match(loException.StackTrace, @"line\s(\d+)").Index > 0)
                    {
                        //if we get this pattern then we do substring to retrieve 50.
                        lcLinenumber = Convert.ToString(Conversion.Val(loException.StackTrace.Substring(loException.StackTrace.IndexOf(":line", 0) + 6)));
                    }
                }
                // Produces text such as "Error : <message>", a newline, then "Location:
                // Marginstatusfilewrite | 50". The part after the bar is empty when no line number
                // was found.
                loLdcommon.gcErrormessage = "Error : " + loException.Message + Environment.NewLine + "Location: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " | " + lcLinenumber;
                // Logs under the "MARGINSTATUS" category, with empty strings in the last two
                // slots.
                loLdcommon.WriteToErrorLog("MARGINSTATUS", loException.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", "");
                // Closes the shared connection so that no open connection is left behind after a
                // failure.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
            }
        }

        //*************This copies files in server. *********************
        public bool CopyFiletoServer(DateTime tdVoucherdate, string tcFinfilename, string tcStkfilename, string tcMarFilename, Ldcommon.ldclasslibrary loLdcommon, DateTime tdTodaydate, int tnBatchnumber)
        {
            // Declared outside the try so that both catch blocks can roll it back.
            OracleTransaction odbtran = null;
            try
            {
                // The random name with ".dmp" appended is the name the file gets on the server.
                // The same name is passed to the procedure as pcTmpfilename, which ties the
                // database call to this upload.
                string lcTmpfilename = System.IO.Path.GetRandomFileName() + ".dmp";
                ftpservertransfer.WebRequestput.Serverfileupload("", tcFinfilename, lcTmpfilename, loLdcommon);
                // Work goes on only if the message left by the upload starts with "DB". Any other
                // prefix returns false before a transaction exists.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "DB")
                {
                    return false;
                }
                // The transaction starts only after the first upload succeeds. Both procedure
                // calls run in it, so the commit further down applies both calls at once.
                odbtran = loLdcommon.gcConn.BeginTransaction();
                OracleCommand odbcommand = new OracleCommand();
                odbcommand.CommandText = "Stp_ftpserverfileupload";
                odbcommand.CommandType = CommandType.StoredProcedure;
                odbcommand.Connection = loLdcommon.gcConn;
                odbcommand.Transaction = odbtran;

                OracleParameter lcFirmsqlparam = new OracleParameter("pcFirmnumber", OracleDbType.Char, 10);
                lcFirmsqlparam.Value = loLdcommon.gcFirmnumber;
                odbcommand.Parameters.Add(lcFirmsqlparam);

                OracleParameter lcfinyearsqlparam = new OracleParameter("pcFinyear", OracleDbType.Char, 9);
                lcfinyearsqlparam.Value = loLdcommon.gcFinancialyear;
                odbcommand.Parameters.Add(lcfinyearsqlparam);

                // The first call uses the voucher date. The second call uses tdTodaydate instead.
                OracleParameter ldfromdatesqlparam = new OracleParameter("pdFromdate", OracleDbType.Date);
                ldfromdatesqlparam.Value = tdVoucherdate;
                odbcommand.Parameters.Add(ldfromdatesqlparam);

                OracleParameter lctmpdmpnamesqlparam = new OracleParameter("pcTmpfilename", OracleDbType.Char, 100);
                lctmpdmpnamesqlparam.Value = lcTmpfilename;
                odbcommand.Parameters.Add(lctmpdmpnamesqlparam);

                OracleParameter lcLocdmppathsqlparam = new OracleParameter("pcLocpath", OracleDbType.Char, 100);
                lcLocdmppathsqlparam.Value = loLdcommon.gcOracledmpdir;
                odbcommand.Parameters.Add(lcLocdmppathsqlparam);

                OracleParameter lnbatchnumbersqlparam = new OracleParameter("pnBatchnumber", OracleDbType.Int32);
                lnbatchnumbersqlparam.Value = tnBatchnumber;
                odbcommand.Parameters.Add(lnbatchnumbersqlparam);

                // Only this first call declares output parameters. The second command is built
                // with just the six input parameters.
                OracleParameter lcRetmessagesqlparam = new OracleParameter("pcRetermessage", OracleDbType.Char, 2000);
                lcRetmessagesqlparam.Direction = ParameterDirection.Output;
                odbcommand.Parameters.Add(lcRetmessagesqlparam);

                OracleParameter lnRetfalsesqlparam = new OracleParameter("pnRetfalse", OracleDbType.Int32, 2000);
                lnRetfalsesqlparam.Direction = ParameterDirection.Output;
                odbcommand.Parameters.Add(lnRetfalsesqlparam);

                OracleParameter lcCursorsqlparam = new OracleParameter("pncursor", OracleDbType.Char, 2000);
                lcCursorsqlparam.Direction = ParameterDirection.Output;
                odbcommand.Parameters.Add(lcCursorsqlparam);

                // If the finance file is not on local disk, its procedure call is skipped, but the
                // margin upload and its call still go ahead.
                if (System.IO.File.Exists(tcFinfilename))
                {
                    odbcommand.ExecuteNonQuery();
                }
                // A new random name keeps the margin file from taking the same server name as the
                // finance file.
                lcTmpfilename = System.IO.Path.GetRandomFileName() + ".dmp";
                ftpservertransfer.WebRequestput.Serverfileupload("", tcMarFilename, lcTmpfilename, loLdcommon);
                // A failed second upload returns false while the transaction begun above is still
                // open and uncommitted, and the finally block then disposes the connection.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "DB")
                {
                    return false;
                }
                // Clearing the parameters and building a new command stops the first call's output
                // parameters from carrying over to the second call.
                odbcommand.Parameters?.Clear();
                odbcommand?.Dispose();
                odbcommand = new OracleCommand();
                odbcommand.CommandText = "Stp_ftpserverfileupload";
                odbcommand.CommandType = CommandType.StoredProcedure;
                odbcommand.Connection = loLdcommon.gcConn;
                odbcommand.Transaction = odbtran;

                lcFirmsqlparam = new OracleParameter("pcFirmnumber", OracleDbType.Char, 10);
                lcFirmsqlparam.Value = loLdcommon.gcFirmnumber;
                odbcommand.Parameters.Add(lcFirmsqlparam);

                lcfinyearsqlparam = new OracleParameter("pcFinyear", OracleDbType.Char, 9);
                lcfinyearsqlparam.Value = loLdcommon.gcFinancialyear;
                odbcommand.Parameters.Add(lcfinyearsqlparam);

                ldfromdatesqlparam = new OracleParameter("pdFromdate", OracleDbType.Date);
                ldfromdatesqlparam.Value = tdTodaydate;
                odbcommand.Parameters.Add(ldfromdatesqlparam);

                lctmpdmpnamesqlparam = new OracleParameter("pcTmpfilename", OracleDbType.Char, 100);
                lctmpdmpnamesqlparam.Value = lcTmpfilename;
                odbcommand.Parameters.Add(lctmpdmpnamesqlparam);

                lcLocdmppathsqlparam = new OracleParameter("pcLocpath", OracleDbType.Char, 100);
                lcLocdmppathsqlparam.Value = loLdcommon.gcOracledmpdir;
                odbcommand.Parameters.Add(lcLocdmppathsqlparam);

                lnbatchnumbersqlparam = new OracleParameter("pnBatchnumber", OracleDbType.Int32);
                lnbatchnumbersqlparam.Value = tnBatchnumber;
                odbcommand.Parameters.Add(lnbatchnumbersqlparam);

                odbcommand.ExecuteNonQuery();
                // Commits both procedure calls together.
                odbtran.Commit();
                loLdcommon.gcErrormessage = "NO ERROR";

                // Sets the transaction to null after disposal, so the catch blocks never roll back
                // a transaction that was already committed.
                odbtran?.Dispose();
                odbtran = null;
                lcFirmsqlparam?.Dispose();
                lcfinyearsqlparam?.Dispose();
                ldfromdatesqlparam?.Dispose();
                lctmpdmpnamesqlparam?.Dispose();
                lcLocdmppathsqlparam?.Dispose();
                lnbatchnumbersqlparam?.Dispose();
                lcFirmsqlparam = null;
                lcfinyearsqlparam = null;
                ldfromdatesqlparam = null;
                lctmpdmpnamesqlparam = null;
                lcLocdmppathsqlparam = null;
                lnbatchnumbersqlparam = null;

                odbcommand?.Parameters.Clear();
                odbcommand?.Dispose();
                odbcommand = null;
                return true;
            }
            catch (OracleException oraexp)
            {
                // Builds a message with the Oracle error code that is used only as the last
                // argument of the log entry.
                string lcOraclemessage = " Error No . " + oraexp.ErrorCode.ToString() + " : " + oraexp.Message;
                // Rolls back only when a transaction was started and still has a connection. A
                // failure during the first upload leaves odbtran null.
                if (odbtran != null && odbtran.Connection != null)
                {
                    odbtran.Rollback();
                }
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                OracleErrortrap.oraerror.Oraclegenericerror(oraexp.Message, loLdcommon);
                // The user id and the login IP address are joined into a single log argument.
                loLdcommon.WriteToErrorLog("copyfiletoserver", oraexp.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcOraclemessage);
                return false;
            }
            catch (Exception exp)
            {
                int lnLinenumber = 0;
                //Regularexpression is pattern for matching.
                if (Regex.IsMatch(exp.StackTrace, @"line\s(\d+)"))
                {
                    //this is pattern in the stacktrace 'line 50'.
                    if (Conversion.Val(Regex.Match(exp.StackTrace, @"line\s(\d+)").Index) > 0)
                    {
                        //if we get this pattern then we do substring to retrieve 50.
                        lnLinenumber = Convert.ToInt32(Conversion.Val(exp.StackTrace.Substring(exp.StackTrace.IndexOf(":line", 0) + 6)));
                    }
                }
                loLdcommon.gcErrormessage = "Error : " + exp.Message + Environment.NewLine + "Location: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " | " + lnLinenumber.ToString();
                // Rolls back before closing the connection, because the rollback needs the
                // connection still open.
                if (odbtran != null && odbtran.Connection != null)
                {
                    odbtran.Rollback();
                }
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                loLdcommon.WriteToErrorLog("copyfiletoserver", exp.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, "");
                return false;
            }
            finally
            {
                // This finally block disposes and nulls the shared connection and any data adapter on
                // every path, including success and the early returns. Every call leaves
                // loLdcommon without a connection, so the caller must open a new one before any
                // later database work.
                loLdcommon.moDataadapter?.Dispose();
                // Setting these members to null lets later code test whether loLdcommon still has
                // an adapter or connection.
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
