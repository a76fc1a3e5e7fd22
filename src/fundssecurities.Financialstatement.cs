/*
 * Builds and runs a large Oracle query for one firm, financial year and batch, then reshapes its
 * rows and returns them in a DataSet together with the table from getsetupparameters and a second
 * per-firm query result. The query text is built from numbered fragments returned by
 * ResourceStrings.GetErrormessage. It takes one of four shapes, chosen by whether the previous
 * financial year is included and whether margin accounts are included, plus optional pieces for
 * client filtering, the all-done flag and the product-ignore flag. After the fill, each row's four
 * value columns may be passed through SubstituteLetters and are then merged into one delimited
 * column. Outcome text goes to loLdcommon.gcErrormessage, and the finally block disposes both the
 * adapter and the shared connection on every exit.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using EmbeddedResources;
using Microsoft.VisualBasic;
using Oracle.ManagedDataAccess.Client;

namespace fundssecuritiesflush
{
    public partial class fundssecurities : Business.BllDisposable
    {
        /// <summary>
        /// Returns null on any failure and a three-table DataSet on success. In both cases
        /// loLdcommon.gcErrormessage holds the outcome text, and loLdcommon.gcConn has been
        /// disposed and set to null by the finally block, so a caller must give loLdcommon a new
        /// open connection before the next call. tnIncludepreviousyear and tnConsideralldone are
        /// only tested for 0, and tnIgnoreSebimtfproduct only for 1, so any other value takes the
        /// other path; for example tnIncludepreviousyear = 2 behaves like 1.
        /// </summary>
        public DataSet getFinancialstatement(
            Ldcommon.ldclasslibrary loLdcommon,
            string tcDatacriteria,
            DateTime tdTodaydate,
            DateTime tdPayindate,
            string tcSortcriteria,
            int tnConsideralldone,
            bool tlIncludemarginaccount,
            int tnBatchnumber,
            int tnIgnoreSebimtfproduct,
            int tnIncludepreviousyear,
            string tcClientfilter,
            string tcStartclientcode,
            string tcEndclientcode,
            string tcMainclientfilter
        )
        {
            // loDs gets its tables only at the very end, after both queries have been filled, and
            // it is returned only on the success path.
            DataSet loDs = new DataSet();
            string gcQuery = string.Empty;
            // lcClientcode and lcSaudacode are declared outside the try so the catch block can
            // write the codes of the last row read into the error log. If the failure happens
            // before the row loop, both are still empty strings.
            string lcClientcode = string.Empty;
            string lcSaudacode = string.Empty;
            DataTable ldtbl;
            string lcSorting;
            string lcWhereclient;
            string lcSecuritiesvaluebought;
            string lcSecuritiesvaluesold;
            string lcSecuritiesbalancevalue;
            string lcSearchvalue;
            DataTable ldtblsetupparam;
            DataTable ldtblQresult;
            string lcFinancialsorting;

            // Every return inside this try, including the early null returns, passes through the
            // finally block below, which disposes the connection.
            try
            {
                // The caller must pass the connection already open. Otherwise error text 1 is
                // stored and null is returned, and the finally block still disposes and clears the
                // connection.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = ResourceStrings.GetErrormessage(1);
                    return null;
                }

                // Rejects a 32-bit process running on a 64-bit operating system and stores error
                // text 205. The explicit Close happens before the finally block disposes the
                // connection.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = ResourceStrings.GetErrormessage(205);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }

                // tcDatacriteria must equal one of the four resource strings 326, 345, 360 or 379
                // exactly. String != is an ordinal, case-sensitive comparison with no trimming, so
                // a value with an extra space is rejected with error text 412.
                if (tcDatacriteria != ResourceStrings.GetErrormessage(326) && tcDatacriteria != ResourceStrings.GetErrormessage(345) && tcDatacriteria != ResourceStrings.GetErrormessage(360) && tcDatacriteria != ResourceStrings.GetErrormessage(379))
                {
                    loLdcommon.gcErrormessage = ResourceStrings.GetErrormessage(412);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }

                // ldtbl receives the main query result. lcSorting and lcWhereclient start empty,
                // so branches that never set them append nothing when they are spliced into the
                // query.
                ldtbl = new DataTable();
                lcSorting = string.Empty;
                lcWhereclient = string.Empty;
                // Builds lcWhereclient, the client restriction text that every query shape later
                // appends right after the batch-number condition. A non-blank tcClientfilter or
                // tcMainclientfilter, judged after trimming, takes priority over the start/end
                // code range. Both strings are trimmed without a null check, so a null here throws
                // and the catch block turns it into a null return.
                if (tcClientfilter.Trim() != string.Empty || tcMainclientfilter.Trim() != string.Empty)
                {
                    // tcClientfilter is checked for marker 335067 first and then for marker 2921,
                    // and the first match wins. With 335067 the filter is wrapped unchanged
                    // between fragments 348586 and 2977. With 2921, every occurrence of that
                    // marker is replaced by fragment 348690 before wrapping between 348643 and
                    // 2977. If neither marker is present, tcMainclientfilter is used as it stands,
                    // even when tcClientfilter itself is non-blank.
                    if (tcClientfilter.Contains(ResourceStrings.GetErrormessage(335067)))
                        lcWhereclient = ResourceStrings.GetErrormessage(348586) + tcClientfilter + ResourceStrings.GetErrormessage(2977);
                    else if (tcClientfilter.Contains(ResourceStrings.GetErrormessage(2921)))
                        lcWhereclient = ResourceStrings.GetErrormessage(348643) + tcClientfilter.Replace(ResourceStrings.GetErrormessage(2921), ResourceStrings.GetErrormessage(348690)) + ResourceStrings.GetErrormessage(2977);
                    else
                        lcWhereclient = tcMainclientfilter;
                }
                else
                {
                    // With no filter, a range is applied only when both codes pass the emptiness
                    // test; if either is empty, lcWhereclient stays empty and no client
                    // restriction is added. A null code passes that test and is then inserted as
                    // an empty string through the ?? fallback. Single quotes inside each code are
                    // doubled, so a code AB'C is inserted as AB''C and stays inside its quoted
                    // literal.
                    if (tcStartclientcode != string.Empty && tcEndclientcode != string.Empty)
                        lcWhereclient = ResourceStrings.GetErrormessage(348735) + (tcStartclientcode ?? string.Empty).Replace("'", "''") + ResourceStrings.GetErrormessage(348788) + (tcEndclientcode ?? string.Empty).Replace("'", "''") + ResourceStrings.GetErrormessage(2977);
                }

                // Four query shapes follow: current year only when tnIncludepreviousyear is 0,
                // otherwise current plus previous year, each with or without margin accounts.
                // Every shape appends the same filter sequence: pay-in date, firm number,
                // financial year, today's date, the optional all-done fragment, the batch number
                // with lcWhereclient, and the optional product fragment. The fragments and their
                // order differ slightly between shapes, so a change to one shape usually has to be
                // carried into the others.
                if (tnIncludepreviousyear == 0)
                {
                    if (tlIncludemarginaccount == false)
                    {
                        // The sort setting is trimmed before comparison. Value 348839 selects
                        // fragment 348889, value 348864 selects 349175, and anything else,
                        // including an empty setting, selects 349437. A null gcFinancialsorting
                        // throws on Trim and ends in the catch block.
                        lcFinancialsorting = loLdcommon.gcFinancialsorting.Trim();
                        if (lcFinancialsorting == ResourceStrings.GetErrormessage(348839))
                            lcSorting = ResourceStrings.GetErrormessage(348889);
                        else if (lcFinancialsorting == ResourceStrings.GetErrormessage(348864))
                            lcSorting = ResourceStrings.GetErrormessage(349175);
                        else
                            lcSorting = ResourceStrings.GetErrormessage(349437);

                        // The current-year non-margin shape opens with fragment 311282. lcSorting
                        // is spliced in after fragments 351149, 351508, 351149 again and 351889,
                        // and once more at the end after 357530, so all of these positions carry
                        // the same sort choice.
                        gcQuery = ResourceStrings.GetErrormessage(311282);
                        gcQuery += ResourceStrings.GetErrormessage(350571);
                        gcQuery += ResourceStrings.GetErrormessage(350640);
                        gcQuery += ResourceStrings.GetErrormessage(350705);
                        gcQuery += ResourceStrings.GetErrormessage(350778);
                        gcQuery += ResourceStrings.GetErrormessage(350851);
                        gcQuery += ResourceStrings.GetErrormessage(350916);
                        gcQuery += ResourceStrings.GetErrormessage(125796);
                        gcQuery += ResourceStrings.GetErrormessage(350981);
                        gcQuery += ResourceStrings.GetErrormessage(351149) + lcSorting;
                        gcQuery += ResourceStrings.GetErrormessage(351194);
                        gcQuery += ResourceStrings.GetErrormessage(351338);
                        gcQuery += ResourceStrings.GetErrormessage(351508) + lcSorting;
                        gcQuery += ResourceStrings.GetErrormessage(351569);
                        gcQuery += ResourceStrings.GetErrormessage(226837);
                        gcQuery += ResourceStrings.GetErrormessage(125278);
                        gcQuery += ResourceStrings.GetErrormessage(351696);
                        gcQuery += ResourceStrings.GetErrormessage(125796);
                        gcQuery += ResourceStrings.GetErrormessage(350981);
                        gcQuery += ResourceStrings.GetErrormessage(351149) + lcSorting;
                        gcQuery += ResourceStrings.GetErrormessage(351745);
                        gcQuery += ResourceStrings.GetErrormessage(351338);
                        gcQuery += ResourceStrings.GetErrormessage(351889) + lcSorting;
                        gcQuery += ResourceStrings.GetErrormessage(351569);
                        gcQuery += ResourceStrings.GetErrormessage(226837);
                        gcQuery += ResourceStrings.GetErrormessage(125278);
                        gcQuery += ResourceStrings.GetErrormessage(351952);
                        gcQuery += ResourceStrings.GetErrormessage(352001);
                        gcQuery += ResourceStrings.GetErrormessage(352066);
                        gcQuery += ResourceStrings.GetErrormessage(352135);
                        gcQuery += ResourceStrings.GetErrormessage(352204);
                        gcQuery += ResourceStrings.GetErrormessage(352265);
                        gcQuery += ResourceStrings.GetErrormessage(352330);
                        gcQuery += ResourceStrings.GetErrormessage(352391);
                        gcQuery += ResourceStrings.GetErrormessage(352460);
                        gcQuery += ResourceStrings.GetErrormessage(352529);
                        gcQuery += ResourceStrings.GetErrormessage(352596);
                        gcQuery += ResourceStrings.GetErrormessage(352681);
                        gcQuery += ResourceStrings.GetErrormessage(352786);
                        gcQuery += ResourceStrings.GetErrormessage(352831);
                        gcQuery += ResourceStrings.GetErrormessage(352936);
                        gcQuery += ResourceStrings.GetErrormessage(352981);
                        gcQuery += ResourceStrings.GetErrormessage(353086);
                        gcQuery += ResourceStrings.GetErrormessage(353131);
                        gcQuery += ResourceStrings.GetErrormessage(353240);
                        gcQuery += ResourceStrings.GetErrormessage(353285);
                        gcQuery += ResourceStrings.GetErrormessage(353372);
                        gcQuery += ResourceStrings.GetErrormessage(353459);
                        gcQuery += ResourceStrings.GetErrormessage(353546);
                        gcQuery += ResourceStrings.GetErrormessage(353633);
                        gcQuery += ResourceStrings.GetErrormessage(353720);
                        gcQuery += ResourceStrings.GetErrormessage(353837);
                        gcQuery += ResourceStrings.GetErrormessage(354067);
                        gcQuery += ResourceStrings.GetErrormessage(354297);
                        gcQuery += ResourceStrings.GetErrormessage(354527);
                        gcQuery += ResourceStrings.GetErrormessage(354743);
                        gcQuery += ResourceStrings.GetErrormessage(354949);
                        gcQuery += ResourceStrings.GetErrormessage(355253);
                        gcQuery += ResourceStrings.GetErrormessage(355475);
                        gcQuery += ResourceStrings.GetErrormessage(355514);
                        gcQuery += ResourceStrings.GetErrormessage(355613);
                        gcQuery += ResourceStrings.GetErrormessage(355720);
                        gcQuery += ResourceStrings.GetErrormessage(355819);
                        gcQuery += ResourceStrings.GetErrormessage(355914);
                        gcQuery += ResourceStrings.GetErrormessage(356013);
                        gcQuery += ResourceStrings.GetErrormessage(356136);
                        gcQuery += ResourceStrings.GetErrormessage(356195);
                        gcQuery += ResourceStrings.GetErrormessage(356288);
                        gcQuery += ResourceStrings.GetErrormessage(356373);
                        gcQuery += ResourceStrings.GetErrormessage(356488);
                        gcQuery += ResourceStrings.GetErrormessage(356609);
                        gcQuery += ResourceStrings.GetErrormessage(338437);
                        gcQuery += ResourceStrings.GetErrormessage(356722);
                        gcQuery += ResourceStrings.GetErrormessage(356831);
                        // When tnIgnoreSebimtfproduct is 1, three extra fragments (277708, 319295,
                        // 319392) are added here, ahead of the filter list. Fragment 357453 is
                        // added after lcWhereclient further down; both additions depend on the
                        // same flag value.
                        if (tnIgnoreSebimtfproduct == 1)
                        {
                            gcQuery += ResourceStrings.GetErrormessage(277708);
                            gcQuery += ResourceStrings.GetErrormessage(319295);
                            gcQuery += ResourceStrings.GetErrormessage(319392);
                        }

                        // Both dates are formatted with the format string from resource 1917 and
                        // closed with fragment 188537, so changing that resource changes how
                        // tdPayindate and tdTodaydate both appear in the query text.
                        gcQuery += ResourceStrings.GetErrormessage(356936) + tdPayindate.ToString(ResourceStrings.GetErrormessage(1917)) + ResourceStrings.GetErrormessage(188537);
                        // loLdcommon.gcFirmnumber is inserted as text between fragments 357007 and
                        // 612. gnFinancialyear is converted with ToString and closed with fragment
                        // 4813, the same resource that later separates the merged value columns.
                        gcQuery += ResourceStrings.GetErrormessage(357007) + loLdcommon.gcFirmnumber + ResourceStrings.GetErrormessage(612);
                        gcQuery += ResourceStrings.GetErrormessage(357064) + loLdcommon.gnFinancialyear.ToString() + ResourceStrings.GetErrormessage(4813);
                        gcQuery += ResourceStrings.GetErrormessage(357131) + tdTodaydate.ToString(ResourceStrings.GetErrormessage(1917)) + ResourceStrings.GetErrormessage(188537);
                        // The all-done fragment 357230 is added only when tnConsideralldone is 0.
                        // In this shape it comes before the batch condition, while both margin
                        // shapes append it after lcWhereclient.
                        if (tnConsideralldone == 0)
                            gcQuery += ResourceStrings.GetErrormessage(357230);

                        // The batch number is followed directly by lcWhereclient, so its text
                        // becomes part of this condition list; when it is empty, nothing is added.
                        gcQuery += ResourceStrings.GetErrormessage(357380) + tnBatchnumber.ToString() + ResourceStrings.GetErrormessage(4813) + lcWhereclient;
                        if (tnIgnoreSebimtfproduct == 1)
                            gcQuery += ResourceStrings.GetErrormessage(357453);

                        // Fragment 357530 followed by the chosen sort text ends the current-year
                        // non-margin query.
                        gcQuery += ResourceStrings.GetErrormessage(357530) + lcSorting;
                    }
                    else
                    {
                        // The current-year margin shape starts from the same opening fragments but
                        // swaps in 357559, 357741, 357989, 358173, 358437, 358703, 358784 and
                        // 358887 to 360006 at their matching points. It never uses lcSorting,
                        // which stays empty on this path.
                        gcQuery = ResourceStrings.GetErrormessage(311282);
                        gcQuery += ResourceStrings.GetErrormessage(350571);
                        gcQuery += ResourceStrings.GetErrormessage(350640);
                        gcQuery += ResourceStrings.GetErrormessage(350705);
                        gcQuery += ResourceStrings.GetErrormessage(350778);
                        gcQuery += ResourceStrings.GetErrormessage(350851);
                        gcQuery += ResourceStrings.GetErrormessage(350916);
                        gcQuery += ResourceStrings.GetErrormessage(125796);
                        gcQuery += ResourceStrings.GetErrormessage(357559);
                        gcQuery += ResourceStrings.GetErrormessage(357741);
                        gcQuery += ResourceStrings.GetErrormessage(351194);
                        gcQuery += ResourceStrings.GetErrormessage(357989);
                        gcQuery += ResourceStrings.GetErrormessage(358173);
                        gcQuery += ResourceStrings.GetErrormessage(351569);
                        gcQuery += ResourceStrings.GetErrormessage(226837);
                        gcQuery += ResourceStrings.GetErrormessage(125278);
                        gcQuery += ResourceStrings.GetErrormessage(351696);
                        gcQuery += ResourceStrings.GetErrormessage(125796);
                        gcQuery += ResourceStrings.GetErrormessage(357559);
                        gcQuery += ResourceStrings.GetErrormessage(357741);
                        gcQuery += ResourceStrings.GetErrormessage(351745);
                        gcQuery += ResourceStrings.GetErrormessage(357989);
                        gcQuery += ResourceStrings.GetErrormessage(358437);
                        gcQuery += ResourceStrings.GetErrormessage(351569);
                        gcQuery += ResourceStrings.GetErrormessage(226837);
                        gcQuery += ResourceStrings.GetErrormessage(125278);
                        gcQuery += ResourceStrings.GetErrormessage(351952);
                        gcQuery += ResourceStrings.GetErrormessage(352001);
                        gcQuery += ResourceStrings.GetErrormessage(352066);
                        gcQuery += ResourceStrings.GetErrormessage(352135);
                        gcQuery += ResourceStrings.GetErrormessage(352204);
                        gcQuery += ResourceStrings.GetErrormessage(352265);
                        gcQuery += ResourceStrings.GetErrormessage(352330);
                        gcQuery += ResourceStrings.GetErrormessage(352391);
                        gcQuery += ResourceStrings.GetErrormessage(352460);
                        gcQuery += ResourceStrings.GetErrormessage(358703);
                        gcQuery += ResourceStrings.GetErrormessage(352596);
                        gcQuery += ResourceStrings.GetErrormessage(352681);
                        gcQuery += ResourceStrings.GetErrormessage(352786);
                        gcQuery += ResourceStrings.GetErrormessage(352831);
                        gcQuery += ResourceStrings.GetErrormessage(352936);
                        gcQuery += ResourceStrings.GetErrormessage(352981);
                        gcQuery += ResourceStrings.GetErrormessage(353086);
                        gcQuery += ResourceStrings.GetErrormessage(353131);
                        gcQuery += ResourceStrings.GetErrormessage(353240);
                        gcQuery += ResourceStrings.GetErrormessage(353285);
                        gcQuery += ResourceStrings.GetErrormessage(353372);
                        gcQuery += ResourceStrings.GetErrormessage(353459);
                        gcQuery += ResourceStrings.GetErrormessage(353546);
                        gcQuery += ResourceStrings.GetErrormessage(353633);
                        gcQuery += ResourceStrings.GetErrormessage(358784);
                        gcQuery += ResourceStrings.GetErrormessage(353837);
                        gcQuery += ResourceStrings.GetErrormessage(354067);
                        gcQuery += ResourceStrings.GetErrormessage(354297);
                        gcQuery += ResourceStrings.GetErrormessage(354527);
                        gcQuery += ResourceStrings.GetErrormessage(354743);
                        gcQuery += ResourceStrings.GetErrormessage(354949);
                        gcQuery += ResourceStrings.GetErrormessage(355253);
                        gcQuery += ResourceStrings.GetErrormessage(355475);
                        gcQuery += ResourceStrings.GetErrormessage(355514);
                        gcQuery += ResourceStrings.GetErrormessage(355613);
                        gcQuery += ResourceStrings.GetErrormessage(355720);
                        gcQuery += ResourceStrings.GetErrormessage(355819);
                        gcQuery += ResourceStrings.GetErrormessage(355914);
                        gcQuery += ResourceStrings.GetErrormessage(356013);
                        gcQuery += ResourceStrings.GetErrormessage(358887);
                        gcQuery += ResourceStrings.GetErrormessage(358986);
                        gcQuery += ResourceStrings.GetErrormessage(359095);
                        gcQuery += ResourceStrings.GetErrormessage(359206);
                        gcQuery += ResourceStrings.GetErrormessage(359315);
                        gcQuery += ResourceStrings.GetErrormessage(359206);
                        gcQuery += ResourceStrings.GetErrormessage(359430);
                        gcQuery += ResourceStrings.GetErrormessage(319044);
                        gcQuery += ResourceStrings.GetErrormessage(359537);
                        gcQuery += ResourceStrings.GetErrormessage(359644);
                        gcQuery += ResourceStrings.GetErrormessage(338074);
                        gcQuery += ResourceStrings.GetErrormessage(359743);
                        gcQuery += ResourceStrings.GetErrormessage(359879);
                        gcQuery += ResourceStrings.GetErrormessage(338437);
                        gcQuery += ResourceStrings.GetErrormessage(356722);
                        gcQuery += ResourceStrings.GetErrormessage(360006);
                        // Same three product fragments as in the non-margin current-year shape,
                        // tied to the same flag.
                        if (tnIgnoreSebimtfproduct == 1)
                        {
                            gcQuery += ResourceStrings.GetErrormessage(277708);
                            gcQuery += ResourceStrings.GetErrormessage(319295);
                            gcQuery += ResourceStrings.GetErrormessage(319392);
                        }

                        // Margin shapes open the pay-in date condition with fragment 360125
                        // instead of 356936, and both use the same date format resource.
                        gcQuery += ResourceStrings.GetErrormessage(360125) + tdPayindate.ToString(ResourceStrings.GetErrormessage(1917)) + ResourceStrings.GetErrormessage(188537);
                        gcQuery += ResourceStrings.GetErrormessage(357007) + loLdcommon.gcFirmnumber + ResourceStrings.GetErrormessage(612);
                        // In this shape the financial year is closed with fragment 105041 rather
                        // than 4813.
                        gcQuery += ResourceStrings.GetErrormessage(357064) + loLdcommon.gnFinancialyear.ToString() + ResourceStrings.GetErrormessage(105041);
                        gcQuery += ResourceStrings.GetErrormessage(357131) + tdTodaydate.ToString(ResourceStrings.GetErrormessage(1917)) + ResourceStrings.GetErrormessage(188537);
                        // Here the batch condition and lcWhereclient come before the all-done and
                        // product fragments, unlike the non-margin shapes.
                        gcQuery += ResourceStrings.GetErrormessage(357380) + tnBatchnumber.ToString() + ResourceStrings.GetErrormessage(4813) + lcWhereclient;
                        if (tnConsideralldone == 0)
                            gcQuery += ResourceStrings.GetErrormessage(357230);

                        if (tnIgnoreSebimtfproduct == 1)
                            gcQuery += ResourceStrings.GetErrormessage(357453);

                        // The current-year margin query ends with 357530 and the fixed fragments
                        // 360194 to 360548, with no sort text.
                        gcQuery += ResourceStrings.GetErrormessage(357530);
                        gcQuery += ResourceStrings.GetErrormessage(360194);
                        gcQuery += ResourceStrings.GetErrormessage(360251);
                        gcQuery += ResourceStrings.GetErrormessage(360322);
                        gcQuery += ResourceStrings.GetErrormessage(360379);
                        gcQuery += ResourceStrings.GetErrormessage(360438);
                        gcQuery += ResourceStrings.GetErrormessage(360493);
                        gcQuery += ResourceStrings.GetErrormessage(360548);
                    }
                }
                else
                {
                    // The previous-year shapes start with gcQuery still holding the empty string
                    // it was initialised with, which is why they begin with += rather than =. Each
                    // builds one block filtered on gnFinancialyear and a second block filtered on
                    // gnFinancialyear - 1, joined by fixed fragments.
                    if (tlIncludemarginaccount == false)
                    {
                        // Uses the same two gcFinancialsorting values as the current-year shape
                        // but maps them to different fragments: 361361, 361777, and 362155 for
                        // anything else.
                        lcFinancialsorting = loLdcommon.gcFinancialsorting.Trim();
                        if (lcFinancialsorting == ResourceStrings.GetErrormessage(348839))
                            lcSorting = ResourceStrings.GetErrormessage(361361);
                        else if (lcFinancialsorting == ResourceStrings.GetErrormessage(348864))
                            lcSorting = ResourceStrings.GetErrormessage(361777);
                        else
                            lcSorting = ResourceStrings.GetErrormessage(362155);

                        // This is the first block, for the current financial year. The second
                        // block below repeats this list except that 368871 replaces 362434, 368898
                        // and 368995 replace 366771 and 366820, and the product fragments differ.
                        gcQuery += ResourceStrings.GetErrormessage(362389);
                        gcQuery += ResourceStrings.GetErrormessage(362434);
                        gcQuery += ResourceStrings.GetErrormessage(362461);
                        gcQuery += ResourceStrings.GetErrormessage(362540);
                        gcQuery += ResourceStrings.GetErrormessage(362615);
                        gcQuery += ResourceStrings.GetErrormessage(362690);
                        gcQuery += ResourceStrings.GetErrormessage(362765);
                        gcQuery += ResourceStrings.GetErrormessage(362844);
                        gcQuery += ResourceStrings.GetErrormessage(362927);
                        gcQuery += ResourceStrings.GetErrormessage(363010);
                        gcQuery += ResourceStrings.GetErrormessage(363089);
                        gcQuery += ResourceStrings.GetErrormessage(363160);
                        gcQuery += ResourceStrings.GetErrormessage(363235);
                        gcQuery += ResourceStrings.GetErrormessage(363306);
                        gcQuery += ResourceStrings.GetErrormessage(363385);
                        gcQuery += ResourceStrings.GetErrormessage(363464);
                        gcQuery += ResourceStrings.GetErrormessage(363547);
                        gcQuery += ResourceStrings.GetErrormessage(363624);
                        gcQuery += ResourceStrings.GetErrormessage(363719);
                        gcQuery += ResourceStrings.GetErrormessage(182142);
                        gcQuery += ResourceStrings.GetErrormessage(363782);
                        gcQuery += ResourceStrings.GetErrormessage(363893);
                        gcQuery += ResourceStrings.GetErrormessage(363944);
                        gcQuery += ResourceStrings.GetErrormessage(364055);
                        gcQuery += ResourceStrings.GetErrormessage(364106);
                        gcQuery += ResourceStrings.GetErrormessage(364217);
                        gcQuery += ResourceStrings.GetErrormessage(364268);
                        gcQuery += ResourceStrings.GetErrormessage(364383);
                        gcQuery += ResourceStrings.GetErrormessage(182426);
                        gcQuery += ResourceStrings.GetErrormessage(364434);
                        gcQuery += ResourceStrings.GetErrormessage(364485);
                        gcQuery += ResourceStrings.GetErrormessage(364548);
                        gcQuery += ResourceStrings.GetErrormessage(364645);
                        gcQuery += ResourceStrings.GetErrormessage(364742);
                        gcQuery += ResourceStrings.GetErrormessage(364839);
                        gcQuery += ResourceStrings.GetErrormessage(364936);
                        gcQuery += ResourceStrings.GetErrormessage(365063);
                        gcQuery += ResourceStrings.GetErrormessage(365303);
                        gcQuery += ResourceStrings.GetErrormessage(365543);
                        gcQuery += ResourceStrings.GetErrormessage(365783);
                        gcQuery += ResourceStrings.GetErrormessage(366009);
                        gcQuery += ResourceStrings.GetErrormessage(366225);
                        gcQuery += ResourceStrings.GetErrormessage(366539);
                        gcQuery += ResourceStrings.GetErrormessage(366771);
                        gcQuery += ResourceStrings.GetErrormessage(366820);
                        gcQuery += ResourceStrings.GetErrormessage(366929);
                        gcQuery += ResourceStrings.GetErrormessage(367046);
                        gcQuery += ResourceStrings.GetErrormessage(367155);
                        gcQuery += ResourceStrings.GetErrormessage(367260);
                        gcQuery += ResourceStrings.GetErrormessage(367369);
                        gcQuery += ResourceStrings.GetErrormessage(367503);
                        gcQuery += ResourceStrings.GetErrormessage(367574);
                        gcQuery += ResourceStrings.GetErrormessage(367677);
                        gcQuery += ResourceStrings.GetErrormessage(367772);
                        gcQuery += ResourceStrings.GetErrormessage(367871);
                        gcQuery += ResourceStrings.GetErrormessage(367990);
                        gcQuery += ResourceStrings.GetErrormessage(368105);
                        gcQuery += ResourceStrings.GetErrormessage(368232);
                        gcQuery += ResourceStrings.GetErrormessage(368364);
                        // The product fragments in this block are 368487, 368566 and 368671; the
                        // second block uses 369153, 369280 and 369387.
                        if (tnIgnoreSebimtfproduct == 1)
                        {
                            gcQuery += ResourceStrings.GetErrormessage(368487);
                            gcQuery += ResourceStrings.GetErrormessage(368566);
                            gcQuery += ResourceStrings.GetErrormessage(368671);
                        }

                        gcQuery += ResourceStrings.GetErrormessage(356936) + tdPayindate.ToString(ResourceStrings.GetErrormessage(1917)) + ResourceStrings.GetErrormessage(188537);
                        gcQuery += ResourceStrings.GetErrormessage(357007) + loLdcommon.gcFirmnumber + ResourceStrings.GetErrormessage(612);
                        gcQuery += ResourceStrings.GetErrormessage(357064) + loLdcommon.gnFinancialyear.ToString() + ResourceStrings.GetErrormessage(4813);
                        // Both previous-year shapes add fragment 368782 after the financial-year
                        // condition, and only in their first block.
                        gcQuery += ResourceStrings.GetErrormessage(368782);
                        gcQuery += ResourceStrings.GetErrormessage(357131) + tdTodaydate.ToString(ResourceStrings.GetErrormessage(1917)) + ResourceStrings.GetErrormessage(188537);
                        if (tnConsideralldone == 0)
                            gcQuery += ResourceStrings.GetErrormessage(357230);

                        gcQuery += ResourceStrings.GetErrormessage(357380) + tnBatchnumber.ToString() + ResourceStrings.GetErrormessage(4813) + lcWhereclient;
                        if (tnIgnoreSebimtfproduct == 1)
                            gcQuery += ResourceStrings.GetErrormessage(357453);

                        // Fragments 39967 and 368871 join the current-year block to the
                        // previous-year block.
                        gcQuery += ResourceStrings.GetErrormessage(39967);
                        gcQuery += ResourceStrings.GetErrormessage(368871);
                        gcQuery += ResourceStrings.GetErrormessage(362461);
                        gcQuery += ResourceStrings.GetErrormessage(362540);
                        gcQuery += ResourceStrings.GetErrormessage(362615);
                        gcQuery += ResourceStrings.GetErrormessage(362690);
                        gcQuery += ResourceStrings.GetErrormessage(362765);
                        gcQuery += ResourceStrings.GetErrormessage(362844);
                        gcQuery += ResourceStrings.GetErrormessage(362927);
                        gcQuery += ResourceStrings.GetErrormessage(363010);
                        gcQuery += ResourceStrings.GetErrormessage(363089);
                        gcQuery += ResourceStrings.GetErrormessage(363160);
                        gcQuery += ResourceStrings.GetErrormessage(363235);
                        gcQuery += ResourceStrings.GetErrormessage(363306);
                        gcQuery += ResourceStrings.GetErrormessage(363385);
                        gcQuery += ResourceStrings.GetErrormessage(363464);
                        gcQuery += ResourceStrings.GetErrormessage(363547);
                        gcQuery += ResourceStrings.GetErrormessage(363624);
                        gcQuery += ResourceStrings.GetErrormessage(363719);
                        gcQuery += ResourceStrings.GetErrormessage(182142);
                        gcQuery += ResourceStrings.GetErrormessage(363782);
                        gcQuery += ResourceStrings.GetErrormessage(363893);
                        gcQuery += ResourceStrings.GetErrormessage(363944);
                        gcQuery += ResourceStrings.GetErrormessage(364055);
                        gcQuery += ResourceStrings.GetErrormessage(364106);
                        gcQuery += ResourceStrings.GetErrormessage(364217);
                        gcQuery += ResourceStrings.GetErrormessage(364268);
                        gcQuery += ResourceStrings.GetErrormessage(364383);
                        gcQuery += ResourceStrings.GetErrormessage(182426);
                        gcQuery += ResourceStrings.GetErrormessage(364434);
                        gcQuery += ResourceStrings.GetErrormessage(364485);
                        gcQuery += ResourceStrings.GetErrormessage(364548);
                        gcQuery += ResourceStrings.GetErrormessage(364645);
                        gcQuery += ResourceStrings.GetErrormessage(364742);
                        gcQuery += ResourceStrings.GetErrormessage(364839);
                        gcQuery += ResourceStrings.GetErrormessage(364936);
                        gcQuery += ResourceStrings.GetErrormessage(365063);
                        gcQuery += ResourceStrings.GetErrormessage(365303);
                        gcQuery += ResourceStrings.GetErrormessage(365543);
                        gcQuery += ResourceStrings.GetErrormessage(365783);
                        gcQuery += ResourceStrings.GetErrormessage(366009);
                        gcQuery += ResourceStrings.GetErrormessage(366225);
                        gcQuery += ResourceStrings.GetErrormessage(366539);
                        gcQuery += ResourceStrings.GetErrormessage(368898);
                        gcQuery += ResourceStrings.GetErrormessage(368995);
                        gcQuery += ResourceStrings.GetErrormessage(366929);
                        gcQuery += ResourceStrings.GetErrormessage(367046);
                        gcQuery += ResourceStrings.GetErrormessage(367155);
                        gcQuery += ResourceStrings.GetErrormessage(367260);
                        gcQuery += ResourceStrings.GetErrormessage(367369);
                        gcQuery += ResourceStrings.GetErrormessage(367503);
                        gcQuery += ResourceStrings.GetErrormessage(367574);
                        gcQuery += ResourceStrings.GetErrormessage(367677);
                        gcQuery += ResourceStrings.GetErrormessage(367772);
                        gcQuery += ResourceStrings.GetErrormessage(367871);
                        gcQuery += ResourceStrings.GetErrormessage(367990);
                        gcQuery += ResourceStrings.GetErrormessage(368105);
                        gcQuery += ResourceStrings.GetErrormessage(368232);
                        gcQuery += ResourceStrings.GetErrormessage(368364);
                        if (tnIgnoreSebimtfproduct == 1)
                        {
                            gcQuery += ResourceStrings.GetErrormessage(369153);
                            gcQuery += ResourceStrings.GetErrormessage(369280);
                            gcQuery += ResourceStrings.GetErrormessage(369387);
                        }

                        gcQuery += ResourceStrings.GetErrormessage(356936) + tdPayindate.ToString(ResourceStrings.GetErrormessage(1917)) + ResourceStrings.GetErrormessage(188537);
                        gcQuery += ResourceStrings.GetErrormessage(357007) + loLdcommon.gcFirmnumber + ResourceStrings.GetErrormessage(612);
                        // The second block filters on the year before. If gnFinancialyear is 25,
                        // this inserts 24. Firm, dates, batch, flags and client filter are the
                        // same values as in the first block.
                        gcQuery += ResourceStrings.GetErrormessage(357064) + (loLdcommon.gnFinancialyear - 1).ToString() + ResourceStrings.GetErrormessage(4813);
                        gcQuery += ResourceStrings.GetErrormessage(357131) + tdTodaydate.ToString(ResourceStrings.GetErrormessage(1917)) + ResourceStrings.GetErrormessage(188537);
                        if (tnConsideralldone == 0)
                            gcQuery += ResourceStrings.GetErrormessage(357230);

                        gcQuery += ResourceStrings.GetErrormessage(357380) + tnBatchnumber.ToString() + ResourceStrings.GetErrormessage(4813) + lcWhereclient;
                        if (tnIgnoreSebimtfproduct == 1)
                            gcQuery += ResourceStrings.GetErrormessage(357453);

                        // After both blocks, fragment 369500 and the opening fragment 311282
                        // follow. Fragments 369511 to 369831 and 370041 to 372283 differ from the
                        // current-year shape, and lcSorting is spliced in after 351149, 351508 and
                        // 351889 and again after the final 357530.
                        gcQuery += ResourceStrings.GetErrormessage(369500);
                        gcQuery += ResourceStrings.GetErrormessage(311282);
                        gcQuery += ResourceStrings.GetErrormessage(369511);
                        gcQuery += ResourceStrings.GetErrormessage(369594);
                        gcQuery += ResourceStrings.GetErrormessage(369673);
                        gcQuery += ResourceStrings.GetErrormessage(369752);
                        gcQuery += ResourceStrings.GetErrormessage(125796);
                        gcQuery += ResourceStrings.GetErrormessage(369831);
                        gcQuery += ResourceStrings.GetErrormessage(351149) + lcSorting;
                        gcQuery += ResourceStrings.GetErrormessage(351194);
                        gcQuery += ResourceStrings.GetErrormessage(370041);
                        gcQuery += ResourceStrings.GetErrormessage(351508) + lcSorting;
                        gcQuery += ResourceStrings.GetErrormessage(351569);
                        gcQuery += ResourceStrings.GetErrormessage(226837);
                        gcQuery += ResourceStrings.GetErrormessage(125278);
                        gcQuery += ResourceStrings.GetErrormessage(351696);
                        gcQuery += ResourceStrings.GetErrormessage(125796);
                        gcQuery += ResourceStrings.GetErrormessage(369831);
                        gcQuery += ResourceStrings.GetErrormessage(351149) + lcSorting;
                        gcQuery += ResourceStrings.GetErrormessage(351745);
                        gcQuery += ResourceStrings.GetErrormessage(370041);
                        gcQuery += ResourceStrings.GetErrormessage(351889) + lcSorting;
                        gcQuery += ResourceStrings.GetErrormessage(351569);
                        gcQuery += ResourceStrings.GetErrormessage(226837);
                        gcQuery += ResourceStrings.GetErrormessage(125278);
                        gcQuery += ResourceStrings.GetErrormessage(351952);
                        gcQuery += ResourceStrings.GetErrormessage(352001);
                        gcQuery += ResourceStrings.GetErrormessage(370253);
                        gcQuery += ResourceStrings.GetErrormessage(370336);
                        gcQuery += ResourceStrings.GetErrormessage(370427);
                        gcQuery += ResourceStrings.GetErrormessage(370514);
                        gcQuery += ResourceStrings.GetErrormessage(370597);
                        gcQuery += ResourceStrings.GetErrormessage(370672);
                        gcQuery += ResourceStrings.GetErrormessage(370751);
                        gcQuery += ResourceStrings.GetErrormessage(370826);
                        gcQuery += ResourceStrings.GetErrormessage(370909);
                        gcQuery += ResourceStrings.GetErrormessage(370992);
                        gcQuery += ResourceStrings.GetErrormessage(371073);
                        gcQuery += ResourceStrings.GetErrormessage(371172);
                        gcQuery += ResourceStrings.GetErrormessage(371271);
                        gcQuery += ResourceStrings.GetErrormessage(371358);
                        gcQuery += ResourceStrings.GetErrormessage(371445);
                        gcQuery += ResourceStrings.GetErrormessage(371532);
                        gcQuery += ResourceStrings.GetErrormessage(371619);
                        gcQuery += ResourceStrings.GetErrormessage(371736);
                        gcQuery += ResourceStrings.GetErrormessage(371819);
                        gcQuery += ResourceStrings.GetErrormessage(371902);
                        gcQuery += ResourceStrings.GetErrormessage(371985);
                        gcQuery += ResourceStrings.GetErrormessage(372060);
                        gcQuery += ResourceStrings.GetErrormessage(372127);
                        gcQuery += ResourceStrings.GetErrormessage(372206);
                        gcQuery += ResourceStrings.GetErrormessage(372283);
                        // This sort text ends the previous-year non-margin query.
                        gcQuery += ResourceStrings.GetErrormessage(357530) + lcSorting;
                    }
                    else
                    {
                        // The previous-year margin shape uses 372350 in place of 362434 and moves
                        // 362844 and 362927 after 363464. It adds 372375, 372466 and 372579 to
                        // 373103 at their positions, and lcSorting stays empty.
                        gcQuery += ResourceStrings.GetErrormessage(362389);
                        gcQuery += ResourceStrings.GetErrormessage(372350);
                        gcQuery += ResourceStrings.GetErrormessage(362461);
                        gcQuery += ResourceStrings.GetErrormessage(362540);
                        gcQuery += ResourceStrings.GetErrormessage(362615);
                        gcQuery += ResourceStrings.GetErrormessage(362690);
                        gcQuery += ResourceStrings.GetErrormessage(362765);
                        gcQuery += ResourceStrings.GetErrormessage(363010);
                        gcQuery += ResourceStrings.GetErrormessage(363089);
                        gcQuery += ResourceStrings.GetErrormessage(363160);
                        gcQuery += ResourceStrings.GetErrormessage(363235);
                        gcQuery += ResourceStrings.GetErrormessage(363306);
                        gcQuery += ResourceStrings.GetErrormessage(363385);
                        gcQuery += ResourceStrings.GetErrormessage(363464);
                        gcQuery += ResourceStrings.GetErrormessage(362844);
                        gcQuery += ResourceStrings.GetErrormessage(362927);
                        gcQuery += ResourceStrings.GetErrormessage(372375);
                        gcQuery += ResourceStrings.GetErrormessage(363624);
                        gcQuery += ResourceStrings.GetErrormessage(363719);
                        gcQuery += ResourceStrings.GetErrormessage(182142);
                        gcQuery += ResourceStrings.GetErrormessage(363782);
                        gcQuery += ResourceStrings.GetErrormessage(363893);
                        gcQuery += ResourceStrings.GetErrormessage(363944);
                        gcQuery += ResourceStrings.GetErrormessage(364055);
                        gcQuery += ResourceStrings.GetErrormessage(364106);
                        gcQuery += ResourceStrings.GetErrormessage(364217);
                        gcQuery += ResourceStrings.GetErrormessage(364268);
                        gcQuery += ResourceStrings.GetErrormessage(364383);
                        gcQuery += ResourceStrings.GetErrormessage(182426);
                        gcQuery += ResourceStrings.GetErrormessage(364434);
                        gcQuery += ResourceStrings.GetErrormessage(364485);
                        gcQuery += ResourceStrings.GetErrormessage(364548);
                        gcQuery += ResourceStrings.GetErrormessage(364645);
                        gcQuery += ResourceStrings.GetErrormessage(364742);
                        gcQuery += ResourceStrings.GetErrormessage(364839);
                        gcQuery += ResourceStrings.GetErrormessage(372466);
                        gcQuery += ResourceStrings.GetErrormessage(365063);
                        gcQuery += ResourceStrings.GetErrormessage(365303);
                        gcQuery += ResourceStrings.GetErrormessage(365543);
                        gcQuery += ResourceStrings.GetErrormessage(365783);
                        gcQuery += ResourceStrings.GetErrormessage(366009);
                        gcQuery += ResourceStrings.GetErrormessage(366225);
                        gcQuery += ResourceStrings.GetErrormessage(366539);
                        gcQuery += ResourceStrings.GetErrormessage(366771);
                        gcQuery += ResourceStrings.GetErrormessage(366820);
                        gcQuery += ResourceStrings.GetErrormessage(366929);
                        gcQuery += ResourceStrings.GetErrormessage(367046);
                        gcQuery += ResourceStrings.GetErrormessage(367155);
                        gcQuery += ResourceStrings.GetErrormessage(367260);
                        gcQuery += ResourceStrings.GetErrormessage(367369);
                        gcQuery += ResourceStrings.GetErrormessage(367503);
                        gcQuery += ResourceStrings.GetErrormessage(367574);
                        gcQuery += ResourceStrings.GetErrormessage(367677);
                        gcQuery += ResourceStrings.GetErrormessage(368105);
                        gcQuery += ResourceStrings.GetErrormessage(368232);
                        gcQuery += ResourceStrings.GetErrormessage(368364);
                        gcQuery += ResourceStrings.GetErrormessage(372579);
                        gcQuery += ResourceStrings.GetErrormessage(372688);
                        gcQuery += ResourceStrings.GetErrormessage(372805);
                        gcQuery += ResourceStrings.GetErrormessage(367772);
                        gcQuery += ResourceStrings.GetErrormessage(367871);
                        gcQuery += ResourceStrings.GetErrormessage(373103);
                        // The first product fragment is 368487, as in the non-margin first block,
                        // but the next two are 369280 and 369387, the ones the non-margin second
                        // block uses.
                        if (tnIgnoreSebimtfproduct == 1)
                        {
                            gcQuery += ResourceStrings.GetErrormessage(368487);
                            gcQuery += ResourceStrings.GetErrormessage(369280);
                            gcQuery += ResourceStrings.GetErrormessage(369387);
                        }

                        // Pay-in date uses the margin opener 360125, and the batch condition with
                        // lcWhereclient again comes before the all-done and product fragments.
                        gcQuery += ResourceStrings.GetErrormessage(360125) + tdPayindate.ToString(ResourceStrings.GetErrormessage(1917)) + ResourceStrings.GetErrormessage(188537);
                        gcQuery += ResourceStrings.GetErrormessage(357007) + loLdcommon.gcFirmnumber + ResourceStrings.GetErrormessage(612);
                        gcQuery += ResourceStrings.GetErrormessage(357064) + loLdcommon.gnFinancialyear.ToString() + ResourceStrings.GetErrormessage(4813);
                        gcQuery += ResourceStrings.GetErrormessage(368782);
                        gcQuery += ResourceStrings.GetErrormessage(357131) + tdTodaydate.ToString(ResourceStrings.GetErrormessage(1917)) + ResourceStrings.GetErrormessage(188537);
                        gcQuery += ResourceStrings.GetErrormessage(357380) + tnBatchnumber.ToString() + ResourceStrings.GetErrormessage(4813) + lcWhereclient;
                        if (tnConsideralldone == 0)
                            gcQuery += ResourceStrings.GetErrormessage(357230);

                        if (tnIgnoreSebimtfproduct == 1)
                            gcQuery += ResourceStrings.GetErrormessage(357453);

                        // Fragments 373233 and 373260 join the two margin blocks.
                        gcQuery += ResourceStrings.GetErrormessage(373233);
                        gcQuery += ResourceStrings.GetErrormessage(373260);
                        gcQuery += ResourceStrings.GetErrormessage(362461);
                        gcQuery += ResourceStrings.GetErrormessage(362540);
                        gcQuery += ResourceStrings.GetErrormessage(362615);
                        gcQuery += ResourceStrings.GetErrormessage(362690);
                        gcQuery += ResourceStrings.GetErrormessage(362765);
                        gcQuery += ResourceStrings.GetErrormessage(363010);
                        gcQuery += ResourceStrings.GetErrormessage(363089);
                        gcQuery += ResourceStrings.GetErrormessage(363160);
                        gcQuery += ResourceStrings.GetErrormessage(363235);
                        gcQuery += ResourceStrings.GetErrormessage(363306);
                        gcQuery += ResourceStrings.GetErrormessage(363385);
                        gcQuery += ResourceStrings.GetErrormessage(363464);
                        gcQuery += ResourceStrings.GetErrormessage(362844);
                        gcQuery += ResourceStrings.GetErrormessage(362927);
                        gcQuery += ResourceStrings.GetErrormessage(372375);
                        gcQuery += ResourceStrings.GetErrormessage(363624);
                        gcQuery += ResourceStrings.GetErrormessage(363719);
                        gcQuery += ResourceStrings.GetErrormessage(182142);
                        gcQuery += ResourceStrings.GetErrormessage(363782);
                        gcQuery += ResourceStrings.GetErrormessage(363893);
                        gcQuery += ResourceStrings.GetErrormessage(363944);
                        gcQuery += ResourceStrings.GetErrormessage(364055);
                        gcQuery += ResourceStrings.GetErrormessage(364106);
                        gcQuery += ResourceStrings.GetErrormessage(364217);
                        gcQuery += ResourceStrings.GetErrormessage(364268);
                        gcQuery += ResourceStrings.GetErrormessage(364383);
                        gcQuery += ResourceStrings.GetErrormessage(182426);
                        gcQuery += ResourceStrings.GetErrormessage(364434);
                        gcQuery += ResourceStrings.GetErrormessage(364485);
                        gcQuery += ResourceStrings.GetErrormessage(364548);
                        gcQuery += ResourceStrings.GetErrormessage(364645);
                        gcQuery += ResourceStrings.GetErrormessage(364742);
                        gcQuery += ResourceStrings.GetErrormessage(364839);
                        gcQuery += ResourceStrings.GetErrormessage(372466);
                        gcQuery += ResourceStrings.GetErrormessage(365063);
                        gcQuery += ResourceStrings.GetErrormessage(365303);
                        gcQuery += ResourceStrings.GetErrormessage(365543);
                        gcQuery += ResourceStrings.GetErrormessage(365783);
                        gcQuery += ResourceStrings.GetErrormessage(366009);
                        gcQuery += ResourceStrings.GetErrormessage(366225);
                        gcQuery += ResourceStrings.GetErrormessage(366539);
                        gcQuery += ResourceStrings.GetErrormessage(368898);
                        gcQuery += ResourceStrings.GetErrormessage(368995);
                        gcQuery += ResourceStrings.GetErrormessage(366929);
                        gcQuery += ResourceStrings.GetErrormessage(367046);
                        gcQuery += ResourceStrings.GetErrormessage(367155);
                        gcQuery += ResourceStrings.GetErrormessage(367260);
                        gcQuery += ResourceStrings.GetErrormessage(367369);
                        gcQuery += ResourceStrings.GetErrormessage(373367);
                        gcQuery += ResourceStrings.GetErrormessage(372688);
                        gcQuery += ResourceStrings.GetErrormessage(372805);
                        gcQuery += ResourceStrings.GetErrormessage(367503);
                        gcQuery += ResourceStrings.GetErrormessage(373525);
                        gcQuery += ResourceStrings.GetErrormessage(373642);
                        gcQuery += ResourceStrings.GetErrormessage(368105);
                        gcQuery += ResourceStrings.GetErrormessage(373751);
                        gcQuery += ResourceStrings.GetErrormessage(373897);
                        gcQuery += ResourceStrings.GetErrormessage(367772);
                        gcQuery += ResourceStrings.GetErrormessage(367871);
                        gcQuery += ResourceStrings.GetErrormessage(373103);
                        // The second margin block uses the same product fragments as the
                        // non-margin second block.
                        if (tnIgnoreSebimtfproduct == 1)
                        {
                            gcQuery += ResourceStrings.GetErrormessage(369153);
                            gcQuery += ResourceStrings.GetErrormessage(369280);
                            gcQuery += ResourceStrings.GetErrormessage(369387);
                        }

                        gcQuery += ResourceStrings.GetErrormessage(360125) + tdPayindate.ToString(ResourceStrings.GetErrormessage(1917)) + ResourceStrings.GetErrormessage(188537);
                        gcQuery += ResourceStrings.GetErrormessage(357007) + loLdcommon.gcFirmnumber + ResourceStrings.GetErrormessage(612);
                        // The second margin block filters on gnFinancialyear - 1, for example 24
                        // when the current year is 25.
                        gcQuery += ResourceStrings.GetErrormessage(357064) + (loLdcommon.gnFinancialyear - 1).ToString() + ResourceStrings.GetErrormessage(4813);
                        gcQuery += ResourceStrings.GetErrormessage(357131) + tdTodaydate.ToString(ResourceStrings.GetErrormessage(1917)) + ResourceStrings.GetErrormessage(188537);
                        gcQuery += ResourceStrings.GetErrormessage(357380) + tnBatchnumber.ToString() + ResourceStrings.GetErrormessage(4813) + lcWhereclient;
                        if (tnConsideralldone == 0)
                            gcQuery += ResourceStrings.GetErrormessage(357230);

                        if (tnIgnoreSebimtfproduct == 1)
                            gcQuery += ResourceStrings.GetErrormessage(357453);

                        // The previous-year margin query ends with fixed fragments 374035 to
                        // 376511, then 357530 and 376582 to 377010, with no sort text.
                        gcQuery += ResourceStrings.GetErrormessage(374035);
                        gcQuery += ResourceStrings.GetErrormessage(374044);
                        gcQuery += ResourceStrings.GetErrormessage(374063);
                        gcQuery += ResourceStrings.GetErrormessage(374150);
                        gcQuery += ResourceStrings.GetErrormessage(374233);
                        gcQuery += ResourceStrings.GetErrormessage(374316);
                        gcQuery += ResourceStrings.GetErrormessage(374399);
                        gcQuery += ResourceStrings.GetErrormessage(374486);
                        gcQuery += ResourceStrings.GetErrormessage(374573);
                        gcQuery += ResourceStrings.GetErrormessage(374652);
                        gcQuery += ResourceStrings.GetErrormessage(374735);
                        gcQuery += ResourceStrings.GetErrormessage(374814);
                        gcQuery += ResourceStrings.GetErrormessage(374909);
                        gcQuery += ResourceStrings.GetErrormessage(375000);
                        gcQuery += ResourceStrings.GetErrormessage(375087);
                        gcQuery += ResourceStrings.GetErrormessage(375174);
                        gcQuery += ResourceStrings.GetErrormessage(375259);
                        gcQuery += ResourceStrings.GetErrormessage(375362);
                        gcQuery += ResourceStrings.GetErrormessage(375465);
                        gcQuery += ResourceStrings.GetErrormessage(375556);
                        gcQuery += ResourceStrings.GetErrormessage(375647);
                        gcQuery += ResourceStrings.GetErrormessage(375738);
                        gcQuery += ResourceStrings.GetErrormessage(375829);
                        gcQuery += ResourceStrings.GetErrormessage(375936);
                        gcQuery += ResourceStrings.GetErrormessage(376023);
                        gcQuery += ResourceStrings.GetErrormessage(376110);
                        gcQuery += ResourceStrings.GetErrormessage(376197);
                        gcQuery += ResourceStrings.GetErrormessage(376276);
                        gcQuery += ResourceStrings.GetErrormessage(376347);
                        gcQuery += ResourceStrings.GetErrormessage(376430);
                        gcQuery += ResourceStrings.GetErrormessage(376511);
                        gcQuery += ResourceStrings.GetErrormessage(357530);
                        gcQuery += ResourceStrings.GetErrormessage(376582);
                        gcQuery += ResourceStrings.GetErrormessage(376657);
                        gcQuery += ResourceStrings.GetErrormessage(376728);
                        gcQuery += ResourceStrings.GetErrormessage(376799);
                        gcQuery += ResourceStrings.GetErrormessage(376872);
                        gcQuery += ResourceStrings.GetErrormessage(376941);
                        gcQuery += ResourceStrings.GetErrormessage(377010);
                    }
                }

                // The adapter is stored on loLdcommon and replaced for the second query, and the
                // finally block disposes whichever one is set at exit. Fill adds the returned
                // columns and rows to ldtbl.
                loLdcommon.moDataadapter = new OracleDataAdapter(gcQuery, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(ldtbl);
                lcSecuritiesvaluebought = string.Empty;
                lcSecuritiesvaluesold = string.Empty;
                lcSecuritiesbalancevalue = string.Empty;
                lcSearchvalue = string.Empty;
                // Each row is rewritten in place: four text columns are read, optionally
                // transformed, and merged into column 377210, and the four source columns are
                // dropped afterwards. Every query shape must return the columns named by 377075,
                // 377092, 377107, 377134, 377153, 377172, 377191 and 377210, or the indexer throws
                // and the method returns null.
                for (int lnI = 0; lnI <= ldtbl.Rows.Count - 1; lnI++)
                {
                    // The row's client and sauda codes are passed to SubstituteLetters and also
                    // kept for the error log if this row fails.
                    lcClientcode = Convert.ToString(ldtbl.Rows[lnI][ResourceStrings.GetErrormessage(377075)]);
                    lcSaudacode = Convert.ToString(ldtbl.Rows[lnI][ResourceStrings.GetErrormessage(377092)]);
                    if (Convert.ToDouble(ldtbl.Rows[lnI][ResourceStrings.GetErrormessage(377107)]) == 1d)
                    {
                        lcSecuritiesvaluebought = SubstituteLetters(Convert.ToString(ldtbl.Rows[lnI][ResourceStrings.GetErrormessage(377134)]), 1, loLdcommon, lcClientcode, lcSaudacode);
                        lcSecuritiesvaluesold = SubstituteLetters(Convert.ToString(ldtbl.Rows[lnI][ResourceStrings.GetErrormessage(377153)]), 1, loLdcommon, lcClientcode, lcSaudacode);
                        lcSecuritiesbalancevalue = SubstituteLetters(Convert.ToString(ldtbl.Rows[lnI][ResourceStrings.GetErrormessage(377172)]), 1, loLdcommon, lcClientcode, lcSaudacode);
                        lcSearchvalue = SubstituteLetters(Convert.ToString(ldtbl.Rows[lnI][ResourceStrings.GetErrormessage(377191)]), 1, loLdcommon, lcClientcode, lcSaudacode);
                    }
                    else
                    {
                        // Unflagged rows copy the four values unchanged. Convert.ToString turns a
                        // DBNull cell into an empty string, so empty cells produce empty segments
                        // in the merged value.
                        lcSecuritiesvaluebought = Convert.ToString(ldtbl.Rows[lnI][ResourceStrings.GetErrormessage(377134)]);
                        lcSecuritiesvaluesold = Convert.ToString(ldtbl.Rows[lnI][ResourceStrings.GetErrormessage(377153)]);
                        lcSecuritiesbalancevalue = Convert.ToString(ldtbl.Rows[lnI][ResourceStrings.GetErrormessage(377172)]);
                        lcSearchvalue = Convert.ToString(ldtbl.Rows[lnI][ResourceStrings.GetErrormessage(377191)]);
                    }

                    // The merged value puts fragment 4813 between the four values, and the first
                    // three are trimmed. For example, values "A ", "B", " C" and "D" give A, B and
                    // C followed by D, each pair separated by that fragment.
                    ldtbl.Rows[lnI][ResourceStrings.GetErrormessage(377210)] = lcSecuritiesvaluebought.Trim() + ResourceStrings.GetErrormessage(4813) + lcSecuritiesvaluesold.Trim() + ResourceStrings.GetErrormessage(4813) + lcSecuritiesbalancevalue.Trim() + ResourceStrings.GetErrormessage(4813) + lcSearchvalue;
                }

                // The four source columns are removed only after the loop, because the loop reads
                // them for every row.
                ldtbl.Columns.Remove(ResourceStrings.GetErrormessage(377134));
                ldtbl.Columns.Remove(ResourceStrings.GetErrormessage(377153));
                ldtbl.Columns.Remove(ResourceStrings.GetErrormessage(377172));
                ldtbl.Columns.Remove(ResourceStrings.GetErrormessage(377191));
                ldtblsetupparam = new DataTable();
                // getsetupparameters(1, 1) reports its outcome through gcErrormessage. The first
                // two characters of that message must equal resource 348215, otherwise null is
                // returned and the message is left as that call set it. A message shorter than two
                // characters makes Substring throw, and the catch block handles it.
                ldtblsetupparam = loLdcommon.getsetupparameters(1, 1);
                if (loLdcommon.gcErrormessage.Substring(0, 2) != ResourceStrings.GetErrormessage(348215))
                {
                    return null;
                }

                ldtblQresult = new DataTable();
                gcQuery = string.Empty;
                // The second query is built in gcQuery, so if it fails, the catch block logs this
                // text instead of the main query.
                gcQuery = ResourceStrings.GetErrormessage(377227);
                gcQuery += ResourceStrings.GetErrormessage(377359);
                gcQuery += ResourceStrings.GetErrormessage(377491);
                gcQuery += ResourceStrings.GetErrormessage(377621);
                // Restricted to loLdcommon.gcFirmnumber, inserted between fragments 377708 and 612
                // as in the main query.
                gcQuery += ResourceStrings.GetErrormessage(377708) + loLdcommon.gcFirmnumber + ResourceStrings.GetErrormessage(612);
                loLdcommon.moDataadapter = new OracleDataAdapter(gcQuery, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(ldtblQresult);
                // Tables are added in a fixed order: the setup parameters at index 0, ldtblQresult
                // at 1 and the main result at 2. Callers that read tables by position depend on
                // this order.
                loDs.Tables.Add(ldtblsetupparam);
                loDs.Tables.Add(ldtblQresult);
                loDs.Tables.Add(ldtbl);
                // On success, gcErrormessage holds fragment 275581 followed by the main row count;
                // for 42 rows, that fragment is followed by "42".
                loLdcommon.gcErrormessage = ResourceStrings.GetErrormessage(275581) + ldtbl.Rows.Count.ToString();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                // gcQuery is cleared only on this success path; on failure it keeps the last query
                // text for the log.
                gcQuery = null;
                return loDs;
            }
            catch (Exception ex)
            {
                // The line number stays 0 unless a number can be read from the stack trace below.
                int lnlinenumber = 0;
                // If pattern 275588 matches past the start of the stack trace, the text 6
                // characters after the first occurrence of 275599 is read with Conversion.Val. Val
                // parses leading digits and stops at the first other character, so text "128 more"
                // yields 128. When nothing numeric follows, the result is 0.
                if (Regex.IsMatch(ex.StackTrace, ResourceStrings.GetErrormessage(275588)))
                {
                    if (Conversion.Val(Regex.Match(ex.StackTrace, ResourceStrings.GetErrormessage(275588)).Index) > 0)
                        lnlinenumber = Convert.ToInt32(Conversion.Val(ex.StackTrace.Substring(ex.StackTrace.IndexOf(ResourceStrings.GetErrormessage(275599), 0) + 6)));
                }

                // The error text combines fragment 275612, the exception message, a new line, the
                // method name from reflection and the line number, and it replaces any earlier
                // gcErrormessage.
                loLdcommon.gcErrormessage = ResourceStrings.GetErrormessage(275612) + ex.Message + Environment.NewLine + ResourceStrings.GetErrormessage(275659) + MethodBase.GetCurrentMethod().Name + ResourceStrings.GetErrormessage(275678) + lnlinenumber.ToString();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                // The log entry carries the stack trace with the client and sauda codes of the
                // last row read, the error text, the firm number, the user id joined directly to
                // the login IP address, and gcQuery, which holds whichever query was built last.
                loLdcommon.WriteToErrorLog(ResourceStrings.GetErrormessage(377771), ex.StackTrace + ResourceStrings.GetErrormessage(377846) + lcClientcode + ResourceStrings.GetErrormessage(377887) + lcSaudacode, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, gcQuery);
                return null;
            }
            finally
            {
                // Runs on every exit, including the early null returns. The null-conditional skips
                // disposal when no adapter is set, and the field is then cleared.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                // The shared connection is disposed and loLdcommon.gcConn set to null on every
                // exit, so each call uses up the connection it was given.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
