/*
 * Builds and runs a quarterly inspection report query against an Oracle database. It returns the
 * rows as a DataTable, or returns null and leaves a message in gcErrormessage when it cannot. The
 * public method checks the shared connection, derives a branch restriction from the caller's login
 * settings, and may load client codes from an XML file into temp_accountcodes. It then assembles
 * the SQL from numbered resource fragments chosen by the angle selection. ResourceText joins those
 * fragments in the order given, so each sequence of ids is the SQL text itself. The connection
 * held by loLdcommon is disposed and cleared on every return, so each call needs a freshly opened
 * connection.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;
using Oracle.ManagedDataAccess.Client;
using EmbeddedResources;

#endregion using directives

namespace fundssecuritiesflush
{
    public partial class fundssecurities : Business.BllDisposable
    {
        /// <summary>
        /// tnAngleselection picks one of two query shapes (1 or 2). tnTopclients limits the client
        /// set only when no client file is used; a tcClientfile naming an existing file replaces
        /// that limit with the codes it lists. Finance dates and settle dates are inserted into
        /// different parts of the statement.
        /// </summary>
        public DataTable SebiInspectionqtrReport(Ldcommon.ldclasslibrary loLdcommon, DateTime tdStartfinancedate, DateTime tdEndfinancedate, DateTime tdStartsettledate, DateTime tdEndsettledate, int tnAngleselection, int tnTopclients, string tcClientfile)
        {
            var lcSqlCommand = string.Empty;
            // Created from the shared connection before the try block, so a failure here bypasses
            // the catch and finally. The command is used only for the client-file inserts.
            var moSqlcmd = loLdcommon.gcConn.CreateCommand();
            try
            {
                // This early return still passes through the finally block, which disposes the
                // connection and sets gcConn to null.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "3@cMessage@Connection Unexpectedly closed"; return null;
                }
                // Only a 32-bit process on a 64-bit OS is refused. On a 32-bit OS this check is
                // skipped entirely.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "3@cMessage@Your System OS does not supports 64-Bit Please Run Your Processor Setting"; if ((loLdcommon.gcConn.State == System.Data.ConnectionState.Open)) { loLdcommon.gcConn.Close(); } return null;
                    }
                }

                //---------branch and code filters-----------------
                string lcBranchfilter = string.Empty;
                string lcCodefilter = string.Empty;
                // A restriction is built only for branch ids that start with "H" and are not
                // "H01". Any other id leaves both filters empty, so the query is limited only by
                // the firm number and dates.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "H")
                {
                    if (!loLdcommon.gcBranchid.Equals("H01"))
                    {
                        // With gnSubho set, the restriction comes from the sub-branch list.
                        // Otherwise it is a single equality on gcBranchcode.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int i = 1;
                            // Up to 75 sub-branches, or any number for an individual login, are
                            // written inline. Larger lists are replaced by a subquery against FMUN
                            // for this firm and login id at NSLNO 21, which keeps the statement
                            // short.
                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                            {
                                lcBranchfilter = " AND FMUN.CBRANCHID IN (";
                                i = 0;
                                // Example: {"B1","B2",""} gives 'B1', then a comma because "B2" is
                                // not blank, then 'B2'. The next entry is blank, so ",NULL" is
                                // added and the loop stops. The result is IN ('B1','B2',NULL). A
                                // one-entry list {"B1"} gives IN ('B1') with no comma.
                                for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                                {
                                    lcBranchfilter = lcBranchfilter + "'" + loLdcommon.gaSubbranchho[i] + "'";
                                    if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                        {
                                            lcBranchfilter += ",";
                                        }
                                        else
                                        {
                                            // A blank entry marks the end of the list. The
                                            // trailing NULL matches no row, so it adds nothing to
                                            // the IN list.
                                            lcBranchfilter += ",NULL";
                                            break;
                                        }
                                    }
                                }
                                lcBranchfilter += ")";

                                // The code filter is built only on the inline-list path, and only
                                // when at least one of these seven flags is 1.
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                                {
                                    i = 0;
                                    lcCodefilter += " AND (";

                                    i = 0;
                                    for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                                    {
                                        // The flags are tested in a fixed order: family,
                                        // sub-family, dealer, current dealer, team leader,
                                        // introducer. Only the first flag set decides the column
                                        // compared for every code.
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcCodefilter = lcCodefilter + "T.CAccountcode='" + loLdcommon.gaSubbranchcode[i] + "'";
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcCodefilter = lcCodefilter + "FAMUNDER.CACCOUNTCODE = '" + loLdcommon.gaSubbranchcode[i] + "'";
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            // The dealer, team leader and introducer variants
                                            // differ only in the alias (TMP3, TMP2, TMP). Each
                                            // falls back to that alias's account code when
                                            // S.SRELATIONSHIPCODE is blank or null.
                                            lcCodefilter = lcCodefilter + "CASE WHEN NVL(TRIM(S.SRELATIONSHIPCODE),'')='' THEN TMP3.CACCOUNTCODE ELSE S.SRELATIONSHIPCODE END  = '" + loLdcommon.gaSubbranchcode[i] + "'";

                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcCodefilter = lcCodefilter + "S.SRELATIONSHIPCODE = '" + loLdcommon.gaSubbranchcode[i] + "'";
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcCodefilter = lcCodefilter + "CASE WHEN NVL(TRIM(S.SRELATIONSHIPCODE),'')='' THEN TMP2.CACCOUNTCODE ELSE S.SRELATIONSHIPCODE END  = '" + loLdcommon.gaSubbranchcode[i] + "'";
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcCodefilter = lcCodefilter + "CASE WHEN NVL(TRIM(S.SRELATIONSHIPCODE),'')='' THEN TMP.CACCOUNTCODE ELSE S.SRELATIONSHIPCODE END  = '" + loLdcommon.gaSubbranchcode[i] + "'";
                                        }
                                        else
                                        {
                                            // This branch is reached when only the relationship
                                            // flag is set among the seven tested above.
                                            lcCodefilter = lcCodefilter + "T.CBROKID='" + loLdcommon.gaSubbranchcode[i] + "'";
                                        }
                                        // Example: codes {"A","B",""} with the family flag give "
                                        // AND (T.CAccountcode='A' OR T.CAccountcode='B')". The
                                        // blank third entry stops the loop before another OR is
                                        // added.
                                        if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                            {
                                                lcCodefilter += " OR ";
                                            }
                                            else
                                            {
                                                // Breaking before appending OR leaves no dangling
                                                // operator in front of the closing parenthesis.
                                                break;
                                            }
                                        }
                                    }
                                    lcCodefilter += ")";

                                }
                            }
                            else
                            {
                                lcBranchfilter = " AND FMUN.CBRANCHID IN (SELECT DISTINCT CBRANCHID ";
                                // Single quotes in the firm number and user id are doubled so that
                                // each value stays inside its SQL literal.
                                lcBranchfilter = lcBranchfilter + "      FROM FMUN    WHERE CFIRMNO='" + loLdcommon.gcFirmnumber.Replace("'", "''") + "'      AND NLOGINID='" + loLdcommon.gcUserid.Replace("'", "''") + "'";
                                lcBranchfilter += "      AND NSLNO=21)";
                            }
                        }
                        else
                        {
                            // gcBranchcode is inserted without quote doubling, unlike the subquery
                            // values above.
                            lcBranchfilter = " AND FMUN.CBRANCHID ='" + loLdcommon.gcBranchcode + "'";
                        }
                    }
                }

                // The file must be named and exist. The same test is repeated inside the switch,
                // so the query only joins against temp_accountcodes when this block has filled it.
                if (!string.IsNullOrEmpty(tcClientfile) && System.IO.File.Exists(tcClientfile))
                {
                    var lcClientcolumn = ResourceText(274689);
                    var loClientsdt = new DataTable();
                    loClientsdt.ReadXml(tcClientfile);
                    // ToTable(true, column) keeps only the client column with duplicate rows
                    // removed. The primary key is then set on that one column.
                    loClientsdt = loClientsdt.DefaultView.ToTable(true, lcClientcolumn);
                    loClientsdt.PrimaryKey = new[] { loClientsdt.Columns[lcClientcolumn] };
                    var lcClientcodes = new List<string>();
                    // The list keeps codes in first-seen order and skips any code already added.
                    for (int i = 0; i <= loClientsdt.Rows.Count - 1; i++)
                    {
                        if (lcClientcodes.IndexOf(Convert.ToString(loClientsdt.Rows[i][lcClientcolumn])) < 0)
                        {
                            lcClientcodes.Add(Convert.ToString(loClientsdt.Rows[i][lcClientcolumn]));
                        }
                    }

                    // A file with no codes is treated as an error. The connection is closed, local
                    // objects are released, and null is returned; finally then disposes the
                    // connection.
                    if (lcClientcodes.Count() == 0)
                    {
                        loLdcommon.gcErrormessage = "3@cMessage@No Clients in XML File to Process";
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                        loClientsdt?.Dispose(); loClientsdt = null;
                        moSqlcmd?.Parameters?.Clear(); moSqlcmd?.Dispose(); moSqlcmd = null;
                        return null;
                    }

                    // The parameter name "a" matches ":a" in the insert, and BindByName makes the
                    // match by name rather than position.
                    var loParm = new OracleParameter("a", OracleDbType.Char, 10, ParameterDirection.Input);
                    lcSqlCommand = "Insert into temp_accountcodes(caccountcode) values(:a)";
                    moSqlcmd.CommandText = lcSqlCommand;
                    moSqlcmd.CommandType = CommandType.Text;
                    moSqlcmd.BindByName = true;
                    // ArrayBindCount set to the list length, with an array value of the same
                    // length, inserts every code in a single execution. For example, three codes
                    // give three rows from one round trip.
                    moSqlcmd.ArrayBindCount = lcClientcodes.Count;
                    loParm.Value = lcClientcodes.ToArray();
                    moSqlcmd.Parameters.Clear();
                    moSqlcmd.Parameters.Add(loParm);
                    moSqlcmd.ExecuteNonQuery();
                    // Codes that do not exist in accountcodes are removed, so only known accounts
                    // take part in the report.
                    moSqlcmd.CommandText = "Delete from temp_accountcodes where caccountcode not in (select caccountcode from accountcodes )";
                    moSqlcmd.Parameters.Clear();
                    // ArrayBindCount is reset to 0 so the delete runs once as a plain statement
                    // with no array binding.
                    moSqlcmd.ArrayBindCount = 0;
                    moSqlcmd.CommandType = CommandType.Text;
                    moSqlcmd.ExecuteNonQuery();
                    loParm?.Dispose();
                    loClientsdt?.Dispose(); loClientsdt = null;
                    // The command is released here. The null-conditional disposal in finally then
                    // does nothing for it.
                    moSqlcmd?.Parameters?.Clear(); moSqlcmd?.Dispose(); moSqlcmd = null;
                }
                var loReportsdt = new DataTable();
                lcSqlCommand = string.Empty;
                // Only 1 and 2 are handled. Any other value leaves the command text empty when it
                // reaches the adapter.
                switch (tnAngleselection)
                {
                    case 1:
                        // The fragments are joined with nothing between them, so an id's position
                        // in the call is its position in the statement.
                        lcSqlCommand += ResourceText(483517, 483574, 483679, 483813, 483878, 483965, 484088, 484201);
                        // Resource 612 follows each firm number inserted into the statement, here
                        // and in every later firm-number insertion.
                        lcSqlCommand += ResourceText(484310) + loLdcommon.gcFirmnumber + ResourceText(612);
                        lcSqlCommand += ResourceText(484385) + loLdcommon.gnFinancialyear.ToString() + ResourceText(4813);
                        // Dates are formatted with the pattern held in resource 4528 and followed
                        // by resource 4549, the same pairing used for every date below.
                        lcSqlCommand += ResourceText(484478) + tdStartfinancedate.ToString(ResourceText(4528)) + ResourceText(4549);
                        // The branch filter is inserted with each occurrence of fragment 455456
                        // replaced by 455483. This lets the same filter text be reused with a
                        // different substring at this point in the statement.
                        lcSqlCommand += ResourceText(484575) + tdEndfinancedate.ToString(ResourceText(4528)) + ResourceText(4549) + lcBranchfilter.Replace(ResourceText(455456), ResourceText(455483));
                        lcSqlCommand += ResourceText(484672, 484733, 484818, 484875, 485002, 485027, 485096, 485254, 485379, 485557);
                        // Without a usable client file, the clause is closed with tnTopclients
                        // inserted as a number. With the file, a different run of fragments is
                        // used instead and no count appears.
                        if (string.IsNullOrEmpty(tcClientfile) || !System.IO.File.Exists(tcClientfile))
                        {
                            lcSqlCommand += ResourceText(485664, 85354, 485705, 485738);
                            lcSqlCommand += ResourceText(485855) + tnTopclients.ToString() + ResourceText(485914);
                        }
                        else
                        {
                            lcSqlCommand += ResourceText(485664, 85354, 485921, 485738, 485996, 486123, 486295);
                        }
                        lcSqlCommand += ResourceText(486328, 163821, 486373, 486460, 486596, 486709);
                        lcSqlCommand += ResourceText(486796) + loLdcommon.gcFirmnumber + ResourceText(612);
                        lcSqlCommand += ResourceText(486893);
                        // The settlement date range is applied here, separately from the finance
                        // date range above.
                        lcSqlCommand += ResourceText(487031) + tdStartsettledate.ToString(ResourceText(4528)) + ResourceText(4549);
                        lcSqlCommand += ResourceText(487161) + tdEndsettledate.ToString(ResourceText(4528)) + ResourceText(4549);
                        lcSqlCommand += ResourceText(34904, 487293, 487356, 487494, 487632, 487685, 487849, 487968, 226780);
                        lcSqlCommand += ResourceText(488027, 487632, 488110, 487849, 42340, 226780);
                        lcSqlCommand += ResourceText(488422, 487632, 488513, 487849, 42340, 226780);
                        lcSqlCommand += ResourceText(488817, 487632, 488916, 487849, 42340, 226780);
                        lcSqlCommand += ResourceText(489218, 489311, 489382, 489493, 489629, 489740);
                        lcSqlCommand += ResourceText(489880) + loLdcommon.gcFirmnumber + ResourceText(612);
                        lcSqlCommand += ResourceText(489967, 490050, 490171, 490284, 490399);
                        lcSqlCommand += ResourceText(490504) + loLdcommon.gcFirmnumber + ResourceText(612);
                        lcSqlCommand += ResourceText(490589) + loLdcommon.gnFinancialyear.ToString() + ResourceText(4813) + lcBranchfilter.Replace(ResourceText(455456), ResourceText(455483));
                        lcSqlCommand += ResourceText(484672, 490684, 490771, 490888, 490955, 491032, 491145, 491295, 113586, 491400, 491582, 220909, 114540);
                        lcSqlCommand += ResourceText(491707, 491792, 491863, 491984, 492134, 492264, 492416, 492548, 492694, 492826, 492982);
                        lcSqlCommand += ResourceText(493136) + loLdcommon.gcFirmnumber + ResourceText(612);
                        // This insertion uses a third variant, replacing 455456 with 456769.
                        lcSqlCommand += ResourceText(493219) + lcBranchfilter.Replace(ResourceText(455456), ResourceText(456769));
                        lcSqlCommand += ResourceText(493361, 493424, 493517, 493604, 493721, 493780, 493853, 494045, 49298, 307432);
                        lcSqlCommand += ResourceText(494181, 494260, 494482, 494553, 494731, 494891, 495137, 495260, 495392);
                        lcSqlCommand += ResourceText(495552) + loLdcommon.gcFirmnumber + ResourceText(612);
                        lcSqlCommand += ResourceText(495661, 495847);
                        lcSqlCommand += ResourceText(495999) + loLdcommon.gcFirmnumber + ResourceText(612);
                        lcSqlCommand += ResourceText(496120, 496302, 484672, 496506, 496619, 496744, 496817, 496967, 497097, 497231, 497354, 497500);
                        lcSqlCommand += ResourceText(497613) + loLdcommon.gcFirmnumber + ResourceText(612);
                        lcSqlCommand += ResourceText(497718, 497850, 497907, 498028, 498139, 7719, 498250, 498303, 498428, 498572, 498920);
                        lcSqlCommand += ResourceText(489382, 499031, 499189, 499312, 499476, 499640);
                        lcSqlCommand += ResourceText(499808) + loLdcommon.gcFirmnumber + ResourceText(612);
                        lcSqlCommand += ResourceText(499911, 500073, 500132, 500239, 500354, 500387, 500561, 500604, 500760, 500916);
                        lcSqlCommand += ResourceText(501076, 501127, 501283, 501439, 501599, 501650, 501806, 501962, 502122, 502173);
                        lcSqlCommand += ResourceText(502220, 502271, 502336, 502445, 502546, 502694, 502842, 502980, 503200, 503354);
                        lcSqlCommand += ResourceText(503524, 503686, 503801, 503912, 503945, 504064, 504204, 504388, 504524, 504645);
                        lcSqlCommand += ResourceText(504760, 504851, 504942, 505041, 505158, 505251, 505346, 505471, 505594, 505717);
                        lcSqlCommand += ResourceText(505836, 505955, 506066, 506173, 506292, 506399, 506543, 506687, 506843, 506999);
                        lcSqlCommand += ResourceText(507155, 507311, 507467, 507641, 507815, 507965, 508115, 508277, 508439, 508589);
                        lcSqlCommand += ResourceText(508739, 508889, 509039, 509150, 509290, 509405, 509541, 509664, 509783, 509894);
                        lcSqlCommand += ResourceText(510009, 510132, 510251, 510383, 510504, 510617, 510658, 510779, 510898, 511030);
                        lcSqlCommand += ResourceText(511162, 511294, 511426, 511558, 511692, 511826, 511966, 512011, 512056, 512101);
                        lcSqlCommand += ResourceText(512176, 512295, 512410, 512515, 512602, 512683, 512817, 512947, 513099, 513285);
                        lcSqlCommand += ResourceText(513451, 513615, 513753, 513915, 514073, 514190, 514342, 514490, 514579, 514721);
                        lcSqlCommand += ResourceText(514889, 514980, 515097, 515206, 515333, 515471, 515594, 515717, 515873, 516013);
                        lcSqlCommand += ResourceText(516104, 516221, 516326, 516429, 516552, 516669, 516760, 516877, 516990, 517109);
                        lcSqlCommand += ResourceText(517243, 517387, 517506, 517640, 517792, 517919, 518057, 518221, 518340, 518490);
                        lcSqlCommand += ResourceText(518666, 518783, 518931, 519099, 519224, 519382, 519568, 519685, 519843, 520021);
                        lcSqlCommand += ResourceText(520161, 520323, 520521, 520648, 520812, 520992, 521119, 521277, 521451, 521548);
                        lcSqlCommand += ResourceText(521690, 521793, 521949, 522129, 522230, 522384);
                        lcSqlCommand += ResourceText(522564) + loLdcommon.gcFirmnumber + ResourceText(612);
                        lcSqlCommand += ResourceText(522647) + tdStartsettledate.ToString(ResourceText(4528)) + ResourceText(4549);
                        lcSqlCommand += ResourceText(522758) + tdEndsettledate.ToString(ResourceText(4528)) + ResourceText(4549);
                        // At the end of case 1 the branch filter is appended unchanged.
                        lcSqlCommand += ResourceText(522871) + lcBranchfilter;
                        lcSqlCommand += ResourceText(522984, 523011);
                        break;
                    // Case 2 opens with the same fragments as case 1 through the client selection,
                    // then continues with its own column and grouping fragments.
                    case 2:
                        lcSqlCommand += ResourceText(483517, 483574, 483679, 483813, 483878, 483965, 484088, 484201);
                        lcSqlCommand += ResourceText(484310) + loLdcommon.gcFirmnumber + ResourceText(612);
                        lcSqlCommand += ResourceText(484385) + loLdcommon.gnFinancialyear.ToString() + ResourceText(4813);
                        lcSqlCommand += ResourceText(484478) + tdStartfinancedate.ToString(ResourceText(4528)) + ResourceText(4549);
                        lcSqlCommand += ResourceText(484575) + tdEndfinancedate.ToString(ResourceText(4528)) + ResourceText(4549) + lcBranchfilter.Replace(ResourceText(455456), ResourceText(455483));
                        lcSqlCommand += ResourceText(484672, 484733, 484818, 484875, 485002, 485027, 485096, 485254, 485379, 485557);
                        if (string.IsNullOrEmpty(tcClientfile) || !System.IO.File.Exists(tcClientfile))
                        {
                            lcSqlCommand += ResourceText(485664, 85354, 485705, 485738);
                            lcSqlCommand += ResourceText(485855) + tnTopclients.ToString() + ResourceText(485914);
                        }
                        else
                        {
                            lcSqlCommand += ResourceText(485664, 85354, 485921, 485738, 485996, 486123, 486295);
                        }
                        lcSqlCommand += ResourceText(523064, 523117, 36914, 523234, 523366, 77979, 523425);
                        lcSqlCommand += ResourceText(523484, 36914, 523565, 523366, 77979, 523425);
                        lcSqlCommand += ResourceText(523686, 36914, 523234, 523771, 77979, 523884);
                        lcSqlCommand += ResourceText(523963, 36914, 523565, 523771, 77979, 523884);
                        lcSqlCommand += ResourceText(524058, 524157, 523234, 523771, 77979, 523884);
                        lcSqlCommand += ResourceText(524208, 524157, 523565, 523771, 77979, 523884);
                        lcSqlCommand += ResourceText(524303, 49679, 523234, 524402, 77979, 78030);
                        lcSqlCommand += ResourceText(524457, 36914, 523565, 524402, 77979, 78030);
                        lcSqlCommand += ResourceText(524536, 524615, 524696, 524787);
                        lcSqlCommand += ResourceText(522564) + loLdcommon.gcFirmnumber + ResourceText(612);
                        lcSqlCommand += ResourceText(522647) + tdStartsettledate.ToString(ResourceText(4528)) + ResourceText(4549);
                        lcSqlCommand += ResourceText(522758) + tdEndsettledate.ToString(ResourceText(4528)) + ResourceText(4549);
                        lcSqlCommand += ResourceText(39863, 524923, 525008, 525025, 525130, 525221, 525318, 525405, 525486, 525591);
                        lcSqlCommand += ResourceText(525704, 525825, 525967, 526117, 526259, 526409, 526518, 526629, 45074);
                        lcSqlCommand += ResourceText(526700) + loLdcommon.gcFirmnumber + ResourceText(612);
                        // As in case 1, the final use of the branch filter is appended unchanged.
                        lcSqlCommand += ResourceText(526781) + lcBranchfilter;
                        lcSqlCommand += ResourceText(526902, 526985, 522984, 527129);
                        break;
                }
                // The adapter is stored on loLdcommon and disposed in finally. Fill opens nothing
                // here, because the open state was checked at the start.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlCommand, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loReportsdt);

                // gcErrormessage also carries the success status, built from a resource prefix and
                // the row count, for example the prefix followed by "42".
                loLdcommon.gcErrormessage = ResourceText(275581) + loReportsdt.Rows.Count.ToString();
                // The connection is closed before returning, and finally then disposes it.
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) { loLdcommon.gcConn.Close(); }

                lcSqlCommand = null;
                return loReportsdt;
            }
            catch (Exception ex)
            {
                // lineNumber stays 0 unless the stack trace contains a "line" followed by digits
                // at a position after the start.
                int lineNumber = 0;
                if (Regex.IsMatch(ex.StackTrace, @"\s*line\ \d+"))
                {
                    if (Regex.Match(ex.StackTrace, @"\s*line\ \d+").Index > 0)
                    {
                        // The offset of 6 skips ":line" and the following space. Val then reads
                        // the leading digits of the first frame's location.
                        lineNumber = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line", 0) + 6)));
                    }
                }
                // The error text combines the exception message with the method name and the
                // parsed number. The log entry also records the stack trace, the firm number and
                // the SQL text built before the failure.
                loLdcommon.gcErrormessage = "3@cMessage@" + ex.Message + Environment.NewLine + "3@cStackTrace@" + System.Reflection.MethodBase.GetCurrentMethod().Name + "-" + lineNumber.ToString() + ""; if ((loLdcommon.gcConn.State == System.Data.ConnectionState.Open)) { loLdcommon.gcConn.Close(); } loLdcommon.WriteToErrorLog("Service-Reports", ex.StackTrace, (string)loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", lcSqlCommand);
                return null;
            }
            finally
            {
                // This block runs after every return inside try, including the early error
                // returns, so both the adapter and the connection are always released by it.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                moSqlcmd?.Dispose();
                // gcConn is left null afterwards, so any later use of loLdcommon needs a new
                // connection assigned first.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Concatenates ResourceStrings.Get for each id in argument order. With no ids it returns
        /// an empty string.
        /// </summary>
        private static string ResourceText(params int[] taTextids)
        {
            var lcText = string.Empty;
            foreach (var lnTextid in taTextids)
            {
                lcText += ResourceStrings.Get(lnTextid);
            }
            return lcText;
        }
    }
}
