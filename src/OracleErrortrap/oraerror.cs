namespace OracleErrortrap
{
    public class oraerror
    {
        /// <summary>
        /// Puts the Oracle error into the session's gcErrormessage, keeping its ORA- code first.
        /// </summary>
        public static void Oraclegenericerror(string tcMessage, Ldcommon.ldclasslibrary loLdcommon)
        {
            loLdcommon.gcErrormessage = "Oracle Error : " + (tcMessage ?? string.Empty).Trim();
        }
    }
}
