/*
 * Builds one long SQL text from embedded resource fragments, runs it through an Oracle data
 * adapter on the connection held by the shared ldclasslibrary object, and returns the rows as a
 * DataTable. The query is scoped by firm number, a transaction date range and the financial year,
 * and one of its two layouts may also carry a branch or hierarchy filter built from the caller's
 * branch settings. Row counts and failure messages are both reported through gcErrormessage on
 * that shared object, and failures return null. The finally block disposes and clears both the
 * adapter and the connection on every exit, so each call consumes the connection it was given.
 */
namespace fundssecuritiesflush
{
    public partial class fundssecurities : Business.BllDisposable
    {
        /// <summary>
        /// Returns the filled table, or null when the connection is not open, when a 32-bit process
        /// runs on a 64-bit OS, or when any step throws. tnAngleselection equal to 1 picks the long
        /// query layout, and any other value picks the short one. tnAllclients only matters in the
        /// long layout. Because the finally block sets loLdcommon.gcConn to null, the caller must
        /// assign a new open connection before the next call on the same object.
        /// </summary>
        public System.Data.DataTable SebiQtrSummaryReport(Ldcommon.ldclasslibrary loLdcommon,
        System.DateTime tdStartTransactiondate, System.DateTime tdEndTransactiondate,
        int tnAngleselection, string tcExchangecode, int tnAllclients)
        {
            // Declared outside the try so that the catch block can log whatever query text had
            // been built before the failure; it is still empty if the failure came earlier.
            string Cquerystring = string.Empty;
            try
            {
                // The connection must already be open, because this method never opens it. The
                // finally block still runs after this return, so the connection is disposed and
                // cleared even here.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Could Not Establish Connection";
                    return null;
                }
                // A 32-bit process on a 64-bit OS stops here with a message and no query. On a
                // 32-bit OS the method goes on.
                if (System.Environment.Is64BitOperatingSystem)
                {
                    if (!System.Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Increase Speed By Using 64 Bit Solveto Software";
                        // Closing here comes before the dispose in finally. The early return still
                        // passes through that block.
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                // Both filters start empty, and an empty filter leaves the query unrestricted by
                // branch. They stay empty unless gcBranchid starts with "H" and is longer than
                // just "H". An empty gcBranchid makes Substring throw, and the catch then returns
                // null.
                string branchfilter = string.Empty;
                string Cbranchfilter = string.Empty;
                System.Data.DataTable loSummarytable = new System.Data.DataTable();
                if (loLdcommon.gcBranchid.Substring(0, 1) == "H")
                {
                    if (loLdcommon.gcBranchid != "H")
                    {
                        // gnSubho equal to 1 builds a list from the sub-branch arrays. Any other
                        // value narrows to the single branch code set up further down.
                        if (loLdcommon.gnSubho == 1)
                        {
                            // i lives outside the loops so that its value after a loop shows how
                            // the loop ended: it equals the array length only when no blank entry
                            // stopped the loop early.
                            int i = 1;
                            // Lists of up to 75 entries, or any list under an individual login,
                            // are written into the query one entry at a time. Longer lists use the
                            // firm number and user id form in the else branch.
                            if ((loLdcommon.gaSubbranchho.Length <= 75) || (loLdcommon.gnIndividuallogin == 1))
                            {
                                branchfilter = EmbeddedResources.ResourceStrings.GetString(568);
                                i = 0;
                                // Entries are joined with commas. The first blank entry closes the
                                // list with ")" and stops the loop, so any entries after a blank
                                // one are ignored; a list with no blank entry is closed after the
                                // loop. Trim() on the next entry throws if that entry
                                // is null, and that also ends in the catch.
                                for (; i <= (loLdcommon.gaSubbranchho.Length - 1); i++)
                                {
                                    // Each entry sits between the resource prefix and a closing
                                    // quote. A null entry becomes empty, and single quotes are
                                    // doubled, so A'B is written as A''B inside the literal.
                                    branchfilter = branchfilter + EmbeddedResources.ResourceStrings.GetString(527295) + (loLdcommon.gaSubbranchho[i] ?? string.Empty).Replace("'", "''") + "'";
                                    // The next entry is checked only when one exists. For the last
                                    // entry this test fails and no separator is added.
                                    if ((i + 1) <= (loLdcommon.gaSubbranchho.Length - 1))
                                    {
                                        if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                        {
                                            branchfilter += ",";
                                        }
                                        else
                                        {
                                            branchfilter += ")";
                                            break;
                                        }
                                    }
                                }
                                // Example with three non-blank entries: i runs 0, 1, 2 and then
                                // stops at 3, which equals Length, so ")" is added once here. If
                                // the loop breaks at i = 1 the ")" is already written and i stays
                                // 1, so none is added here. An empty array skips the loop with i =
                                // 0 = Length and closes the list at once.
                                if (i == loLdcommon.gaSubbranchho.Length) branchfilter += ")";

                                // Family SubFamily Dealer Filter 
                                if ((loLdcommon.gnFamilyfilter == 1) || (loLdcommon.gnSubFamilyfilter == 1) || (loLdcommon.gnDealerfilter == 1) || (loLdcommon.gnTeamleaderfilter == 1) || (loLdcommon.gnIntroducerfilter == 1) || (loLdcommon.gnRelationshipfilter == 1) || (loLdcommon.gnCurDealerfilter == 1))
                                {
                                    // Only one hierarchy column is used. The else-if chain checks
                                    // family, subfamily, dealer, current dealer, team leader and
                                    // introducer in that order, and the relationship manager
                                    // column is the fallback. When several flags are 1, the first
                                    // one in this order wins.
                                    i = 0;
                                    Cbranchfilter += EmbeddedResources.ResourceStrings.GetString(568);
                                    i = 0;
                                    // This loop reads gaSubbranchcode, not gaSubbranchho, and
                                    // follows the same join and close rules as the loop above.
                                    // Each entry becomes a full subselect of firm_number from
                                    // fa_relationshipmanager. With the dealer flag and entries D1
                                    // and D2, the text reads "select ... where
                                    // (h.dealer_code='D1'),select ... where (h.dealer_code='D2')"
                                    // and is then closed.
                                    for (; i <= (loLdcommon.gaSubbranchcode.Length - 1); i++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            Cbranchfilter = (Cbranchfilter + "select h.firm_number from fa_relationshipmanager h where (h.family_code='" + (loLdcommon.gaSubbranchcode[i] ?? string.Empty).Replace("'", "''")) + "')";
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            Cbranchfilter = (Cbranchfilter + "select h.firm_number from fa_relationshipmanager h where (h.subfamily_code='" + (loLdcommon.gaSubbranchcode[i] ?? string.Empty).Replace("'", "''")) + "')";
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            Cbranchfilter = (Cbranchfilter + "select h.firm_number from fa_relationshipmanager h where (h.dealer_code='" + (loLdcommon.gaSubbranchcode[i] ?? string.Empty).Replace("'", "''")) + "')";
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            Cbranchfilter = (Cbranchfilter + "select h.firm_number from fa_relationshipmanager h where (h.current_dealer_code='" + (loLdcommon.gaSubbranchcode[i] ?? string.Empty).Replace("'", "''")) + "')";
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            Cbranchfilter = (Cbranchfilter + "select h.firm_number from fa_relationshipmanager h where (h.team_leader_code='" + (loLdcommon.gaSubbranchcode[i] ?? string.Empty).Replace("'", "''")) + "')";
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            Cbranchfilter = (Cbranchfilter + "select h.firm_number from fa_relationshipmanager h where (h.introducer_code='" + (loLdcommon.gaSubbranchcode[i] ?? string.Empty).Replace("'", "''")) + "')";
                                        }
                                        else
                                        {
                                            Cbranchfilter = (Cbranchfilter + "select h.firm_number from fa_relationshipmanager h where (h.relationshipmgr_code='" + (loLdcommon.gaSubbranchcode[i] ?? string.Empty).Replace("'", "''")) + "')";
                                        }
                                        if ((i + 1) <= (loLdcommon.gaSubbranchcode.Length - 1))
                                        {
                                            if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                            {
                                                Cbranchfilter += ",";
                                            }
                                            else
                                            {
                                                Cbranchfilter += ")";
                                                break;
                                            }
                                        }
                                    }
                                    // Same closing rule as the first list. An empty
                                    // gaSubbranchcode gives the opening fragment followed directly
                                    // by ")".
                                    if (i == loLdcommon.gaSubbranchcode.Length) Cbranchfilter += ")";
                                }
                            }
                            else
                            {
                                // On this path the filter is built from the firm number and the
                                // user id instead of listing codes. Cbranchfilter stays empty, so
                                // the family, dealer and other hierarchy flags have no effect
                                // here.
                                branchfilter = EmbeddedResources.ResourceStrings.GetString(527559);
                                branchfilter = branchfilter + EmbeddedResources.ResourceStrings.GetString(424048) + (loLdcommon.gcFirmnumber ?? string.Empty).Replace("'", "''") + EmbeddedResources.ResourceStrings.GetString(424121) + (loLdcommon.gcUserid ?? string.Empty).Replace("'", "''") + "'";
                                branchfilter += EmbeddedResources.ResourceStrings.GetString(424182);
                            }
                        }
                        else
                        {
                            // A single branch: gcBranchcode is quoted with single quotes doubled,
                            // and null becomes an empty literal.
                            branchfilter = EmbeddedResources.ResourceStrings.GetString(527723) + (loLdcommon.gcBranchcode ?? string.Empty).Replace("'", "''") + "'";
                        }
                    }
                }
                loSummarytable = new System.Data.DataTable();
                // The layout chosen here decides the inputs. The tnAngleselection 1 layout uses
                // the exchange code, both financial year forms, the branch filters and
                // tnAllclients. The other layout uses only the firm number, the dates and the
                // numeric financial year.
                if (tnAngleselection == 1)
                {
                    // The fragments are concatenated in a fixed order that forms the SQL text, so
                    // moving or removing one line changes the statement itself. Caller values are
                    // spliced in between fragments.
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(527754);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(527793);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(527947);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(528058);
                    Cquerystring = Cquerystring + EmbeddedResources.ResourceStrings.GetString(528131) + (loLdcommon.gcFirmnumber ?? string.Empty).Replace("'", "''") + "'";
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(528202);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(528231);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(374035);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(528310);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(528381);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(528450);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(528499);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(528550);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(528607);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(528887);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(528950);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(529075);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(529176);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(529314);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(380335);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(529417);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(529575);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(529688);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(59742);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(529741);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(529794);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(529863);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(530057);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(530132);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(530276);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(530440);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(530584);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(530716);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(530779);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(530866);
                    // The exchange code is quoted with single quotes doubled. A null code becomes
                    // an empty literal rather than failing.
                    Cquerystring = Cquerystring + EmbeddedResources.ResourceStrings.GetString(530965) + (tcExchangecode ?? string.Empty).Replace("'", "''") + "'";
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(531036);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(531093);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(531190);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(531283);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(531364);
                    // Dates are written as text in "dd MMM yyyy" form, for example 01 Apr 2023 for
                    // the first of April. The month abbreviation is the invariant (English) one.
                    Cquerystring = Cquerystring + EmbeddedResources.ResourceStrings.GetString(531465) + tdStartTransactiondate.ToString("dd MMM yyyy", System.Globalization.CultureInfo.InvariantCulture) + EmbeddedResources.ResourceStrings.GetString(4549);
                    Cquerystring = Cquerystring + EmbeddedResources.ResourceStrings.GetString(531562) + tdEndTransactiondate.ToString("dd MMM yyyy", System.Globalization.CultureInfo.InvariantCulture) + EmbeddedResources.ResourceStrings.GetString(4549);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(531659);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(531760);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(531855);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(531932);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(532033);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(532136);
                    // The numeric financial year is inserted as its ToString digits with no quote
                    // doubling, unlike the text values around it.
                    Cquerystring = Cquerystring + EmbeddedResources.ResourceStrings.GetString(532201) + loLdcommon.gnFinancialyear.ToString() + EmbeddedResources.ResourceStrings.GetString(4813);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(532274);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(532351);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(532450);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(532547);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(532616);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(532715);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(532798);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(532891);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(532968);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(533067);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(533164);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(533296);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(533383);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(533468);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(533618);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(533768);
                    // The same start and end dates are written into several parts of the query, so
                    // a change to how the period is written must be made at every pair, including
                    // the pairs below.
                    Cquerystring = Cquerystring + EmbeddedResources.ResourceStrings.GetString(533853) + tdStartTransactiondate.ToString("dd MMM yyyy", System.Globalization.CultureInfo.InvariantCulture) + EmbeddedResources.ResourceStrings.GetString(4549);
                    Cquerystring = Cquerystring + EmbeddedResources.ResourceStrings.GetString(533950) + tdEndTransactiondate.ToString("dd MMM yyyy", System.Globalization.CultureInfo.InvariantCulture) + EmbeddedResources.ResourceStrings.GetString(4549);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(534047);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(534106);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(534191);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(534288);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(534385);
                    Cquerystring = Cquerystring + EmbeddedResources.ResourceStrings.GetString(534478) + tdStartTransactiondate.ToString("dd MMM yyyy", System.Globalization.CultureInfo.InvariantCulture) + EmbeddedResources.ResourceStrings.GetString(4549);
                    Cquerystring = Cquerystring + EmbeddedResources.ResourceStrings.GetString(534575) + tdEndTransactiondate.ToString("dd MMM yyyy", System.Globalization.CultureInfo.InvariantCulture) + EmbeddedResources.ResourceStrings.GetString(4549);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(534672);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(534731);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(534802);
                    // The firm number appears a second time here and is escaped the same way as
                    // before.
                    Cquerystring = Cquerystring + EmbeddedResources.ResourceStrings.GetString(534907) + (loLdcommon.gcFirmnumber ?? string.Empty).Replace("'", "''") + "'";
                    // Only the start date is used in this part.
                    Cquerystring = Cquerystring + EmbeddedResources.ResourceStrings.GetString(534966) + tdStartTransactiondate.ToString("dd MMM yyyy", System.Globalization.CultureInfo.InvariantCulture) + EmbeddedResources.ResourceStrings.GetString(4549);
                    // branchfilter and Cbranchfilter are appended straight after the quoted
                    // financial year, so a non-empty filter has to begin with its own connecting
                    // keyword. An empty filter adds nothing to the query.
                    Cquerystring = Cquerystring + EmbeddedResources.ResourceStrings.GetString(535051) + (loLdcommon.gcFinancialyear ?? string.Empty).Replace("'", "''") + "'" + branchfilter + Cbranchfilter;
                    // Only tnAllclients equal to 0 selects the first closing fragment. Any other
                    // value, including negative ones, selects the second.
                    if (tnAllclients == 0)
                    {
                        Cquerystring += EmbeddedResources.ResourceStrings.GetString(535102);
                    }
                    else
                    {
                        Cquerystring += EmbeddedResources.ResourceStrings.GetString(535330);
                    }
                }
                else
                {
                    // The short layout ignores branchfilter, Cbranchfilter, tcExchangecode,
                    // tnAllclients and gcFinancialyear.
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(535397);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(535446);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(535519);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(535644);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(535810);
                    // These two fragments are shared with the long layout, where they also come
                    // just before the firm number.
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(530716);
                    Cquerystring = Cquerystring + EmbeddedResources.ResourceStrings.GetString(534907) + (loLdcommon.gcFirmnumber ?? string.Empty).Replace("'", "''") + "'";
                    Cquerystring = Cquerystring + EmbeddedResources.ResourceStrings.GetString(535925) + tdStartTransactiondate.ToString("dd MMM yyyy", System.Globalization.CultureInfo.InvariantCulture) + EmbeddedResources.ResourceStrings.GetString(4549);
                    Cquerystring = Cquerystring + EmbeddedResources.ResourceStrings.GetString(536012) + tdEndTransactiondate.ToString("dd MMM yyyy", System.Globalization.CultureInfo.InvariantCulture) + EmbeddedResources.ResourceStrings.GetString(4549);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(536099);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(536178);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(536235);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(536294);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(536430);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(536521);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(536586);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(536649);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(536708);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(536801);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(536896);
                    // As in the long layout, the numeric financial year goes in unquoted through
                    // ToString.
                    Cquerystring = Cquerystring + EmbeddedResources.ResourceStrings.GetString(536959) + loLdcommon.gnFinancialyear.ToString() + EmbeddedResources.ResourceStrings.GetString(4813);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(537024);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(537085);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(537176);
                    Cquerystring = Cquerystring + EmbeddedResources.ResourceStrings.GetString(537263) + (loLdcommon.gcFirmnumber ?? string.Empty).Replace("'", "''") + "'";
                    Cquerystring = Cquerystring + EmbeddedResources.ResourceStrings.GetString(537324) + tdStartTransactiondate.ToString("dd MMM yyyy", System.Globalization.CultureInfo.InvariantCulture) + EmbeddedResources.ResourceStrings.GetString(4549);
                    Cquerystring = Cquerystring + EmbeddedResources.ResourceStrings.GetString(537413) + tdEndTransactiondate.ToString("dd MMM yyyy", System.Globalization.CultureInfo.InvariantCulture) + EmbeddedResources.ResourceStrings.GetString(4549);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(537502);
                    Cquerystring += EmbeddedResources.ResourceStrings.GetString(537609);
                }
                // The adapter is kept on loLdcommon so that the finally block can dispose it. The
                // connection is already open, so Fill uses it as it is and leaves it open, which
                // is why it is closed explicitly below.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(Cquerystring, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loSummarytable);
                // On success gcErrormessage carries the row count, for example "No Of Rows : 12",
                // so callers read the same field after both success and failure.
                loLdcommon.gcErrormessage = "No Of Rows : " + loSummarytable.Rows.Count.ToString();

                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                Cquerystring = null;
                return loSummarytable;
            }
            catch (System.Exception ex)
            {
                // Error data
                int linenumber = 0;
                // The line number is taken from the first ":line" in the stack trace, which comes
                // from the innermost frame. Without line information in the trace, linenumber
                // stays 0.
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @":line \d+"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @":line \d+").Index > 0)
                    {
                        linenumber = System.Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line", 0) + 6)));
                    }
                }

                // The message has two lines, for example "Error Msg  : <message>" followed by
                // "Function   : SebiQtrSummaryReport-263", using the name of the method that is
                // running.
                loLdcommon.gcErrormessage = "Error Msg  : " + ex.Message + System.Environment.NewLine + "Function   : " + System.Reflection.MethodBase.GetCurrentMethod().Name + "-" + linenumber.ToString();
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // The logged query is whatever Cquerystring held at the time of the exception: a
                // full query if Fill failed, or a partial or empty one if the failure came
                // earlier.
                loLdcommon.WriteToErrorLog("fundssecurities.SebiQtrSummaryReport", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", Cquerystring);
                return null;
            }
            finally
            {
                // The finally block runs after every return, including the early null returns. The
                // null-conditional calls cover the case where the adapter was never created.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                // Clearing gcConn means every later use of this object needs a new connection. The
                // pre-checks at the top of the method read gcConn.State, so they depend on that
                // connection being assigned first.
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
