/*
 * Looks up a display alias for a field code in one of two DataTables and returns it as a string.
 * Codes in a fixed first set read the D_alias column of the first row of a copy of the first
 * table, and "Scripcode" is returned unchanged. Any other code is matched against the D_field
 * column of the second table, and the matched row's D_Alias2 column is returned, or its D_alias
 * column for "Ccode". Success clears the shared gcErrormessage field; failure fills it, closes
 * gcConn if it is open, writes an error log entry and returns null.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;

namespace Ivrresponder
{
    public partial class Ivr
    {
        /// <summary>
        /// Returns "" when nothing is found or the column holds an empty value, and null only when
        /// an exception was caught, so callers can tell a missing alias from a failed lookup by
        /// comparing with null. A null tcScripcode or toDbfalias, or a missing D_alias, D_field or
        /// D_Alias2 column, throws inside the try and ends in the null return.
        /// </summary>
        public string getdescription(string tcScripcode, DataTable toDbfalias, DataTable toChgDbfalias)
        {
            try
            {
                string retstring;
                DataTable tableslist;
                // Stays 0 for every code in the first set, so those codes always read the first
                // row of the copy; only the default branch moves it to the row found by the
                // D_field lookup.
                int chgrowindex = 0;
                long rowcount = 0;
                DataRow[] foundRows;

                retstring = "";
                // tableslist is a copy of the caller's toDbfalias, so the Clear() in the default
                // branch leaves the caller's table as it is.
                tableslist = toDbfalias.Copy();
                // Counted on the copy, which has the same rows as toDbfalias; the default branch
                // recounts it against toChgDbfalias before using it.
                rowcount = tableslist.Rows.Count;
                // The switch uses the trimmed code, so " Symbol " takes the same branch as
                // "Symbol"; matching is case-sensitive, so "symbol" falls into the default branch.
                switch (tcScripcode.Trim())
                {
                    // These six codes share one rule: the first row's D_alias is returned unless
                    // it is empty or only whitespace, in which case "" is returned.
                    case "Symbol":
                    case "Nation":
                    case "Precious":
                    case "force":
                    case "Station":
                    case "Cardno":
                        // With no rows in toDbfalias, indexing Rows[0] would throw, so this guard
                        // returns "" before any row is read.
                        if (rowcount != 0)
                        {
                            // DBNull.ToString() gives "", so a null D_alias and a whitespace-only
                            // D_alias, such as "   ", both give "" here.
                            if (string.IsNullOrEmpty(tableslist.Rows[0]["D_alias"].ToString().Trim()))
                            {
                                retstring = "";
                            }
                            else
                            {
                                // chgrowindex is 0 here, so this reads the same row that was
                                // tested; the value comes back untrimmed, so " Taipei " would be
                                // returned with its spaces.
                                retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_alias"]);
                            }
                        }
                        else
                        {
                            retstring = "";
                        }
                        break;
                    // Unlike the neighbouring branches, this test does not trim, so a D_alias of "
                    // " passes and is returned as "  ", while the same value under "Symbol" would
                    // give "".
                    case "Sex":
                        if (rowcount != 0)
                        {
                            // Only null or truly empty values count as missing for "Sex".
                            if (string.IsNullOrEmpty(tableslist.Rows[0]["D_alias"].ToString()))
                            {
                                retstring = "";
                            }
                            else
                            {
                                retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_alias"]);
                            }
                        }
                        else
                        {
                            retstring = "";
                        }
                        break;
                    // Follows the same trimmed-empty rule as the first group, reading row 0 of the
                    // copy.
                    case "Strname":
                        if (rowcount != 0)
                        {
                            if (string.IsNullOrEmpty(tableslist.Rows[0]["D_alias"].ToString().Trim()))
                            {
                                retstring = "";
                            }
                            else
                            {
                                retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_alias"]);
                            }
                        }
                        else
                        {
                            retstring = "";
                        }
                        break;
                    // Returns the argument as passed, not trimmed: " Scripcode " reaches this
                    // branch through the trimmed switch but is returned with its spaces.
                    case "Scripcode":
                        retstring = tcScripcode;
                        break;
                    default:
                        // This empties the copy of toDbfalias, not the caller's table.
                        tableslist.Clear();
                        // From here tableslist refers to the caller's toChgDbfalias itself, not a
                        // copy; the steps below only read from it.
                        tableslist = toChgDbfalias;
                        // Recounted so the rowcount tests below check toChgDbfalias rather than
                        // the emptied copy.
                        rowcount = tableslist.Rows.Count;
                        chgrowindex = 0;
                        // Single quotes are doubled so the code can sit inside the quoted filter
                        // literal: a code O'Hare becomes the filter D_field = 'O''Hare'. The
                        // filter uses tcScripcode as passed, without the trimming applied to the
                        // switch.
                        foundRows = tableslist.Select("D_field = " + "'" + tcScripcode.Replace("'", "''") + "'");
                        // With no matching D_field row, none of the inner cases run and retstring
                        // keeps the "" set at the start.
                        if (foundRows.Length > 0)
                        {
                            // Turns the first matching row into its position in Rows: with rows
                            // whose D_field values are Cboard, Ccode and Carea, the code "Carea"
                            // gives index 2. Only the first match is used when several rows share
                            // a D_field value.
                            chgrowindex = tableslist.Rows.IndexOf(foundRows[0]);
                            // Every inner case reads the row at chgrowindex; they differ only in
                            // the column read and in whether whitespace counts as empty.
                            switch (tcScripcode.Trim())
                            {
                                // These codes return the matched row's D_Alias2, or "" when it is
                                // null, empty or whitespace.
                                case "Cboard":
                                case "Cmemo":
                                    if (rowcount == 0)
                                    {
                                        retstring = "";
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(tableslist.Rows[chgrowindex]["D_Alias2"].ToString().Trim()))
                                        {
                                            retstring = "";
                                        }
                                        else
                                        {
                                            retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_Alias2"]);
                                        }
                                    }
                                    break;
                                // "Carea" tests D_Alias2 without trimming, so a value of "  " is
                                // returned as is instead of becoming "".
                                case "Carea":
                                    if (rowcount == 0)
                                    {
                                        retstring = "";
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(tableslist.Rows[chgrowindex]["D_Alias2"].ToString()))
                                        {
                                            retstring = "";
                                        }
                                        else
                                        {
                                            retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_Alias2"]);
                                        }
                                    }
                                    break;
                                // Same D_Alias2 rule as the Cboard group: null, empty or
                                // whitespace gives "".
                                case "Cbookright":
                                    if (rowcount == 0)
                                    {
                                        retstring = "";
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(tableslist.Rows[chgrowindex]["D_Alias2"].ToString().Trim()))
                                        {
                                            retstring = "";
                                        }
                                        else
                                        {
                                            retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_Alias2"]);
                                        }
                                    }
                                    break;
                                // "Ccode" is the only code in this branch that reads D_alias
                                // instead of D_Alias2, still from the row found by D_field in
                                // toChgDbfalias.
                                case "Ccode":
                                    if (rowcount == 0)
                                    {
                                        retstring = "";
                                    }
                                    else
                                    {
                                        // A whitespace-only D_alias gives "" here, as in the
                                        // trimmed cases above.
                                        if (string.IsNullOrEmpty(tableslist.Rows[chgrowindex]["D_alias"].ToString().Trim()))
                                        {
                                            retstring = "";
                                        }
                                        else
                                        {
                                            retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_alias"]);
                                        }
                                    }
                                    break;
                                // These eight codes return the matched row's D_Alias2, with
                                // whitespace-only values treated as empty.
                                case "Cauditor":
                                case "Ctallager":
                                case "Cbookkeeper":
                                case "Cchecker":
                                case "Creviewer":
                                case "Cinfoentry":
                                case "Cedior":
                                case "Cphoto":
                                    if (rowcount == 0)
                                    {
                                        retstring = "";
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(tableslist.Rows[chgrowindex]["D_Alias2"].ToString().Trim()))
                                        {
                                            retstring = "";
                                        }
                                        else
                                        {
                                            retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_Alias2"]);
                                        }
                                    }
                                    break;
                                // Same trimmed D_Alias2 rule as the group above.
                                case "Creviewright":
                                    if (rowcount == 0)
                                    {
                                        retstring = "";
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(tableslist.Rows[chgrowindex]["D_Alias2"].ToString().Trim()))
                                        {
                                            retstring = "";
                                        }
                                        else
                                        {
                                            retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_Alias2"]);
                                        }
                                    }
                                    break;
                                case "Cholidayname":
                                    if (rowcount == 0)
                                    {
                                        retstring = "";
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(tableslist.Rows[chgrowindex]["D_Alias2"].ToString().Trim()))
                                        {
                                            retstring = "";
                                        }
                                        else
                                        {
                                            retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_Alias2"]);
                                        }
                                    }
                                    break;
                                // Same trimmed D_Alias2 rule.
                                case "Clakecode":
                                    if (rowcount == 0)
                                    {
                                        retstring = "";
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(tableslist.Rows[chgrowindex]["D_Alias2"].ToString().Trim()))
                                        {
                                            retstring = "";
                                        }
                                        else
                                        {
                                            retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_Alias2"]);
                                        }
                                    }
                                    break;
                                // These six codes return the matched row's D_Alias2, with
                                // whitespace-only values treated as empty.
                                case "Clevelcode":
                                case "Ctitlecode":
                                case "Cworkingtype":
                                case "Cuserid":
                                case "Cabookcode":
                                case "Cnetairway":
                                    if (rowcount == 0)
                                    {
                                        retstring = "";
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(tableslist.Rows[chgrowindex]["D_Alias2"].ToString().Trim()))
                                        {
                                            retstring = "";
                                        }
                                        else
                                        {
                                            retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_Alias2"]);
                                        }
                                    }
                                    break;
                                // Same trimmed D_Alias2 rule.
                                case "Chalfyearname":
                                    if (rowcount == 0)
                                    {
                                        retstring = "";
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(tableslist.Rows[chgrowindex]["D_Alias2"].ToString().Trim()))
                                        {
                                            retstring = "";
                                        }
                                        else
                                        {
                                            retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_Alias2"]);
                                        }
                                    }
                                    break;
                                // Same trimmed D_Alias2 rule.
                                case "Cchairname":
                                    if (rowcount == 0)
                                    {
                                        retstring = "";
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(tableslist.Rows[chgrowindex]["D_Alias2"].ToString().Trim()))
                                        {
                                            retstring = "";
                                        }
                                        else
                                        {
                                            retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_Alias2"]);
                                        }
                                    }
                                    break;
                                // These seven codes return the matched row's D_Alias2 as text,
                                // with whitespace-only values treated as empty.
                                case "Cprizetype":
                                case "Cpaytype":
                                case "Cfolk":
                                case "Cangent":
                                case "Cprisetype":
                                case "Cjobtype":
                                case "Cresolvedate":
                                    if (rowcount == 0)
                                    {
                                        retstring = "";
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(tableslist.Rows[chgrowindex]["D_Alias2"].ToString().Trim()))
                                        {
                                            retstring = "";
                                        }
                                        else
                                        {
                                            retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_Alias2"]);
                                        }
                                    }
                                    break;
                                // Same trimmed D_Alias2 rule.
                                case "Cregitem":
                                    if (rowcount == 0)
                                    {
                                        retstring = "";
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(tableslist.Rows[chgrowindex]["D_Alias2"].ToString().Trim()))
                                        {
                                            retstring = "";
                                        }
                                        else
                                        {
                                            retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_Alias2"]);
                                        }
                                    }
                                    break;
                                // Same trimmed D_Alias2 rule.
                                case "Cbackward":
                                    if (rowcount == 0)
                                    {
                                        retstring = "";
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(tableslist.Rows[chgrowindex]["D_Alias2"].ToString().Trim()))
                                        {
                                            retstring = "";
                                        }
                                        else
                                        {
                                            retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_Alias2"]);
                                        }
                                    }
                                    break;
                                // These five codes return the matched row's D_Alias2, with
                                // whitespace-only values treated as empty.
                                case "Cwildlife":
                                case "Cvolcanotype":
                                case "Csnowtype":
                                case "Crainstorm":
                                case "Cholidayorder":
                                    if (rowcount == 0)
                                    {
                                        retstring = "";
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(tableslist.Rows[chgrowindex]["D_Alias2"].ToString().Trim()))
                                        {
                                            retstring = "";
                                        }
                                        else
                                        {
                                            retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_Alias2"]);
                                        }
                                    }
                                    break;
                                // Same trimmed D_Alias2 rule.
                                case "Cquarter":
                                    if (rowcount == 0)
                                    {
                                        retstring = "";
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(tableslist.Rows[chgrowindex]["D_Alias2"].ToString().Trim()))
                                        {
                                            retstring = "";
                                        }
                                        else
                                        {
                                            retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_Alias2"]);
                                        }
                                    }
                                    break;
                                // Same trimmed D_Alias2 rule.
                                case "Cfullyear":
                                    if (rowcount == 0)
                                    {
                                        retstring = "";
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(tableslist.Rows[chgrowindex]["D_Alias2"].ToString().Trim()))
                                        {
                                            retstring = "";
                                        }
                                        else
                                        {
                                            retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_Alias2"]);
                                        }
                                    }
                                    break;
                                // Same trimmed D_Alias2 rule.
                                case "Cweather":
                                    if (rowcount == 0)
                                    {
                                        retstring = "";
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(tableslist.Rows[chgrowindex]["D_Alias2"].ToString().Trim()))
                                        {
                                            retstring = "";
                                        }
                                        else
                                        {
                                            retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_Alias2"]);
                                        }
                                    }
                                    break;


                                // A code found in D_field but not named above gets the same
                                // trimmed D_Alias2 rule, so a new code added to toChgDbfalias
                                // resolves without a new case.
                                default:
                                    if (rowcount == 0)
                                    {
                                        retstring = "";
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(tableslist.Rows[chgrowindex]["D_Alias2"].ToString().Trim()))
                                        {
                                            retstring = "";
                                        }
                                        else
                                        {
                                            // Convert.ToString turns a non-string D_Alias2 value
                                            // into its text form, so a number or date stored there
                                            // still comes back as a string.
                                            retstring = Convert.ToString(tableslist.Rows[chgrowindex]["D_Alias2"]);
                                        }
                                       
                                    }
                                   break;

                            }


                        }

                        break;
                }

                // Reached on every path that did not throw, so a message left by an earlier failed
                // call is cleared once a lookup succeeds, even when the result is "".
                gcErrormessage = "";

                // Holds "" for an unmatched code, an empty table or an empty alias, and the column
                // text otherwise.
                return retstring;
            }
            catch (System.Exception ex)
            {
                Int32 LineNum;
                // Stays 0 when the stack trace holds no line number, so the message always shows a
                // number.
                LineNum = 0;
                // This first test ignores case, so a trace with only "Line" passes it, but the
                // extraction below is case-sensitive and would then leave LineNum at 0.
                if (Regex.IsMatch(ex.StackTrace, "line", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
                {
                    // A match at position 0 is skipped, so a trace beginning with "line" keeps
                    // LineNum at 0.
                    if (Regex.Match(ex.StackTrace, "line", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant).Index > 0)
                    {
                        // This takes the digits after the first "line " in the trace, and leaves
                        // 0 where none follow.
                        int.TryParse(Regex.Match(ex.StackTrace, @"line (\d+)").Groups[1].Value, out LineNum);
                    }
                }

                // Builds a two-line message: the exception text on the first line, then the method
                // name, which is "getdescription" here, and the line number on the second. The
                // same text goes to the log and stays in gcErrormessage for the caller.
                gcErrormessage = "錯誤原因" + "：" + ex.Message + Environment.NewLine + "錯誤發生檔案及方法：" + System.Reflection.MethodBase.GetCurrentMethod().Name + "發生行數：" + LineNum;

                // Closes the shared gcConn only when it is open, so a connection that is already
                // closed is left untouched.
                if (gcConn.State == ConnectionState.Open)
                {
                    gcConn.Close();
                }
                // Logs under the fixed name "getdescription" with the raw stack trace, the built
                // message and gcFirmnumber; the empty last argument is passed as given.
                WriteToErrorLog("getdescription", ex.StackTrace, gcErrormessage, gcFirmnumber, "");

                // Null marks the failure; callers that treat the result as a string must check for
                // null before using it.
                return null;
            }
        }

    }

}
