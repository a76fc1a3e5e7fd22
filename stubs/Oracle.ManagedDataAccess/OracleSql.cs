// Stand-in for what the Oracle server does that SQLite doesn't, for the SQL the library sends:
// - NVL(a, b): b when a is null.
// - DECODE(x, s1, r1, ..., default): the r of the first s equal to x (null equals null), else default.
// - TO_DATE(text, mask) and TO_CHAR(date, mask) with Oracle masks (DD, MM, MON, MONTH, YYYY, YY, HH24, HH, MI, SS, AM).
// - TRUNC(date) to midnight, TRUNC(number) toward zero.
// - REGEXP_LIKE and REGEXP_REPLACE, with the POSIX classes such as [[:punct:]].
// - LPAD(text, n, pad), cut to n as Oracle does.
// - INSTR(text, part): SQLite's own instr already gives Oracle's two-argument result.
// - ROWNUM = n or ROWNUM <= n in a filter: the statement keeps its first n rows.
// - :name binds, by name or (BindByName off) by position; DATE values travel as text yyyy-MM-dd HH:mm:ss.
// Nothing else is translated.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Oracle.ManagedDataAccess.Client
{
    internal static class OracleSql
    {
        internal const string DateFormat = "yyyy-MM-dd HH:mm:ss";
        private static readonly Regex moRownum = new Regex(@"\bROWNUM\s*(<=|=)\s*(\d+)", RegexOptions.IgnoreCase);
        private static readonly Regex moMask = new Regex("YYYY|YY|MONTH|MON|MM|DD|HH24|HH12|HH|MI|SS|AM|PM", RegexOptions.IgnoreCase);

        internal static string Name(string tcName) { return (tcName ?? string.Empty).Trim().TrimStart(':'); }

        internal static void AddFunctions(SqliteConnection toConnection)
        {
            toConnection.CreateFunction("nvl", (object toValue, object toDefault) => IsNull(toValue) ? toDefault : toValue);
            toConnection.CreateFunction("decode", (object[] taArgs) => Decode(taArgs));
            toConnection.CreateFunction("to_date", (object[] taArgs) => IsNull(taArgs[0]) ? null : ToDate(Convert.ToString(taArgs[0], CultureInfo.InvariantCulture), taArgs.Length > 1 ? Convert.ToString(taArgs[1]) : "DD-MON-YY"));
            toConnection.CreateFunction("to_char", (object[] taArgs) => ToChar(taArgs));
            toConnection.CreateFunction("trunc", (object[] taArgs) => Trunc(taArgs[0]));
            toConnection.CreateFunction("regexp_like", (object[] taArgs) => IsNull(taArgs[0]) || IsNull(taArgs[1]) ? (object)null : Regex.IsMatch(Convert.ToString(taArgs[0], CultureInfo.InvariantCulture), Posix(Convert.ToString(taArgs[1]))));
            // The replacement text goes to .NET Regex.Replace unchanged, so $1 acts as a
            // backreference and \1 stays literal. Oracle's REGEXP_REPLACE takes \1 style
            // backreferences instead.
            toConnection.CreateFunction("regexp_replace", (object[] taArgs) => IsNull(taArgs[0]) ? null : Regex.Replace(Convert.ToString(taArgs[0], CultureInfo.InvariantCulture), Posix(Convert.ToString(taArgs[1])), taArgs.Length > 2 ? Convert.ToString(taArgs[2]) ?? string.Empty : string.Empty));
            toConnection.CreateFunction("lpad", (object[] taArgs) => Lpad(taArgs));
        }

        /// <summary>
        /// Only null and DBNull count as null here. Oracle treats an empty string as null, so NVL,
        /// DECODE and LPAD see '' as a value in this stub where Oracle would give the null result.
        /// </summary>
        private static bool IsNull(object toValue) { return toValue == null || toValue is DBNull; }

        private static object Decode(object[] taArgs)
        {
            for (int lnI = 1; lnI + 1 < taArgs.Length; lnI += 2)
            {
                if (Same(taArgs[0], taArgs[lnI])) return taArgs[lnI + 1];
            }
            return taArgs.Length % 2 == 0 ? taArgs[taArgs.Length - 1] : null;
        }

        private static bool Same(object toLeft, object toRight)
        {
            if (IsNull(toLeft) || IsNull(toRight)) return IsNull(toLeft) && IsNull(toRight);
            if (!(toLeft is string) && !(toRight is string)) return Convert.ToDecimal(toLeft) == Convert.ToDecimal(toRight);
            return Convert.ToString(toLeft, CultureInfo.InvariantCulture) == Convert.ToString(toRight, CultureInfo.InvariantCulture);
        }

        private static string ToDate(string tcText, string tcMask)
        {
            string lcFormat = moMask.Replace(tcMask, loMatch =>
            {
                switch (loMatch.Value.ToUpperInvariant())
                {
                    case "YYYY": return "yyyy";
                    case "YY": return "yy";
                    case "MONTH": return "MMMM";
                    case "MON": return "MMM";
                    case "MM": return "MM";
                    case "DD": return "dd";
                    case "HH24": return "HH";
                    case "MI": return "mm";
                    case "SS": return "ss";
                    case "AM": case "PM": return "tt";
                    default: return "hh";
                }
            });
            return DateTime.ParseExact(tcText.Trim(), lcFormat, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces).ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        internal static bool TryDate(object toValue, out DateTime tdDate)
        {
            return DateTime.TryParseExact(Convert.ToString(toValue, CultureInfo.InvariantCulture), new[] { DateFormat, "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss.FFFFFFF" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out tdDate);
        }

        private static object ToChar(object[] taArgs)
        {
            if (IsNull(taArgs[0])) return null;
            DateTime ldDate;
            if (taArgs.Length < 2 || !TryDate(taArgs[0], out ldDate)) return Convert.ToString(taArgs[0], CultureInfo.InvariantCulture);
            return moMask.Replace(Convert.ToString(taArgs[1]), loMatch =>
            {
                string lcToken = loMatch.Value;
                string lcText;
                switch (lcToken.ToUpperInvariant())
                {
                    case "YYYY": return ldDate.ToString("yyyy", CultureInfo.InvariantCulture);
                    case "YY": return ldDate.ToString("yy", CultureInfo.InvariantCulture);
                    case "MM": return ldDate.ToString("MM", CultureInfo.InvariantCulture);
                    case "DD": return ldDate.ToString("dd", CultureInfo.InvariantCulture);
                    case "HH24": return ldDate.ToString("HH", CultureInfo.InvariantCulture);
                    case "MI": return ldDate.ToString("mm", CultureInfo.InvariantCulture);
                    case "SS": return ldDate.ToString("ss", CultureInfo.InvariantCulture);
                    case "AM": case "PM": return ldDate.ToString("tt", CultureInfo.InvariantCulture);
                    case "MON": lcText = ldDate.ToString("MMM", CultureInfo.InvariantCulture); break;
                    // Oracle pads MONTH with trailing blanks to the width of the longest month
                    // name unless FM is given. This stub returns the bare name, for example MARCH
                    // without its four blanks.
                    case "MONTH": lcText = ldDate.ToString("MMMM", CultureInfo.InvariantCulture); break;
                    default: return ldDate.ToString("hh", CultureInfo.InvariantCulture);
                }
                // Oracle spells month names in the case of the mask: MON, Mon or mon.
                if (lcToken == lcToken.ToUpperInvariant()) return lcText.ToUpperInvariant();
                return char.IsUpper(lcToken[0]) ? lcText : lcText.ToLowerInvariant();
            });
        }

        private static object Trunc(object toValue)
        {
            DateTime ldDate;
            if (IsNull(toValue)) return null;
            if (toValue is string && TryDate(toValue, out ldDate)) return ldDate.Date.ToString(DateFormat, CultureInfo.InvariantCulture);
            return toValue is long ? toValue : (object)Math.Truncate(Convert.ToDouble(toValue, CultureInfo.InvariantCulture));
        }

        private static object Lpad(object[] taArgs)
        {
            if (IsNull(taArgs[0]) || IsNull(taArgs[1])) return null;
            string lcText = Convert.ToString(taArgs[0], CultureInfo.InvariantCulture);
            int lnLength = Convert.ToInt32(taArgs[1]);
            string lcPad = taArgs.Length > 2 ? Convert.ToString(taArgs[2]) : " ";
            if (lnLength <= 0 || string.IsNullOrEmpty(lcPad)) return null;
            if (lcText.Length >= lnLength) return lcText.Substring(0, lnLength);
            StringBuilder loPadding = new StringBuilder();
            while (loPadding.Length < lnLength - lcText.Length) loPadding.Append(lcPad);
            return loPadding.ToString(0, lnLength - lcText.Length) + lcText;
        }

        /// <summary>POSIX bracket classes to .NET ranges, ASCII as in the C locale.</summary>
        private static string Posix(string tcPattern)
        {
            return tcPattern.Replace("[:punct:]", @"!-/:-@\[-`{-~").Replace("[:digit:]", "0-9").Replace("[:alpha:]", "A-Za-z").Replace("[:alnum:]", "0-9A-Za-z")
                .Replace("[:upper:]", "A-Z").Replace("[:lower:]", "a-z").Replace("[:space:]", @"\s");
        }

        /// <summary>
        /// Turns ROWNUM filters into LIMIT and each :name outside quotes into an SQLite parameter
        /// holding the bound value: by name, or with BindByName off by the order of first use.
        /// </summary>
        internal static string Translate(string tcSql, bool tlBindByName, List<OracleParameter> taInputs, int tnArrayIndex, SqliteParameterCollection toTarget)
        {
            string lcLimit = null;
            StringBuilder loSql = new StringBuilder();
            List<string> laNames = new List<string>();
            int lnI = 0;
            while (lnI < tcSql.Length)
            {
                char lcChar = tcSql[lnI];
                if (lcChar == '\'' || lcChar == '"')
                {
                    int lnEnd = tcSql.IndexOf(lcChar, lnI + 1);
                    while (lnEnd >= 0 && lnEnd + 1 < tcSql.Length && tcSql[lnEnd + 1] == lcChar) lnEnd = tcSql.IndexOf(lcChar, lnEnd + 2);
                    lnEnd = lnEnd < 0 ? tcSql.Length - 1 : lnEnd;
                    loSql.Append(tcSql, lnI, lnEnd - lnI + 1);
                    lnI = lnEnd + 1;
                    continue;
                }
                Match loRownum = moRownum.Match(tcSql, lnI);
                if (loRownum.Success && loRownum.Index == lnI && (lnI == 0 || !char.IsLetterOrDigit(tcSql[lnI - 1])))
                {
                    // Oracle numbers rows before ORDER BY is applied, and ROWNUM = n with n above
                    // 1 matches no row. Here either form becomes LIMIT n on the whole statement,
                    // applied after any ORDER BY, so ROWNUM = 3 yields three rows.
                    lcLimit = loRownum.Groups[2].Value;
                    loSql.Append("1 = 1");
                    lnI += loRownum.Length;
                    continue;
                }
                if (lcChar == ':' && lnI + 1 < tcSql.Length && (char.IsLetter(tcSql[lnI + 1]) || tcSql[lnI + 1] == '_'))
                {
                    int lnEnd = lnI + 1;
                    while (lnEnd < tcSql.Length && (char.IsLetterOrDigit(tcSql[lnEnd]) || tcSql[lnEnd] == '_' || tcSql[lnEnd] == '$' || tcSql[lnEnd] == '#')) lnEnd++;
                    string lcName = tcSql.Substring(lnI + 1, lnEnd - lnI - 1);
                    int lnIndex = laNames.FindIndex(lcOther => lcOther.Equals(lcName, StringComparison.OrdinalIgnoreCase));
                    if (lnIndex < 0)
                    {
                        laNames.Add(lcName);
                        lnIndex = laNames.Count - 1;
                        // With BindByName off, Oracle binds one parameter for each placeholder
                        // occurrence. Here a repeated name reuses the value bound at its first
                        // use, so every later parameter shifts one place compared with Oracle.
                        OracleParameter loParam = tlBindByName ? taInputs.FirstOrDefault(loOther => Name(loOther.ParameterName).Equals(lcName, StringComparison.OrdinalIgnoreCase))
                            : (lnIndex < taInputs.Count ? taInputs[lnIndex] : null);
                        if (loParam == null) throw new OracleException(1008, "ORA-01008: not all variables bound (:" + lcName + ")", null);
                        toTarget.AddWithValue("@b" + lnIndex.ToString(), ToSqlite(loParam.Value, tnArrayIndex));
                    }
                    loSql.Append("@b" + lnIndex.ToString());
                    lnI = lnEnd;
                    continue;
                }
                loSql.Append(lcChar);
                lnI++;
            }
            return lcLimit == null ? loSql.ToString() : loSql.ToString().TrimEnd().TrimEnd(';') + " LIMIT " + lcLimit;
        }

        internal static object ToSqlite(object toValue, int tnArrayIndex)
        {
            if (tnArrayIndex >= 0 && toValue is Array) toValue = ((Array)toValue).GetValue(tnArrayIndex);
            if (IsNull(toValue)) return DBNull.Value;
            if (toValue is DateTime) return ((DateTime)toValue).ToString(DateFormat, CultureInfo.InvariantCulture);
            if (toValue is decimal) return decimal.Truncate((decimal)toValue) == (decimal)toValue ? (object)Convert.ToInt64(toValue) : Convert.ToDouble(toValue);
            if (toValue is bool) return (bool)toValue ? 1L : 0L;
            if (toValue is char) return toValue.ToString();
            return toValue;
        }

        /// <summary>
        /// Reads all rows into a table typed as Oracle returns them: DATE columns as DateTime,
        /// numbers as decimal, everything else as text. A column without a declared type takes
        /// decimal when all its values are numbers, DateTime when all are dates as the stand-in
        /// writes them.
        /// </summary>
        internal static DataTable Read(SqliteDataReader toReader)
        {
            List<object[]> laRows = new List<object[]>();
            string[] laDeclared = new string[toReader.FieldCount];
            while (toReader.Read())
            {
                object[] laValues = new object[toReader.FieldCount];
                toReader.GetValues(laValues);
                laRows.Add(laValues);
                for (int lnI = 0; lnI < laDeclared.Length && laRows.Count == 1; lnI++) laDeclared[lnI] = Declared(toReader, lnI);
            }
            if (laRows.Count == 0) for (int lnI = 0; lnI < laDeclared.Length; lnI++) laDeclared[lnI] = Declared(toReader, lnI);

            DataTable ldtResult = new DataTable();
            for (int lnI = 0; lnI < toReader.FieldCount; lnI++)
            {
                List<object> laColumn = laRows.Select(laRow => laRow[lnI]).Where(loValue => !IsNull(loValue)).ToList();
                DateTime ldDate;
                Type loType = typeof(string);
                bool llExpression = laDeclared[lnI] == "" || laDeclared[lnI] == "TEXT" || laDeclared[lnI] == "INTEGER" || laDeclared[lnI] == "REAL";
                if ((laDeclared[lnI].Contains("DATE") || llExpression && laColumn.Count > 0 && laColumn.All(loValue => loValue is string && ((string)loValue).Length == DateFormat.Length))
                    && laColumn.All(loValue => TryDate(loValue, out ldDate))) loType = typeof(DateTime);
                else if ((llExpression || !laDeclared[lnI].Contains("CHAR")) && laColumn.All(loValue => loValue is long || loValue is double)) loType = typeof(decimal);
                string lcName = toReader.GetName(lnI);
                for (int lnCopy = 1; ldtResult.Columns.Contains(lcName); lnCopy++) lcName = toReader.GetName(lnI) + lnCopy.ToString();
                ldtResult.Columns.Add(lcName, loType);
            }
            foreach (object[] laValues in laRows)
            {
                for (int lnI = 0; lnI < laValues.Length; lnI++)
                {
                    DateTime ldDate;
                    Type loType = ldtResult.Columns[lnI].DataType;
                    if (IsNull(laValues[lnI])) laValues[lnI] = DBNull.Value;
                    else if (loType == typeof(DateTime) && TryDate(laValues[lnI], out ldDate)) laValues[lnI] = ldDate;
                    else if (loType == typeof(decimal)) laValues[lnI] = laValues[lnI] is long ? (decimal)(long)laValues[lnI] : (decimal)(double)laValues[lnI];
                    else laValues[lnI] = Convert.ToString(laValues[lnI], CultureInfo.InvariantCulture);
                }
                ldtResult.Rows.Add(laValues);
            }
            return ldtResult;
        }

        private static string Declared(SqliteDataReader toReader, int tnOrdinal)
        {
            try
            {
                return toReader.GetDataTypeName(tnOrdinal).ToUpperInvariant();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}

namespace Oracle.ManagedDataAccess.Types
{
    /// <summary>Holds nothing the library calls; the namespace exists for its using lines.</summary>
    internal static class OracleTypesNamespace { }
}
