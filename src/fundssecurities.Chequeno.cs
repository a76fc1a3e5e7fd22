/*
 * Works out and checks cheque numbers for request entries in FA_REQTRAN, scoped by firm, financial
 * year and cash/bank code. lastchequeno finds a stored cheque number or builds one from the series
 * code and voucher number, then returns the next number after it or "YESPAY" when nothing usable
 * is stored. Duplicatereceiptchequeno counts other live vouchers that already use a cheque number.
 * Both methods need the shared loLdcommon connection open on entry and dispose it in finally, so
 * each call needs a freshly opened connection. Errors are written to loLdcommon.gcErrormessage and
 * the error log instead of being thrown.
 */
using System;
using System.Data;
using System.Reflection;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic;
using Oracle.ManagedDataAccess.Client;

namespace fundssecuritiesflush
{
    public partial class fundssecurities : Business.BllDisposable 
    {
        //This method is used for getting the latest cheque number from request form.
        public string lastchequeno(string tcAccounttype, string tcCashbankcode, string tcSeriescode, Int32 tnVoucherno, Ldcommon.ldclasslibrary loLdcommon)
        {
            // Returns null on a closed connection, a 32-bit process on a 64-bit OS, or any
            // exception. It returns "YESPAY" for account type A2 or when no stored cheque number
            // is found. Otherwise it returns the stored number counted on by one.
            string lcSql = string.Empty, lcReturnvalue = string.Empty, lcdrCheqno = string.Empty;
            Int64 lnChequno = 0;
            DataTable ldtbl = null;
            OracleDataAdapter loAdapter = null;
            try
            {
                // This early return still passes through finally, so the connection is disposed
                // even though it was never used.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection problem.";
                    return null;
                }
                // A 32-bit process on a 64-bit OS is refused with null. A 32-bit OS passes this
                // check.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "Not Matching Bit Version";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }


                // Account type A2 needs no lookup and is answered before any query runs.
                if( tcAccounttype=="A2")
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    lcReturnvalue = "YESPAY";
                    return lcReturnvalue;
                }



                // The key is "A", the series code and a hyphen, so series "AB" looks for DRCHQNO
                // "AAB-".
                lcdrCheqno = "A" + tcSeriescode + "-";

                ldtbl = new DataTable();
                lcSql = string.Empty;

                lcSql = "SELECT CHQNO FROM FA_REQTRAN ";
                lcSql = lcSql + "  WHERE FIRMNO=:FIRMNO ";
                lcSql = lcSql + "  AND FINYEAR=:FINYEAR ";
                lcSql = lcSql + "  AND DRCHQNO=:DRCHQNO ";
                lcSql = lcSql + "  AND CBCODE=:CBCODE ";
                lcSql = lcSql + "  AND DELETED=0 ";
                // Named binding matches each Add to its :name placeholder whatever order the
                // clauses take.
                loAdapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loAdapter.SelectCommand.BindByName = true;
                loAdapter.SelectCommand.Parameters.Add("FIRMNO", loLdcommon.gcFirmnumber);
                loAdapter.SelectCommand.Parameters.Add("FINYEAR", loLdcommon.gnFinancialyear);
                loAdapter.SelectCommand.Parameters.Add("DRCHQNO", lcdrCheqno);
                loAdapter.SelectCommand.Parameters.Add("CBCODE", tcCashbankcode);
                // The adapter is kept on loLdcommon so the finally block can dispose whichever
                // adapter is current.
                loLdcommon.moDataadapter = loAdapter;
                loLdcommon.moDataadapter.Fill(ldtbl);

                // Only the first row is read. With no ORDER BY, the database decides which row
                // that is when several match.
                if (ldtbl.Rows.Count > 0)
                {
                    if (!String.IsNullOrEmpty(Convert.ToString(ldtbl.Rows[0]["CHQNO"])))
                    {
                        lcdrCheqno = Convert.ToString(ldtbl.Rows[0]["CHQNO"]);
                    }
                    else
                    {
                        // The pre-decrement builds the number from the previous voucher.
                        // tnVoucherno is a by-value copy, so the caller's value is unchanged.
                        // The series is padded to 5 characters and the voucher to 7 digits. For
                        // example, series "AB" and voucher 42 give "A" + "AB   " + "0000041".
                        string sno = (--tnVoucherno).ToString().Trim();
                        lcdrCheqno = "A" + tcSeriescode.PadRight(5, ' ') + sno.PadLeft(7, '0'); 
                    }
                }
                else
                {
                    // With no matching row, the candidate is built the same way from the
                    // decremented voucher number.
                    string sno = (--tnVoucherno).ToString().Trim();
                    lcdrCheqno = "A" + tcSeriescode.PadRight(5, ' ') + sno.PadLeft(7, '0');
                }

                // The table is cleared so the second Fill does not mix its rows with the first
                // query's rows.
                if (ldtbl != null)
                    ldtbl.Clear();

                lcSql = string.Empty;
                lcSql = "SELECT CHQNO FROM FA_REQTRAN ";
                lcSql = lcSql + "  WHERE FIRMNO=:FIRMNO ";
                lcSql = lcSql + "  AND FINYEAR=:FINYEAR ";
                lcSql = lcSql + "  AND CHQNO=:CHQNO ";
                lcSql = lcSql + "  AND CBCODE=:CBCODE ";
                lcSql = lcSql + "  AND DELETED=0 ";
                // The first adapter is released here because the variable is about to be replaced.
                // The second adapter is released in finally.
                loLdcommon.moDataadapter.Dispose();
                loAdapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loAdapter.SelectCommand.BindByName = true;
                loAdapter.SelectCommand.Parameters.Add("FIRMNO", loLdcommon.gcFirmnumber);
                loAdapter.SelectCommand.Parameters.Add("FINYEAR", loLdcommon.gnFinancialyear);
                loAdapter.SelectCommand.Parameters.Add("CHQNO", lcdrCheqno);
                loAdapter.SelectCommand.Parameters.Add("CBCODE", tcCashbankcode);
                loLdcommon.moDataadapter = loAdapter;
                loLdcommon.moDataadapter.Fill(ldtbl);
                // The candidate is only counted on if it actually exists as a live CHQNO for this
                // firm, year and bank code.
                if (ldtbl.Rows.Count > 0)
                {
                    if (!String.IsNullOrEmpty(Convert.ToString(ldtbl.Rows[0]["CHQNO"])))
                    {
                        // The digits that end CHQNO are counted on by one and keep their width
                        // and any prefix, so 100234 gives "100235" and "AAB   0000041" gives
                        // "AAB   0000042".
                        string lcStored = Convert.ToString(ldtbl.Rows[0]["CHQNO"]);
                        // If the stored value does not end in digits, lcDigits is empty,
                        // Convert.ToInt64 throws, and the catch returns null.
                        string lcDigits = Regex.Match(lcStored, "[0-9]+$").Value;
                        lnChequno = Convert.ToInt64(lcDigits);
                        // PadLeft never truncates, so "A0009999" becomes "A0010000", while "A9999"
                        // becomes "A10000" and grows by one character.
                        lcReturnvalue = lcStored.Substring(0, lcStored.Length - lcDigits.Length) + Convert.ToString((lnChequno + 1)).PadLeft(lcDigits.Length, '0');
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }

                        if (ldtbl != null)
                        {
                            ldtbl.Dispose();
                            ldtbl = null;
                        }

                        return lcReturnvalue;
                    }
                    else
                    {
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }

                        if (ldtbl != null)
                        {
                            ldtbl.Dispose();
                            ldtbl = null;
                        }

                        // A matching row whose CHQNO is blank is treated the same as no row.
                        lcReturnvalue = "YESPAY";
                        return lcReturnvalue;
                    }
                }
                else
                {
                    // The candidate number is not stored, so no next number can be derived.
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    if (ldtbl != null)
                    {
                        ldtbl.Dispose();
                        ldtbl = null;
                    }

                    lcReturnvalue = "YESPAY";
                    return lcReturnvalue;
                }
            }
            catch (Exception ex)
            {
                // Reads the source line from the first ":line N" in the stack trace. It stays 0
                // when the trace has no line information.
                Int32 lnlineno = 0;
                if (Regex.IsMatch(ex.StackTrace, "\\:line \\d+"))
                {

                    if (Conversion.Val(Regex.Match(ex.StackTrace, "\\:line \\d+").Index) > 0)
                    {
                        lnlineno = Convert.ToInt32(Conversion.Val(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line", 0) + 6)));
                    }
                }
                loLdcommon.gcErrormessage = "Error Occurred. Error Message: " + ex.Message + Environment.NewLine + " Method Name " + MethodInfo.GetCurrentMethod().Name + " Line No. " + lnlineno.ToString();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // lcSql holds the last query built before the failure, or is empty if the failure
                // came before the first query. User id and IP address are joined into one field.
                loLdcommon.WriteToErrorLog("ARBIVU", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcSql);
                return null;
            }
            finally
            {
                // Runs after every return, including the early ones. gcConn is left null, so a
                // caller must assign and open a new connection before calling either method again.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        //This method is used for duplicate checking of cheque number from request form
        public Boolean Duplicatereceiptchequeno(string tcBankname, string tcCashbankcode, string tcChequeno, string tcVoucherno, Ldcommon.ldclasslibrary loLdcommon)
        {
            // Returns true when there is no bank name or when the cheque number is unused by other
            // vouchers. It returns false on a closed connection, a bit mismatch, an empty cheque
            // number, a duplicate, or an exception.
            string lcSql = string.Empty;
            try
            {
                // Same entry guard as lastchequeno. The finally block still disposes the
                // connection.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection problem.";
                    return false;
                }
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "Not Matching Bit Version";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return false;
                    }
                }
                // Without a bank name no cheque is involved, so no query runs and the method
                // reports success.
                if (!String.IsNullOrEmpty(tcBankname))
                {
                    // A bank name with no cheque number returns false, with the message set to
                    // "Record saved".
                    if (String.IsNullOrEmpty(tcChequeno))
                    {
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        loLdcommon.gcErrormessage = "Record saved";
                        return false;
                    }

                    DataTable ldttbl = new DataTable();
                    // Trimming means " 100234 " is compared as "100234". Stored values are
                    // compared as they stand.
                    tcChequeno = tcChequeno.Trim();

                    // COUNT always returns exactly one row, so reading Rows[0] below cannot find
                    // an empty table. The count is aliased as CBCODE. It counts the cheque
                    // number on the other vouchers that are not deleted.
                    lcSql = "SELECT COUNT(CBCODE) AS CBCODE FROM FA_REQTRAN ";
                    lcSql = lcSql + " WHERE FIRMNO=:FIRMNO";
                    lcSql = lcSql + " AND CHQNO=:CHQNO ";
                    lcSql = lcSql + " AND CBCODE =:CBCODE";
                    lcSql = lcSql + " AND FINYEAR = :FINYEAR  ";
                    // Excluding the caller's own voucher lets an existing voucher be saved again
                    // with its own cheque number without being flagged.
                    lcSql = lcSql + " AND VOUCHERNO<> :VOUCHERNO AND DELETED=0";
                    OracleDataAdapter loAdapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                    loAdapter.SelectCommand.BindByName = true;
                    loAdapter.SelectCommand.Parameters.Add("FIRMNO", loLdcommon.gcFirmnumber);
                    loAdapter.SelectCommand.Parameters.Add("CHQNO", tcChequeno);
                    loAdapter.SelectCommand.Parameters.Add("CBCODE", tcCashbankcode);
                    loAdapter.SelectCommand.Parameters.Add("FINYEAR", loLdcommon.gnFinancialyear);
                    loAdapter.SelectCommand.Parameters.Add("VOUCHERNO", tcVoucherno);
                    loLdcommon.moDataadapter = loAdapter;
                    loLdcommon.moDataadapter.Fill(ldttbl);
                    // A duplicate is reported through gcWarningmessage, not gcErrormessage, so
                    // callers must read the warning to tell it apart from an error.
                    if (Convert.ToInt32(ldttbl.Rows[0]["CBCODE"]) > 0)
                    {

                        loLdcommon.gcWarningmessage = "Duplicate Cheque number exist";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }

                        if (ldttbl != null)
                        {
                            ldttbl.Dispose();
                            ldttbl = null;
                            lcSql = null;
                        }
                        return false;
                    }
                    // No other live voucher uses this cheque number for the firm, year and bank
                    // code.
                    loLdcommon.gcErrormessage = "Record saved";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    if (ldttbl != null)
                    {
                        ldttbl.Dispose();
                        ldttbl = null;
                        lcSql = null;
                    }
                    return true;
                }
                else
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    lcSql = null;
                    return true;
                }
            }
            catch (Exception ex)
            {
                Int32 lnlineno = 0;
                if (Regex.IsMatch(ex.StackTrace, "\\:line \\d+"))
                {

                    if (Conversion.Val(Regex.Match(ex.StackTrace, "\\:line \\d+").Index) > 0)
                    {
                        lnlineno = Convert.ToInt32(Conversion.Val(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line", 0) + 6)));
                    }
                }
                loLdcommon.gcErrormessage = "Error Occurred. Error Message: " + ex.Message + Environment.NewLine + " Method Name " + MethodInfo.GetCurrentMethod().Name + " Line No. " + lnlineno.ToString();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Same error handling as lastchequeno, with its own log code, and false as the
                // result.
                loLdcommon.WriteToErrorLog("IUVNDF", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcSql);
                return false;
            }
            finally
            {
                // The connection is disposed and nulled whichever path returned, as in
                // lastchequeno.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

    }
}
