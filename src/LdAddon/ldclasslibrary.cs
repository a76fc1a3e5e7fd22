/*
 * Reads exchange parameter rows for the session's firm through an adapter on the session's open
 * connection, building the filter at run time. The fixed firm, exchange and segment condition is
 * joined by one named condition for each optional code that is given. The outcome goes into
 * loLdcommon.gcErrormessage instead of being thrown.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace LdAddon
{
    public class ldclasslibrary
    {
        /// <summary>
        /// The firm's exchange parameter rows for the exchange and segment numbers, each code
        /// narrowing the rows only when it is not blank. gcErrormessage starts with a two-character
        /// status ("OK", or "ER" with why), and the returned table carries the same two characters
        /// as its TableName.
        /// </summary>
        public DataTable getExchangeparameter(int tnExchangeno, int tnSegmentno, string tcExchangecode, string tcSegmentcode, string tcParametername, string tcParametercode,
            string tcParametertype, string tcParametervalue, Ldcommon.ldclasslibrary loLdcommon)
        {
            DataTable ldtParameters = new DataTable();
            try
            {
                string lcSql = "select * from exchangeparameter where firmnumber = :firmnumber and exchangeno = :exchangeno and segmentno = :segmentno";
                OracleDataAdapter loAdapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                // Binding by name lets each extra condition add its parameter in loop order,
                // whatever the position of its placeholder in the text.
                loAdapter.SelectCommand.BindByName = true;
                loAdapter.SelectCommand.Parameters.Add("firmnumber", loLdcommon.gcFirmnumber);
                loAdapter.SelectCommand.Parameters.Add("exchangeno", tnExchangeno);
                loAdapter.SelectCommand.Parameters.Add("segmentno", tnSegmentno);
                string[] laColumns = { "exchangecode", "segmentcode", "parametername", "parametercode", "parametertype", "parametervalue" };
                string[] laValues = { tcExchangecode, tcSegmentcode, tcParametername, tcParametercode, tcParametertype, tcParametervalue };
                // Columns and values pair by index. With tcExchangecode " NSE" and every other
                // code blank, the text gains " and exchangecode = :exchangecode" bound to "NSE"; a
                // blank or null value adds nothing.
                for (int lnI = 0; lnI < laColumns.Length; lnI++)
                {
                    if (!String.IsNullOrWhiteSpace(laValues[lnI]))
                    {
                        lcSql += " and " + laColumns[lnI] + " = :" + laColumns[lnI];
                        loAdapter.SelectCommand.Parameters.Add(laColumns[lnI], laValues[lnI].Trim());
                    }
                }
                // The adapter's command was built from the base text, so the grown string has to
                // be set back on it before Fill.
                loAdapter.SelectCommand.CommandText = lcSql;
                loAdapter.Fill(ldtParameters);
                loAdapter.Dispose();
                loLdcommon.gcErrormessage = "OK Exchange parameters found " + ldtParameters.Rows.Count.ToString();
            }
            catch (Exception loEx)
            {
                loLdcommon.gcErrormessage = "ER Exchange parameters not read : " + loEx.Message;
            }
            // Both messages begin with "OK" or "ER", so the table is named one of those two; the
            // table is returned on failure as well.
            ldtParameters.TableName = loLdcommon.gcErrormessage.Substring(0, 2);
            return ldtParameters;
        }
    }
}
