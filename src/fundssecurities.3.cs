using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using Microsoft.VisualBasic;
using Business;
using Ldcommon;

namespace fundssecuritiesflush
{
    public partial class fundssecurities : BllDisposable
    {
        public DataSet qfomailmergeclientlist(Ldcommon.ldclasslibrary loLdcommon, System.DateTime tdTodaydate, LdAddon.ldclasslibrary loLdAddon, int tnBatchnumber, string tcClientfilter, string tcStartclientcode, string tcEndclientcode, string tcMasterfilter)
        {

            string gcCommand = String.Empty;

            try
            {
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = (string)loLdcommon.getMessageValue(1);
                    return null;
                }

                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = (string)loLdcommon.getMessageValue(205);
                    if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                    return null;
                }

                string gcOtherclientcode = string.Empty;
                bool lbClientrange = false;

                if (tcClientfilter.Trim() != string.Empty || tcMasterfilter.Trim() != string.Empty)
                {
                    if (tcClientfilter.Contains("in"))
                    {
                        gcOtherclientcode = " t.client_code " + tcClientfilter + " ";
                    }
                    else if (tcClientfilter.Contains("="))
                    {
                        gcOtherclientcode = " t.client_code " + (tcClientfilter.Replace("=", "<>")) + " ";
                    }
                    else
                    {
                        gcOtherclientcode = tcMasterfilter;
                    }
                }
                else if (tcStartclientcode != string.Empty)
                {
                    if (tcEndclientcode != string.Empty)
                    {
                        gcOtherclientcode = " t.client_code > :tcStartclientcode and t.client_code < :tcEndclientcode ";
                        lbClientrange = true;
                    }
                }

                gcCommand = string.Empty;
                gcCommand += "Select t.client_code,t.title,t.forename,t.lastname,u.email_addr,t.retain_units, ";
                gcCommand += "t.linked_client_a,t.linked_client_b,t.linked_acct_no_b,(select count(client_code) from asi$synergy_cnt where who_signs_06 = t.mid_wsa) as cntclts,";
                gcCommand += "substr(t.address_1,1,30) address_1,substr(t.address_2,1,30) address_2,substr(t.address_3,1,30) address_3,substr(t.address_4,1,30) address_4,substr(t.address_5,1,30) address_5, ";
                gcCommand += "substr(t.city,1,30) as city,substr(t.county,1,30) as county,substr(t.post_code,1,30) as Post_code,substr(t.Country,1,30) as Country,a.aid_val_text, ";
                gcCommand += "substr(t.login,1,30) as login,t.password,t.pass_req ";
                gcCommand += "from cnt_files_synergy t ";
                gcCommand += "left join agg_indm_join_synergy_cnt a on a.client_code_sfa = t.client_code ";
                gcCommand += "and a.acc_aggreg_id is not null ";
                gcCommand += "left join sms$client_email u on t.client_code = u.client_code ";
                gcCommand += "and t.firmnumber = " + loLdcommon.gcFirmnumber + " ";
                gcCommand += " left join cnt_mailmain m on m.client_code = t.client_code ";
                gcCommand += "and nvl(m.error_flag,'n') = 'y'";
                gcCommand += "and m.unsubscribed is null ";
                gcCommand += "and m.btch_rg_id = " + tnBatchnumber.ToString() + " ";
                gcCommand += "where t.maillabelprint = 'Y' ";
                gcCommand += "and subscribed = '1' ";
                gcCommand += "and  m.client_code is null ";
                gcCommand += "and t.retain_units > 0 ";
                gcCommand += "and t.marked_for_fup = 'n' ";
                gcCommand += "and t.last_file_update <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "','dd/mm/yyyy') ";
                gcCommand += " and t.firmnumber = " + loLdcommon.gcFirmnumber + " ";

                if (gcOtherclientcode != string.Empty) gcCommand += " and " + gcOtherclientcode;

                gcCommand += " and not exists (";
                gcCommand += " select 'x' from cnt_mailmergeout o";
                gcCommand += " where o.firmnumber = " + loLdcommon.gcFirmnumber + " ";
                gcCommand += " and o.btch_rg_id = " + tnBatchnumber.ToString();
                gcCommand += " and o.client_code = t.client_code";
                gcCommand += " and o.title is not null and o.lastname is not null";
                gcCommand += " )";

                loLdcommon.moDataadapter = new OracleDataAdapter(gcCommand, loLdcommon.gcConn);
                if (lbClientrange)
                {
                    loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                    loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("tcStartclientcode", tcStartclientcode));
                    loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("tcEndclientcode", tcEndclientcode));
                }
                DataTable ltblClientlist = new DataTable();

                int lnClientrows = loLdcommon.moDataadapter.Fill(ltblClientlist);

                DataTable ldtResult = new DataTable();

                ldtResult = loLdAddon.getExchangeparameter(1, 1, "", "", "MAILMERGEDEFAULTDIR", "MFCMERGEDIR", "", "", loLdcommon);

                if (loLdcommon.gcErrormessage.Substring(0, 2) != ldtResult.TableName.ToString())
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                    return null;
                }

                if (ldtResult.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = (string)loLdcommon.getMessageValue(210);
                    if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                    if (ldtResult != null) { ldtResult.Dispose(); ldtResult = null; }
                    if (ltblClientlist != null) { ltblClientlist.Dispose(); ltblClientlist = null; }
                    return null;
                }


                loLdcommon.gcErrormessage = "Finished successfully, rows found " + ltblClientlist.Rows.Count.ToString();

                if (ldtResult != null) { ldtResult.Dispose(); ldtResult = null; }


                gcCommand = null;

                DataSet ldsTestDataset = new DataSet();
                ldsTestDataset.Tables.Add(ltblClientlist);

                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                return ldsTestDataset;


            }
            catch (Exception ex)
            {
                Int32 lnLinenumber = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @":line\s[0-9]+"))
                {
                    if (Conversion.Val(System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @":line\s[0-9]+").Index) > 0)
                    {
                        lnLinenumber = Convert.ToInt32(Conversion.Val(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line", 0) + 6)));
                    }
                }

                loLdcommon.gcErrormessage = "Exception error, " + ex.Message + Environment.NewLine + "Linenumber " + MethodBase.GetCurrentMethod().Name + " "
                                   + lnLinenumber.ToString();


                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                loLdcommon.WriteToErrorLog("fundssecurities", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, gcCommand);

                return null;
            }

            finally
            {
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }

        }
        private string SubstituteLetters(string tpcCryptext, int tpnLeng, Ldcommon.ldclasslibrary loLdcommon, string mcFiledes = "", string mcFileyear = "")
        {
            try
            {
                string tcLifescro = null;
                string tcPlaincro = null;
                string lpctt = null;
                string tcPlain = null;
                int lpn = 0;
                int ln1 = 0;
                int ln2 = 0;
                string lc1 = null;
                string lc4 = null;
                tcPlaincro = "0123456789";
                lpctt = "5732948106";
                ln1 = Microsoft.VisualBasic.Strings.InStr(lpctt, tpcCryptext.Substring(0, 1), Microsoft.VisualBasic.CompareMethod.Binary); // find start ;
                lpctt += lpctt;           //    2* sample transpose                
                if (ln1 > 0) lpctt = lpctt.Substring(ln1 - 1, 59); // Find pointer for decryption
                tcLifescro = "";
                ln1 = Microsoft.VisualBasic.Strings.Len(tpcCryptext) - 1;
                for (lpn = 1; lpn <= ln1; lpn++)
                {
                    lc1 = Microsoft.VisualBasic.Strings.UCase(tpcCryptext.Substring(lpn, 1));
                    ln2 = Microsoft.VisualBasic.Strings.InStr(tcPlaincro, lc1, Microsoft.VisualBasic.CompareMethod.Binary);
                    if (ln2 != 0)
                    {
                        lc4 = lpctt.Substring(ln2 - 1, 1);
                    }
                    else
                    {
                        lc4 = lc1;
                    }

                    tcLifescro += lc4;
                }

                tcPlain = Microsoft.VisualBasic.Strings.StrConv(tcLifescro, Microsoft.VisualBasic.VbStrConv.ProperCase, 0);
                return tcPlain;
            }
            catch (Exception ex)
            {
                Int32 lnLinenumber = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @":line\s[0-9]+"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @":line\s[0-9]+").Index > 0)
                    {
                        lnLinenumber = Convert.ToInt32(Conversion.Val(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line", 0) + 6)));
                    }
                }

                loLdcommon.gcErrormessage = "Exception error, " + ex.Message + Environment.NewLine + "Linenumber " + MethodBase.GetCurrentMethod().Name + " "
                                   + lnLinenumber.ToString();


                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                loLdcommon.WriteToErrorLog("fundssecurities", ex.StackTrace, loLdcommon.gcErrormessage, "", "", "File description " + mcFiledes + " File Year" + mcFileyear);

                return null;

            }

        }

    }
}
