/*
 * Runs one Oracle query and returns its rows as a DataTable. The query is built at run time from
 * numbered text fragments returned by ResourceStrings.GetString, with values from the shared
 * ldclasslibrary object placed between them: the firm number, the financial year, the current
 * date, and branch or filter restrictions. The caller must pass an ldclasslibrary whose gcConn is
 * already open. Results are reported twice: by the return value (the table, or null) and by the
 * text in gcErrormessage. The method first builds a branch restriction string and an optional
 * filter string from the user's branch settings, then joins the statement in a fixed order with
 * four int flags switching blocks in or out, and then fills the table through an
 * OracleDataAdapter. On every path, including the early returns, the finally block disposes the
 * adapter and the connection and sets both fields on loLdcommon to null, so each call uses up the
 * connection it was given.
 */
using System;
using System.Data;
using EmbeddedResources;

namespace fundssecuritiesflush
{
    public partial class fundssecurities : Business.BllDisposable
    {
        /// <summary>
        /// Doubles every apostrophe so a value can sit between single quotes in the SQL text
        /// without ending the literal early; for example O'Neil becomes O''Neil. A null input comes
        /// back as null, which string concatenation then treats as an empty string.
        /// </summary>
        private static string QuoteSafe(string tcValue)
        {
            return tcValue == null ? null : tcValue.Replace("'", "''");
        }

        /// <summary>
        /// tnConsiderassettle chooses between two fragment variants, one for 0 and one for any
        /// other value. The other three flags act only when exactly 1, so a value such as 2 or -1
        /// behaves like 0. Returns null when the connection is not open, when the bitness check
        /// fails, or when any exception is raised.
        /// </summary>
        public DataTable SebiClientSettleReport(Ldcommon.ldclasslibrary loLdcommon, int tnConsiderassettle, int tnIgnoreinstitution, int tnIgnoreSubbroker, int tnIgnoreclientwithzero)
		{
			// Declared outside the try so the catch block can pass to WriteToErrorLog whatever SQL
			// text had been built before the failure; it is still empty if the failure came before
			// the query text was started.
			string lcSqlcmd = string.Empty;
			try
			{
				// The method never opens the connection itself. Any state other than Open, such as
				// Closed, Connecting or Broken, returns null with this message, and the finally
				// block still disposes the connection.
				if (loLdcommon.gcConn.State != ConnectionState.Open)
				{
					loLdcommon.gcErrormessage = "connection is empty";
					
					return null;

				}

				// Only a 32-bit process running on a 64-bit operating system is rejected; a 64-bit
				// process, or any process on a 32-bit operating system, passes. Convert.ToChar(39)
				// is the apostrophe character, used to quote x64 inside the message.
				if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
				{
					{
						loLdcommon.gcErrormessage = "Wrong Bitness 'x64'" + Convert.ToChar(39) + "'" + " Please Ensure " + Convert.ToChar(39) + "x64" + Convert.ToChar(39) + " is set in the Visual Studio Project Properties --> Platform Target " + Environment.NewLine + Environment.NewLine +
						"Go to Visual Studio Project --> Right Click --> Properties --> Platform Target --> Select '" + Convert.ToChar(39) + "x64" + Convert.ToChar(39) + "'";
						// Closes the connection before returning; the finally block then disposes
						// it and nulls gcConn, as on every other path.
						if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
						return null;
					}

				}

				// Both strings start empty and stay empty unless gcBranchid begins with "H" and is
				// not exactly "HO". An empty string adds nothing where these strings are appended
				// later, and Replace on an empty string returns an empty string, so such users get
				// no branch restriction from this method.
				string lcBranchcode = string.Empty;
			string lcBranchho = string.Empty;
			string lcFirmnumber = QuoteSafe(loLdcommon.gcFirmnumber);

			// Substring(0,1) needs gcBranchid to have at least one character. An empty string
			// throws ArgumentOutOfRangeException, which the catch turns into a null return with
			// the error text in gcErrormessage. The comparison is case-sensitive, so a value
			// starting with "h" does not match.
			if (loLdcommon.gcBranchid.Substring(0,1) == "H")
			{
				if (loLdcommon.gcBranchid != "HO")
				{
					// When gnSubho is 1 the restriction covers a set of branches taken from
					// gaSubbranchho; otherwise the else branch below restricts to gcBranchcode
					// alone.
					if (loLdcommon.gnSubho == 1)
					{
						int lnI = 1;
						// Arrays of up to 75 slots, or of any size when gnIndividuallogin is 1,
						// are written out inline as a quoted list. Larger arrays for other logins
						// use the INTERSECT subquery from the else branch, and on that path no
						// filter conditions are built even if a filter flag is set. Length counts
						// every slot, including blank ones after the last real code.
						if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
						{
							lcBranchho = "(";
							lnI = 0;
							// The separator after an item depends on the next slot. A non-blank
							// next slot adds a comma, a blank one adds a space and ends the loop,
							// and the last slot gets nothing. Example: {"B1","B2",""} gives "(
							// 'B1', 'B2' " and {"B1","B2"} gives "( 'B1', 'B2'". The first entry
							// is written even when blank, and each entry passed to Trim() must be
							// non-null or a NullReferenceException reaches the catch.
							for (lnI = 0;lnI <= loLdcommon.gaSubbranchho.Length - 1;lnI++)
							{
								lcBranchho = lcBranchho + " '" + QuoteSafe(loLdcommon.gaSubbranchho[lnI]) +  "'";
								if (lnI + 1 <= loLdcommon.gaSubbranchho.Length - 1)
								{
									if (loLdcommon.gaSubbranchho[lnI + 1].Trim() != string.Empty)
									{
										lcBranchho =  lcBranchho + ",";
									}
									else
									{
										lcBranchho =  lcBranchho + " ";
										break;
									}
								}
							}
							// Only one condition form is used per call, even when several flags
							// are 1. The chain below sets the order: gnFamilyfilter (which writes
							// the branchcode column), gnSubFamilyfilter, gnDealerfilter,
							// gnCurDealerfilter, gnTeamleaderfilter, gnIntroducerfilter, and last
							// the fragment-1060 form, reached only when gnRelationshipfilter is
							// the flag set.
							if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
							{
								lnI = 0;
								lcBranchcode = lcBranchcode + "(";
								lnI = 0;
								// Walks gaSubbranchcode rather than gaSubbranchho, with the same
								// stop-at-blank and separator rule; only gaSubbranchho's length
								// was checked against 75. Example: {"D1","D2"} with gnDealerfilter
								// 1 gives "( dealercode='D1', dealercode='D2'".
								for (lnI = 0;lnI <= loLdcommon.gaSubbranchcode.Length - 1;lnI++)
								{
									if (loLdcommon.gnFamilyfilter == 1)
									{
										lcBranchcode = lcBranchcode + " branchcode='" + QuoteSafe(loLdcommon.gaSubbranchcode[lnI]) + "'";
									}
									else if (loLdcommon.gnSubFamilyfilter == 1)
									{
										lcBranchcode = lcBranchcode + " subfamilycode='" + QuoteSafe(loLdcommon.gaSubbranchcode[lnI]) + "'";
									}
									else if (loLdcommon.gnDealerfilter == 1)
									{
										lcBranchcode = lcBranchcode + " dealercode='" + QuoteSafe(loLdcommon.gaSubbranchcode[lnI]) + "'";
									}
									else if (loLdcommon.gnCurDealerfilter == 1)
									{
										lcBranchcode = lcBranchcode + " curdealer='" + QuoteSafe(loLdcommon.gaSubbranchcode[lnI]) + "'";
									}
									else if (loLdcommon.gnTeamleaderfilter == 1)
									{
										lcBranchcode = lcBranchcode + " teamleader='" + QuoteSafe(loLdcommon.gaSubbranchcode[lnI]) + "'";
									}
									else if (loLdcommon.gnIntroducerfilter == 1)
									{
										// For the introducer case and the final case, the opening
										// text of the condition comes from fragments 1009 and
										// 1060. Only the quoted value and its closing apostrophe
										// are added here.
										lcBranchcode = lcBranchcode + ResourceStrings.GetString(1009) + QuoteSafe(loLdcommon.gaSubbranchcode[lnI]) + "'";
									}
									else
									{
										lcBranchcode = lcBranchcode + ResourceStrings.GetString(1060) + QuoteSafe(loLdcommon.gaSubbranchcode[lnI]) + "'";
									}

									if (lnI + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
									{
										if (loLdcommon.gaSubbranchcode[lnI + 1].Trim() != string.Empty)
										{
											lcBranchcode = lcBranchcode + ",";
										}
										else
										{
											lcBranchcode = lcBranchcode + " ";
											break;
										}
									}
								}
							}
						}
						else
						{
							// Used for long arrays outside individual login. The user's branches
							// come from userwiseclientprevillage through a subquery keyed on the
							// firm number and gcUserid, both passed through QuoteSafe, with the
							// remaining subquery text supplied by fragments 424048, 424121 and
							// 424182.
							lcBranchho = "INTERSECT SELECT branchcode FROM userwiseclientprevillage WHERE nodecode=(";
							lcBranchho = lcBranchho + ResourceStrings.GetString(424048) + lcFirmnumber + ResourceStrings.GetString(424121) + QuoteSafe(loLdcommon.gcUserid) + "'";
							lcBranchho = lcBranchho + ResourceStrings.GetString(424182);
						}
					}
					else
					{
						// Single-branch case: fragment 1193 followed by the quoted gcBranchcode
						// and a closing apostrophe.
						lcBranchho = ResourceStrings.GetString(1193) + QuoteSafe(loLdcommon.gcBranchcode) + "'";
					}
				}
			}
			
			DataTable dt;
			dt = new DataTable();
			lcSqlcmd = string.Empty;
			// From here the statement is a straight concatenation, and the order of these lines is
			// the order of the SQL text, so inserting, removing or reordering a line changes the
			// query. Several fragment ids, such as 452154, 53348, 452503, 143728 and 453508, are
			// appended more than once, so editing one such fragment changes every place it
			// appears.
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(451264);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(451327);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(451342);
			// The financial year goes in as its full decimal text; for example 2024 gives "2024".
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(451393) + loLdcommon.gnFinancialyear.ToString() + ResourceStrings.GetString(451446);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(451463);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(451532);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(451577);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(451616);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(20273);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(451687);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(451720);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(451767);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(451913);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(77979);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452010);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452073);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452154);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452199);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452357);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(53348);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452503);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452564);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452154);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452651);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452795);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(53348);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452503);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452890);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452154);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452969);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452357);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(53348);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452503);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453127);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453230);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453273);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453415);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(143728);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453508);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453567);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453230);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453644);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453800);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(143728);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453508);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453944);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453230);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(454019);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453415);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(143728);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453508);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(454161);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453230);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(454238);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(454378);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(143728);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453508);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(454522);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(454595);
			// Substring(2,2) takes the third and fourth characters of the year, so 2024 gives
			// "24". A year with fewer than four digits throws ArgumentOutOfRangeException, and the
			// method returns null through the catch.
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(454636) + loLdcommon.gnFinancialyear.ToString().Substring(2, 2) + ResourceStrings.GetString(454753);
			// Only the exact value 1 adds this block. The flag acts in three places, with the
			// other two blocks further down, and all three are switched together.
			if (tnIgnoreclientwithzero == 1)
			{
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(454766);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(454795);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(454880);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(454969) + lcFirmnumber + "'";
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(455046) + loLdcommon.gnFinancialyear.ToString() + ResourceStrings.GetString(4813);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(455133);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(455244);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(455347);
	 		// lcBranchho is not appended as built: each occurrence of fragment 455456 inside it is
	 		// first replaced by fragment 455483. When lcBranchho is empty nothing is added.
	 		lcSqlcmd = lcSqlcmd + lcBranchho.Replace(ResourceStrings.GetString(455456), ResourceStrings.GetString(455483));
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(162418);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(455518);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(162645);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(455581);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(455692);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(455729);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(455824);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(456008);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(456079);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(456164);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(456235) + lcFirmnumber + "'";
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(456294);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(456401);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(456498);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(456587);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(456686);
	 		// The same branch text again, this time with 455456 replaced by 456769, placed after
	 		// fragment 4813.
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(4813) + lcBranchho.Replace(ResourceStrings.GetString(455456), ResourceStrings.GetString(456769));
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(456794);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(456819);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(456874);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(456895);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(47943);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(457037);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(457076);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(61208);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(457173) + lcFirmnumber + "'";
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(457252);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(457329);
	 		// The current local date and time of the machine running this code is placed between
	 		// fragments 457430 and 457527, formatted with the format string from fragment 4528, so
	 		// the same inputs can give different results on different days.
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(457430) + DateTime.Now.ToString(ResourceStrings.GetString(4528)) + ResourceStrings.GetString(457527);
	 		lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(34904);
		}
			// Unconditional text resumes here whether or not the zero-client block above was
			// added.
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(457562);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(457609);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(457714);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(457757);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(457929);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(458101);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(239044);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(458224);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(458281);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(457714);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(458344);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(458516);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(458101);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(239044);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(458224);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(458688);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(457714);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(458753);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(458925);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(458101);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(239044);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(458224);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(459097);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(457714);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(459162);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(459334);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(458101);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(239044);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(458224);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(459506);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(459569);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(459614);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(459675);
			// First of two copies of the tnConsiderassettle choice. A value of 0 adds fragments
			// 459710 and 459862 with the firm number; any other value adds fragment 459935 with
			// the firm number. The second copy further down is separate, so changing one does not
			// change the other.
			if (tnConsiderassettle == 0)
			{
				lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(459710);
				lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(459862) + lcFirmnumber + "'";
			}
			else
			{
				lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(459935) + lcFirmnumber + "'";
			}
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(460008);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(460035);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(460110);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(460141);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(460182);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(460265);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(460312) + lcFirmnumber + "'";
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(460383);
			// Here fragment 460613 in the branch text is replaced by 460628; at the next similar
			// line it is replaced by 461158 instead.
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(460500) + lcBranchho.Replace(ResourceStrings.GetString(460613), ResourceStrings.GetString(460628));
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(460641);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(460662);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(460703);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(460790);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(460845) + lcFirmnumber + "'";
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(460920);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(461041) + lcBranchho.Replace(ResourceStrings.GetString(460613), ResourceStrings.GetString(461158));
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(460641);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(460662);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(461175);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(461260);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(45371) + lcFirmnumber + "'";
			// The full financial year again, placed between fragments 45444 and 4813.
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(45444) + loLdcommon.gnFinancialyear.ToString() + ResourceStrings.GetString(4813);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(461339);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(461446);
			// Same replacement pair as the earlier branch insertion, 455456 becoming 455483.
			lcSqlcmd = lcSqlcmd + lcBranchho.Replace(ResourceStrings.GetString(455456), ResourceStrings.GetString(455483));
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(461545);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(461642);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(461703);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(461714);
			// The previous financial year is used from here: 2024 gives "2023" in full here and
			// "23" further down. The fragments that follow, 451446, 451463 and 451532, are the
			// same ones placed after the current year near the start of the statement.
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(461763) + (loLdcommon.gnFinancialyear - 1).ToString() + ResourceStrings.GetString(451446);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(451463);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(451532);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(461814);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(461851);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(29848);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(461920);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(461961);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(462004);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(462154);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(143728);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453508);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(462255);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453230);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(462332);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(462480);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(143728);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453508);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(462632);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453230);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(462717);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(462154);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(143728);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453508);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(462867);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453230);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(462944);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(463092);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(143728);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453508);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(463244);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453230);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(463319);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(462154);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(143728);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453508);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453567);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453230);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(463319);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(462480);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(143728);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453508);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453944);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453230);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(463469);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(462154);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(143728);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453508);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(454161);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453230);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(463619);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(463092);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(143728);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(453508);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(454522);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(463767);
			// Same four-digit requirement as for the current year; for example 2024 becomes 2023,
			// which gives "23".
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(463814) + (loLdcommon.gnFinancialyear - 1).ToString().Substring(2, 2) + ResourceStrings.GetString(454753);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(463935);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(463974);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(464083);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(464130);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(464314);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(464498);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(464625);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452503);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(464676);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(464083);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(464745);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(464929);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(464498);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(464625);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452503);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(465113);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(464083);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(465182);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(465366);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(464498);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(464625);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452503);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(465550);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(464083);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(465619);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(465803);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(464498);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(464625);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(452503);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(465987);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(466054);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(466159);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(466238);
			// Second copy of the tnConsiderassettle choice, using the same fragments and the same
			// 0-versus-other rule.
			if (tnConsiderassettle == 0)
			{
				lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(459710);
				lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(459862) + lcFirmnumber + "'";
			}
			else
			{
				lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(459935) + lcFirmnumber + "'";
			}
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(466287);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(466322);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(466403);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(466432);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(466521);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(37793);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(45074);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(466646);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(455244);
			// Firm number and full current year again, with fragment 4813 closing the year as
			// elsewhere.
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(466757) + lcFirmnumber + "'";
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(397971) + loLdcommon.gnFinancialyear.ToString() + ResourceStrings.GetString(4813);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(466824);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(198557);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(466913);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(466972);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(466987);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(467203);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(467282);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(467359);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(467454);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(467549);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(467640);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(467731);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(424833);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(424908);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(424991);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(425092);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(425169);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(425248);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(425872);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(425963);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(426066);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(426157);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(426284);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(426411);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(426551);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(426691);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(426831);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(426971);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(427111);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(427269);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(427427);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(427561);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(427695);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(427841);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(427987);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(428121);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(428255);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(428389);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(467814);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(467921);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(468053);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(468185);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(468290);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(468387);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(468484);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(468581);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(468678);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(469030);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(469111);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(228909);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(469495);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(469592);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(143913);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(181515);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(469938);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(470003);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(470084);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(228909);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(470508);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(470605);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(143913);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(181515);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(470991);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(471056);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(471151);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(228909);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(471615);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(471712);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(143913);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(181515);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(472138);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(472203);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(472286);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(228909);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(472790);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(472887);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(143913);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(181515);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(473353);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(473416);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(473459);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(473542);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(473678);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(473753);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(473957);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(474014) + lcFirmnumber + "'";
			// lcBranchho and lcBranchcode go in unchanged, one straight after the other. Both are
			// empty for HO users and for branch ids not starting with "H". lcBranchcode is
			// non-empty only when the inline list path ran with a filter flag set.
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(474087) + lcBranchho + lcBranchcode;
			// The block is added when either flag is 1. Inside it the branch and filter strings
			// are appended again; fragment 474694 follows when tnIgnoreinstitution is 1 and
			// fragment 474872 when tnIgnoreSubbroker is 1, and with both set, both are added in
			// that order.
			if (tnIgnoreinstitution == 1 || tnIgnoreSubbroker == 1)
			{
				lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(474325);
				lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(474378) + lcFirmnumber + "'";
				lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(474445);
				lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(474677) + lcBranchho + lcBranchcode;
				if (tnIgnoreinstitution == 1)
				{
					lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(474694);
				}
				if (tnIgnoreSubbroker == 1)
				{
					lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(474872);
				}
			}
			// Second of the three blocks switched by tnIgnoreclientwithzero.
			if (tnIgnoreclientwithzero == 1)
			{
				lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(474943);
				lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(475006);
				lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(475244);
				lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(475315);
				lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(475561);
				lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(475632);
			}
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(475878);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(475985) + lcFirmnumber + "'";
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(476076);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(476332);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(476423);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(476673);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(476752) + lcFirmnumber + "'";
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(476825);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(476924);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(477039);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(477166);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(477279);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(477390);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(477536);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(477666);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(477745);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(477852);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(477947);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(478038);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(478151);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(478258);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(478337);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(478444);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(478547);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(478654);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(478777);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(478911);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(479018);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(479141);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(479283);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(479398);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(479525);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(479679);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(479790);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(479936);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(480102);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(480213);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(480357);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(480521);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(480640);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(480788);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(480964);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(481075);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(481223);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(481391);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(481518);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(481670);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(481858);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(481973);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(482127);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(482297);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(482412);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(482560);
			// Third and last block for tnIgnoreclientwithzero.
			if (tnIgnoreclientwithzero == 1)
			{
				lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(482724);
				lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(482825);
				lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(482932);
			}
			// These two fragments end the statement in every case.
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(384279);
			lcSqlcmd = lcSqlcmd + ResourceStrings.GetString(483035);
		
			// The adapter is kept on loLdcommon rather than in a local so the finally block can
			// dispose it. It runs the text exactly as built, with no command parameters.
			loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlcmd, loLdcommon.gcConn);

			// Because the connection is already open, Fill leaves it open after reading the rows
			// into dt. A query returning no rows still returns dt, not null.
			loLdcommon.moDataadapter.Fill(dt);
			// gcErrormessage is set to "success" only here, so callers can tell an empty result
			// from a failure by this text as well as by the non-null return.
			loLdcommon.gcErrormessage = "success";
			
			// Closed here before returning; the finally block then disposes it.
			if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
			lcSqlcmd = null;

			// The finally block still runs after this return. dt holds its rows in memory and
			// stays usable after the connection is disposed.
			return dt;
			}
			catch (Exception ex)
			{
				// lnline stays 0 when no line number can be read from the stack trace.
				int lnline = 0;
				// Two checks must pass: the trace must contain "line ", and its first occurrence
				// must not be at position 0.
				if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "line "))
				{
					if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "line ").Index > 0)
					{
						// The +6 skips the marker found by the resource fragment, and the number
						// that starts the rest of the trace text is taken.
						lnline = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(ex.StackTrace.Substring(ex.StackTrace.IndexOf(ResourceStrings.GetString(275599),0) + 6)));
					}
				}
				// Example result: "Description:<message>", a line break, then "Function
				// Name:SebiClientSettleReportLine No:42". No separator is placed between the
				// method name and "Line No:".
				loLdcommon.gcErrormessage = "Description:" + ex.Message + Environment.NewLine +
				"Function Name:" + System.Reflection.MethodBase.GetCurrentMethod().Name + "Line No:" + lnline.ToString();
				// Closed before logging, so the log call does not depend on the connection.
				if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
				// The log call receives a fixed file label, the stack trace, the built message,
				// the firm number before quoting, an empty string, and the SQL text as far as it
				// was built.
				loLdcommon.WriteToErrorLog("fundssecurities.vb", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", lcSqlcmd);
				return null;

			}
			finally
			{
				// Runs on every exit: both early returns, the success path and the catch. The
				// adapter is disposed if the field holds one, and the field is then cleared.
				if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
				loLdcommon.moDataadapter = null;
				// gcConn is disposed and nulled on every call, so the caller must assign and open
				// a new connection on loLdcommon before any later call that needs one.
				loLdcommon.gcConn.Dispose();
				loLdcommon.gcConn = null;
			}
		}
    }
}
