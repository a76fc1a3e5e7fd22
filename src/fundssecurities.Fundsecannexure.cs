using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Text;
using Microsoft.VisualBasic;
using System.Text.RegularExpressions;
using System.Linq;
using Oracle.ManagedDataAccess.Client;
using EmbeddedResources;

namespace fundssecuritiesflush
{
	public partial class fundssecurities:Business.BllDisposable
	{
		/// <summary>
		/// Builds the report in three steps: it checks the connection, bitness and data criteria,
		/// then finds the next working day, then runs three queries whose results come back as
		/// named tables. On any failure it returns null and leaves the reason in
		/// loLdcommon.gcErrormessage. The finally block disposes and nulls loLdcommon.gcConn on
		/// every path, so callers must give loLdcommon a fresh connection before the next call.
		/// </summary>
		public DataSet fundsecannexure(int tnDatasessionid, string tcBackend, string tcMainstring, string tcSubstring, string tcLedgerFilter, DateTime tdTodaydate, int tnAngleselection , string tcClientFilter, string tcCollateralFilter, string tcDbfalias, int tnScripvarmargin, int tnClearbalance , int tnEntireexchange, DateTime tdMarketdate, DateTime tdPoadate, DateTime tdVoucherdate, int tnIgnoreIlliquid, System.Double tnCloseout, System.Double tnAdditionalmargin, string tcDatacriteria, string tcFinancialyear, int tnChargeInterest, int tnCreditInterest, DateTime tdIntstartdate, DateTime tdIntenddate, int tnIncludemargin, int tnExcludefo, int tnSetoff , string tcExchangecode, Ldcommon.ldclasslibrary loLdcommon,double tnChargeabove,int tnIgnoreHaircut, short tnConsideralldone, DateTime tdPayindate, int tnApplyhaircuttorelstock, int tnBatchnumber, DateTime tdIlliquiddate, int tnIgnoreSebimtfproduct, int tnIgnoreAdhoc, DateTime tdSettlementdate, int tnIgnorespanmaster, int tnFastmethod, int tnOddlotnetoff, int tnIgnorecashmargin)
		{
			StringBuilder loSQLstring = new StringBuilder("");

			DataSet loDatasetFinal;
			DataTable loMargintable;

			try
			{

				// A closed connection gives an immediate null with the resource message. The
				// finally block still disposes the connection.
				if (loLdcommon.gcConn.State != ConnectionState.Open)
				{
					loLdcommon.gcErrormessage = ResourceStrings.Get(1);
					return null;
				}

				// A 32-bit process on a 64-bit OS is rejected before any query runs.
				if(Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
				{
					loLdcommon.gcErrormessage = ResourceStrings.Get(205);
					if (loLdcommon.gcConn.State == ConnectionState.Open)
					{
						loLdcommon.gcConn.Close();
					}
					return null;
				}

				// Only four data criteria values are accepted. Anything else, including null,
				// stops here with an error message.
				if (tcDatacriteria != ResourceStrings.Get(326) && tcDatacriteria != ResourceStrings.Get(345) && tcDatacriteria != ResourceStrings.Get(360) && tcDatacriteria != ResourceStrings.Get(379))
				{
					loLdcommon.gcErrormessage = ResourceStrings.Get(412);
					if (loLdcommon.gcConn.State == ConnectionState.Open)
					{
						loLdcommon.gcConn.Close();
					}
					return null;
				}

				string lcFirmlevel=string.Empty;
				string lcCommlevel=string.Empty;
				string lcCommlevel1=string.Empty;
				DataTable loTradingvariable = new DataTable();
				DataTable loMasterdates = new DataTable();

				// The criteria value decides which master-dates statement is built. Every value
				// other than the two matched here uses the last branch.
				if (tcDatacriteria == ResourceStrings.Get(345))
				{
					loSQLstring.Append(ResourceStrings.Get(1844) + tdTodaydate.ToString(ResourceStrings.Get(1917)) + ResourceStrings.Get(1940));
					loSQLstring.Append(ResourceStrings.Get(2019) + tdTodaydate.ToString(ResourceStrings.Get(1917)) + ResourceStrings.Get(392506));
					loSQLstring.Append(ResourceStrings.Get(392567));
				}
				else if (tcDatacriteria == ResourceStrings.Get(360))
				{
					loSQLstring.Append(ResourceStrings.Get(1844) + tdTodaydate.ToString(ResourceStrings.Get(1917)) + ResourceStrings.Get(2147));
					loSQLstring.Append(ResourceStrings.Get(2019) + tdTodaydate.ToString(ResourceStrings.Get(1917)) + ResourceStrings.Get(2068));
				}
				else
				{
					loSQLstring.Append(ResourceStrings.Get(2226) + tdTodaydate.ToString(ResourceStrings.Get(1917)) + ResourceStrings.Get(2271));
					loSQLstring.Append(ResourceStrings.Get(2346) + tdTodaydate.ToString(ResourceStrings.Get(1917)) + ResourceStrings.Get(392588));
					loSQLstring.Append(ResourceStrings.Get(392567));
				}

				loLdcommon.moDataadapter = new OracleDataAdapter(loSQLstring.ToString(),loLdcommon.gcConn);
				loLdcommon.moDataadapter.Fill(loMasterdates);

				// One StringBuilder is reused for every statement. Clearing it first keeps text
				// from the previous query out of the next one.
				loSQLstring.Remove(0, loSQLstring.Length);
				loSQLstring.Append(ResourceStrings.Get(336029));
				loSQLstring.Append(ResourceStrings.Get(392669));
				loSQLstring.Append(ResourceStrings.Get(392758));
				// Firm number and dates are joined into the SQL text directly, so their string
				// form becomes part of the statement.
				loSQLstring.Append(ResourceStrings.Get(392829) + loLdcommon.gcFirmnumber + ResourceStrings.Get(612));
				loLdcommon.moDataadapter = new OracleDataAdapter(loSQLstring.ToString(), loLdcommon.gcConn);
				loLdcommon.moDataadapter.Fill(loTradingvariable);

				DateTime ldHolidatecount = tdTodaydate;
				DateTime ldTodayholidatecount = tdTodaydate;

				int i = 0;
				// Walks forward one day at a time from the report date. It stops (i becomes 1)
				// only on a day missing from both holiday result sets whose upper-cased weekday
				// name matches neither excluded resource value. If the next two days are listed as
				// holidays, for example, the loop runs three passes and ldHolidatecount ends three
				// days ahead.
				while(i < 1)
				{
					DataTable loDatatableholiday = new DataTable();

					loSQLstring.Remove(0,loSQLstring.Length);
					loSQLstring.Append(ResourceStrings.Get(392912));
					loSQLstring.Append(ResourceStrings.Get(393082) + loLdcommon.gcFirmnumber + ResourceStrings.Get(612));
					loLdcommon.moDataadapter = new OracleDataAdapter(loSQLstring.ToString(),loLdcommon.gcConn);
					// The holiday list is queried again on every pass, so each day skipped costs
					// two round trips to the database.
					loLdcommon.moDataadapter.Fill(loDatatableholiday);
					ldHolidatecount = ldHolidatecount.AddDays(1);
					//'Select inside the dataset based on condition

					if (loDatatableholiday.Select(ResourceStrings.Get(393155) + ldHolidatecount.ToString() + ResourceStrings.Get(612)).Length == 0)
					{
						// DayOfWeek.ToString() always returns the English name whatever the
						// culture. ToUpper makes it match upper-case resource values.
						if (ldHolidatecount.DayOfWeek.ToString().ToUpper() != ResourceStrings.Get(393176))
						{
							if (ldHolidatecount.DayOfWeek.ToString().ToUpper() != ResourceStrings.Get(393193))
							{

								// The first holiday source has passed, so the table is cleared and
								// refilled from the second source. A day counts as working only if
								// neither source lists it.
								loDatatableholiday.Clear();
								loSQLstring.Remove(0,loSQLstring.Length);
								loSQLstring.Append(ResourceStrings.Get(393206));
								loSQLstring.Append(ResourceStrings.Get(393408) + loLdcommon.gcFirmnumber + ResourceStrings.Get(612));
								loLdcommon.moDataadapter = new OracleDataAdapter(loSQLstring.ToString(),loLdcommon.gcConn);
								loLdcommon.moDataadapter.Fill(loDatatableholiday);
								//'Select inside the dataset based on condition

								if (loDatatableholiday.Select(ResourceStrings.Get(393155) + ldHolidatecount.ToString() + ResourceStrings.Get(612)).Length == 0)
								{
									// These repeated weekday tests cannot fail once the outer ones
									// have passed, because the date does not change between them.
									// Only the second holiday lookup can still reject the day.
									if (ldHolidatecount.DayOfWeek.ToString().ToUpper() != ResourceStrings.Get(393176))
									{
										if (ldHolidatecount.DayOfWeek.ToString().ToUpper() != ResourceStrings.Get(393193))
										{
											i = i+1;
										}
									}
								}
							}
						}

					}
					// Each pass creates and disposes its own table, so nothing from an earlier day
					// carries over.
					loDatatableholiday.Dispose();
					loDatatableholiday = null;

				}

				i = 0;
				// Starts again from the report date with the same two holiday sources and weekday
				// tests. It therefore reaches the same working day, which is kept in
				// ldTodayholidatecount and spliced into its own clause below.
				while(i < 1)
				{
					DataTable loDatatableholiday = new DataTable();

					loSQLstring.Remove(0,loSQLstring.Length);
					loSQLstring.Append(ResourceStrings.Get(392912));
					loSQLstring.Append(ResourceStrings.Get(393082) + loLdcommon.gcFirmnumber + ResourceStrings.Get(612));
					loLdcommon.moDataadapter = new OracleDataAdapter(loSQLstring.ToString(),loLdcommon.gcConn);
					loLdcommon.moDataadapter.Fill(loDatatableholiday);
					ldTodayholidatecount = ldTodayholidatecount.AddDays(1);
					//'Select inside the dataset based on condition

					if (loDatatableholiday.Select(ResourceStrings.Get(393155) + ldTodayholidatecount.ToString() + ResourceStrings.Get(612)).Length == 0)
					{
						if (ldTodayholidatecount.DayOfWeek.ToString().ToUpper() != ResourceStrings.Get(393176))
						{
							if (ldTodayholidatecount.DayOfWeek.ToString().ToUpper() != ResourceStrings.Get(393193))
							{

								loDatatableholiday.Clear();
								loSQLstring.Remove(0,loSQLstring.Length);
								loSQLstring.Append(ResourceStrings.Get(393206));
								loSQLstring.Append(ResourceStrings.Get(393408) + loLdcommon.gcFirmnumber + ResourceStrings.Get(612));
								loLdcommon.moDataadapter = new OracleDataAdapter(loSQLstring.ToString(),loLdcommon.gcConn);
								loLdcommon.moDataadapter.Fill(loDatatableholiday);
								//'Select inside the dataset based on condition

								if (loDatatableholiday.Select(ResourceStrings.Get(393155) + ldTodayholidatecount.ToString() + ResourceStrings.Get(612)).Length == 0)
								{
									if (ldTodayholidatecount.DayOfWeek.ToString().ToUpper() != ResourceStrings.Get(393176))
									{
										if (ldTodayholidatecount.DayOfWeek.ToString().ToUpper() != ResourceStrings.Get(393193))
										{
											i = i+1;
										}
									}
								}
							}
						}

					}
					loDatatableholiday.Dispose();
					loDatatableholiday = null;


				}

				// Takes the first four characters of the financial-year text as an integer. A
				// string shorter than four characters, or a non-numeric one, throws here and ends
				// in the catch block with a null result.
				int lnStartyear=Convert.ToInt32(tcFinancialyear.Substring (0, 4));

				// Turns the percentage into a multiplier: 10 gives 1.1, 0 gives 1.0, and 25 gives
				// 1.25. The value is later placed into the SQL with invariant digits.
				double lnAdditionalmarginfactor=1+(tnAdditionalmargin/100);

				loSQLstring.Remove(0,loSQLstring.Length);
				loSQLstring.Append(ResourceStrings.Get(393489));
				loSQLstring.Append(ResourceStrings.Get(393528));
				loSQLstring.Append(ResourceStrings.Get(393621));
				loSQLstring.Append(ResourceStrings.Get(393710));
				loSQLstring.Append(ResourceStrings.Get(393807));
				loSQLstring.Append(ResourceStrings.Get(393934));
				// Dates placed into the SQL all use the format held by resource 4528. The
				// master-dates query uses the one held by 1917.
				loSQLstring.Append(ResourceStrings.Get(393981) + tdTodaydate.ToString(ResourceStrings.Get(4528)) + ResourceStrings.Get(31664));
				loSQLstring.Append(ResourceStrings.Get(394088));
				loSQLstring.Append(ResourceStrings.Get(394452));
				loSQLstring.Append(ResourceStrings.Get(394569));
				loSQLstring.Append(ResourceStrings.Get(394715));
				// This clause uses the working day found by the second walk, and the clause
				// after the odd-lot choice uses the one from the first walk.
				loSQLstring.Append(ResourceStrings.Get(394871) + ldTodayholidatecount.ToString(ResourceStrings.Get(4528)) + ResourceStrings.Get(49150));
				loSQLstring.Append(ResourceStrings.Get(394452));
				// The odd-lot netting flag switches one fragment at this fixed position. Any value
				// other than 0 selects the alternate fragment.
				if (tnOddlotnetoff == 0)
				{
					loSQLstring.Append(ResourceStrings.Get(394569));
				}
				else
				{
					loSQLstring.Append(ResourceStrings.Get(394978));
				}
				loSQLstring.Append(ResourceStrings.Get(395274));
				loSQLstring.Append(ResourceStrings.Get(394871) + ldHolidatecount.ToString(ResourceStrings.Get(4528)) + ResourceStrings.Get(49150));
				loSQLstring.Append(ResourceStrings.Get(394452));
				loSQLstring.Append(ResourceStrings.Get(42340));
				loSQLstring.Append(ResourceStrings.Get(395432));
				loSQLstring.Append(ResourceStrings.Get(395495));
				loSQLstring.Append(ResourceStrings.Get(77523));
				loSQLstring.Append(ResourceStrings.Get(395576) + tdSettlementdate.ToString(ResourceStrings.Get(4528)) + ResourceStrings.Get(49150));
				loSQLstring.Append(ResourceStrings.Get(395812));
				loSQLstring.Append(ResourceStrings.Get(77979));
				loSQLstring.Append(ResourceStrings.Get(53397));
				loSQLstring.Append(ResourceStrings.Get(395927));
				loSQLstring.Append(ResourceStrings.Get(396008));
				loSQLstring.Append(ResourceStrings.Get(42543));
				loSQLstring.Append(ResourceStrings.Get(396075));
				loSQLstring.Append(ResourceStrings.Get(396162));
				loSQLstring.Append(ResourceStrings.Get(396279));
				loSQLstring.Append(ResourceStrings.Get(396380));
				loSQLstring.Append(ResourceStrings.Get(396487));
				loSQLstring.Append(ResourceStrings.Get(396617));
				loSQLstring.Append(ResourceStrings.Get(396742));
				loSQLstring.Append(ResourceStrings.Get(396821));
				loSQLstring.Append(ResourceStrings.Get(396955));
				loSQLstring.Append(ResourceStrings.Get(397085));
				loSQLstring.Append(ResourceStrings.Get(397190));
				loSQLstring.Append(ResourceStrings.Get(397311));
				loSQLstring.Append(ResourceStrings.Get(397422));
				// The SEBI MTF exclusion adds text in several places in this statement (here and
				// at lines 260, 286, 294, 391, 402, 421 and 434). The blocks must be added or
				// removed together or the SQL will be unbalanced.
				if (tnIgnoreSebimtfproduct == 1)
				{
					loSQLstring.Append(ResourceStrings.Get(397560));
					loSQLstring.Append(ResourceStrings.Get(397645));
					loSQLstring.Append(ResourceStrings.Get(397758));
				}
				loSQLstring.Append(ResourceStrings.Get(319495) + loLdcommon.gcFirmnumber + ResourceStrings.Get(397877));
				loSQLstring.Append(ResourceStrings.Get(397884) + tdPayindate.ToString(ResourceStrings.Get(4528)) + ResourceStrings.Get(188537));
				loSQLstring.Append(ResourceStrings.Get(397971) + loLdcommon.gnFinancialyear.ToString() + ResourceStrings.Get(4813));
				loSQLstring.Append(ResourceStrings.Get(398050));
				loSQLstring.Append(ResourceStrings.Get(44174) + lcCommlevel1 + ResourceStrings.Get(4813));
				loSQLstring.Append(ResourceStrings.Get(398234) + tdTodaydate.ToString(ResourceStrings.Get(4528)) + ResourceStrings.Get(188537));
				// With the all-done flag at 0 an extra restriction is added. Any other value
				// leaves it out.
				if (tnConsideralldone==0)
				{
					loSQLstring.Append(ResourceStrings.Get(398345));
				}
				loSQLstring.Append(ResourceStrings.Get(398507) + tnBatchnumber.ToString() + ResourceStrings.Get(4813));
				if (tnIgnoreSebimtfproduct == 1)
				{
					loSQLstring.Append(ResourceStrings.Get(279053));
				}
				loSQLstring.Append(ResourceStrings.Get(313736));
				loSQLstring.Append(ResourceStrings.Get(398592));
				loSQLstring.Append(ResourceStrings.Get(398643));
				loSQLstring.Append(ResourceStrings.Get(398694));
				loSQLstring.Append(ResourceStrings.Get(398751));
				loSQLstring.Append(ResourceStrings.Get(398826));
				loSQLstring.Append(ResourceStrings.Get(398867));
				loSQLstring.Append(ResourceStrings.Get(398980));
				loSQLstring.Append(ResourceStrings.Get(399085));
				loSQLstring.Append(ResourceStrings.Get(399180));
				// Chooses between two alternative fragments depending on whether the span master
				// is ignored. Exactly one of them is always appended.
				if (tnIgnorespanmaster == 0)
				{
					loSQLstring.Append(ResourceStrings.Get(399305));
				}
				else
				{
					loSQLstring.Append(ResourceStrings.Get(399597));
				}
				loSQLstring.Append(ResourceStrings.Get(399913));
				loSQLstring.Append(ResourceStrings.Get(400000));
				loSQLstring.Append(ResourceStrings.Get(400085));
				loSQLstring.Append(ResourceStrings.Get(400219));
				if (tnIgnoreSebimtfproduct == 1)
				{
					loSQLstring.Append(ResourceStrings.Get(397560));
					loSQLstring.Append(ResourceStrings.Get(400336));
					loSQLstring.Append(ResourceStrings.Get(400468));
				}
				loSQLstring.Append(ResourceStrings.Get(400604) + loLdcommon.gcFirmnumber + ResourceStrings.Get(612));
				loSQLstring.Append(ResourceStrings.Get(400691) + tdTodaydate.ToString(ResourceStrings.Get(4528)) + ResourceStrings.Get(4549));
				if (tnIgnoreSebimtfproduct == 1)
				{
					loSQLstring.Append(ResourceStrings.Get(74673));
				}
				loSQLstring.Append(ResourceStrings.Get(400798));
				loSQLstring.Append(ResourceStrings.Get(400833));
				loSQLstring.Append(ResourceStrings.Get(400918));
				loSQLstring.Append(ResourceStrings.Get(400999));
				loSQLstring.Append(ResourceStrings.Get(401068));
				loSQLstring.Append(ResourceStrings.Get(401155));
				loSQLstring.Append(ResourceStrings.Get(329731));
				loSQLstring.Append(ResourceStrings.Get(401200));
				loSQLstring.Append(ResourceStrings.Get(329760));
				loSQLstring.Append(ResourceStrings.Get(401321));
				loSQLstring.Append(ResourceStrings.Get(401414));
				loSQLstring.Append(ResourceStrings.Get(401537));
				loSQLstring.Append(ResourceStrings.Get(401654));
				loSQLstring.Append(ResourceStrings.Get(329881));
				loSQLstring.Append(ResourceStrings.Get(330019));
				loSQLstring.Append(ResourceStrings.Get(86844));
				loSQLstring.Append(ResourceStrings.Get(401759));
				loSQLstring.Append(ResourceStrings.Get(401901));
				loSQLstring.Append(ResourceStrings.Get(330124) + loLdcommon.gcFirmnumber + ResourceStrings.Get(612));
				loSQLstring.Append(ResourceStrings.Get(330231) + tdTodaydate.ToString(ResourceStrings.Get(4528)) + ResourceStrings.Get(4549));
				loSQLstring.Append(ResourceStrings.Get(330455));
				loSQLstring.Append(ResourceStrings.Get(39863));
				loSQLstring.Append(ResourceStrings.Get(402035));
				loSQLstring.Append(ResourceStrings.Get(402134));
				loSQLstring.Append(ResourceStrings.Get(330500));
				loSQLstring.Append(ResourceStrings.Get(402231));
				loSQLstring.Append(ResourceStrings.Get(402306));
				loSQLstring.Append(ResourceStrings.Get(330603));
				loSQLstring.Append(ResourceStrings.Get(330692));
				loSQLstring.Append(ResourceStrings.Get(330727));
				loSQLstring.Append(ResourceStrings.Get(330848));
				loSQLstring.Append(ResourceStrings.Get(330869));
				loSQLstring.Append(ResourceStrings.Get(402395));
				loSQLstring.Append(ResourceStrings.Get(402508));
				loSQLstring.Append(ResourceStrings.Get(402613));
				loSQLstring.Append(ResourceStrings.Get(402722));
				loSQLstring.Append(ResourceStrings.Get(331023));
				loSQLstring.Append(ResourceStrings.Get(331136));
				loSQLstring.Append(ResourceStrings.Get(65981));
				loSQLstring.Append(ResourceStrings.Get(402860));
				loSQLstring.Append(ResourceStrings.Get(402955));
				loSQLstring.Append(ResourceStrings.Get(403046));
				loSQLstring.Append(ResourceStrings.Get(403139));
				loSQLstring.Append(ResourceStrings.Get(330848));
				loSQLstring.Append(ResourceStrings.Get(85303));
				loSQLstring.Append(ResourceStrings.Get(329731));
				loSQLstring.Append(ResourceStrings.Get(85421));
				loSQLstring.Append(ResourceStrings.Get(403242));
				loSQLstring.Append(ResourceStrings.Get(401321));
				loSQLstring.Append(ResourceStrings.Get(401414));
				loSQLstring.Append(ResourceStrings.Get(403372));
				loSQLstring.Append(ResourceStrings.Get(86723));
				loSQLstring.Append(ResourceStrings.Get(86844));
				loSQLstring.Append(ResourceStrings.Get(86927));
				loSQLstring.Append(ResourceStrings.Get(87077));
				loSQLstring.Append(ResourceStrings.Get(87219) + loLdcommon.gcFirmnumber + ResourceStrings.Get(612));
				loSQLstring.Append(ResourceStrings.Get(87334) + tdTodaydate.ToString(ResourceStrings.Get(4528)) + ResourceStrings.Get(4549));
				loSQLstring.Append(ResourceStrings.Get(87464) + tnIgnorecashmargin.ToString() + ResourceStrings.Get(4813));
				loSQLstring.Append(ResourceStrings.Get(39863));
				loSQLstring.Append(ResourceStrings.Get(403630));
				loSQLstring.Append(ResourceStrings.Get(403737));
				loSQLstring.Append(ResourceStrings.Get(403848));
				loSQLstring.Append(ResourceStrings.Get(403921));
				loSQLstring.Append(ResourceStrings.Get(404008));
				loSQLstring.Append(ResourceStrings.Get(404035));
				loSQLstring.Append(ResourceStrings.Get(404072));
				loSQLstring.Append(ResourceStrings.Get(404316));
				loSQLstring.Append(ResourceStrings.Get(404544));
				loSQLstring.Append(ResourceStrings.Get(404780));
				loSQLstring.Append(ResourceStrings.Get(405072));
				loSQLstring.Append(ResourceStrings.Get(405344));
				loSQLstring.Append(ResourceStrings.Get(405411));
				loSQLstring.Append(ResourceStrings.Get(405545));
				loSQLstring.Append(ResourceStrings.Get(405703));
				loSQLstring.Append(ResourceStrings.Get(91440));
				loSQLstring.Append(ResourceStrings.Get(405853));
				loSQLstring.Append(ResourceStrings.Get(406083));
				loSQLstring.Append(ResourceStrings.Get(71664));
				loSQLstring.Append(ResourceStrings.Get(406301));
				loSQLstring.Append(ResourceStrings.Get(406525));
				loSQLstring.Append(ResourceStrings.Get(406737));
				loSQLstring.Append(ResourceStrings.Get(406997));
				loSQLstring.Append(ResourceStrings.Get(46662));
				loSQLstring.Append(ResourceStrings.Get(93446));
				loSQLstring.Append(ResourceStrings.Get(407211));
				loSQLstring.Append(ResourceStrings.Get(407300));
				loSQLstring.Append(ResourceStrings.Get(399085));
				loSQLstring.Append(ResourceStrings.Get(399180));
				loSQLstring.Append(ResourceStrings.Get(407385));
				loSQLstring.Append(ResourceStrings.Get(407515));
				loSQLstring.Append(ResourceStrings.Get(86844));
				loSQLstring.Append(ResourceStrings.Get(407564));
				loSQLstring.Append(ResourceStrings.Get(407675));
				if (tnIgnoreSebimtfproduct == 1)
				{
					loSQLstring.Append(ResourceStrings.Get(73887));
					loSQLstring.Append(ResourceStrings.Get(407770));
					loSQLstring.Append(ResourceStrings.Get(407879));
				}
				loSQLstring.Append(ResourceStrings.Get(407994) + loLdcommon.gcFirmnumber + ResourceStrings.Get(612));
				loSQLstring.Append(ResourceStrings.Get(408065) + tdTodaydate.ToString(ResourceStrings.Get(4528)) + ResourceStrings.Get(188537));
				loSQLstring.Append(ResourceStrings.Get(408144));
				loSQLstring.Append(ResourceStrings.Get(408211));
				loSQLstring.Append(lcFirmlevel + ResourceStrings.Get(4813));
				if (tnIgnoreSebimtfproduct == 1)
				{
					loSQLstring.Append(ResourceStrings.Get(279053));
				}
				loSQLstring.Append(ResourceStrings.Get(408349));
				loSQLstring.Append(ResourceStrings.Get(408382));
				loSQLstring.Append(ResourceStrings.Get(408441));
				loSQLstring.Append(ResourceStrings.Get(408500));
				loSQLstring.Append(ResourceStrings.Get(408567));
				loSQLstring.Append(ResourceStrings.Get(97197));
				loSQLstring.Append(ResourceStrings.Get(408648));
				loSQLstring.Append(ResourceStrings.Get(408743));
				loSQLstring.Append(ResourceStrings.Get(393710));
				loSQLstring.Append(ResourceStrings.Get(393807));
				loSQLstring.Append(ResourceStrings.Get(408834));
				loSQLstring.Append(ResourceStrings.Get(408974));
				loSQLstring.Append(ResourceStrings.Get(396075));
				loSQLstring.Append(ResourceStrings.Get(409035));
				loSQLstring.Append(ResourceStrings.Get(409154));
				if (tnIgnoreSebimtfproduct == 1)
				{
					loSQLstring.Append(ResourceStrings.Get(409257));
					loSQLstring.Append(ResourceStrings.Get(409344));
					loSQLstring.Append(ResourceStrings.Get(409461));
				}
				loSQLstring.Append(ResourceStrings.Get(409584) + loLdcommon.gcFirmnumber + ResourceStrings.Get(397877));
				loSQLstring.Append(ResourceStrings.Get(409655) + tdTodaydate.ToString(ResourceStrings.Get(4528)) + ResourceStrings.Get(188537));
				loSQLstring.Append(ResourceStrings.Get(409746));
				loSQLstring.Append(ResourceStrings.Get(409825));
				loSQLstring.Append(ResourceStrings.Get(409908));
				loSQLstring.Append(ResourceStrings.Get(410001));
				loSQLstring.Append(lcCommlevel + ResourceStrings.Get(4813));
				if (tnIgnoreSebimtfproduct == 1)
				{
					loSQLstring.Append(ResourceStrings.Get(74673));
				}
				loSQLstring.Append(ResourceStrings.Get(410044));
				loSQLstring.Append(ResourceStrings.Get(410075));
				loSQLstring.Append(ResourceStrings.Get(410136));
				loSQLstring.Append(ResourceStrings.Get(410197));
				loSQLstring.Append(ResourceStrings.Get(410262));
				loSQLstring.Append(ResourceStrings.Get(410343));
				loSQLstring.Append(ResourceStrings.Get(410473));
				loSQLstring.Append(ResourceStrings.Get(410695));
				loSQLstring.Append(ResourceStrings.Get(410724));
				loSQLstring.Append(ResourceStrings.Get(410952));
				loSQLstring.Append(ResourceStrings.Get(411049));
				loSQLstring.Append(ResourceStrings.Get(411084));
				loSQLstring.Append(ResourceStrings.Get(411123));
				loSQLstring.Append(ResourceStrings.Get(410695));
				loSQLstring.Append(ResourceStrings.Get(411180));
				loSQLstring.Append(ResourceStrings.Get(410952));
				loSQLstring.Append(ResourceStrings.Get(411049));
				loSQLstring.Append(ResourceStrings.Get(411084));
				loSQLstring.Append(ResourceStrings.Get(411410));
				loSQLstring.Append(ResourceStrings.Get(410695));
				loSQLstring.Append(ResourceStrings.Get(411469));
				loSQLstring.Append(ResourceStrings.Get(410952));
				loSQLstring.Append(ResourceStrings.Get(411049));
				loSQLstring.Append(ResourceStrings.Get(411084));
				loSQLstring.Append(ResourceStrings.Get(411759));
				loSQLstring.Append(ResourceStrings.Get(410695));
				loSQLstring.Append(ResourceStrings.Get(411822));
				loSQLstring.Append(ResourceStrings.Get(410952));
				loSQLstring.Append(ResourceStrings.Get(411049));
				loSQLstring.Append(ResourceStrings.Get(411084));
				loSQLstring.Append(ResourceStrings.Get(412046));
				loSQLstring.Append(ResourceStrings.Get(410695));
				loSQLstring.Append(ResourceStrings.Get(412107));
				loSQLstring.Append(ResourceStrings.Get(412337));
				loSQLstring.Append(ResourceStrings.Get(412384));
				loSQLstring.Append(ResourceStrings.Get(412516));
				loSQLstring.Append(ResourceStrings.Get(42340));
				loSQLstring.Append(ResourceStrings.Get(226780));
				loSQLstring.Append(ResourceStrings.Get(412633));
				loSQLstring.Append(ResourceStrings.Get(411049));
				loSQLstring.Append(ResourceStrings.Get(182463));
				loSQLstring.Append(ResourceStrings.Get(412680));
				loSQLstring.Append(ResourceStrings.Get(412737));
				loSQLstring.Append(ResourceStrings.Get(412764));
				loSQLstring.Append(ResourceStrings.Get(412994));
				loSQLstring.Append(ResourceStrings.Get(413039));
				loSQLstring.Append(ResourceStrings.Get(413173));
				loSQLstring.Append(ResourceStrings.Get(77979));
				loSQLstring.Append(ResourceStrings.Get(78030));
				loSQLstring.Append(ResourceStrings.Get(413288));
				loSQLstring.Append(ResourceStrings.Get(413333));
				loSQLstring.Append(ResourceStrings.Get(411084));
				loSQLstring.Append(ResourceStrings.Get(413366));
				loSQLstring.Append(ResourceStrings.Get(412737));
				loSQLstring.Append(ResourceStrings.Get(413423));
				loSQLstring.Append(ResourceStrings.Get(412994));
				loSQLstring.Append(ResourceStrings.Get(413711));
				loSQLstring.Append(ResourceStrings.Get(413173));
				loSQLstring.Append(ResourceStrings.Get(77979));
				loSQLstring.Append(ResourceStrings.Get(78030));
				loSQLstring.Append(ResourceStrings.Get(413288));
				loSQLstring.Append(ResourceStrings.Get(413333));
				loSQLstring.Append(ResourceStrings.Get(413843));
				loSQLstring.Append(ResourceStrings.Get(412737));
				loSQLstring.Append(ResourceStrings.Get(413926));
				loSQLstring.Append(ResourceStrings.Get(412994));
				loSQLstring.Append(ResourceStrings.Get(414144));
				loSQLstring.Append(ResourceStrings.Get(414280));
				loSQLstring.Append(ResourceStrings.Get(77979));
				loSQLstring.Append(ResourceStrings.Get(78030));
				loSQLstring.Append(ResourceStrings.Get(413288));
				loSQLstring.Append(ResourceStrings.Get(413333));
				loSQLstring.Append(ResourceStrings.Get(411084));
				loSQLstring.Append(ResourceStrings.Get(414397));
				loSQLstring.Append(ResourceStrings.Get(412737));
				loSQLstring.Append(ResourceStrings.Get(414456));
				loSQLstring.Append(ResourceStrings.Get(412994));
				loSQLstring.Append(ResourceStrings.Get(414688));
				// The additional-margin multiplier is concatenated right after this fragment, with
				// no closing text from this code. The fragment that follows must supply whatever
				// comes next.
				loSQLstring.Append(ResourceStrings.Get(414807) + lnAdditionalmarginfactor.ToString(System.Globalization.CultureInfo.InvariantCulture));
				loSQLstring.Append(ResourceStrings.Get(77979));
				loSQLstring.Append(ResourceStrings.Get(78030));
				loSQLstring.Append(ResourceStrings.Get(413288));
				loSQLstring.Append(ResourceStrings.Get(413333));
				loSQLstring.Append(ResourceStrings.Get(411084));
				loSQLstring.Append(ResourceStrings.Get(414916));
				loSQLstring.Append(ResourceStrings.Get(412737));
				loSQLstring.Append(ResourceStrings.Get(414969));
				loSQLstring.Append(ResourceStrings.Get(412994));
				loSQLstring.Append(ResourceStrings.Get(415203));
				loSQLstring.Append(ResourceStrings.Get(414807) + lnAdditionalmarginfactor.ToString(System.Globalization.CultureInfo.InvariantCulture));
				loSQLstring.Append(ResourceStrings.Get(77979));
				loSQLstring.Append(ResourceStrings.Get(78030));
				loSQLstring.Append(ResourceStrings.Get(413288));
				loSQLstring.Append(ResourceStrings.Get(413333));
				loSQLstring.Append(ResourceStrings.Get(411084));
				loSQLstring.Append(ResourceStrings.Get(415322));
				loSQLstring.Append(ResourceStrings.Get(412737));
				loSQLstring.Append(ResourceStrings.Get(415377));
				loSQLstring.Append(ResourceStrings.Get(412994));
				loSQLstring.Append(ResourceStrings.Get(415667));
				loSQLstring.Append(ResourceStrings.Get(414807) + lnAdditionalmarginfactor.ToString(System.Globalization.CultureInfo.InvariantCulture));
				loSQLstring.Append(ResourceStrings.Get(77979));
				loSQLstring.Append(ResourceStrings.Get(78030));
				loSQLstring.Append(ResourceStrings.Get(413288));
				loSQLstring.Append(ResourceStrings.Get(413333));
				loSQLstring.Append(ResourceStrings.Get(411084));
				loSQLstring.Append(ResourceStrings.Get(415790));
				loSQLstring.Append(ResourceStrings.Get(412737));
				loSQLstring.Append(ResourceStrings.Get(415849));
				loSQLstring.Append(ResourceStrings.Get(412994));
				loSQLstring.Append(ResourceStrings.Get(415667));
				loSQLstring.Append(ResourceStrings.Get(414807) + lnAdditionalmarginfactor.ToString(System.Globalization.CultureInfo.InvariantCulture));
				loSQLstring.Append(ResourceStrings.Get(77979));
				loSQLstring.Append(ResourceStrings.Get(78030));
				loSQLstring.Append(ResourceStrings.Get(413288));
				loSQLstring.Append(ResourceStrings.Get(413333));
				loSQLstring.Append(ResourceStrings.Get(411084));
				loSQLstring.Append(ResourceStrings.Get(416071));
				loSQLstring.Append(ResourceStrings.Get(412737));
				loSQLstring.Append(ResourceStrings.Get(414456));
				loSQLstring.Append(ResourceStrings.Get(412994));
				loSQLstring.Append(ResourceStrings.Get(414688));
				loSQLstring.Append(ResourceStrings.Get(416128));
				loSQLstring.Append(ResourceStrings.Get(77979));
				loSQLstring.Append(ResourceStrings.Get(78030));
				loSQLstring.Append(ResourceStrings.Get(413288));
				loSQLstring.Append(ResourceStrings.Get(413333));
				loSQLstring.Append(ResourceStrings.Get(411084));
				loSQLstring.Append(ResourceStrings.Get(416247));
				loSQLstring.Append(ResourceStrings.Get(412737));
				loSQLstring.Append(ResourceStrings.Get(414969));
				loSQLstring.Append(ResourceStrings.Get(412994));
				loSQLstring.Append(ResourceStrings.Get(415203));
				loSQLstring.Append(ResourceStrings.Get(416128));
				loSQLstring.Append(ResourceStrings.Get(77979));
				loSQLstring.Append(ResourceStrings.Get(78030));
				loSQLstring.Append(ResourceStrings.Get(413288));
				loSQLstring.Append(ResourceStrings.Get(413333));
				loSQLstring.Append(ResourceStrings.Get(411084));
				loSQLstring.Append(ResourceStrings.Get(416304));
				loSQLstring.Append(ResourceStrings.Get(412737));
				loSQLstring.Append(ResourceStrings.Get(415377));
				loSQLstring.Append(ResourceStrings.Get(412994));
				loSQLstring.Append(ResourceStrings.Get(415667));
				loSQLstring.Append(ResourceStrings.Get(416128));
				loSQLstring.Append(ResourceStrings.Get(77979));
				loSQLstring.Append(ResourceStrings.Get(78030));
				loSQLstring.Append(ResourceStrings.Get(413288));
				loSQLstring.Append(ResourceStrings.Get(413333));
				loSQLstring.Append(ResourceStrings.Get(411084));
				loSQLstring.Append(ResourceStrings.Get(416363));
				loSQLstring.Append(ResourceStrings.Get(412737));
				loSQLstring.Append(ResourceStrings.Get(416426));
				loSQLstring.Append(ResourceStrings.Get(412994));
				loSQLstring.Append(ResourceStrings.Get(415667));
				loSQLstring.Append(ResourceStrings.Get(416128));
				loSQLstring.Append(ResourceStrings.Get(77979));
				loSQLstring.Append(ResourceStrings.Get(78030));
				loSQLstring.Append(ResourceStrings.Get(413288));
				loSQLstring.Append(ResourceStrings.Get(413333));
				loSQLstring.Append(ResourceStrings.Get(411084));
				loSQLstring.Append(ResourceStrings.Get(416648));
				loSQLstring.Append(ResourceStrings.Get(412737));
				loSQLstring.Append(ResourceStrings.Get(416709));
				loSQLstring.Append(ResourceStrings.Get(412994));
				loSQLstring.Append(ResourceStrings.Get(416943));
				loSQLstring.Append(ResourceStrings.Get(417079));
				loSQLstring.Append(ResourceStrings.Get(77979));
				loSQLstring.Append(ResourceStrings.Get(78030));
				loSQLstring.Append(ResourceStrings.Get(413288));
				loSQLstring.Append(ResourceStrings.Get(413333));
				loSQLstring.Append(ResourceStrings.Get(178982));
				loSQLstring.Append(ResourceStrings.Get(417198));
				loSQLstring.Append(ResourceStrings.Get(412737));
				loSQLstring.Append(ResourceStrings.Get(417251));
				loSQLstring.Append(ResourceStrings.Get(412994));
				loSQLstring.Append(ResourceStrings.Get(416943));
				loSQLstring.Append(ResourceStrings.Get(417079));
				loSQLstring.Append(ResourceStrings.Get(77979));
				loSQLstring.Append(ResourceStrings.Get(78030));
				loSQLstring.Append(ResourceStrings.Get(413288));
				loSQLstring.Append(ResourceStrings.Get(413333));
				loSQLstring.Append(ResourceStrings.Get(411084));
				loSQLstring.Append(ResourceStrings.Get(417487));
				loSQLstring.Append(ResourceStrings.Get(412737));
				loSQLstring.Append(ResourceStrings.Get(417542));
				loSQLstring.Append(ResourceStrings.Get(412994));
				loSQLstring.Append(ResourceStrings.Get(417834));
				loSQLstring.Append(ResourceStrings.Get(417079));
				loSQLstring.Append(ResourceStrings.Get(77979));
				loSQLstring.Append(ResourceStrings.Get(78030));
				loSQLstring.Append(ResourceStrings.Get(413288));
				loSQLstring.Append(ResourceStrings.Get(413333));
				loSQLstring.Append(ResourceStrings.Get(411084));
				loSQLstring.Append(ResourceStrings.Get(417968));
				loSQLstring.Append(ResourceStrings.Get(412737));
				loSQLstring.Append(ResourceStrings.Get(418025));
				loSQLstring.Append(ResourceStrings.Get(412994));
				loSQLstring.Append(ResourceStrings.Get(418247));
				loSQLstring.Append(ResourceStrings.Get(418387));
				loSQLstring.Append(ResourceStrings.Get(77979));
				loSQLstring.Append(ResourceStrings.Get(78030));
				loSQLstring.Append(ResourceStrings.Get(413288));
				loSQLstring.Append(ResourceStrings.Get(413333));
				loSQLstring.Append(ResourceStrings.Get(411084));
				loSQLstring.Append(ResourceStrings.Get(418508));
				loSQLstring.Append(ResourceStrings.Get(418565));
				loSQLstring.Append(ResourceStrings.Get(418666));
				loSQLstring.Append(ResourceStrings.Get(418697));
				loSQLstring.Append(ResourceStrings.Get(418762));
				loSQLstring.Append(ResourceStrings.Get(418873));
				loSQLstring.Append(ResourceStrings.Get(418976));
				loSQLstring.Append(ResourceStrings.Get(419043));
				loSQLstring.Append(ResourceStrings.Get(419156));
				loSQLstring.Append(ResourceStrings.Get(125777));
				loSQLstring.Append(ResourceStrings.Get(419261));
				loSQLstring.Append(ResourceStrings.Get(419407));

				// The whole margin and position statement runs as one query. Its rows make up the
				// first table of the result.
				loLdcommon.moDataadapter = new OracleDataAdapter(loSQLstring.ToString(),loLdcommon.gcConn);
				loMargintable = new DataTable();
				loLdcommon.moDataadapter.Fill(loMargintable);

				// Second query, filtered by firm, report date and the adhoc flag. Its rows make up
				// the second table.
				DataTable loHoldingtable = new DataTable();
				loSQLstring.Remove(0,loSQLstring.Length);
				loSQLstring.Append(ResourceStrings.Get(419470));
				loSQLstring.Append(ResourceStrings.Get(419569));
				loSQLstring.Append(ResourceStrings.Get(387508));
				loSQLstring.Append(ResourceStrings.Get(419684));
				loSQLstring.Append(ResourceStrings.Get(419793));
				loSQLstring.Append(ResourceStrings.Get(419918));
				loSQLstring.Append(ResourceStrings.Get(419993) + loLdcommon.gcFirmnumber + ResourceStrings.Get(612));
				loSQLstring.Append(ResourceStrings.Get(420086) + tdTodaydate.ToString(ResourceStrings.Get(4528)) + ResourceStrings.Get(4549));
				loSQLstring.Append(ResourceStrings.Get(420205) + tnIgnoreAdhoc.ToString() + ResourceStrings.Get(4813));
				loSQLstring.Append(ResourceStrings.Get(44232));
				loSQLstring.Append(ResourceStrings.Get(420252));
				loSQLstring.Append(ResourceStrings.Get(97197));
				loSQLstring.Append(ResourceStrings.Get(420329));
				loSQLstring.Append(ResourceStrings.Get(420442));
				loSQLstring.Append(ResourceStrings.Get(420569));
				loSQLstring.Append(ResourceStrings.Get(420650) + loLdcommon.gcFirmnumber + ResourceStrings.Get(612));
				loSQLstring.Append(ResourceStrings.Get(198557));
				loSQLstring.Append(ResourceStrings.Get(420745));
				loSQLstring.Append(ResourceStrings.Get(420854));
				loSQLstring.Append(ResourceStrings.Get(420875));

				loLdcommon.moDataadapter = new OracleDataAdapter(loSQLstring.ToString(),loLdcommon.gcConn);
				loLdcommon.moDataadapter.Fill(loHoldingtable);

				// Third query, filtered by firm and the financial year kept on loLdcommon, not the
				// tcFinancialyear argument. Its rows make up the third table.
				DataTable loAccounttable = new DataTable();
				loSQLstring.Remove(0,loSQLstring.Length);
				loSQLstring.Append(ResourceStrings.Get(420942));
				loSQLstring.Append(ResourceStrings.Get(421057));
				loSQLstring.Append(ResourceStrings.Get(421219));
				loSQLstring.Append(ResourceStrings.Get(421318));
				loSQLstring.Append(ResourceStrings.Get(421341) + loLdcommon.gcFirmnumber + ResourceStrings.Get(612));
				loSQLstring.Append(ResourceStrings.Get(421430) + loLdcommon.gcFinancialyear + ResourceStrings.Get(612));
				loSQLstring.Append(ResourceStrings.Get(421511));
				loSQLstring.Append(ResourceStrings.Get(421663));
				loSQLstring.Append(ResourceStrings.Get(421682));

				loLdcommon.moDataadapter = new OracleDataAdapter(loSQLstring.ToString(),loLdcommon.gcConn);
				loLdcommon.moDataadapter.Fill(loAccounttable);

				// Callers can find the tables by these names. They are also added in a fixed order
				// at indexes 0, 1 and 2.
				loMargintable.TableName = ResourceStrings.Get(421723);
				loHoldingtable.TableName = ResourceStrings.Get(421756);
				loAccounttable.TableName = ResourceStrings.Get(421773);

				loDatasetFinal = new DataSet();
				loDatasetFinal.Tables.Add(loMargintable);
				loDatasetFinal.Tables.Add(loHoldingtable);
				loDatasetFinal.Tables.Add(loAccounttable);

				if (loLdcommon.gcConn.State == ConnectionState.Open)
				{
					loLdcommon.gcConn.Close();
				}

				// On success gcErrormessage is still set, to a resource prefix followed by the row
				// count of the first table, so a non-empty message does not by itself mean
				// failure.
				loLdcommon.gcErrormessage = ResourceStrings.Get(275581) + loMargintable.Rows.Count.ToString();
				loTradingvariable.Dispose();
				loTradingvariable = null;
				loMasterdates.Dispose();
				loMasterdates = null;
				loSQLstring = null;
				return loDatasetFinal;

			}

			catch(Exception ex)
			{

				// Stays 0 when no line number can be read from the stack trace, for example when
				// symbols are not available.
				int lnLineno = 0;

				if (Regex.IsMatch(ex.StackTrace,ResourceStrings.Get(275588)))
				{
					if(Conversion.Val(Regex.Match(ex.StackTrace,ResourceStrings.Get(275588)).Index) > 0)
					{
						// Reads the digits that follow the marker found by resource 275599,
						// starting 6 characters past its start. The offset must match the marker's
						// length.
						Match loLinematch = Regex.Match(ex.StackTrace.Substring(ex.StackTrace.IndexOf(ResourceStrings.Get(275599), 0) + 6), "^\\d+");
						if (loLinematch.Success)
						{
							int.TryParse(loLinematch.Value, out lnLineno);
						}
					}
				}

				// The message combines the exception text, this method's name and the line number
				// parsed above.
				loLdcommon.gcErrormessage = ResourceStrings.Get(275612) + ex.Message + Environment.NewLine + ResourceStrings.Get(275659) + System.Reflection.MethodBase.GetCurrentMethod().Name + ResourceStrings.Get(275678) + lnLineno.ToString();
				if (loLdcommon.gcConn.State == ConnectionState.Open)
				{
					loLdcommon.gcConn.Close();
				}

				// The SQL text built up to the failure is logged, which points to the statement
				// that was being built or run.
				loLdcommon.WriteToErrorLog(ResourceStrings.Get(421792),ex.StackTrace,loLdcommon.gcErrormessage,loLdcommon.gcFirmnumber,loLdcommon.gcUserid + loLdcommon.gcLoginipaddress,loSQLstring.ToString());
				return null;
			}
			finally
			{
				// The shared adapter field is reassigned for each query, so only the last adapter
				// is still referenced here to be disposed.
				if (loLdcommon.moDataadapter != null)
				{
					loLdcommon.moDataadapter.Dispose();
					loLdcommon.moDataadapter = null;
				}
				if (loLdcommon.gcConn != null)
				{
					// This runs on every exit, including the early null returns and the success
					// path, so the shared connection object never outlives this call.
					loLdcommon.gcConn.Dispose();
					loLdcommon.gcConn = null;
				}
			}

		}


	}
}
