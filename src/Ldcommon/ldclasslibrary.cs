using System;
using System.Data;
using System.IO;
using Oracle.ManagedDataAccess.Client;
using EmbeddedResources;

namespace Ldcommon
{
    /// <summary>
    /// The session the host fills before each call: the open connection, the adapter the job
    /// leaves for its finally block, the firm, user, branch and filter settings, and the shared
    /// helpers the jobs call.
    /// </summary>
    public class ldclasslibrary
    {
        public OracleConnection gcConn;
        public OracleDataAdapter moDataadapter;

        public string gcErrormessage = string.Empty;
        public string gcWarningmessage = string.Empty;
        public string gcFirmnumber = string.Empty;
        public string gcUserid = string.Empty;
        public string gcLoginipaddress = string.Empty;
        public string gcBranchid = string.Empty;
        public string gcBranchcode = string.Empty;
        public string gcFinancialyear = string.Empty;
        public string gcFinancialsorting = string.Empty;
        public string gcOracledmpdir = string.Empty;

        public int gnFinancialyear;
        public int gnSubho;
        public int gnIndividuallogin;
        public int gnFamilyfilter;
        public int gnSubFamilyfilter;
        public int gnDealerfilter;
        public int gnTeamleaderfilter;
        public int gnIntroducerfilter;
        public int gnRelationshipfilter;
        public int gnCurDealerfilter;

        public string[] gaSubbranchho = new string[0];
        public string[] gaSubbranchcode = new string[0];

        /// <summary>
        /// Appends one entry with the six values to Errorlog.txt beside the program. Logging never
        /// throws.
        /// </summary>
        public void WriteToErrorLog(string tcSource, string tcStacktrace, string tcMessage, string tcFirmnumber, string tcUser, string tcSql)
        {
            try
            {
                File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "Errorlog.txt"), DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " | Source: " + tcSource + " | Firm: " + tcFirmnumber + " | User: " + tcUser + Environment.NewLine
                    + "Message: " + tcMessage + Environment.NewLine + "Sql: " + tcSql + Environment.NewLine + "Stack: " + tcStacktrace + Environment.NewLine + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates the folder. True when it exists afterwards, and true for a blank path, which
        /// the caller then replaces with the temp folder; false with gcErrormessage when it can't.
        /// </summary>
        public bool Createdirectory(string tcPath)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(tcPath))
                {
                    return true;
                }
                Directory.CreateDirectory(tcPath.Trim());
                return Directory.Exists(tcPath.Trim());
            }
            catch (Exception loEx)
            {
                gcErrormessage = "Unable to create directory " + tcPath + " : " + loEx.Message;
                return false;
            }
        }

        /// <summary>
        /// 1 when the firm's lock records hold no lock of the module covering the date, else 0
        /// with the reason in gcErrormessage.
        /// </summary>
        public int checklockstatus(string tcModule, string tcBranchcode, string tcUserid, int tnBatchnumber, string tcRemarks, DateTime tdLockdate, bool tlShowmessage)
        {
            try
            {
                DataTable ldtLocks = new DataTable();
                OracleDataAdapter loAdapter = new OracleDataAdapter("select modulecode, fromdate, todate from lockstatus where firmnumber = :firmnumber and modulecode = :modulecode and fromdate <= :lockdate and todate >= :lockdate", gcConn);
                loAdapter.SelectCommand.BindByName = true;
                loAdapter.SelectCommand.Parameters.Add("firmnumber", gcFirmnumber);
                loAdapter.SelectCommand.Parameters.Add("modulecode", tcModule);
                loAdapter.SelectCommand.Parameters.Add("lockdate", tdLockdate.Date);
                loAdapter.Fill(ldtLocks);
                loAdapter.Dispose();
                if (ldtLocks.Rows.Count > 0)
                {
                    gcErrormessage = "(*)" + tcModule + " is locked for " + tdLockdate.ToString("dd/MM/yyyy");
                    return 0;
                }
                return 1;
            }
            catch (Exception loEx)
            {
                gcErrormessage = "(*)Lock status not read : " + loEx.Message;
                return 0;
            }
        }

        /// <summary>
        /// The text of a message id. The ids are those of the hidden strings, so it reads them
        /// through ResourceStrings.
        /// </summary>
        public object getMessageValue(int tnMessageid)
        {
            return ResourceStrings.GetString(tnMessageid);
        }

        /// <summary>
        /// The firm's setup parameter rows of the given module and type; "OK" leads gcErrormessage
        /// on success, "ER" on failure.
        /// </summary>
        public DataTable getsetupparameters(int tnModule, int tnParametertype)
        {
            DataTable ldtParameters = new DataTable();
            try
            {
                OracleDataAdapter loAdapter = new OracleDataAdapter("select * from setupparameters where firmnumber = :firmnumber and moduleno = :moduleno and parametertype = :parametertype", gcConn);
                loAdapter.SelectCommand.BindByName = true;
                loAdapter.SelectCommand.Parameters.Add("firmnumber", gcFirmnumber);
                loAdapter.SelectCommand.Parameters.Add("moduleno", tnModule);
                loAdapter.SelectCommand.Parameters.Add("parametertype", tnParametertype);
                loAdapter.Fill(ldtParameters);
                loAdapter.Dispose();
                gcErrormessage = "OK Setup parameters found " + ldtParameters.Rows.Count.ToString();
            }
            catch (Exception loEx)
            {
                gcErrormessage = "ER Setup parameters not read : " + loEx.Message;
            }
            return ldtParameters;
        }

        /// <summary>
        /// Records a written file's statistics for the firm and user; returns "OK" or why not.
        /// </summary>
        public string setUserImportFilesstat(DateTime tdFiledate, string tcFiletype, string tcFilename, string tcExchangecode, string tcSegmentcode, int tnErrorrecords,
            long tnRecordsread, long tnRecordswritten, long tnFilesize, DateTime tdFilewritten, int tnBatchnumber, int tnUploadflag)
        {
            try
            {
                OracleCommand loCommand = new OracleCommand("insert into userimportfilesstat (firmnumber, userid, filedate, filetype, filename, exchangecode, segmentcode, errorrecords, recordsread, recordswritten, filesize, filewritten, batchnumber, uploadflag) "
                    + "values (:firmnumber, :userid, :filedate, :filetype, :filename, :exchangecode, :segmentcode, :errorrecords, :recordsread, :recordswritten, :filesize, :filewritten, :batchnumber, :uploadflag)", gcConn);
                loCommand.BindByName = true;
                loCommand.Parameters.Add("firmnumber", gcFirmnumber);
                loCommand.Parameters.Add("userid", gcUserid);
                loCommand.Parameters.Add("filedate", tdFiledate);
                loCommand.Parameters.Add("filetype", tcFiletype);
                loCommand.Parameters.Add("filename", tcFilename);
                loCommand.Parameters.Add("exchangecode", tcExchangecode);
                loCommand.Parameters.Add("segmentcode", tcSegmentcode);
                loCommand.Parameters.Add("errorrecords", tnErrorrecords);
                loCommand.Parameters.Add("recordsread", tnRecordsread);
                loCommand.Parameters.Add("recordswritten", tnRecordswritten);
                loCommand.Parameters.Add("filesize", tnFilesize);
                loCommand.Parameters.Add("filewritten", tdFilewritten);
                loCommand.Parameters.Add("batchnumber", tnBatchnumber);
                loCommand.Parameters.Add("uploadflag", tnUploadflag);
                loCommand.ExecuteNonQuery();
                loCommand.Dispose();
                return "OK";
            }
            catch (Exception loEx)
            {
                return "ER File statistics not saved : " + loEx.Message;
            }
        }
    }
}
