/*
 * Exports payment files from an XML input file and returns a data set naming the master file
 * together with the current bank details. It first checks the open connection, the process
 * bitness, the voucher date, the series tag and a lock. It then reads the next cheque serial from
 * cqddet, loads the firm's risk_master rows keyed by mastercode, and loads the XML into a context
 * table. A background thread writes the status file through Marginstatusfilewrite from that shared
 * context, while the main thread writes one master line and one FIN line per qualifying row. The
 * main thread waits for the thread to end, stores the last used serial in a transaction, queries
 * bank details and returns; on an exception it logs and returns null, and the finally block
 * disposes the adapter and connection and sets both to null.
 */
using System;
using System.Linq;
using System.Data;
using System.IO;
using System.Threading;
using System.Xml;
using Oracle.ManagedDataAccess.Client;
using riskdetails;
namespace fundssecuritiesflush
{
    public partial class fundssecurities : Business.BllDisposable
    {
        /// <summary>
        /// Holds the owner, login, XML table and status writer so a parameterless instance method
        /// can be handed to a Thread; the main thread and the status thread reach the same Table
        /// and Writer objects through it.
        /// </summary>
        private sealed class FindEmExportContext
        {
            public fundssecurities Owner;
            public Ldcommon.ldclasslibrary Login;
            public DataTable Table;
            public StreamWriter Writer;
            /// <summary>
            /// Thread entry point that passes the stored fields to Owner.Marginstatusfilewrite, so
            /// Owner, Login, Table and Writer must all be assigned before the thread is started.
            /// </summary>
            internal void WriteStatus()
            {
                Owner.Marginstatusfilewrite(Login, Table, Writer);
            }
        }

        /// <summary>
        /// Returns null with a reason in loLdcommon.gcErrormessage on any failed check or
        /// exception. On success it returns a data set with the tables "Export" and "MFBankdetails"
        /// and sets the three out names to the FIN file, the empty PAYMLIST file and the status
        /// (PaymMAR) file. The connection in loLdcommon must already be open and is disposed before
        /// the method returns on every path.
        /// </summary>
        public DataSet findemexport(DateTime tdVoucherdate, DateTime tdStartdate, Ldcommon.ldclasslibrary loLdcommon, 
            string tcFilepath, string tcXmlFile, string tcSeriescode, string tcSeriestag, string tcNarrationline1, string tcNarrationline2,
            string tcNarrationline3, string tcNarrationline4, string tcCashbankcode, int tnCqddno, DateTime tdTodaydate, int tnConsideralldone,
            int tnIgnoreSebimtfproduct, out string tcFinFilename, out string tcStkFilename, out string tcMarFilename)
        {
            FindEmExportContext loContext = new FindEmExportContext();
            loContext.Owner = this;
            loContext.Login = loLdcommon;
            string lcSqlstatement = string.Empty;
            OracleCommand loCommand = loLdcommon.gcConn.CreateCommand();
            StreamReader loStreamreader = null;
            riskinfo loRiskinfo = new riskinfo();

            // Out parameters must be set before any return, and null tells the caller that no
            // files were produced.
            tcFinFilename = null;
            tcStkFilename = null;
            tcMarFilename = null;
            try
            {
                // The method never opens the connection itself; a closed one ends the export at
                // once, and the finally block still disposes it.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Database Connection Problem..";
                    return null;
                }

                // Only a 32-bit process on a 64-bit OS is refused here; on a 32-bit OS the check
                // is passed over.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Use 64 bit app to proceed with UNBATCH..";
                        if (loLdcommon.gcConn.State != ConnectionState.Open)
                        {
                            loLdcommon.gcErrormessage = "Database Connection Problem..";
                            return null;
                        }

                        return null;
                    }

                }

                // A voucher date equal to the year start is accepted; only a strictly earlier date
                // fails. Each failed check from here on closes the connection, releases the
                // command and returns null.
                if (tdVoucherdate < tdStartdate)
                {
                    loLdcommon.gcErrormessage = "(*)Voucher date cant be less than financial year start date";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    if (!(loCommand == null))
                    {
                        loCommand.Parameters.Clear();
                        loCommand.Dispose();
                        loCommand = null;
                    }

                    return null;
                }


                if (tcSeriestag != "CQ")
                {
                    loLdcommon.gcErrormessage = "(*)CheckBook Series Tag Must be CQ";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    if (!(loCommand == null))
                    {
                        loCommand.Parameters.Clear();
                        loCommand.Dispose();
                        loCommand = null;
                    }

                    return null;
                }


                // The lock check must return exactly 1 to go on; any other value returns null, and
                // this method sets no message of its own on that path.
                if (loLdcommon.checklockstatus("CQ", "", "", 0, "", tdVoucherdate, true) != 1)
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    if (!(loCommand == null))
                    {
                        loCommand.Parameters.Clear();
                        loCommand.Dispose();
                        loCommand = null;
                    }

                    return null;
                }


                DataTable tdtCheque = new DataTable();
                // Selects the series row by firm, financial year, series code and tag; the year is
                // concatenated into the text while the other three values are bound by name.
                lcSqlstatement = "Select cqdsrl, cqddno  from cqddet" + " where firmcode=:firmcode";
                lcSqlstatement = lcSqlstatement + " and " + " finyear=" + loLdcommon.gnFinancialyear.ToString() + " and " + " doctypecode=:doctypecode";
                lcSqlstatement = lcSqlstatement + " and " + " doctypetag=:doctypetag";

                OracleDataAdapter loChequeadapter = new OracleDataAdapter(lcSqlstatement , loLdcommon.gcConn);
                loChequeadapter.SelectCommand.BindByName = true;
                loChequeadapter.SelectCommand.Parameters.Add("firmcode", loLdcommon.gcFirmnumber);
                loChequeadapter.SelectCommand.Parameters.Add("doctypecode", tcSeriescode);
                loChequeadapter.SelectCommand.Parameters.Add("doctypetag", tcSeriestag);
                loLdcommon.moDataadapter = loChequeadapter;
                loLdcommon.moDataadapter.Fill(tdtCheque);
                // No series row means no starting serial, so nothing is written and no file is
                // created.
                if (tdtCheque.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "(*)Check Book Series Record Not Found.cant continue.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (tdtCheque!=null)
                    {
                        tdtCheque.Rows.Clear();
                        tdtCheque.Dispose();
                    }

                    if (!(loCommand == null))
                    {
                        loCommand.Parameters.Clear();
                        loCommand.Dispose();
                        loCommand = null;
                    }

                    return null;

                }

                // Only the first row is read. The stored value is the last serial used, so one is
                // added; for example, a stored 120 makes 121 the serial of the first exported row.
                int lnCqdsrl = Convert.ToInt32(tdtCheque.Rows[0]["cqdsrl"]) + 1;
                DataTable tdtChqMaster = new DataTable();
                DataTable tdtChqDetails = new DataTable();
                string lcFilePath = string.Empty;


                // The folder is created before the blank check below, and a failure here returns
                // null after closing the connection.
                if (loLdcommon.Createdirectory(tcFilepath) == false)
                {
                    loLdcommon.gcErrormessage = "(*)Unable to create file directory";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    return null;
                }

                // A blank path falls back to the system temp folder. A given path is only trimmed
                // and then joined directly to file names, so it must end with a directory
                // separator.
                if (tcFilepath.Trim() == "")
                {
                    lcFilePath = Path.GetTempPath();
                }
                else
                {
                    lcFilePath = tcFilepath.Trim();
                }

                DataTable ldtRiskmaster = new DataTable();
                // Loads every risk row of the firm, left-joined to rapa_master on risk number,
                // branch and firm, with -1 for instcode and instid where no match exists.
                lcSqlstatement = "Select a.riskno,a.mastercode,a.fathername,a.isheadoffice,a.branchcode,a.location,nvl(b.instcode,-1) instcode," + "nvl( b.instid,-1) instid   from " + " risk_master a left outer join rapa_master b on a.riskno=b.riskno and a.branchcode=b.branchcode and a.firmcode=b.firmcode" + " where a.firmcode = :firmcode";
                OracleDataAdapter loRiskadapter = new OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
                loRiskadapter.SelectCommand.BindByName = true;
                loRiskadapter.SelectCommand.Parameters.Add("firmcode", loLdcommon.gcFirmnumber);
                loLdcommon.moDataadapter = loRiskadapter;
                loLdcommon.moDataadapter.Fill(ldtRiskmaster);
                // The key on mastercode lets the loop look rows up with Rows.Find. Setting it
                // throws if mastercode holds duplicates or nulls, and the catch then ends the
                // export.
                ldtRiskmaster.PrimaryKey = new DataColumn[] { ldtRiskmaster.Columns["mastercode"] };

                lcSqlstatement = string.Empty;
                loContext.Table = new DataTable();
                // A DTD in the input causes an exception, and no external resource is resolved
                // while reading.
                XmlReaderSettings loXmlSettings = new XmlReaderSettings();
                loXmlSettings.DtdProcessing = DtdProcessing.Prohibit;
                loXmlSettings.XmlResolver = null;
                // ReadXml infers the schema from the file, so the columns read in the loop
                // (credit, debit, ourbankaccountno, micr, ifsc, ourinstcode, ourinstname,
                // ourbankbranchno, payableamt, shareholder) must be present in it.
                using (XmlReader loXmlReader = XmlReader.Create(lcFilePath + tcXmlFile, loXmlSettings))
                {
                    loContext.Table.ReadXml(loXmlReader);
                }

                bool lbReloadliveserver = false;
                DataTable ldtExport = new DataTable();
                // This one-row query only supplies the schema of the table returned to the caller,
                // and the "fname" column is added for the row that names the master file.
                lcSqlstatement = "select riskno from risk_master where rownum=1";
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
                // Fill adds the row the query returns when risk_master is not empty, so the
                // file-name row added below can be the second row of this table rather than the
                // only one.
                loLdcommon.moDataadapter.Fill(ldtExport);
                ldtExport.Columns.Add("fname");
                // tnpay stays 0 and is written as that field of every master line.
                int tnpay = 0;
                // Each name is folder + prefix + the local time as ddMMyyyyHHmmss (14 digits) +
                // ".txt". Every name reads DateTime.Now separately, so with the three-second pause
                // the MAR and MAS stamps differ.
                string lcMarfilename = lcFilePath + "PaymMAR" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".txt";
                // The status writer is opened before the thread starts because WriteStatus writes
                // through it. It is closed only after the wait loop below sees the thread finish.
                loContext.Writer = new StreamWriter(lcMarfilename);
                Thread newThread = null;
                newThread = new Thread(loContext.WriteStatus);
                newThread.Name = "Payment Master";
                // From here both threads read loContext.Table. The main thread clears it only
                // after the wait loop.
                newThread.Start();
                // The main thread pauses three seconds after starting the status thread, before it
                // opens the MAS and FIN files.
                Thread.Sleep(3000);
                string lcMasfilename = lcFilePath + "PaymMAS" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".txt";
                StreamWriter loMasWriter = null;
                loMasWriter = new StreamWriter(lcMasfilename);
                DataRow loRow;
                loRow = ldtExport.NewRow();
                // Only the master file's path is returned through this table; the FIN, list and
                // status paths go out through the out parameters.
                loRow["fname"] = lcMasfilename;
                ldtExport.Rows.Add(loRow);
                string lcFinfilename = lcFilePath + "PaymFIN" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".txt";
                StreamWriter loFinWriter = null;
                loFinWriter = new StreamWriter(lcFinfilename);
                // lnInstrumentno starts at the caller's cheque/DD number. It is reassigned for every
                // row that is written.
                long lnInstrumentno = tnCqddno;
                // A row is exported only when credit > 0, debit == 0 and ourbankaccountno is not
                // empty. Other rows write nothing and take no serial or cheque number.
                for (int liRow = 0; liRow <= loContext.Table.Rows.Count - 1; liRow++)
                {
                    if (Convert.ToDouble(loContext.Table.Rows[liRow]["credit"]) > 0)
                    {
                        if (Convert.ToDouble(loContext.Table.Rows[liRow]["debit"]) == 0)
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString(loContext.Table.Rows[liRow]["ourbankaccountno"])))
                            {
                                lcSqlstatement = string.Empty;
                                // lcComma is quote-comma-quote, so values joined with it come out
                                // as separate quoted fields, and lcEmptyString is a quoted single
                                // space.
                                string lcEmptyString = "\" \"";
                                string lcComma = "\",\"";
                                string lcQuote = "\"";
                                string lcZero = "0";
                                string lcCrlf = Environment.NewLine;
                                int tnAuthshares = 0;
                                string lcourbankaccno = Convert.ToString(loContext.Table.Rows[liRow]["ourbankaccountno"]);
                                string lcReference = string.Empty;
                                string lcInstcode = string.Empty;

                                // These padded blanks are replaced by the row's micr and ifsc
                                // values a few lines below.
                                string lcIfsccode = string.Empty.PadLeft(10,' ');
                                string cMicrcode = string.Empty.PadLeft(10, ' ');
                                string lcInstname = string.Empty;
                                // Post-increment: this row takes the current serial and the
                                // counter moves on. After the loop lnCqdsrl is one past the last
                                // serial used, so the last used is lnCqdsrl - 1, and that is stored.
                                int lnSerial = lnCqdsrl++;
                                string lcSerial = lnSerial.ToString().Trim();
                                lcInstname = string.Empty;
                                cMicrcode = Convert.ToString(loContext.Table.Rows[liRow]["micr"]);
                                lcIfsccode = Convert.ToString(loContext.Table.Rows[liRow]["ifsc"]);
                                // Reference is "CQ", then the series code right-padded to 5, then
                                // the serial left-padded with zeros to 7. For example, series "AB"
                                // with serial 121 gives "CQAB   0000121". A longer code or serial
                                // is not cut short.
                                lcReference = "CQ" + tcSeriescode.PadRight(5, ' ') + lcSerial.PadLeft(7, '0');
                                lcInstcode = Convert.ToString(loContext.Table.Rows[liRow]["ourinstcode"]);
                                lcInstname = Convert.ToString(loContext.Table.Rows[liRow]["ourinstname"]);
                                // A row whose ourinstcode is "-1" takes the next cheque number
                                // from tnCqddno, which then advances; other rows use their
                                // ourbankbranchno. For example, starting at 5000, two such rows
                                // get 5000 and 5001. tnCqddno is passed by value, so the caller
                                // does not see the advance.
                                if ((Convert.ToString(loContext.Table.Rows[liRow]["ourinstcode"]) == "-1"))
                                {
                                    lnInstrumentno = tnCqddno;
                                    tnCqddno += 1;
                                }
                                else
                                {
                                    lnInstrumentno = Convert.ToInt64(loContext.Table.Rows[liRow]["ourbankbranchno"]);
                                }
                                string lcNarration = string.Empty;
                                string newnarration1 = tcNarrationline1;
                                string newnarration2 = tcNarrationline2;
                                string newnarration3 = tcNarrationline3;
                                string newnarration4 = tcNarrationline4;
                                // The caller's four narration lines are used unless a risk row has
                                // a mastercode equal to the upper-cased, trimmed ourinstcode. In
                                // that case each line comes from PaymentnarrationLegend fed a
                                // different risk field (mastercode, fathername, isheadoffice,
                                // location) with otherwise identical arguments. For NEFT, RTGS or
                                // IMPS the code itself goes in the instrument position; otherwise
                                // the instrument number does.
                                if (ldtRiskmaster.Rows.Count != 0)
                                {
                                    var loRiskrow = ldtRiskmaster.Rows.Find(lcInstcode.ToUpper().Trim());
                                    if ((loRiskrow != null))
                                    {
                                        newnarration1 = loRiskinfo.PaymentnarrationLegend(Convert.ToString(loRiskrow["mastercode"]), Convert.ToString(loContext.Table.Rows[liRow]["ourinstname"]).Trim() == string.Empty ? "" : Convert.ToString(loContext.Table.Rows[liRow]["ourinstname"]), string.IsNullOrEmpty(cMicrcode) ? "" : cMicrcode, lcInstname, "", ((lcInstcode.Trim() == "NEFT" || lcInstcode.Trim() == "RTGS" || lcInstcode.Trim() == "IMPS") ? lcInstcode.Trim() : lnInstrumentno.ToString().Trim()), Convert.ToString(loContext.Table.Rows[liRow]["payableamt"]));
                                        newnarration2 = loRiskinfo.PaymentnarrationLegend(Convert.ToString(loRiskrow["fathername"]), Convert.ToString(loContext.Table.Rows[liRow]["ourinstname"]).Trim() == string.Empty ? "" : Convert.ToString(loContext.Table.Rows[liRow]["ourinstname"]), string.IsNullOrEmpty(cMicrcode) ? "" : cMicrcode, lcInstname, "", ((lcInstcode.Trim() == "NEFT" || lcInstcode.Trim() == "RTGS" || lcInstcode.Trim() == "IMPS") ? lcInstcode.Trim() : lnInstrumentno.ToString().Trim()), Convert.ToString(loContext.Table.Rows[liRow]["payableamt"]));
                                        newnarration3 = loRiskinfo.PaymentnarrationLegend(Convert.ToString(loRiskrow["isheadoffice"]), Convert.ToString(loContext.Table.Rows[liRow]["ourinstname"]).Trim() == string.Empty ? "" : Convert.ToString(loContext.Table.Rows[liRow]["ourinstname"]), string.IsNullOrEmpty(cMicrcode) ? "" : cMicrcode, lcInstname, "", ((lcInstcode.Trim() == "NEFT" || lcInstcode.Trim() == "RTGS" || lcInstcode.Trim() == "IMPS") ? lcInstcode.Trim() : lnInstrumentno.ToString().Trim()), Convert.ToString(loContext.Table.Rows[liRow]["payableamt"]));
                                        newnarration4 = loRiskinfo.PaymentnarrationLegend(Convert.ToString(loRiskrow["location"]), Convert.ToString(loContext.Table.Rows[liRow]["ourinstname"]).Trim() == string.Empty ? "" : Convert.ToString(loContext.Table.Rows[liRow]["ourinstname"]), string.IsNullOrEmpty(cMicrcode) ? "" : cMicrcode, lcInstname, "", ((lcInstcode.Trim() == "NEFT" || lcInstcode.Trim() == "RTGS" || lcInstcode.Trim() == "IMPS") ? lcInstcode.Trim() : lnInstrumentno.ToString().Trim()), Convert.ToString(loContext.Table.Rows[liRow]["payableamt"]));
                                    }
                                }

                                // The master line is built in a fixed field order that the reader
                                // of the file depends on, so fields must not be reordered or
                                // dropped. The order starts with reference, voucher date,
                                // cash/bank code, our account, shareholder, instrument number and
                                // credit.
                                lcNarration = lcReference + lcComma;
                                // In the custom format the '/' is replaced by the current
                                // culture's date separator.
                                lcNarration = lcNarration + Convert.ToString(string.Format("{0:dd/MM/yyyy}", tdVoucherdate)) + lcComma;
                                lcNarration = lcNarration + tcCashbankcode + lcComma;
                                lcNarration = lcNarration + lcourbankaccno + lcComma;
                                lcNarration = lcNarration + loContext.Table.Rows[liRow]["shareholder"].ToString() + lcComma;
                                lcNarration = lcNarration + lnInstrumentno.ToString().Trim() + lcComma;
                                // Credit is parsed to double and printed back, so for example
                                // "100.50" is written as "100.5", using the current culture.
                                lcNarration = lcNarration + Convert.ToString(Convert.ToDouble(loContext.Table.Rows[liRow]["credit"])) + lcComma;
                                lcNarration = lcNarration + lcEmptyString + lcComma;
                                lcNarration = lcNarration + lcComma + lcComma;
                                lcNarration = lcNarration + Convert.ToString(loContext.Table.Rows[liRow]["payableamt"]) + lcComma;
                                lcNarration = lcNarration + Convert.ToString(Convert.ToDouble(loContext.Table.Rows[liRow]["credit"])) + lcComma;
                                lcNarration = lcNarration + lcQuote + lcComma;
                                lcNarration = lcNarration + newnarration1 + lcComma;
                                lcNarration = lcNarration + newnarration2 + lcComma;
                                lcNarration = lcNarration + newnarration3 + lcComma;
                                lcNarration = lcNarration + newnarration4 + lcComma;
                                lcNarration = lcNarration + Convert.ToString(tnpay) + lcComma;
                                lcNarration = lcNarration + lcEmptyString;
                                lcNarration = lcNarration + lcIfsccode + lcComma;
                                lcNarration = lcNarration + lcComma;
                                lcNarration = lcNarration + cMicrcode + lcComma;
                                lcNarration = lcNarration + lcComma;
                                lcNarration = lcNarration + lcZero + lcComma;
                                lcNarration = lcNarration + lcComma;
                                lcNarration = lcNarration + Convert.ToString(tnAuthshares) + lcComma;
                                // The newline is embedded in the text, so the single WriteLine
                                // below emits this record as two physical lines.
                                lcNarration = lcNarration + lcCrlf + lcComma;
                                lcNarration = lcNarration + lcComma;
                                lcNarration = lcNarration + "GENUINE S";
                                lcNarration = lcNarration + lcInstcode + lcComma;
                                lcNarration = lcNarration + lcComma;
                                lcNarration = lcNarration + ",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\"";
                                loMasWriter.WriteLine(lcNarration);

                                string lcFinline = string.Empty;
                                // The FIN line holds payable amount, reference, instrument number
                                // and credit. Unlike the master line, credit here is the XML text
                                // unchanged.
                                lcFinline = Convert.ToString(loContext.Table.Rows[liRow]["payableamt"]) + lcComma;
                                lcFinline = lcFinline + lcReference + lcComma;
                                lcFinline = lcFinline + lnInstrumentno.ToString().Trim() + lcComma;
                                lcFinline = lcFinline + loContext.Table.Rows[liRow]["credit"].ToString() + lcComma;
                                loFinWriter.WriteLine(lcFinline);
                            }
                        }
                    }
                }

                // The MAS and FIN writers are closed right after the loop so their content is
                // flushed before the wait and the serial update; the Dispose calls further down
                // repeat this.
                if (loMasWriter != null)
                {
                    loMasWriter.Close();
                }


                if (loFinWriter != null)
                {
                    loFinWriter.Close();
                }



                DataTable ldtBankdetails = new DataTable();
                lcSqlstatement = string.Empty;

                // The list file is created empty and closed at once; only its path is returned,
                // through tcStkFilename.
                string lcListfilename = lcFilePath + "PAYMLIST" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".txt";

                StreamWriter loListwriter = new StreamWriter(lcListfilename);
                loListwriter.Close();

                // Waits for the status thread and leaves when the thread is stopped or unstarted.
                // It also leaves when gcErrormessage is set and does not begin with "MQ": the
                // thread is aborted if it is Running, and left alone otherwise. Otherwise the loop
                // checks again every 30 seconds, so the return can come up to 30 seconds after the
                // thread ends.
                while (true)
                {

                    if (newThread == null)
                    {
                        break;
                    }
                    if (newThread != null)
                    {

                        if (newThread.ThreadState == ThreadState.Stopped)
                        {
                            break;
                        }
                    }

                    if (newThread != null)
                    {

                        if (newThread.ThreadState == ThreadState.Unstarted)
                        {
                            break;
                        }
                    }

                    if (!string.IsNullOrEmpty(loLdcommon.gcErrormessage))
                    {

                        if ((loLdcommon.gcErrormessage.Substring(0, 2) != "MQ"))
                        {


                            if (newThread.ThreadState != ThreadState.Running)
                            {
                                break;
                            }

                            newThread.Abort();
                            break;
                        }
                    }
                    Thread.Sleep(30000);
                }
                newThread = null;

                // The status writer is closed only now, after the wait, because the thread writes
                // through it until it ends.
                loContext.Writer.Close();
                ldtExport.TableName = "Export";
                loCommand.CommandType = CommandType.Text;
                OracleTransaction loTran = null;
                // The transaction covers only the serial update and reuses the command created at
                // the start.
                loTran = loLdcommon.gcConn.BeginTransaction();
                loCommand.Transaction = loTran;
                loCommand.BindByName = true;
                // The counter update runs only after all files are written, so a failure before
                // this point leaves the stored serial unchanged. The last serial used is stored
                // back into cqdsrl, using the same filter as the earlier select, so the next export
                // goes on from it.
                loCommand.CommandText = "Update cqddet set cqdsrl=:cqddno " + " where firmcode=:firmcode and " + " doctypecode=:doctypecode " + " and finyear=" + loLdcommon.gnFinancialyear.ToString();
                loCommand.CommandText = loCommand.CommandText + " and doctypetag=:doctypetag";
                loCommand.Parameters.Clear();
                // Worked example: stored 120, three qualifying rows use 121 to 123 and leave
                // lnCqdsrl at 124, so 123 is stored. With no qualifying rows, 120 is written back
                // unchanged.
                loCommand.Parameters.Add("cqddno", lnCqdsrl - 1);
                loCommand.Parameters.Add("firmcode", loLdcommon.gcFirmnumber);
                loCommand.Parameters.Add("doctypecode", tcSeriescode);
                loCommand.Parameters.Add("doctypetag", tcSeriestag);
                loCommand.ExecuteNonQuery();
                loTran.Commit();
                // lbReloadliveserver is never set to true in this method, so the first message is
                // the one that is set.
                if (!lbReloadliveserver)
                {
                    loLdcommon.gcErrormessage = "(*)Downloaded Files will be opened now.";
                }
                else
                {
                    loLdcommon.gcErrormessage = "(*)Downloaded Files will be opened now.Linked Live Server Details Found.";
                }
                // The out names are filled only on this success path; every early return leaves
                // them null.
                tcFinFilename = lcFinfilename;
                tcStkFilename = lcListfilename;
                tcMarFilename = lcMarfilename;
                lcSqlstatement = string.Empty;
                // Selects bank rows effective by today that pass the range filters for this firm.
                // Each kept row's effectivedate must equal the latest non-cancelled effectivedate
                // for the same firm, branch, year and bank that is in force today. Today's date is
                // embedded as a dd/MM/yyyy literal read by to_date with the same mask, and the
                // rows are sorted by isdefaultbank, then prodorfundshare.
                lcSqlstatement += "Select bankin, bankbranch,bankbranchcode,bankifsccode,bankaccountno,bankaccounttype,bankid from  Bankdetails ";
                lcSqlstatement += " where effectivedate<=to_date('" + string.Format("{0:dd/MM/yyyy}", tdTodaydate) + "','DD/MM/YYYY')";
                lcSqlstatement += " and lowerdenom<=0 and higherdenom>0 and lowertransamt<=0 and highertransamt>0 and lowerphmny<=0 and higherphmny>0";
                lcSqlstatement += " and maximumamt>0 and nooftimesinayear>0";
                // With tnIgnoreSebimtfproduct equal to 1, rows flagged whethersebimtf are dropped.
                // So are rows whose shareholderbankid is the bank of a risk row with
                // additionalbankno > 0, category other than '110', and a demat number that is
                // blank or not 16 characters long. The inner query adds the same flag filter
                // below.
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlstatement += " and whethersebimtf=0 and  shareholderbankid not in (select distinct bankid from risk_master";
                    lcSqlstatement += " where additionalbankno>0 and riskcatgcode<>'110'";
                    lcSqlstatement += " and ((trim(demataccountctnumber) is null) or (length(trim(demataccountctnumber))<>16)))";
                }
                lcSqlstatement = lcSqlstatement + " and firmcode=:firmcode";
                lcSqlstatement = lcSqlstatement + " and effectivedate=(select max(effectivedate) from  Bankdetails a " + " where a.firmcode=Bankdetails.firmcode" + " and a.branchcode=Bankdetails.branchcode" + " and a.finyear=Bankdetails.finyear and a.cancel=0";
                lcSqlstatement = lcSqlstatement + " and a.effectivedate<=to_date('" + string.Format("{0:dd/MM/yyyy}", tdTodaydate) + "','DD/MM/YYYY')";
                lcSqlstatement = lcSqlstatement + " and a.expirydate>=to_date('" + string.Format("{0:dd/MM/yyyy}", tdTodaydate) + "','DD/MM/YYYY')";
                if (tnIgnoreSebimtfproduct == 1)
                {
                    lcSqlstatement += " and a.whethersebimtf=0";
                }
                lcSqlstatement += " and lowerdenom<=0 and higherdenom>0 and lowertransamt<=0 and higherphmny>0 and a.bankid=Bankdetails.bankid)";
                lcSqlstatement += " order by isdefaultbank,prodorfundshare";

                OracleDataAdapter loBankadapter = new OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
                loBankadapter.SelectCommand.BindByName = true;
                loBankadapter.SelectCommand.Parameters.Add("firmcode", loLdcommon.gcFirmnumber);
                loLdcommon.moDataadapter = loBankadapter;
                loLdcommon.moDataadapter.Fill(ldtBankdetails);
                // The caller finds the two returned tables by the names "Export" and
                // "MFBankdetails".
                ldtBankdetails.TableName = "MFBankdetails";
                lcSqlstatement = string.Empty;
                if (loStreamreader != null)
                {
                    loStreamreader.Dispose();
                }

                if (loMasWriter != null)
                {
                    loMasWriter.Dispose();
                }

                if (loFinWriter != null)
                {
                    loFinWriter.Dispose();
                }

                if (loContext.Writer != null)
                {
                    loContext.Writer.Dispose();
                }

                loStreamreader = null;
                loMasWriter = null;
                loFinWriter = null;
                loContext.Writer = null;
                // The working tables are cleared and disposed, but ldtExport and ldtBankdetails
                // are kept because they go into the returned data set.
                loContext.Table.Rows.Clear();
                ldtRiskmaster.Rows.Clear();
                tdtChqMaster.Rows.Clear();
                tdtChqDetails.Rows.Clear();
                tdtCheque.Rows.Clear();
                loContext.Table.Dispose();
                ldtRiskmaster.Dispose();
                tdtChqMaster.Dispose();
                tdtChqDetails.Dispose();
                tdtCheque.Dispose();
                if (loTran!=null) { loTran.Dispose();loTran = null; }
                if (loCommand != null)
                {
                    loCommand.Parameters.Clear();
                    loCommand.Dispose();
                    loCommand = null;
                }

                DataSet ldsExport = new DataSet();
                ldsExport.Tables.Add(ldtExport);
                ldsExport.Tables.Add(ldtBankdetails);
                // The connection is closed before returning; the finally block still disposes it
                // and sets gcConn to null.
                if ((loLdcommon != null && !(loLdcommon.gcConn == null)))
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                }

                return ldsExport;
            }
            catch (Exception ex)
            {
                int lnLinenumber = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, ":line "))
                {
                    if (Microsoft.VisualBasic.Conversion.Val(System.Text.RegularExpressions.Regex.Match(ex.StackTrace, ":line ").Index) > 0)
                    {
                        lnLinenumber = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line", 0) + 6)));
                    }
                }
                // The catch runs inside findemexport, so GetCurrentMethod reports that name in the
                // message.
                loLdcommon.gcErrormessage = "System Error Number: " + ex.Message + Environment.NewLine + "Function Name: " + System.Reflection.MethodBase.GetCurrentMethod().Name + "Line Number:" + lnLinenumber.ToString();
                if (!(loStreamreader == null))
                {
                    loStreamreader.Close();
                }
                if (loStreamreader != null)
                {
                    loStreamreader.Dispose();
                }

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // The log gets the stack trace, the message, the firm, the user id joined to the
                // IP address, and the last SQL text. That text is empty if the failure came after
                // the statement was cleared.
                loLdcommon.WriteToErrorLog("F", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcSqlstatement);
                return null;
            }
            finally
            {
                // Runs after every return, early ones included. It disposes only the adapter
                // currently held in moDataadapter, then the connection, and leaves both fields
                // null for the caller.
                if (loLdcommon.moDataadapter!=null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                if (loLdcommon.gcConn != null)
                {
                    loLdcommon.gcConn.Dispose();
                }
                loLdcommon.gcConn = null;
            }
        }
    }
}
