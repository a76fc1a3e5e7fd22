/*
 * Feeds Marginstatusfilewrite a hand-built table and reads back the file it writes. Only rows with
 * both pledge dates at DateTime.MinValue or both pledge counts at zero become lines, in table
 * order, and gcErrormessage ends as NO ERROR.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

namespace fundssecuritiesflush.Tests
{
    public class MarginstatusTests
    {
        [Fact]
        public void Marginstatusfilewrite_writes_a_line_for_each_row_with_both_dates_unset_or_both_amounts_zero()
        {
            DataTable ltblMardata = new DataTable();
            foreach (string lcColumn in new[] { "cmasterpan", "clients15", "cisin15", "cisin", "cscripname", "dspmardate", "nspmarqty", "dexpirydate", "csegment_f", "csegment_t", "ctrxno",
                "ccmbrcd", "ctmid", "ctmname", "cgrouptype", "ccomments", "sharecat_name", "cshareacctype", "cgsttype", "cbensallocmethod", "cbensallocmmarinepost" })
            {
                ltblMardata.Columns.Add(lcColumn);
            }
            ltblMardata.Columns.Add("dsplmts15", typeof(DateTime));
            ltblMardata.Columns.Add("dspunmts15", typeof(DateTime));
            ltblMardata.Columns.Add("lsplmts15", typeof(int));
            ltblMardata.Columns.Add("lspunmts15", typeof(int));
            // DATES qualifies by its unset dates and AMOUNTS by its zero counts. ONEDATE has just
            // one unset date and one zero, and NEITHER has none, so neither of them is written.
            AddRow(ltblMardata, "DATES", DateTime.MinValue, DateTime.MinValue, 5, 7);
            AddRow(ltblMardata, "AMOUNTS", new DateTime(2024, 3, 1), new DateTime(2024, 3, 2), 0, 0);
            AddRow(ltblMardata, "ONEDATE", DateTime.MinValue, new DateTime(2024, 3, 2), 0, 7);
            AddRow(ltblMardata, "NEITHER", new DateTime(2024, 3, 1), new DateTime(2024, 3, 2), 5, 7);

            Ldcommon.ldclasslibrary loLdcommon = new Ldcommon.ldclasslibrary();
            string lcFile = Path.GetTempFileName();
            using (StreamWriter loFile = new StreamWriter(lcFile))
            {
                new fundssecurities().Marginstatusfilewrite(loLdcommon, ltblMardata, loFile);
            }
            string[] laLines = File.ReadAllLines(lcFile);
            File.Delete(lcFile);

            Assert.Equal("NO ERROR", loLdcommon.gcErrormessage);
            Assert.Equal(2, laLines.Length);
            Assert.StartsWith("DATES,", laLines[0]);
            Assert.StartsWith("AMOUNTS,", laLines[1]);
            // The line has 22 comma-separated fields, while the table has 25 columns.
            Assert.Equal(22, laLines[0].Split(',').Length);
            // The comment is stored as "  note AMOUNTS  " and must appear trimmed between commas.
            Assert.Contains(",note AMOUNTS,", laLines[1]);
        }

        private static void AddRow(DataTable ltblMardata, string tcPan, DateTime tdPledge, DateTime tdUnpledge, int tnPledged, int tnUnpledged)
        {
            DataRow loRow = ltblMardata.NewRow();
            foreach (DataColumn loColumn in ltblMardata.Columns)
            {
                // Each text column holds its own name, so every field in the written line can be
                // recognised; the columns set below then override theirs.
                if (loColumn.DataType == typeof(string)) loRow[loColumn] = loColumn.ColumnName;
            }
            loRow["cmasterpan"] = tcPan;
            loRow["ccomments"] = "  note " + tcPan + "  ";
            loRow["dsplmts15"] = tdPledge;
            loRow["dspunmts15"] = tdUnpledge;
            loRow["lsplmts15"] = tnPledged;
            loRow["lspunmts15"] = tnUnpledged;
            ltblMardata.Rows.Add(loRow);
        }
    }
}
