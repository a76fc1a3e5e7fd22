/*
 * Builds one report for a batch of records and returns it as a DataSet that holds a header table
 * and a report table, working over the Oracle connection carried by the shared ldclasslibrary
 * object. It first checks that the connection is open and that the process bitness fits the
 * operating system. It then builds a branch or user restriction and runs holiday lookups to find
 * the next qualifying day after the given date. Next it assembles a single large SQL statement
 * from numbered resource fragments, choosing fragments by the integer flags and splicing in dates,
 * the batch number, a margin factor and a client filter that is rebuilt before each segment. The
 * connection, data adapter and error message are all shared through loLdcommon, and the finally
 * block disposes the adapter and connection and sets them to null. Each call therefore needs a
 * fresh open connection, and the caller reads gcErrormessage to learn the row count or the
 * failure.
 */
using Business;
using EmbeddedResources;
using Ldcommon;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;

namespace fundssecuritiesflush
{
  public partial class fundssecurities : BllDisposable
  {
    /// <summary>
    /// Returns the filled DataSet, or null when the connection is not open, when a 32-bit process
    /// runs on a 64-bit OS, or when any step throws; in every case loLdcommon.gcErrormessage
    /// carries the outcome text. The integer flags are tested against 0 or 1 and choose which SQL
    /// fragments go into the report query. tnBatchnumber and tnIgnorecashmargin are written into
    /// the SQL as numbers. tdTodaydate, tdSettlementdate and the two computed day values are
    /// written in as formatted dates. tcClientfilter, tcMainclientfilter and the start/end client
    /// codes decide the client restriction, which replaces the branch restriction.
    /// </summary>
    public DataSet QfopostReport(
      ldclasslibrary loLdcommon,
      int tnBatchnumber,
      int tnAngleselection,
      int tnIgnoreSebimtfproduct,
      DateTime tdPayindate,
      DateTime tdTodaydate,
      string tcDatacriteria,
      double tnAdditionalmargin,
      int tnIgnoreAdhoc,
      short tnConsideralldone,
      int tnIgnorespanmaster,
      DateTime tdSettlementdate,
      string tcClientfilter,
      string tcStartclientcode,
      string tcEndclientcode,
      string tcMainclientfilter,
      int tnOddlotnetoff,
      int tnOnlyZerofundsettlement,
      int tnIgnorecashmargin)
    {
      // Declared outside the try block so the catch block can pass the last SQL text, built in
      // full or in part, to the error log.
      string query = string.Empty;
      // Every exit from this block, the early null returns included, goes through the finally
      // block below, which disposes and nulls loLdcommon.gcConn.
      try
      {
        // Nothing is opened here, so the caller must open gcConn before the call; with a closed
        // connection the method sets the message and returns null.
        if (loLdcommon.gcConn.State != ConnectionState.Open)
        {
          loLdcommon.gcErrormessage = ResourceStrings.DecryptString(1);
          return null;
        }
        // A 32-bit process on a 64-bit OS is rejected before any query runs, and the connection is
        // closed first so it is not left open on this early exit.
        if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
        {
          loLdcommon.gcErrormessage = ResourceStrings.DecryptString(205);
          if (loLdcommon.gcConn.State == ConnectionState.Open)
            loLdcommon.gcConn.Close();
          return null;
        }
        // tcMyBranchFilter is spliced verbatim into several WHERE sections of the main query; it
        // stays empty, and so adds nothing, unless one of the branch rules or client rules below
        // sets it.
        string tcMyBranchFilter = string.Empty;
        string tcSubbranchFilter = string.Empty;
        // The branch restriction applies only when the first character of gcBranchid equals
        // resource text 554 and the whole id differs from resource text 557; for any other id both
        // filters stay empty and the query is not narrowed by branch.
        if (loLdcommon.gcBranchid.Substring(0, 1) == ResourceStrings.DecryptString(554))
        {
          if (loLdcommon.gcBranchid != ResourceStrings.DecryptString(557))
          {
            // When gnSubho is 1 the filter covers the list of sub-branches in gaSubbranchho. For
            // any other value it is a single condition on gcBranchcode, wrapped in resource texts
            // 1193 and 612.
            if (loLdcommon.gnSubho == 1)
            {
              // With more than 75 sub-branch entries, and a login that is not individual, the
              // codes are not listed inline. The filter is instead built from the firm number and
              // user id, which keeps the generated text short no matter how many codes exist.
              if (loLdcommon.gaSubbranchho.Length > 75 && loLdcommon.gnIndividuallogin != 1)
              {
                // The firm number and user id are concatenated straight into the SQL text, so
                // their values become part of the statement itself.
                tcMyBranchFilter = ResourceStrings.DecryptString(423874) + ResourceStrings.DecryptString(424048) + loLdcommon.gcFirmnumber + ResourceStrings.DecryptString(424121) + loLdcommon.gcUserid + ResourceStrings.DecryptString(612) + ResourceStrings.DecryptString(424182);
              }
              else
              {
                // The list form starts with resource text 568. Each code is then wrapped in texts
                // 648 and 612, with text 792 between codes. Example with gaSubbranchho =
                // {"A","B",""}: A is added and, since "B" is not blank, 792 follows; B is added
                // and, since the next entry is blank, 801 is added and the loop stops, giving
                // 568,648,A,612,792,648,B,612,801.
                tcMyBranchFilter = ResourceStrings.DecryptString(568);
                int branchIndex = 0;
                // A blank entry marks the end of the used part of the array, so the loop can stop
                // before the array's last slot. If the array has no blank entry after its last
                // code, no closing text is appended by this loop.
                while (branchIndex <= loLdcommon.gaSubbranchho.Length - 1)
                {
                  tcMyBranchFilter = tcMyBranchFilter + ResourceStrings.DecryptString(648) + loLdcommon.gaSubbranchho[branchIndex] + ResourceStrings.DecryptString(612);
                  // The look-ahead bound check keeps gaSubbranchho[branchIndex + 1] inside the
                  // array when the current entry is the last one.
                  if (branchIndex + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                  {
                    if (loLdcommon.gaSubbranchho[branchIndex + 1].Trim() != string.Empty)
                    {
                      tcMyBranchFilter = tcMyBranchFilter + ResourceStrings.DecryptString(792);
                    }
                    else
                    {
                      // A blank next entry ends the list. Text 801 is appended here and the loop
                      // exits at once, so entries after the first blank are ignored even if they
                      // hold codes.
                      tcMyBranchFilter = tcMyBranchFilter + ResourceStrings.DecryptString(801);
                      break;
                    }
                  }
                  ++branchIndex;
                }
                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                {
                  tcSubbranchFilter = tcSubbranchFilter + ResourceStrings.DecryptString(568);
                  int subbranchIndex = 0;
                  while (subbranchIndex <= loLdcommon.gaSubbranchcode.Length - 1)
                  {
                    if (loLdcommon.gnFamilyfilter == 1)
                    {
                      tcSubbranchFilter = tcSubbranchFilter + ResourceStrings.DecryptString(804) + loLdcommon.gaSubbranchcode[subbranchIndex] + ResourceStrings.DecryptString(612);
                    }
                    else if (loLdcommon.gnSubFamilyfilter == 1)
                    {
                      tcSubbranchFilter = tcSubbranchFilter + ResourceStrings.DecryptString(837) + loLdcommon.gaSubbranchcode[subbranchIndex] + ResourceStrings.DecryptString(612);
                    }
                    else if (loLdcommon.gnDealerfilter == 1)
                    {
                      tcSubbranchFilter = tcSubbranchFilter + ResourceStrings.DecryptString(876) + loLdcommon.gaSubbranchcode[subbranchIndex] + ResourceStrings.DecryptString(612);
                    }
                    else if (loLdcommon.gnCurDealerfilter == 1)
                    {
                      tcSubbranchFilter = tcSubbranchFilter + ResourceStrings.DecryptString(917) + loLdcommon.gaSubbranchcode[subbranchIndex] + ResourceStrings.DecryptString(612);
                    }
                    else if (loLdcommon.gnTeamleaderfilter == 1)
                    {
                      tcSubbranchFilter = tcSubbranchFilter + ResourceStrings.DecryptString(966) + loLdcommon.gaSubbranchcode[subbranchIndex] + ResourceStrings.DecryptString(612);
                    }
                    else if (loLdcommon.gnIntroducerfilter == 1)
                    {
                      tcSubbranchFilter = tcSubbranchFilter + ResourceStrings.DecryptString(1009) + loLdcommon.gaSubbranchcode[subbranchIndex] + ResourceStrings.DecryptString(612);
                    }
                    else
                    {
                      tcSubbranchFilter = tcSubbranchFilter + ResourceStrings.DecryptString(1060) + loLdcommon.gaSubbranchcode[subbranchIndex] + ResourceStrings.DecryptString(612);
                    }
                    if (subbranchIndex + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                    {
                      if (loLdcommon.gaSubbranchcode[subbranchIndex + 1].Trim() != string.Empty)
                      {
                        tcSubbranchFilter = tcSubbranchFilter + ResourceStrings.DecryptString(792);
                      }
                      else
                      {
                        tcSubbranchFilter = tcSubbranchFilter + ResourceStrings.DecryptString(801);
                        break;
                      }
                    }
                    ++subbranchIndex;
                  }
                }
              }
            }
            else
              tcMyBranchFilter = ResourceStrings.DecryptString(1193) + loLdcommon.gcBranchcode + ResourceStrings.DecryptString(612);
          }
        }
        DataTable criteriaTable = new DataTable();
        if (tcDatacriteria == ResourceStrings.DecryptString(345))
        {
          query = ResourceStrings.DecryptString(1844) + tdTodaydate.ToString(ResourceStrings.DecryptString(1917)) + ResourceStrings.DecryptString(1940);
          query = query + ResourceStrings.DecryptString(2019) + tdTodaydate.ToString(ResourceStrings.DecryptString(1917)) + ResourceStrings.DecryptString(392506);
          query += ResourceStrings.DecryptString(392567);
        }
        else if (tcDatacriteria == ResourceStrings.DecryptString(360))
        {
          query = ResourceStrings.DecryptString(1844) + tdTodaydate.ToString(ResourceStrings.DecryptString(1917)) + ResourceStrings.DecryptString(2147);
          query = query + ResourceStrings.DecryptString(2019) + tdTodaydate.ToString(ResourceStrings.DecryptString(1917)) + ResourceStrings.DecryptString(2068);
        }
        else
        {
          query = ResourceStrings.DecryptString(2226) + tdTodaydate.ToString(ResourceStrings.DecryptString(1917)) + ResourceStrings.DecryptString(2271);
          query = query + ResourceStrings.DecryptString(2346) + tdTodaydate.ToString(ResourceStrings.DecryptString(1917)) + ResourceStrings.DecryptString(392588);
          query += ResourceStrings.DecryptString(392567);
        }
        loLdcommon.moDataadapter = new OracleDataAdapter(query, loLdcommon.gcConn);
        loLdcommon.moDataadapter.Fill(criteriaTable);
        DataTable firmTable = new DataTable();
        query = string.Empty;
        query += ResourceStrings.DecryptString(336029);
        query += ResourceStrings.DecryptString(392669);
        query += ResourceStrings.DecryptString(392758);
        query = query + ResourceStrings.DecryptString(392829) + loLdcommon.gcFirmnumber + ResourceStrings.DecryptString(612);
        loLdcommon.moDataadapter = new OracleDataAdapter(query, loLdcommon.gcConn);
        loLdcommon.moDataadapter.Fill(firmTable);
        // Both dates start at tdTodaydate, and each loop below moves its date forward one day at a
        // time. The first day checked is therefore the day after tdTodaydate, never tdTodaydate
        // itself.
        DateTime nextWorkingDay = tdTodaydate;
        DateTime nextSettlementDay = tdTodaydate;
        int settlementDaysFound = 0;
        // The loop ends after the first day that passes all checks. It has no upper bound on the
        // number of days it steps through, so it runs until such a day is found.
        while (settlementDaysFound < 1)
        {
          // A new table is filled on every pass. The holiday query (resources 392912 and 393082,
          // limited to the current firm number) runs once per day checked, plus a second query for
          // each day that passes the first tests.
          DataTable holidayTable = new DataTable();
          query = string.Empty;
          query = ResourceStrings.DecryptString(392912);
          query = query + ResourceStrings.DecryptString(393082) + loLdcommon.gcFirmnumber + ResourceStrings.DecryptString(612);
          loLdcommon.moDataadapter = new OracleDataAdapter(query, loLdcommon.gcConn);
          loLdcommon.moDataadapter.Fill(holidayTable);
          // The date moves forward before the checks, so the day tested in each pass is one day
          // later than in the previous pass. Example: if tdTodaydate plus one day is listed in the
          // first holiday result, the loop runs again and tests tdTodaydate plus two days.
          nextSettlementDay = nextSettlementDay.AddDays(1.0);
          // DataTable.Select with an expression built from resource text 393155, the candidate
          // date and text 612 finds matching holiday rows in memory. The date uses
          // DateTime.ToString() with no format, so its text follows the current culture, and the
          // rows it matches depend on that culture.
          if (holidayTable.Select(ResourceStrings.DecryptString(393155) + nextSettlementDay.ToString() + ResourceStrings.DecryptString(612)).Length == 0)
          {
            // The upper-cased day-of-week name is compared with resource texts 393176 and 393193.
            // A day whose name equals either text is skipped whatever the holiday tables hold.
            if (!(nextSettlementDay.DayOfWeek.ToString().ToUpper() == ResourceStrings.DecryptString(393176)))
            {
              if (!(nextSettlementDay.DayOfWeek.ToString().ToUpper() == ResourceStrings.DecryptString(393193)))
              {
                // The same table object is cleared and filled again from a second query (resources
                // 393206 and 393408, same firm), so the candidate day must also be absent from
                // that second list.
                holidayTable.Clear();
                query = string.Empty;
                query = ResourceStrings.DecryptString(393206);
                query = query + ResourceStrings.DecryptString(393408) + loLdcommon.gcFirmnumber + ResourceStrings.DecryptString(612);
                loLdcommon.moDataadapter = new OracleDataAdapter(query, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(holidayTable);
                // The weekday tests are repeated together with the second holiday lookup.
                // settlementDaysFound grows only when the day is absent from both lists and
                // matches neither day-name text, which ends the loop.
                if (holidayTable.Select(ResourceStrings.DecryptString(393155) + nextSettlementDay.ToString() + ResourceStrings.DecryptString(612)).Length == 0 && !(nextSettlementDay.DayOfWeek.ToString().ToUpper() == ResourceStrings.DecryptString(393176)) && !(nextSettlementDay.DayOfWeek.ToString().ToUpper() == ResourceStrings.DecryptString(393193)))
                  ++settlementDaysFound;
              }
            }
          }
          // Each pass disposes its own table, so no table outlives its iteration.
          holidayTable.Dispose();
          holidayTable = null;
        }
        // This loop runs the same queries and tests as the loop above, starting again from
        // tdTodaydate, and stores its result in nextWorkingDay. That value goes into a separate
        // part of the main query.
        int workingDaysFound = 0;
        while (workingDaysFound < 1)
        {
          DataTable holidayTable = new DataTable();
          query = string.Empty;
          query = ResourceStrings.DecryptString(392912);
          query = query + ResourceStrings.DecryptString(393082) + loLdcommon.gcFirmnumber + ResourceStrings.DecryptString(612);
          loLdcommon.moDataadapter = new OracleDataAdapter(query, loLdcommon.gcConn);
          loLdcommon.moDataadapter.Fill(holidayTable);
          nextWorkingDay = nextWorkingDay.AddDays(1.0);
          if (holidayTable.Select(ResourceStrings.DecryptString(393155) + nextWorkingDay.ToString() + ResourceStrings.DecryptString(612)).Length == 0)
          {
            if (!(nextWorkingDay.DayOfWeek.ToString().ToUpper() == ResourceStrings.DecryptString(393176)))
            {
              if (!(nextWorkingDay.DayOfWeek.ToString().ToUpper() == ResourceStrings.DecryptString(393193)))
              {
                holidayTable.Clear();
                query = string.Empty;
                query = ResourceStrings.DecryptString(393206);
                query = query + ResourceStrings.DecryptString(393408) + loLdcommon.gcFirmnumber + ResourceStrings.DecryptString(612);
                loLdcommon.moDataadapter = new OracleDataAdapter(query, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(holidayTable);
                if (holidayTable.Select(ResourceStrings.DecryptString(393155) + nextWorkingDay.ToString() + ResourceStrings.DecryptString(612)).Length == 0 && !(nextWorkingDay.DayOfWeek.ToString().ToUpper() == ResourceStrings.DecryptString(393176)) && !(nextWorkingDay.DayOfWeek.ToString().ToUpper() == ResourceStrings.DecryptString(393193)))
                  ++workingDaysFound;
              }
            }
          }
          holidayTable.Dispose();
          holidayTable = null;
        }
        firmTable.Dispose();
        firmTable = null;
        int startYear = Convert.ToInt32(loLdcommon.gcFinancialyear.Substring(0, 4));
        // The additional margin is a percentage turned into a multiplier: tnAdditionalmargin 20
        // gives 1 + 20/100 = 1.2 and 0 gives 1.0. Below, it is written with the invariant culture,
        // so it appears as 1.2 and not 1,2 on machines with a comma decimal separator.
        double marginFactor = 1.0 + tnAdditionalmargin / 100.0;
        string tradeFilter = string.Empty;
        string holdingFilter = string.Empty;
        string productFilter = string.Empty;
        // Client input replaces the branch filter built above. If either client filter text is
        // non-blank, the contents of tcClientfilter choose the form; otherwise a start and end
        // client code, both non-empty, give a range. If neither applies, the branch filter stays
        // in force.
        if (tcClientfilter.Trim() != string.Empty || tcMainclientfilter.Trim() != string.Empty)
        {
          if (tcClientfilter.Contains(ResourceStrings.DecryptString(335067)))
            tcMyBranchFilter = ResourceStrings.DecryptString(348586) + tcClientfilter + ResourceStrings.DecryptString(2977);
          else if (tcClientfilter.Contains(ResourceStrings.DecryptString(2921)))
          {
            // When tcClientfilter contains resource text 2921, every occurrence is replaced by
            // text 348690 and the result is wrapped in texts 348643 and 2977. The check for text
            // 335067 comes first, so a filter holding both texts takes the branch above.
            tcMyBranchFilter = ResourceStrings.DecryptString(348643) + tcClientfilter.Replace(ResourceStrings.DecryptString(2921), ResourceStrings.DecryptString(348690)) + ResourceStrings.DecryptString(2977);
          }
          else
          {
            // When tcClientfilter is non-blank but holds neither marker text, or is blank while
            // tcMainclientfilter is not, tcMainclientfilter is used unchanged as the filter text.
            tcMyBranchFilter = tcMainclientfilter;
          }
        }
        else if (tcStartclientcode != string.Empty && tcEndclientcode != string.Empty)
          tcMyBranchFilter = ResourceStrings.DecryptString(348735) + tcStartclientcode.Replace("'", "''") + ResourceStrings.DecryptString(348788) + tcEndclientcode.Replace("'", "''") + ResourceStrings.DecryptString(2977);
        // From here to the Fill further down, query grows into one SQL statement that is never
        // reset. Every fragment, flag choice and filter value appended below lands in the same
        // statement that fills reportTable.
        query = string.Empty;
        query += ResourceStrings.DecryptString(393489);
        query += ResourceStrings.DecryptString(393528);
        query += ResourceStrings.DecryptString(393621);
        query += ResourceStrings.DecryptString(393710);
        query += ResourceStrings.DecryptString(393807);
        query += ResourceStrings.DecryptString(393934);
        // tdTodaydate is written with format resource 4528 inside texts 393981 and 31664. The
        // dates in the main query all use this same format, so they can be compared as the same
        // text form.
        query = query + ResourceStrings.DecryptString(393981) + tdTodaydate.ToString(ResourceStrings.DecryptString(4528)) + ResourceStrings.DecryptString(31664);
        query += ResourceStrings.DecryptString(541565);
        query += ResourceStrings.DecryptString(394452);
        query += ResourceStrings.DecryptString(541847);
        query += ResourceStrings.DecryptString(394715);
        // nextWorkingDay, from the second holiday loop, goes into this part of the statement in
        // format 4528.
        query = query + ResourceStrings.DecryptString(394871) + nextWorkingDay.ToString(ResourceStrings.DecryptString(4528)) + ResourceStrings.DecryptString(49150);
        query += ResourceStrings.DecryptString(394452);
        // tnOddlotnetoff picks one of two fragments: 0 adds text 394569 and any other value adds
        // text 394978.
        if (tnOddlotnetoff == 0)
          query += ResourceStrings.DecryptString(394569);
        else
          query += ResourceStrings.DecryptString(394978);
        query += ResourceStrings.DecryptString(395274);
        // nextSettlementDay, from the first holiday loop, goes into this part of the statement. It
        // appears again further down in the firm and financial-year conditions.
        query = query + ResourceStrings.DecryptString(394871) + nextSettlementDay.ToString(ResourceStrings.DecryptString(4528)) + ResourceStrings.DecryptString(49150);
        query += ResourceStrings.DecryptString(394452);
        query += ResourceStrings.DecryptString(42340);
        query += ResourceStrings.DecryptString(395432);
        query += ResourceStrings.DecryptString(395495);
        query += ResourceStrings.DecryptString(77523);
        // tdSettlementdate, the date passed in by the caller, is used only here. The other date
        // conditions use tdTodaydate or the two computed days.
        query = query + ResourceStrings.DecryptString(395576) + tdSettlementdate.ToString(ResourceStrings.DecryptString(4528)) + ResourceStrings.DecryptString(49150);
        query += ResourceStrings.DecryptString(395812);
        query += ResourceStrings.DecryptString(77979);
        query += ResourceStrings.DecryptString(53397);
        query += ResourceStrings.DecryptString(395927);
        query += ResourceStrings.DecryptString(396008);
        query += ResourceStrings.DecryptString(42543);
        query += ResourceStrings.DecryptString(396075);
        query += ResourceStrings.DecryptString(396162);
        query += ResourceStrings.DecryptString(396279);
        query += ResourceStrings.DecryptString(396380);
        query += ResourceStrings.DecryptString(396487);
        query += ResourceStrings.DecryptString(396617);
        query += ResourceStrings.DecryptString(396742);
        query += ResourceStrings.DecryptString(396821);
        query += ResourceStrings.DecryptString(396955);
        query += ResourceStrings.DecryptString(397085);
        query += ResourceStrings.DecryptString(397190);
        query += ResourceStrings.DecryptString(397311);
        query += ResourceStrings.DecryptString(397422);
        // When tnIgnoreSebimtfproduct is 1, three more fragments are added here. Each later
        // segment tests the same flag again and adds its own fragments in matching places, so the
        // whole statement must keep these optional pieces paired.
        if (tnIgnoreSebimtfproduct == 1)
        {
          query += ResourceStrings.DecryptString(397560);
          query += ResourceStrings.DecryptString(397645);
          query += ResourceStrings.DecryptString(397758);
        }
        // The firm number is concatenated directly between texts 319495 and 397877. Every segment
        // of the statement limits rows to gcFirmnumber in this way.
        query = query + ResourceStrings.DecryptString(319495) + loLdcommon.gcFirmnumber + ResourceStrings.DecryptString(397877);
        query = query + ResourceStrings.DecryptString(397884) + nextSettlementDay.ToString(ResourceStrings.DecryptString(4528)) + ResourceStrings.DecryptString(188537);
        // gnFinancialyear is written as a number, and tcMyBranchFilter is appended right after it
        // with no separator added by this code. Whatever text the filter holds goes verbatim into
        // this WHERE section; an empty filter adds nothing.
        query = query + ResourceStrings.DecryptString(397971) + loLdcommon.gnFinancialyear.ToString() + ResourceStrings.DecryptString(4813) + tcMyBranchFilter;
        query = query + ResourceStrings.DecryptString(542037) + nextSettlementDay.ToString(ResourceStrings.DecryptString(4528)) + ResourceStrings.DecryptString(542179);
        query += ResourceStrings.DecryptString(542323);
        query = query + ResourceStrings.DecryptString(44174) + productFilter + ResourceStrings.DecryptString(4813);
        query = query + ResourceStrings.DecryptString(398234) + tdTodaydate.ToString(ResourceStrings.DecryptString(4528)) + ResourceStrings.DecryptString(188537);
        // Text 398345 is added only when tnConsideralldone is 0. Any other value leaves this
        // condition out of the statement.
        if (tnConsideralldone == 0)
          query += ResourceStrings.DecryptString(398345);
        // The batch number is written as an integer inside texts 398507 and 4813, which ties this
        // segment to the given batch.
        query = query + ResourceStrings.DecryptString(398507) + tnBatchnumber.ToString() + ResourceStrings.DecryptString(4813);
        // The single fragment 279053 is the second optional piece guarded by
        // tnIgnoreSebimtfproduct in this segment, closing off what the three-fragment block above
        // added.
        if (tnIgnoreSebimtfproduct == 1)
          query += ResourceStrings.DecryptString(279053);
        query += ResourceStrings.DecryptString(313736);
        query += ResourceStrings.DecryptString(398592);
        query += ResourceStrings.DecryptString(398643);
        query += ResourceStrings.DecryptString(398694);
        query += ResourceStrings.DecryptString(398751);
        // The client filter is rebuilt before the next segment. The choice rules are the same as
        // above, but the resource texts differ (542455, 542534/542603, 542670/542745), so this
        // segment gets the filter text in its own form. With no client input, the variable keeps
        // its earlier value.
        if (tcClientfilter.Trim() != string.Empty || tcMainclientfilter.Trim() != string.Empty)
        {
          if (tcClientfilter.Contains(ResourceStrings.DecryptString(335067)))
            tcMyBranchFilter = ResourceStrings.DecryptString(542455) + tcClientfilter + ResourceStrings.DecryptString(2977);
          else if (tcClientfilter.Contains(ResourceStrings.DecryptString(2921)))
          {
            tcMyBranchFilter = ResourceStrings.DecryptString(542534) + tcClientfilter.Replace(ResourceStrings.DecryptString(2921), ResourceStrings.DecryptString(542603)) + ResourceStrings.DecryptString(2977);
          }
          else
          {
            tcMyBranchFilter = tcMainclientfilter;
          }
        }
        else if (tcStartclientcode != string.Empty && tcEndclientcode != string.Empty)
          tcMyBranchFilter = ResourceStrings.DecryptString(542670) + tcStartclientcode.Replace("'", "''") + ResourceStrings.DecryptString(542745) + tcEndclientcode.Replace("'", "''") + ResourceStrings.DecryptString(2977);
        query += ResourceStrings.DecryptString(398826);
        query += ResourceStrings.DecryptString(398867);
        query += ResourceStrings.DecryptString(398980);
        query += ResourceStrings.DecryptString(399085);
        query += ResourceStrings.DecryptString(399180);
        // tnIgnorespanmaster chooses one of two fragments: 0 adds text 399305 and any other value
        // adds text 399597.
        if (tnIgnorespanmaster == 0)
          query += ResourceStrings.DecryptString(399305);
        else
          query += ResourceStrings.DecryptString(399597);
        query += ResourceStrings.DecryptString(399913);
        query += ResourceStrings.DecryptString(400000);
        query += ResourceStrings.DecryptString(400085);
        query += ResourceStrings.DecryptString(400219);
        query += ResourceStrings.DecryptString(396742);
        query += ResourceStrings.DecryptString(542818);
        query += ResourceStrings.DecryptString(542954);
        // The optional product block for this segment uses fragments 397560, 400336 and 400468
        // when tnIgnoreSebimtfproduct is 1.
        if (tnIgnoreSebimtfproduct == 1)
        {
          query += ResourceStrings.DecryptString(397560);
          query += ResourceStrings.DecryptString(400336);
          query += ResourceStrings.DecryptString(400468);
        }
        // Firm number, the filter just rebuilt and tdTodaydate are spliced into one condition
        // here. The filter follows text 612 directly, so its content sits right after the firm
        // condition.
        query = query + ResourceStrings.DecryptString(400604) + loLdcommon.gcFirmnumber + ResourceStrings.DecryptString(612) + tcMyBranchFilter + ResourceStrings.DecryptString(400691) + tdTodaydate.ToString(ResourceStrings.DecryptString(4528)) + ResourceStrings.DecryptString(4549);
        if (tnIgnoreSebimtfproduct == 1)
          query += ResourceStrings.DecryptString(74673);
        query += ResourceStrings.DecryptString(400798);
        query += ResourceStrings.DecryptString(400833);
        query += ResourceStrings.DecryptString(400918);
        query += ResourceStrings.DecryptString(400999);
        query += ResourceStrings.DecryptString(401068);
        // Rebuilt again with resource texts 543086, 543175/543254 and 543331/543416 for the
        // segment that follows. Each rebuild replaces the whole value and does not add to the
        // previous one.
        if (tcClientfilter.Trim() != string.Empty || tcMainclientfilter.Trim() != string.Empty)
        {
          if (tcClientfilter.Contains(ResourceStrings.DecryptString(335067)))
            tcMyBranchFilter = ResourceStrings.DecryptString(543086) + tcClientfilter + ResourceStrings.DecryptString(2977);
          else if (tcClientfilter.Contains(ResourceStrings.DecryptString(2921)))
          {
            tcMyBranchFilter = ResourceStrings.DecryptString(543175) + tcClientfilter.Replace(ResourceStrings.DecryptString(2921), ResourceStrings.DecryptString(543254)) + ResourceStrings.DecryptString(2977);
          }
          else
          {
            tcMyBranchFilter = tcMainclientfilter;
          }
        }
        else if (tcStartclientcode != string.Empty && tcEndclientcode != string.Empty)
          tcMyBranchFilter = ResourceStrings.DecryptString(543331) + tcStartclientcode.Replace("'", "''") + ResourceStrings.DecryptString(543416) + tcEndclientcode.Replace("'", "''") + ResourceStrings.DecryptString(2977);
        query += ResourceStrings.DecryptString(401155);
        query += ResourceStrings.DecryptString(329731);
        query += ResourceStrings.DecryptString(401200);
        query += ResourceStrings.DecryptString(329760);
        query += ResourceStrings.DecryptString(401321);
        query += ResourceStrings.DecryptString(401414);
        query += ResourceStrings.DecryptString(401537);
        query += ResourceStrings.DecryptString(401654);
        query += ResourceStrings.DecryptString(329881);
        query += ResourceStrings.DecryptString(330019);
        query += ResourceStrings.DecryptString(86844);
        query += ResourceStrings.DecryptString(401759);
        query += ResourceStrings.DecryptString(401901);
        query += ResourceStrings.DecryptString(543499);
        query += ResourceStrings.DecryptString(543574);
        query += ResourceStrings.DecryptString(543716);
        // Same splice pattern as above, with texts 330124 and 330231, using the filter built just
        // before this segment.
        query = query + ResourceStrings.DecryptString(330124) + loLdcommon.gcFirmnumber + ResourceStrings.DecryptString(612) + tcMyBranchFilter + ResourceStrings.DecryptString(330231) + tdTodaydate.ToString(ResourceStrings.DecryptString(4528)) + ResourceStrings.DecryptString(4549);
        query += ResourceStrings.DecryptString(330455);
        query += ResourceStrings.DecryptString(39863);
        query += ResourceStrings.DecryptString(402035);
        query += ResourceStrings.DecryptString(402134);
        query += ResourceStrings.DecryptString(330500);
        query += ResourceStrings.DecryptString(402231);
        query += ResourceStrings.DecryptString(402306);
        query += ResourceStrings.DecryptString(330603);
        query += ResourceStrings.DecryptString(330692);
        query += ResourceStrings.DecryptString(330727);
        query += ResourceStrings.DecryptString(330848);
        query += ResourceStrings.DecryptString(330869);
        query += ResourceStrings.DecryptString(402395);
        query += ResourceStrings.DecryptString(402508);
        query += ResourceStrings.DecryptString(402613);
        query += ResourceStrings.DecryptString(402722);
        query += ResourceStrings.DecryptString(331023);
        query += ResourceStrings.DecryptString(331136);
        query += ResourceStrings.DecryptString(65981);
        query += ResourceStrings.DecryptString(402860);
        query += ResourceStrings.DecryptString(402955);
        query += ResourceStrings.DecryptString(403046);
        query += ResourceStrings.DecryptString(403139);
        query += ResourceStrings.DecryptString(330848);
        // Another rebuild, with texts 543854, 543951/544038 and 544123/544216, for the segment
        // that follows.
        if (tcClientfilter.Trim() != string.Empty || tcMainclientfilter.Trim() != string.Empty)
        {
          if (tcClientfilter.Contains(ResourceStrings.DecryptString(335067)))
            tcMyBranchFilter = ResourceStrings.DecryptString(543854) + tcClientfilter + ResourceStrings.DecryptString(2977);
          else if (tcClientfilter.Contains(ResourceStrings.DecryptString(2921)))
          {
            tcMyBranchFilter = ResourceStrings.DecryptString(543951) + tcClientfilter.Replace(ResourceStrings.DecryptString(2921), ResourceStrings.DecryptString(544038)) + ResourceStrings.DecryptString(2977);
          }
          else
          {
            tcMyBranchFilter = tcMainclientfilter;
          }
        }
        else if (tcStartclientcode != string.Empty && tcEndclientcode != string.Empty)
          tcMyBranchFilter = ResourceStrings.DecryptString(544123) + tcStartclientcode.Replace("'", "''") + ResourceStrings.DecryptString(544216) + tcEndclientcode.Replace("'", "''") + ResourceStrings.DecryptString(2977);
        query += ResourceStrings.DecryptString(85303);
        query += ResourceStrings.DecryptString(329731);
        query += ResourceStrings.DecryptString(85421);
        query += ResourceStrings.DecryptString(403242);
        query += ResourceStrings.DecryptString(401321);
        query += ResourceStrings.DecryptString(401414);
        query += ResourceStrings.DecryptString(403372);
        query += ResourceStrings.DecryptString(86723);
        query += ResourceStrings.DecryptString(86844);
        query += ResourceStrings.DecryptString(86927);
        query += ResourceStrings.DecryptString(87077);
        query += ResourceStrings.DecryptString(543499);
        query += ResourceStrings.DecryptString(544307);
        query += ResourceStrings.DecryptString(544457);
        // Firm, filter and tdTodaydate conditions for this segment, between texts 87219, 87334 and
        // 4549.
        query = query + ResourceStrings.DecryptString(87219) + loLdcommon.gcFirmnumber + ResourceStrings.DecryptString(612) + tcMyBranchFilter + ResourceStrings.DecryptString(87334) + tdTodaydate.ToString(ResourceStrings.DecryptString(4528)) + ResourceStrings.DecryptString(4549);
        // tnIgnorecashmargin is written into the SQL as its integer value, not tested here. The
        // statement itself therefore decides what 0 or 1 means for this segment.
        query = query + ResourceStrings.DecryptString(87464) + tnIgnorecashmargin.ToString() + ResourceStrings.DecryptString(4813);
        query += ResourceStrings.DecryptString(39863);
        query += ResourceStrings.DecryptString(403630);
        query += ResourceStrings.DecryptString(403737);
        query += ResourceStrings.DecryptString(403848);
        query += ResourceStrings.DecryptString(403921);
        query += ResourceStrings.DecryptString(404008);
        query += ResourceStrings.DecryptString(404035);
        query += ResourceStrings.DecryptString(404072);
        query += ResourceStrings.DecryptString(404316);
        query += ResourceStrings.DecryptString(404544);
        query += ResourceStrings.DecryptString(404780);
        query += ResourceStrings.DecryptString(405072);
        query += ResourceStrings.DecryptString(405344);
        query += ResourceStrings.DecryptString(405411);
        query += ResourceStrings.DecryptString(405545);
        query += ResourceStrings.DecryptString(405703);
        query += ResourceStrings.DecryptString(91440);
        query += ResourceStrings.DecryptString(405853);
        query += ResourceStrings.DecryptString(406083);
        query += ResourceStrings.DecryptString(71664);
        query += ResourceStrings.DecryptString(406301);
        query += ResourceStrings.DecryptString(406525);
        query += ResourceStrings.DecryptString(406737);
        query += ResourceStrings.DecryptString(406997);
        query += ResourceStrings.DecryptString(46662);
        // Rebuilt with texts 544603, 544658/544703 and 544746/544797 for the next segment.
        if (tcClientfilter.Trim() != string.Empty || tcMainclientfilter.Trim() != string.Empty)
        {
          if (tcClientfilter.Contains(ResourceStrings.DecryptString(335067)))
            tcMyBranchFilter = ResourceStrings.DecryptString(544603) + tcClientfilter + ResourceStrings.DecryptString(2977);
          else if (tcClientfilter.Contains(ResourceStrings.DecryptString(2921)))
          {
            tcMyBranchFilter = ResourceStrings.DecryptString(544658) + tcClientfilter.Replace(ResourceStrings.DecryptString(2921), ResourceStrings.DecryptString(544703)) + ResourceStrings.DecryptString(2977);
          }
          else
          {
            tcMyBranchFilter = tcMainclientfilter;
          }
        }
        else if (tcStartclientcode != string.Empty && tcEndclientcode != string.Empty)
          tcMyBranchFilter = ResourceStrings.DecryptString(544746) + tcStartclientcode.Replace("'", "''") + ResourceStrings.DecryptString(544797) + tcEndclientcode.Replace("'", "''") + ResourceStrings.DecryptString(2977);
        query += ResourceStrings.DecryptString(93446);
        query += ResourceStrings.DecryptString(407211);
        query += ResourceStrings.DecryptString(407300);
        query += ResourceStrings.DecryptString(399085);
        query += ResourceStrings.DecryptString(399180);
        query += ResourceStrings.DecryptString(407385);
        query += ResourceStrings.DecryptString(407515);
        query += ResourceStrings.DecryptString(86844);
        query += ResourceStrings.DecryptString(407564);
        query += ResourceStrings.DecryptString(407675);
        query += ResourceStrings.DecryptString(543499);
        query += ResourceStrings.DecryptString(544846);
        query += ResourceStrings.DecryptString(544955);
        // The optional product block for this segment, added only when tnIgnoreSebimtfproduct is 1
        // (fragments 73887, 407770 and 407879).
        if (tnIgnoreSebimtfproduct == 1)
        {
          query += ResourceStrings.DecryptString(73887);
          query += ResourceStrings.DecryptString(407770);
          query += ResourceStrings.DecryptString(407879);
        }
        // Firm, filter and tdTodaydate conditions for this segment, closed by text 188537.
        query = query + ResourceStrings.DecryptString(407994) + loLdcommon.gcFirmnumber + ResourceStrings.DecryptString(612) + tcMyBranchFilter + ResourceStrings.DecryptString(408065) + tdTodaydate.ToString(ResourceStrings.DecryptString(4528)) + ResourceStrings.DecryptString(188537);
        query += ResourceStrings.DecryptString(408144);
        query += ResourceStrings.DecryptString(408211);
        query = query + tradeFilter + ResourceStrings.DecryptString(4813);
        if (tnIgnoreSebimtfproduct == 1)
          query += ResourceStrings.DecryptString(279053);
        query += ResourceStrings.DecryptString(408349);
        query += ResourceStrings.DecryptString(408382);
        query += ResourceStrings.DecryptString(408441);
        query += ResourceStrings.DecryptString(408500);
        query += ResourceStrings.DecryptString(408567);
        query += ResourceStrings.DecryptString(97197);
        // Unlike the rebuilds above, this one tests only tcClientfilter. When only
        // tcMainclientfilter is set, the code falls through to the start/end range test. If that
        // test also fails, the filter keeps the value it had for the previous segment.
        if (tcClientfilter.Trim() != string.Empty)
        {
          if (tcClientfilter.Contains(ResourceStrings.DecryptString(335067)))
            tcMyBranchFilter = ResourceStrings.DecryptString(545056) + tcClientfilter + ResourceStrings.DecryptString(2977);
          else if (tcClientfilter.Contains(ResourceStrings.DecryptString(2921)))
          {
            tcMyBranchFilter = ResourceStrings.DecryptString(545115) + tcClientfilter.Replace(ResourceStrings.DecryptString(2921), ResourceStrings.DecryptString(545164)) + ResourceStrings.DecryptString(2977);
          }
          else
          {
            tcMyBranchFilter = tcMainclientfilter;
          }
        }
        else if (tcStartclientcode != string.Empty && tcEndclientcode != string.Empty)
          tcMyBranchFilter = ResourceStrings.DecryptString(545211) + tcStartclientcode.Replace("'", "''") + ResourceStrings.DecryptString(545266) + tcEndclientcode.Replace("'", "''") + ResourceStrings.DecryptString(2977);
        query += ResourceStrings.DecryptString(408648);
        query += ResourceStrings.DecryptString(408743);
        query += ResourceStrings.DecryptString(393710);
        query += ResourceStrings.DecryptString(393807);
        query += ResourceStrings.DecryptString(408834);
        query += ResourceStrings.DecryptString(408974);
        query += ResourceStrings.DecryptString(396075);
        query += ResourceStrings.DecryptString(409035);
        query += ResourceStrings.DecryptString(409154);
        query += ResourceStrings.DecryptString(396742);
        query += ResourceStrings.DecryptString(545319);
        query += ResourceStrings.DecryptString(545438);
        if (tnIgnoreSebimtfproduct == 1)
        {
          query += ResourceStrings.DecryptString(409257);
          query += ResourceStrings.DecryptString(409344);
          query += ResourceStrings.DecryptString(409461);
        }
        // The firm number here is followed by text 397877 instead of 612 before the filter is
        // appended, so the filter meets a different closing text in this segment.
        query = query + ResourceStrings.DecryptString(409584) + loLdcommon.gcFirmnumber + ResourceStrings.DecryptString(397877) + tcMyBranchFilter + ResourceStrings.DecryptString(409655) + tdTodaydate.ToString(ResourceStrings.DecryptString(4528)) + ResourceStrings.DecryptString(188537);
        query += ResourceStrings.DecryptString(409746);
        query += ResourceStrings.DecryptString(409825);
        query += ResourceStrings.DecryptString(409908);
        query += ResourceStrings.DecryptString(410001);
        query = query + holdingFilter + ResourceStrings.DecryptString(4813);
        if (tnIgnoreSebimtfproduct == 1)
          query += ResourceStrings.DecryptString(74673);
        query += ResourceStrings.DecryptString(410044);
        query += ResourceStrings.DecryptString(410075);
        query += ResourceStrings.DecryptString(410136);
        query += ResourceStrings.DecryptString(410197);
        query += ResourceStrings.DecryptString(545549);
        query += ResourceStrings.DecryptString(545632);
        query += ResourceStrings.DecryptString(545673);
        query += ResourceStrings.DecryptString(410473);
        query += ResourceStrings.DecryptString(410695);
        query += ResourceStrings.DecryptString(545805);
        query += ResourceStrings.DecryptString(410952);
        query += ResourceStrings.DecryptString(411049);
        query += ResourceStrings.DecryptString(411084);
        query += ResourceStrings.DecryptString(411123);
        query += ResourceStrings.DecryptString(410695);
        query += ResourceStrings.DecryptString(546109);
        query += ResourceStrings.DecryptString(410952);
        query += ResourceStrings.DecryptString(411049);
        query += ResourceStrings.DecryptString(411084);
        query += ResourceStrings.DecryptString(411410);
        query += ResourceStrings.DecryptString(410695);
        query += ResourceStrings.DecryptString(546413);
        query += ResourceStrings.DecryptString(410952);
        query += ResourceStrings.DecryptString(411049);
        query += ResourceStrings.DecryptString(411084);
        query += ResourceStrings.DecryptString(411759);
        query += ResourceStrings.DecryptString(410695);
        query += ResourceStrings.DecryptString(546777);
        query += ResourceStrings.DecryptString(410952);
        query += ResourceStrings.DecryptString(411049);
        query += ResourceStrings.DecryptString(411084);
        query += ResourceStrings.DecryptString(412046);
        query += ResourceStrings.DecryptString(410695);
        query += ResourceStrings.DecryptString(412107);
        query += ResourceStrings.DecryptString(412337);
        query += ResourceStrings.DecryptString(412384);
        query += ResourceStrings.DecryptString(412516);
        query += ResourceStrings.DecryptString(42340);
        query += ResourceStrings.DecryptString(226780);
        query += ResourceStrings.DecryptString(412633);
        query += ResourceStrings.DecryptString(411049);
        query += ResourceStrings.DecryptString(182463);
        query += ResourceStrings.DecryptString(412680);
        query += ResourceStrings.DecryptString(412737);
        query += ResourceStrings.DecryptString(412764);
        query += ResourceStrings.DecryptString(412994);
        query += ResourceStrings.DecryptString(413039);
        query += ResourceStrings.DecryptString(413173);
        query += ResourceStrings.DecryptString(77979);
        query += ResourceStrings.DecryptString(78030);
        query += ResourceStrings.DecryptString(413288);
        query += ResourceStrings.DecryptString(413333);
        query += ResourceStrings.DecryptString(411084);
        query += ResourceStrings.DecryptString(413366);
        query += ResourceStrings.DecryptString(412737);
        query += ResourceStrings.DecryptString(413423);
        query += ResourceStrings.DecryptString(412994);
        query += ResourceStrings.DecryptString(413711);
        query += ResourceStrings.DecryptString(413173);
        query += ResourceStrings.DecryptString(77979);
        query += ResourceStrings.DecryptString(78030);
        query += ResourceStrings.DecryptString(413288);
        query += ResourceStrings.DecryptString(413333);
        query += ResourceStrings.DecryptString(413843);
        query += ResourceStrings.DecryptString(412737);
        query += ResourceStrings.DecryptString(413926);
        query += ResourceStrings.DecryptString(412994);
        query += ResourceStrings.DecryptString(414144);
        query += ResourceStrings.DecryptString(414280);
        query += ResourceStrings.DecryptString(77979);
        query += ResourceStrings.DecryptString(78030);
        query += ResourceStrings.DecryptString(413288);
        query += ResourceStrings.DecryptString(413333);
        query += ResourceStrings.DecryptString(411084);
        query += ResourceStrings.DecryptString(414397);
        query += ResourceStrings.DecryptString(412737);
        query += ResourceStrings.DecryptString(414456);
        query += ResourceStrings.DecryptString(412994);
        query += ResourceStrings.DecryptString(414688);
        // The margin multiplier appears four times in this run of fragments (with texts 414807
        // here and three more times below). All four use the invariant culture, so changing
        // tnAdditionalmargin changes each of them in the same way.
        query = query + ResourceStrings.DecryptString(414807) + marginFactor.ToString(System.Globalization.CultureInfo.InvariantCulture);
        query += ResourceStrings.DecryptString(77979);
        query += ResourceStrings.DecryptString(78030);
        query += ResourceStrings.DecryptString(413288);
        query += ResourceStrings.DecryptString(413333);
        query += ResourceStrings.DecryptString(411084);
        query += ResourceStrings.DecryptString(414916);
        query += ResourceStrings.DecryptString(412737);
        query += ResourceStrings.DecryptString(414969);
        query += ResourceStrings.DecryptString(412994);
        query += ResourceStrings.DecryptString(415203);
        query = query + ResourceStrings.DecryptString(414807) + marginFactor.ToString(System.Globalization.CultureInfo.InvariantCulture);
        query += ResourceStrings.DecryptString(77979);
        query += ResourceStrings.DecryptString(78030);
        query += ResourceStrings.DecryptString(413288);
        query += ResourceStrings.DecryptString(413333);
        query += ResourceStrings.DecryptString(411084);
        query += ResourceStrings.DecryptString(415322);
        query += ResourceStrings.DecryptString(412737);
        query += ResourceStrings.DecryptString(415377);
        query += ResourceStrings.DecryptString(412994);
        query += ResourceStrings.DecryptString(415667);
        query = query + ResourceStrings.DecryptString(414807) + marginFactor.ToString(System.Globalization.CultureInfo.InvariantCulture);
        query += ResourceStrings.DecryptString(77979);
        query += ResourceStrings.DecryptString(78030);
        query += ResourceStrings.DecryptString(413288);
        query += ResourceStrings.DecryptString(413333);
        query += ResourceStrings.DecryptString(411084);
        query += ResourceStrings.DecryptString(415790);
        query += ResourceStrings.DecryptString(412737);
        query += ResourceStrings.DecryptString(415849);
        query += ResourceStrings.DecryptString(412994);
        query += ResourceStrings.DecryptString(415667);
        query = query + ResourceStrings.DecryptString(414807) + marginFactor.ToString(System.Globalization.CultureInfo.InvariantCulture);
        query += ResourceStrings.DecryptString(77979);
        query += ResourceStrings.DecryptString(78030);
        query += ResourceStrings.DecryptString(413288);
        query += ResourceStrings.DecryptString(413333);
        query += ResourceStrings.DecryptString(411084);
        query += ResourceStrings.DecryptString(416071);
        query += ResourceStrings.DecryptString(412737);
        query += ResourceStrings.DecryptString(414456);
        query += ResourceStrings.DecryptString(412994);
        query += ResourceStrings.DecryptString(414688);
        query += ResourceStrings.DecryptString(416128);
        query += ResourceStrings.DecryptString(77979);
        query += ResourceStrings.DecryptString(78030);
        query += ResourceStrings.DecryptString(413288);
        query += ResourceStrings.DecryptString(413333);
        query += ResourceStrings.DecryptString(411084);
        query += ResourceStrings.DecryptString(416247);
        query += ResourceStrings.DecryptString(412737);
        query += ResourceStrings.DecryptString(414969);
        query += ResourceStrings.DecryptString(412994);
        query += ResourceStrings.DecryptString(415203);
        query += ResourceStrings.DecryptString(416128);
        query += ResourceStrings.DecryptString(77979);
        query += ResourceStrings.DecryptString(78030);
        query += ResourceStrings.DecryptString(413288);
        query += ResourceStrings.DecryptString(413333);
        query += ResourceStrings.DecryptString(411084);
        query += ResourceStrings.DecryptString(416304);
        query += ResourceStrings.DecryptString(412737);
        query += ResourceStrings.DecryptString(415377);
        query += ResourceStrings.DecryptString(412994);
        query += ResourceStrings.DecryptString(415667);
        query += ResourceStrings.DecryptString(416128);
        query += ResourceStrings.DecryptString(77979);
        query += ResourceStrings.DecryptString(78030);
        query += ResourceStrings.DecryptString(413288);
        query += ResourceStrings.DecryptString(413333);
        query += ResourceStrings.DecryptString(411084);
        query += ResourceStrings.DecryptString(416363);
        query += ResourceStrings.DecryptString(412737);
        query += ResourceStrings.DecryptString(416426);
        query += ResourceStrings.DecryptString(412994);
        query += ResourceStrings.DecryptString(415667);
        query += ResourceStrings.DecryptString(416128);
        query += ResourceStrings.DecryptString(77979);
        query += ResourceStrings.DecryptString(78030);
        query += ResourceStrings.DecryptString(413288);
        query += ResourceStrings.DecryptString(413333);
        query += ResourceStrings.DecryptString(411084);
        query += ResourceStrings.DecryptString(416648);
        query += ResourceStrings.DecryptString(412737);
        query += ResourceStrings.DecryptString(416709);
        query += ResourceStrings.DecryptString(412994);
        query += ResourceStrings.DecryptString(416943);
        query += ResourceStrings.DecryptString(417079);
        query += ResourceStrings.DecryptString(77979);
        query += ResourceStrings.DecryptString(78030);
        query += ResourceStrings.DecryptString(413288);
        query += ResourceStrings.DecryptString(413333);
        query += ResourceStrings.DecryptString(178982);
        query += ResourceStrings.DecryptString(417198);
        query += ResourceStrings.DecryptString(412737);
        query += ResourceStrings.DecryptString(417251);
        query += ResourceStrings.DecryptString(412994);
        query += ResourceStrings.DecryptString(416943);
        query += ResourceStrings.DecryptString(417079);
        query += ResourceStrings.DecryptString(77979);
        query += ResourceStrings.DecryptString(78030);
        query += ResourceStrings.DecryptString(413288);
        query += ResourceStrings.DecryptString(413333);
        query += ResourceStrings.DecryptString(411084);
        query += ResourceStrings.DecryptString(417487);
        query += ResourceStrings.DecryptString(412737);
        query += ResourceStrings.DecryptString(417542);
        query += ResourceStrings.DecryptString(412994);
        query += ResourceStrings.DecryptString(417834);
        query += ResourceStrings.DecryptString(417079);
        query += ResourceStrings.DecryptString(77979);
        query += ResourceStrings.DecryptString(78030);
        query += ResourceStrings.DecryptString(413288);
        query += ResourceStrings.DecryptString(413333);
        query += ResourceStrings.DecryptString(411084);
        query += ResourceStrings.DecryptString(417968);
        query += ResourceStrings.DecryptString(412737);
        query += ResourceStrings.DecryptString(418025);
        query += ResourceStrings.DecryptString(412994);
        query += ResourceStrings.DecryptString(418247);
        query += ResourceStrings.DecryptString(418387);
        query += ResourceStrings.DecryptString(77979);
        query += ResourceStrings.DecryptString(78030);
        query += ResourceStrings.DecryptString(413288);
        query += ResourceStrings.DecryptString(413333);
        query += ResourceStrings.DecryptString(411084);
        query += ResourceStrings.DecryptString(418508);
        query += ResourceStrings.DecryptString(418565);
        query += ResourceStrings.DecryptString(418666);
        query += ResourceStrings.DecryptString(418697);
        query += ResourceStrings.DecryptString(418762);
        query += ResourceStrings.DecryptString(418873);
        query += ResourceStrings.DecryptString(418976);
        query += ResourceStrings.DecryptString(419043);
        query += ResourceStrings.DecryptString(419156);
        query += ResourceStrings.DecryptString(125777);
        query += ResourceStrings.DecryptString(419261);
        query += ResourceStrings.DecryptString(419407);
        query += ResourceStrings.DecryptString(3468);
        // The final rebuild before the closing part of the statement, using texts 336620,
        // 336697/336764 and 336829/336902. The same value is used for the batch condition further
        // down.
        if (tcClientfilter.Trim() != string.Empty || tcMainclientfilter.Trim() != string.Empty)
        {
          if (tcClientfilter.Contains(ResourceStrings.DecryptString(335067)))
            tcMyBranchFilter = ResourceStrings.DecryptString(336620) + tcClientfilter + ResourceStrings.DecryptString(2977);
          else if (tcClientfilter.Contains(ResourceStrings.DecryptString(2921)))
          {
            tcMyBranchFilter = ResourceStrings.DecryptString(336697) + tcClientfilter.Replace(ResourceStrings.DecryptString(2921), ResourceStrings.DecryptString(336764)) + ResourceStrings.DecryptString(2977);
          }
          else
          {
            tcMyBranchFilter = tcMainclientfilter;
          }
        }
        else if (tcStartclientcode != string.Empty && tcEndclientcode != string.Empty)
          tcMyBranchFilter = ResourceStrings.DecryptString(336829) + tcStartclientcode.Replace("'", "''") + ResourceStrings.DecryptString(336902) + tcEndclientcode.Replace("'", "''") + ResourceStrings.DecryptString(2977);
        // reportTable is created here, but query keeps growing. The statement is not finished
        // until the fragments below and the firm and batch conditions have been appended.
        DataTable reportTable = new DataTable();
        query += ResourceStrings.DecryptString(547077);
        query += ResourceStrings.DecryptString(9935);
        query += ResourceStrings.DecryptString(503945);
        query += ResourceStrings.DecryptString(504064);
        query += ResourceStrings.DecryptString(504204);
        query += ResourceStrings.DecryptString(504388);
        query += ResourceStrings.DecryptString(504524);
        query += ResourceStrings.DecryptString(504645);
        query += ResourceStrings.DecryptString(504760);
        query += ResourceStrings.DecryptString(509039);
        query += ResourceStrings.DecryptString(547178);
        query += ResourceStrings.DecryptString(547412);
        query += ResourceStrings.DecryptString(547646);
        query += ResourceStrings.DecryptString(547880);
        query += ResourceStrings.DecryptString(548100);
        query += ResourceStrings.DecryptString(548310);
        query += ResourceStrings.DecryptString(548640);
        query += ResourceStrings.DecryptString(14483);
        query += ResourceStrings.DecryptString(14570);
        query += ResourceStrings.DecryptString(14665);
        query += ResourceStrings.DecryptString(548868);
        query += ResourceStrings.DecryptString(509150);
        query += ResourceStrings.DecryptString(509290);
        query += ResourceStrings.DecryptString(509405);
        query += ResourceStrings.DecryptString(509541);
        query += ResourceStrings.DecryptString(509664);
        query += ResourceStrings.DecryptString(509783);
        query += ResourceStrings.DecryptString(509894);
        query += ResourceStrings.DecryptString(548983);
        query += ResourceStrings.DecryptString(510132);
        query += ResourceStrings.DecryptString(510251);
        query += ResourceStrings.DecryptString(549100);
        query += ResourceStrings.DecryptString(549215);
        query += ResourceStrings.DecryptString(549449);
        query += ResourceStrings.DecryptString(510504);
        query += ResourceStrings.DecryptString(549693);
        query += ResourceStrings.DecryptString(549802);
        query += ResourceStrings.DecryptString(549919);
        query += ResourceStrings.DecryptString(550083);
        query += ResourceStrings.DecryptString(550204);
        query += ResourceStrings.DecryptString(550305);
        query += ResourceStrings.DecryptString(550424);
        query += ResourceStrings.DecryptString(550547);
        query += ResourceStrings.DecryptString(550679);
        query += ResourceStrings.DecryptString(550806);
        query += ResourceStrings.DecryptString(550925);
        query += ResourceStrings.DecryptString(551048);
        query += ResourceStrings.DecryptString(551180);
        query += ResourceStrings.DecryptString(551307);
        query += ResourceStrings.DecryptString(551422);
        query += ResourceStrings.DecryptString(551541);
        query += ResourceStrings.DecryptString(551668);
        query += ResourceStrings.DecryptString(551791);
        query += ResourceStrings.DecryptString(551914);
        query += ResourceStrings.DecryptString(552041);
        query += ResourceStrings.DecryptString(552177);
        query += ResourceStrings.DecryptString(552309);
        query += ResourceStrings.DecryptString(552424);
        query += ResourceStrings.DecryptString(552543);
        query += ResourceStrings.DecryptString(552666);
        query += ResourceStrings.DecryptString(552789);
        query += ResourceStrings.DecryptString(552925);
        query += ResourceStrings.DecryptString(553046);
        query += ResourceStrings.DecryptString(553392);
        query += ResourceStrings.DecryptString(553511);
        query += ResourceStrings.DecryptString(553867);
        // tnOnlyZerofundsettlement chooses the filter fragment: 0 adds text 554203 and any other
        // value adds text 554639.
        if (tnOnlyZerofundsettlement == 0)
          query += ResourceStrings.DecryptString(554203);
        else
          query += ResourceStrings.DecryptString(554639);
        query += ResourceStrings.DecryptString(512515);
        query += ResourceStrings.DecryptString(512602);
        query += ResourceStrings.DecryptString(512683);
        query += ResourceStrings.DecryptString(512817);
        query += ResourceStrings.DecryptString(514073);
        query += ResourceStrings.DecryptString(514190);
        query += ResourceStrings.DecryptString(514342);
        query += ResourceStrings.DecryptString(513615);
        query += ResourceStrings.DecryptString(513753);
        query += ResourceStrings.DecryptString(513915);
        query += ResourceStrings.DecryptString(555005);
        query += ResourceStrings.DecryptString(555108);
        query += ResourceStrings.DecryptString(555250);
        query += ResourceStrings.DecryptString(555388);
        query += ResourceStrings.DecryptString(555509);
        // The outermost firm condition, wrapped in texts 522564 and 612.
        query = query + ResourceStrings.DecryptString(522564) + loLdcommon.gcFirmnumber + ResourceStrings.DecryptString(612);
        // The batch number and the last filter value are appended with text 4813 after each. This
        // is the filter produced by the rebuild above, or the branch filter when no client input
        // was given.
        query = query + ResourceStrings.DecryptString(555653) + tnBatchnumber.ToString() + ResourceStrings.DecryptString(4813) + tcMyBranchFilter + ResourceStrings.DecryptString(4813);
        query += ResourceStrings.DecryptString(522984);
        query += ResourceStrings.DecryptString(523011);
        // The whole statement built since the start of the main query runs as one command. A
        // syntax error in any fragment makes Fill throw, and the catch block then logs this full
        // text.
        loLdcommon.moDataadapter = new OracleDataAdapter(query, loLdcommon.gcConn);
        loLdcommon.moDataadapter.Fill(reportTable);
        // The header table comes from a separate short query limited to the firm number and the
        // financial-year text (gcFinancialyear, not the numeric gnFinancialyear used above).
        DataTable headerTable = new DataTable();
        query = "";
        query += ResourceStrings.DecryptString(420942);
        query += ResourceStrings.DecryptString(421057);
        query += ResourceStrings.DecryptString(421219);
        query += ResourceStrings.DecryptString(421318);
        query = query + ResourceStrings.DecryptString(421341) + loLdcommon.gcFirmnumber + ResourceStrings.DecryptString(612);
        query = query + ResourceStrings.DecryptString(421430) + loLdcommon.gcFinancialyear + ResourceStrings.DecryptString(612);
        query += ResourceStrings.DecryptString(421511);
        query += ResourceStrings.DecryptString(421663);
        query += ResourceStrings.DecryptString(421682);
        loLdcommon.moDataadapter = new OracleDataAdapter(query, loLdcommon.gcConn);
        loLdcommon.moDataadapter.Fill(headerTable);
        if (tcClientfilter.Trim() != string.Empty)
        {
          if (tcClientfilter.Contains(ResourceStrings.DecryptString(335067)))
            tcMyBranchFilter = ResourceStrings.DecryptString(555732) + tcClientfilter + ResourceStrings.DecryptString(2977);
          else if (tcClientfilter.Contains(ResourceStrings.DecryptString(2921)))
          {
            tcMyBranchFilter = ResourceStrings.DecryptString(555797) + tcClientfilter.Replace(ResourceStrings.DecryptString(2921), ResourceStrings.DecryptString(555852)) + ResourceStrings.DecryptString(2977);
          }
          else
          {
            tcMyBranchFilter = tcMainclientfilter;
          }
        }
        else if (tcStartclientcode != string.Empty && tcEndclientcode != string.Empty)
          tcMyBranchFilter = ResourceStrings.DecryptString(555905) + tcStartclientcode.Replace("'", "''") + ResourceStrings.DecryptString(555966) + tcEndclientcode.Replace("'", "''") + ResourceStrings.DecryptString(2977);
        // Table names come from resources 556025 and 421773, so code that reads the returned
        // DataSet by name must use those names.
        reportTable.TableName = ResourceStrings.DecryptString(556025);
        headerTable.TableName = ResourceStrings.DecryptString(421773);
        // Tables are added header first and report second, so index 0 is the header and index 1 is
        // the report.
        DataSet dataSet = new DataSet();
        dataSet.Tables.Add(headerTable);
        dataSet.Tables.Add(reportTable);
        // On success the message is resource text 275581 followed by the report row count. For
        // example, 42 rows give that text followed by "42". Callers can read it even though the
        // method returned data.
        loLdcommon.gcErrormessage = ResourceStrings.DecryptString(275581) + reportTable.Rows.Count.ToString();
        // The connection is closed before the return, and the finally block still disposes it and
        // sets it to null after this point.
        if (loLdcommon.gcConn.State == ConnectionState.Open)
          loLdcommon.gcConn.Close();
        return dataSet;
      }
      catch (Exception ex)
      {
        // lineNumber stays 0 unless the stack trace matches the resource pattern at a position
        // after its first character.
        int lineNumber = 0;
        // The number is read from the stack trace, starting six characters past the first
        // occurrence of resource text 275599. Conversion.Val reads the leading numeric part and
        // stops at the first character that cannot belong to a number, so "57 more text" gives 57.
        if (Regex.IsMatch(ex.StackTrace, ResourceStrings.DecryptString(275588)) && Regex.Match(ex.StackTrace, ResourceStrings.DecryptString(275588)).Index > 0)
          lineNumber = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(ex.StackTrace.Substring(ex.StackTrace.IndexOf(ResourceStrings.DecryptString(275599), 0) + 6)));
        // The message combines resource text, the exception message, a new line, the current
        // method's name from reflection and the line number found above (0 if none was found).
        loLdcommon.gcErrormessage = ResourceStrings.DecryptString(275612) + ex.Message + Environment.NewLine + ResourceStrings.DecryptString(275659) + MethodBase.GetCurrentMethod().Name + ResourceStrings.DecryptString(275678) + lineNumber.ToString();
        if (loLdcommon.gcConn.State == ConnectionState.Open)
          loLdcommon.gcConn.Close();
        // The log receives the stack trace, the message, the firm number, an empty string and the
        // SQL text as it stood at the moment of failure. That text may be a partly built statement
        // if a string step threw.
        loLdcommon.WriteToErrorLog(ResourceStrings.DecryptString(556046), ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", query);
        // Null signals failure to the caller, and gcErrormessage holds the reason.
        return null;
      }
      finally
      {
        // The null-conditional guard matters on early exits, because moDataadapter may never have
        // been set in this call.
        loLdcommon.moDataadapter?.Dispose();
        loLdcommon.moDataadapter = null;
        // The connection is disposed and gcConn set to null on every path, success and failure
        // included. A caller that wants to run this method again on the same loLdcommon must
        // assign and open a new connection first.
        loLdcommon.gcConn.Dispose();
        loLdcommon.gcConn = null;
      }
    }
  }
}
