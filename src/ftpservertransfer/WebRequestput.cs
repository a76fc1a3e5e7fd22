using System;
using System.IO;
using System.Net;

namespace ftpservertransfer
{
    public class WebRequestput
    {
        /// <summary>
        /// Sends the local file to the server under the remote name through WebRequest: an ftp,
        /// http or file address alike. A blank server means the session's gcOracledmpdir, the
        /// server folder the upload procedure reads from. Success leaves gcErrormessage starting
        /// with "DB"; a failure says why.
        /// </summary>
        public static void Serverfileupload(string tcServer, string tcLocalfile, string tcRemotename, Ldcommon.ldclasslibrary loLdcommon)
        {
            try
            {
                string lcServer = String.IsNullOrWhiteSpace(tcServer) ? loLdcommon.gcOracledmpdir : tcServer;
                string lcAddress = lcServer.Trim().TrimEnd('/', '\\') + "/" + tcRemotename;
#pragma warning disable SYSLIB0014
                WebRequest loRequest = WebRequest.Create(lcAddress);
#pragma warning restore SYSLIB0014
                loRequest.Method = loRequest is FtpWebRequest ? WebRequestMethods.Ftp.UploadFile : "PUT";
                byte[] laContent = File.ReadAllBytes(tcLocalfile);
                loRequest.ContentLength = laContent.Length;
                using (Stream loStream = loRequest.GetRequestStream())
                {
                    loStream.Write(laContent, 0, laContent.Length);
                }
                loRequest.GetResponse().Close();
                loLdcommon.gcErrormessage = "DB File " + Path.GetFileName(tcLocalfile) + " uploaded as " + lcAddress;
            }
            catch (Exception loEx)
            {
                loLdcommon.gcErrormessage = "Upload of " + tcLocalfile + " failed : " + loEx.Message;
            }
        }
    }
}
