using System;
using Oracle.DataAccess.Client;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Ivrresponder
{
    public partial class Ivr
    {
        /// <summary>
        /// Integer flags act as booleans where any nonzero value counts as set, except in the two
        /// tnEntireexchange == 1 checks inside the switch, which need exactly 1. tnAngleselection
        /// is used mostly through its absolute value. A few checks compare the signed value, so a
        /// negative selection can behave differently from its positive form. The result is a sorted
        /// copy of the filled table, or null on any failure.
        /// </summary>
        public DataTable GlobalNetOutstandingPosition(int tnEntireexchange, string tcExchangecode, int tnEntirebooktype, string tcBooktypecode, int tnStartsettlement, int tnEndSettlement, DateTime tdStartdate, DateTime tdEnddate, int tnIgnorefirmnumber, int tnAngleselection, int tnDatasessionid, string tcBackend, string tcDbfalias, string tcClientcode, string tcSubstring, int tnIgnoreexchange, string tcHavingfilter, string tcTransactiontype, bool tlIgnorebroughtforward)
        {
            // loOsposition receives the main query's rows and is changed in place row by row
            // before a sorted copy of it is returned.
            DataTable loOsposition;
            DataTable loCompanyexchbt;
            // lcTablename is the main table and lcCountertablename is the counter table; every
            // filter fragment below is qualified with one of them.
            string lcTablename;
            string lcCountertablename;
            string lcFirstalias;
            string lcSecondalias;
            // Each filter fragment is either empty or a complete clause starting with " AND ", so
            // fragments can be appended to a WHERE clause in any combination.
            string lcExchangefilter;
            string lcCounterexchangefilter;
            string lcBooktypefilter;
            string lcCounterbooktypefilter;
            string lcBrpurchsetlfilter;
            string lcBrsalesetlfilter;
            string lcFirmfilter;
            string lcCounterfirmfilter;
            string lcDatefilter;
            string lcCounterdatefilter;
            string lcClntfilter;
            string lcBrcodefilter;
            string lcBrcodecounterfilter;
            DataTable loCotable;
            string lcTableprefix;
            // The eight code fragments are set once before the switch and never reassigned, so
            // whatever they add to the query text is the same for every angle.
            string lcCodeone;
            string lcCodetwo;
            string lcCodethree;
            string lcCodefour;
            string lcCodefive;
            string lcCodesix;
            string lcCodeseven;
            string lcCodeeight;
            string lcSql;
            // Holds the most recent exchange-converted value before it is written back to the row.
            double lnExchratio;
            DataTable loExch;
            DataRow loExchrow;
            // The join, type, select, group and extra fragments are set per switch case and
            // spliced into that case's query text.
            string lcJoinfilter;
            string lcTypeone;
            string lcTypetwo;
            string lcTypethree;
            string lcTypefour;
            string lcTypefive;
            string lcSelectextra;
            string lcGroupextra;
            string lcExtrafields;
            string lcExtrafilter;
            // These two ledger-master tables are passed together to getdescription for every row
            // that needs a description.
            DataTable loFirstmaster;
            DataTable loSecondmaster;
            string lcDescription;
            DataRow loRaterow;
            int lnN;
            DataRow loOsrow;
            DataRow loCompanyrow;
            int lnIndex;
            // lnKeyflag is the fourth part of the closing-rate lookup key for the four-part-key
            // angles.
            int lnKeyflag;
            int lnAngle;
            // loTrace decides whether the connection is closed at the end, and lnline holds the
            // line number parsed from an exception's stack trace in the catch block.
            StackTrace loTrace;
            int lnline;
            string lcExchangecode;
            string lcBooktypecode;
            string lcClientcode;
            string lcFirmnumber;
            string lcBranchcode;

            // Any exception thrown below, including exceptions from Substring on short strings,
            // bad column names or key mismatches in Rows.Find, ends in the catch block, which logs
            // it and returns null.
            try
            {
                // The method never opens the connection itself, so the caller must open gcConn
                // first; on this path nothing is closed and null is returned.
                if (gcConn.State != ConnectionState.Open)
                {
                    gcErrormessage = "ERROR CONNECTING TO DATABASE - Ivr.GlobalNetOutstandingPosition";
                    return null;
                }

                loOsposition = new DataTable();
                loCompanyexchbt = new DataTable();

                // Doubling each apostrophe lets the value sit inside a single-quoted SQL literal,
                // so a client code such as O'K becomes O''K. A null argument becomes an empty
                // string before the replacement.
                lcExchangecode = (tcExchangecode ?? "").Replace("'", "''");
                lcBooktypecode = (tcBooktypecode ?? "").Replace("'", "''");
                lcClientcode = (tcClientcode ?? "").Replace("'", "''");
                // Firm number and branch code come from shared fields rather than parameters, so
                // they must be set before the call.
                lcFirmnumber = (gcFirmnumber ?? "").Replace("'", "''");
                lcBranchcode = (gcBranchcode ?? "").Replace("'", "''");

                // Dropping the sign maps, for example, -239 and 239 to the same angle for the
                // switch and most later checks.
                lnAngle = Math.Abs(tnAngleselection);

                //FILTERS BEGIN
                if (lnAngle != 10 && lnAngle != 20 && lnAngle != 39 && lnAngle != 46 && lnAngle != 32 && lnAngle != 42 && lnAngle != 100 && lnAngle != 200 && lnAngle != 239 && lnAngle != 246 && lnAngle != 232 && lnAngle != 242 && lnAngle != 47)
                {
                    // Angles outside the listed set take MST_EXCHBILLALLOC as the main table, and
                    // the listed angles take MST_CLIENT; the counter table is MST_CLIENT1 in both
                    // cases.
                    lcTablename = "MST_EXCHBILLALLOC";
                    lcCountertablename = "MST_CLIENT1";
                }
                else
                {
                    lcTablename = "MST_CLIENT";
                    lcCountertablename = "MST_CLIENT1";
                }

                // Both aliases stay as set here for the whole method and are spliced into the
                // query text unchanged.
                lcFirstalias = "";
                lcSecondalias = "";

                // Any nonzero tnEntireexchange removes the exchange restriction from the
                // main-table side, so every exchange is read.
                if (tnEntireexchange != 0)
                {
                    lcExchangefilter = "";
                }
                else
                {
                    // For exchange code X1 on main table MST_CLIENT, this yields " AND
                    // MST_CLIENT.EXCHCODE='X1'".
                    lcExchangefilter = " AND " + lcTablename + ".EXCHCODE='" + lcExchangecode + "'";
                }

                // The counter-table exchange filter follows the same flag, so both sides of the
                // query are always restricted alike.
                if (tnEntireexchange != 0)
                {
                    lcCounterexchangefilter = "";
                }
                else
                {
                    lcCounterexchangefilter = " AND " + lcCountertablename + ".EXCHCODE='" + lcExchangecode + "'";
                }

                // Book type is filtered only when a single exchange is selected and the
                // whole-book-type flag is off, so selecting the entire exchange also drops the
                // book-type filter on both tables.
                if (tnEntireexchange != 0 || tnEntirebooktype != 0)
                {
                    lcBooktypefilter = "";
                    lcCounterbooktypefilter = "";
                }
                else
                {
                    lcBooktypefilter = " AND " + lcTablename + ".BOOKTYPE='" + lcBooktypecode + "'";
                    lcCounterbooktypefilter = " AND " + lcCountertablename + ".BOOKTYPE='" + lcBooktypecode + "'";
                }

                // Settlement filters apply only to a single exchange with both bounds nonzero; a
                // zero for either bound leaves both settlement fragments empty.
                lcBrpurchsetlfilter = "";
                lcBrsalesetlfilter = "";
                if (tnEntireexchange == 0 && tnStartsettlement != 0 && tnEndSettlement != 0)
                {
                    if (tnStartsettlement == tnEndSettlement)
                    {
                        // Equal bounds give an equality test against the number written as a
                        // quoted literal, for example BRSETTNO ='105' for settlement 105.
                        lcBrpurchsetlfilter = " AND " + lcTablename + ".BRSETTNO ='" + tnStartsettlement + "'";
                    }
                    else
                    {
                        // Unequal bounds give a BETWEEN clause on the main table's BRSETTNO, built
                        // from the start and end numbers.
                        lcBrpurchsetlfilter = " AND " + lcTablename + ".BRSETTNO BETWEEN " + tnStartsettlement + " AND " + lcTablename + "" + tnEndSettlement + " ";
                    }

                    // The counter table gets its own settlement fragment on the same bounds,
                    // appended later as the sales-side filter.
                    if (tnStartsettlement == tnEndSettlement)
                    {
                        lcBrsalesetlfilter = " AND " + lcCountertablename + ".BRSETTNO ='" + tnStartsettlement + "'";
                    }
                    else
                    {
                        lcBrsalesetlfilter = " AND " + lcCountertablename + ".BRSETTNO BETWEEN " + tnStartsettlement + " AND " + lcCountertablename + "" + tnEndSettlement + " ";
                    }
                }

                // A nonzero tnIgnorefirmnumber drops the firm restriction on both tables; it also
                // changes which closing-rate set is loaded further down.
                if (tnIgnorefirmnumber != 0)
                {
                    lcFirmfilter = "";
                    lcCounterfirmfilter = "";
                }
                else
                {
                    lcFirmfilter = " AND " + lcTablename + ".FIRMNO='" + lcFirmnumber + "'";
                    lcCounterfirmfilter = " AND " + lcCountertablename + ".FIRMNO='" + lcFirmnumber + "'";
                }

                // Both date fragments are always filled below, so unlike the other filters the
                // date restriction cannot be switched off.
                lcDatefilter = "";
                lcCounterdatefilter = "";

                // Angles 20, 42, 200 and 242 filter on MST_EXCHBILLALLOC.AUCDATE, and the other
                // angles filter on the main table's SAUDATE. Dates are formatted as a two-digit
                // day, the current culture's abbreviated month name and a four-digit year.
                if (lnAngle != 20 && lnAngle != 42 && lnAngle != 200 && lnAngle != 242)
                {
                    if (tdStartdate == tdEnddate)
                    {
                        // With start equal to end, the main table is limited to that single
                        // SAUDATE.
                        lcDatefilter = " AND " + lcTablename + ".SAUDATE='" + tdStartdate.ToString("dd/MMM/yyyy") + "'";
                    }
                    else
                    {
                        lcDatefilter = " AND " + lcTablename + ".SAUDATE BETWEEN '" + tdStartdate.ToString("dd/MMM/yyyy") + "'";
                        lcDatefilter = lcDatefilter + " AND '" + tdEnddate.ToString("dd/MMM/yyyy") + "'";
                    }
                }
                else
                {
                    if (tdStartdate == tdEnddate)
                    {
                        // With start equal to end, this is an on-or-before test, so these angles
                        // read every AUCDATE up to that day, not just the one day.
                        lcDatefilter = " AND MST_EXCHBILLALLOC.AUCDATE<='" + tdStartdate.ToString("dd/MMM/yyyy") + "'";
                    }
                    else
                    {
                        // Different start and end dates give an inclusive BETWEEN on AUCDATE.
                        lcDatefilter = " AND MST_EXCHBILLALLOC.AUCDATE BETWEEN '" + tdStartdate.ToString("dd/MMM/yyyy") + "'";
                        lcDatefilter = lcDatefilter + " AND '" + tdEnddate.ToString("dd/MMM/yyyy") + "'";
                    }
                }

                // The counter-table date filter always uses SAUDATE on MST_CLIENT1, whatever the
                // angle.
                if (tdStartdate == tdEnddate)
                {
                    lcCounterdatefilter = " AND " + lcCountertablename + ".SAUDATE='" + tdStartdate.ToString("dd/MMM/yyyy") + "'";
                }
                else
                {
                    lcCounterdatefilter = " AND " + lcCountertablename + ".SAUDATE BETWEEN '" + tdStartdate.ToString("dd/MMM/yyyy") + "'";
                    lcCounterdatefilter = lcCounterdatefilter + " AND '" + tdEnddate.ToString("dd/MMM/yyyy") + "'";
                }

                // lcClntfilter is never filled later, so the text it adds to the angle-10 and
                // angle-100 queries stays empty.
                lcClntfilter = "";
                lcBrcodefilter = "";
                lcBrcodecounterfilter = "";
                // A branch id starting with "Y" restricts both tables to gcBranchcode, except for
                // the exact id "YBPM". gcBranchid must hold at least one character, or Substring
                // throws.
                if (gcBranchid.Substring(0, 1) == "Y")
                {
                    if (gcBranchid != "YBPM")
                    {
                        lcBrcodefilter = " AND " + lcTablename + ".BRANCHCODE='" + lcBranchcode + "'";
                        lcBrcodecounterfilter = " AND " + lcCountertablename + ".BRANCHCODE='" + lcBranchcode + "'";
                    }
                }

                //FILTERS COMPLETE 

                lcTableprefix = lcTablename + "";
                lcCodeone = "";
                lcCodetwo = "";
                lcCodethree = "";
                lcCodefour = "";
                lcCodefive = "";
                lcCodesix = "";
                lcCodeseven = "";
                lcCodeeight = "";
                // lnExchratio starts at zero and is only written in the exchange-conversion step
                // of the row loop.
                lnExchratio = 0d;

                //EXCHANGE MASTER
                loExch = new DataTable();
                // The exchange-master query closes its firm-number literal with the trailing
                // apostrophe; its rows go into loExch.
                lcSql = " ";
                lcSql = lcSql + "";
                lcSql = lcSql + "";
                lcSql = lcSql + "";
                lcSql = lcSql + "" + lcFirmnumber + "'";
                // moDataadapter is a shared field and is replaced before every query in this
                // method, so it always refers to the latest query.
                moDataadapter = new OracleDataAdapter(lcSql, gcConn);
                moDataadapter.Fill(loExch);
                // A single-column primary key lets Rows.Find look up tcExchangecode as passed,
                // unescaped. loExchrow is null when no row matches, and every later use checks for
                // that.
                loExch.PrimaryKey = new DataColumn[] { loExch.Columns[""] };
                loExchrow = loExch.Rows.Find(new object[] { tcExchangecode });

                // The helper reports status through gcErrormessage. Anything not starting with
                // "OK" returns null at once and leaves gcConn open, while a message shorter than
                // two characters makes Substring throw into the catch block.
                loCompanyexchbt = CompanyforExchange_Booktype("", "", 0, "", 3, tnDatasessionid, "", 2);
                if (gcErrormessage.Substring(0, 2) != "OK")
                {
                    return null;
                }
                // This key lets the angle-1 branch of the row loop find a company row from one
                // value of each position row.
                loCompanyexchbt.PrimaryKey = new DataColumn[] { loCompanyexchbt.Columns[""] };

                // The fragments are reset before the switch; only the angle cases 10 and 100
                // onward fill them.
                lcJoinfilter = null;
                lcTypeone = null;
                lcTypetwo = null;
                lcTypethree = null;
                lcTypefour = null;
                lcTypefive = null;
                lcSelectextra = null;
                lcGroupextra = null;
                lcExtrafields = string.Empty;
                lcExtrafilter = string.Empty;
                lcSql = "";

                // Only angles 1, 15, 16 and the two listed groups build query text. For any other
                // angle, and for a listed angle whose tcBackend check fails, lcSql keeps what it
                // held before the switch and that text is still sent to the adapter.
                switch (lnAngle)
                {
                    // The angle-1 text has two parts. The first uses the main table with its
                    // exchange, book-type, purchase-settlement, firm, branch and date filters,
                    // plus the escaped client code and firm number. The second uses the counter
                    // table with the counter filters, the sales-settlement filter, the counter
                    // date filter and the client code.
                    case 1:
                        if (tcBackend == "")
                        {
                            lcSql = " ";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcTableprefix + "" + lcTableprefix + "";
                            lcSql = lcSql + "" + lcCodetwo + "" + lcFirstalias + "";
                            lcSql = lcSql + "" + lcCodetwo + "" + lcFirstalias + "";
                            lcSql = lcSql + "" + lcTableprefix + "" + lcTableprefix + "";
                            lcSql = lcSql + "" + lcFirstalias + "" + lcCodeone + "";
                            lcSql = lcSql + "" + lcCodeone + "" + lcFirstalias + "";
                            lcSql = lcSql + "" + lcTableprefix + "" + lcTableprefix + "";
                            lcSql = lcSql + "" + lcFirstalias + "" + lcTableprefix + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcSecondalias + "" + lcCodethree + "" + lcExchangefilter + " ";
                            lcSql = lcSql + lcBooktypefilter + lcBrpurchsetlfilter + lcFirmfilter + lcBrcodefilter + lcDatefilter + " ";
                            lcSql = lcSql + "" + lcClientcode + "" + lcFirmnumber + "";
                            lcSql = lcSql + "" + lcCodesix + "";
                            lcSql = lcSql + "" + lcCodeseven + "" + lcCodeeight + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcCodefour + "" + lcCodefive + "'" + lcCounterexchangefilter + " ";
                            lcSql = lcSql + lcCounterbooktypefilter + lcBrsalesetlfilter + lcCounterfirmfilter + lcBrcodecounterfilter + " ";
                            lcSql = lcSql + lcCounterdatefilter + "" + lcClientcode + "" + lcCodesix + "";
                            lcSql = lcSql + "" + lcCodeseven + "" + lcCodeeight + "";
                        }
                        break;

                    // Angles 15 and 16 share one text. The firm number appears twice on the main
                    // side and once on the counter side, and each use closes its quoted literal
                    // with an apostrophe.
                    case 15:
                    case 16:
                        if (tcBackend == "")
                        {
                            lcSql = " ";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcCodeone + "" + lcFirstalias + "";
                            lcSql = lcSql + "" + lcCodeone + "" + lcFirstalias + "";
                            lcSql = lcSql + "" + lcTableprefix + "" + lcTableprefix + "";
                            lcSql = lcSql + "" + lcCodetwo + "" + lcFirstalias + "";
                            lcSql = lcSql + "" + lcCodetwo + "" + lcFirstalias + "";
                            lcSql = lcSql + "" + lcTableprefix + "" + lcTableprefix + "";
                            lcSql = lcSql + "" + lcFirstalias + "" + lcCodeone + "";
                            lcSql = lcSql + "" + lcCodeone + "" + lcFirstalias + "";
                            lcSql = lcSql + "" + lcTableprefix + "" + lcTableprefix + "";
                            lcSql = lcSql + "" + lcFirstalias + "" + lcTableprefix + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcSecondalias + "";
                            lcSql = lcSql + "" + lcCodethree + "'" + lcExchangefilter;
                            lcSql = lcSql + lcBooktypefilter + lcBrpurchsetlfilter + lcFirmfilter + lcBrcodefilter;
                            lcSql = lcSql + lcDatefilter + "" + lcClientcode + "" + lcFirmnumber + "'";
                            lcSql = lcSql + "" + lcFirmnumber + "'";
                            lcSql = lcSql + "" + lcCodesix + "";
                            lcSql = lcSql + "" + lcCodeseven + "" + lcCodeeight + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcCodefour + "";
                            lcSql = lcSql + "" + lcCodefive + "'" + lcCounterexchangefilter;
                            lcSql = lcSql + lcCounterbooktypefilter + lcBrsalesetlfilter + lcCounterfirmfilter + lcBrcodecounterfilter;
                            lcSql = lcSql + lcCounterdatefilter + "" + lcClientcode + "" + lcFirmnumber + "'";
                            lcSql = lcSql + "" + lcCodesix + "";
                            lcSql = lcSql + "" + lcCodeseven + "" + lcCodeeight + "";
                            lcSql = lcSql + "";
                        }
                        break;

                    // These angles read MST_CLIENT as the main table, set by the table choice
                    // above. Angles 20 and 42 also take the AUCDATE date filter.
                    case 10:
                    case 20:
                    case 32:
                    case 39:
                    case 42:
                    case 46:
                    case 47:
                        lcJoinfilter = "" + lcFirstalias + "" + lcFirstalias + "";
                        lcTypeone = "";
                        lcTypetwo = "";
                        lcTypethree = "";
                        lcTypefour = "";
                        lcTypefive = "";
                        lcSelectextra = "";
                        lcGroupextra = "";
                        lcExtrafields = string.Empty;
                        lcExtrafilter = string.Empty;
                        // Extra fields and an extra filter are added for angle 47, for a signed
                        // selection of exactly 39, 46 or 20, or when the exchange row's first
                        // character matches. A selection of -39 therefore depends only on the
                        // exchange row, and an empty value in that exchange column makes Substring
                        // throw.
                        if (lnAngle == 47 || tnAngleselection == 39 || tnAngleselection == 46 || tnAngleselection == 20 || (loExchrow != null && (loExchrow[""].ToString().Substring(0, 1) == "" || loExchrow[""].ToString().Substring(0, 1) == "")))
                        {
                            lcExtrafields = "";
                            lcExtrafields = lcExtrafields + "";
                            lcExtrafields = lcExtrafields + "";
                            lcExtrafields = lcExtrafields + "";
                            lcExtrafilter = "";
                            lcExtrafilter = lcExtrafilter + "";
                            lcExtrafilter = lcExtrafilter + "";
                            lcExtrafilter = lcExtrafilter + "";
                        }
                        // This test needs exactly 1, unlike the earlier nonzero tests, so a
                        // tnEntireexchange of 2 drops the exchange filters without setting these
                        // select and group extras.
                        if (tnEntireexchange == 1)
                        {
                            lcSelectextra = "";
                            lcGroupextra = "";
                        }
                        // The main side combines the join filter, the client filter and all
                        // main-table filters, then appends the extra filter and tcHavingfilter.
                        // tcHavingfilter is inserted exactly as passed, so the caller must supply
                        // valid SQL text for that position. The counter side repeats the extra
                        // fields and filter with the counter-table fragments.
                        if (tcBackend == "")
                        {
                            lcSql = " ";
                            lcSql = lcSql + "" + lcSelectextra + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcCodeone + "" + lcTypeone + "";
                            lcSql = lcSql + "" + lcTypethree + "" + lcTypetwo + "";
                            lcSql = lcSql + "" + lcTypefour + "" + lcTypetwo + "";
                            lcSql = lcSql + "" + lcTypefive + "" + lcTypeone + "";
                            lcSql = lcSql + "" + lcTypefour + "";
                            lcSql = lcSql + "" + lcCodeone + "" + lcTypeone + "";
                            lcSql = lcSql + "" + lcTypethree + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcTypetwo + "" + lcTypefour + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "" + lcTypetwo + "" + lcTypefive + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "" + lcTypeone + "";
                            lcSql = lcSql + "" + lcTypefour + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcCodetwo + "" + lcTypetwo + "";
                            lcSql = lcSql + "" + lcTypethree + "" + lcTypeone + "";
                            lcSql = lcSql + "" + lcTypefour + "" + lcTypeone + "";
                            lcSql = lcSql + "" + lcTypefive + "" + lcTypetwo + "";
                            lcSql = lcSql + "" + lcTypefour + "";
                            lcSql = lcSql + "" + lcCodetwo + "" + lcTypetwo + "";
                            lcSql = lcSql + "" + lcTypethree + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcTypeone + "";
                            lcSql = lcSql + "" + lcTypefour + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "" + lcTypeone + "";
                            lcSql = lcSql + "" + lcTypefive + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcTypetwo + "";
                            lcSql = lcSql + "" + lcTypefour + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcExtrafields + " ";
                            lcSql = lcSql + "" + lcCodefive + "'" + lcJoinfilter + lcClntfilter;
                            lcSql = lcSql + lcExchangefilter + lcBooktypefilter + lcBrpurchsetlfilter + lcFirmfilter + lcBrcodefilter;
                            lcSql = lcSql + lcDatefilter + "" + lcClientcode + "" + lcFirmnumber + "'";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcExtrafilter + tcHavingfilter;
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcGroupextra + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcExtrafields + " ";
                            lcSql = lcSql + "" + lcCodefour + "" + lcCodefive + "'" + lcCounterexchangefilter;
                            lcSql = lcSql + lcCounterbooktypefilter + lcBrsalesetlfilter + lcCounterfirmfilter + lcBrcodecounterfilter;
                            lcSql = lcSql + lcCounterdatefilter + "" + lcClientcode + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcExtrafilter;
                        }
                        break;

                    // These angles mirror the previous case's query shape. Angles 200 and 242 take
                    // the AUCDATE date filter, and 242 is the only one here that the main-table
                    // choice above sends to MST_EXCHBILLALLOC.
                    case 100:
                    case 200:
                    case 232:
                    case 239:
                    case 242:
                    case 246:
                        lcJoinfilter = "";
                        lcTypeone = "";
                        lcTypetwo = "";
                        lcTypethree = "";
                        lcTypefour = "";
                        lcTypefive = "";
                        lcSelectextra = "";
                        lcGroupextra = "";
                        lcExtrafields = string.Empty;
                        // Only signed 239 or 246 add the extra fields and filter. lcExtrafilter is
                        // not reset in this case, so for the other angles it keeps the
                        // string.Empty set before the switch.
                        if (tnAngleselection == 239 || tnAngleselection == 246)
                        {
                            lcExtrafields = "";
                            lcExtrafields = lcExtrafields + "";
                            lcExtrafields = lcExtrafields + "";
                            lcExtrafields = lcExtrafields + "";
                            lcExtrafilter = "";
                            lcExtrafilter = lcExtrafilter + "";
                            lcExtrafilter = lcExtrafilter + "";
                            lcExtrafilter = lcExtrafilter + "";
                        }
                        // As in the previous case, the select and group extras need
                        // tnEntireexchange to be exactly 1.
                        if (tnEntireexchange == 1)
                        {
                            lcSelectextra = "";
                            lcGroupextra = "";
                        }
                        // The main side appends tcHavingfilter unchanged after the extra filter,
                        // just as in the angle-10 group, so the same caller precondition applies.
                        if (tcBackend == "")
                        {
                            lcSql = " ";
                            lcSql = lcSql + "" + lcSelectextra + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcFirstalias + "";
                            lcSql = lcSql + "" + lcFirstalias + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcFirstalias + "" + lcCodeone + "" + lcTypeone + "";
                            lcSql = lcSql + "" + lcTypethree + "" + lcTypetwo + "";
                            lcSql = lcSql + "" + lcTypefour + "" + lcTypetwo + "";
                            lcSql = lcSql + "" + lcTypefive + "" + lcTypeone + "";
                            lcSql = lcSql + "" + lcTypefour + "";
                            lcSql = lcSql + "" + lcFirstalias + "" + lcCodeone + "" + lcTypeone + "";
                            lcSql = lcSql + "" + lcTypethree + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcTypetwo + "" + lcTypefour + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "" + lcTypetwo + "" + lcTypefive + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "" + lcTypeone + "";
                            lcSql = lcSql + "" + lcTypefour + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcFirstalias + "" + lcCodetwo + "" + lcTypetwo + "";
                            lcSql = lcSql + "" + lcTypethree + "" + lcTypeone + "";
                            lcSql = lcSql + "" + lcTypefour + "" + lcTypeone + "";
                            lcSql = lcSql + "" + lcTypefive + "" + lcTypetwo + "";
                            lcSql = lcSql + "" + lcTypefour + "";
                            lcSql = lcSql + "" + lcFirstalias + "" + lcCodetwo + "" + lcTypetwo + "";
                            lcSql = lcSql + "" + lcTypethree + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcTypeone + "";
                            lcSql = lcSql + "" + lcTypefour + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "" + lcTypeone + "";
                            lcSql = lcSql + "" + lcTypefive + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcTypetwo + "";
                            lcSql = lcSql + "" + lcTypefour + "";
                            lcSql = lcSql + "" + lcTableprefix + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcExtrafields + " ";
                            lcSql = lcSql + "" + lcCodefive + "'" + lcJoinfilter + lcClntfilter;
                            lcSql = lcSql + lcExchangefilter + lcBooktypefilter + lcBrpurchsetlfilter + lcFirmfilter + lcBrcodefilter;
                            lcSql = lcSql + lcDatefilter + "" + lcClientcode + "" + lcFirmnumber + "'";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcExtrafilter + tcHavingfilter;
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcGroupextra + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcExtrafields + " ";
                            lcSql = lcSql + "" + lcCodefour + "" + lcCodefive + "'" + lcCounterexchangefilter;
                            lcSql = lcSql + lcCounterbooktypefilter + lcBrsalesetlfilter + lcCounterfirmfilter + lcBrcodecounterfilter;
                            lcSql = lcSql + lcCounterdatefilter + "" + lcClientcode + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "";
                            lcSql = lcSql + "" + lcExtrafilter;
                        }
                        break;
                }

                // Whatever lcSql holds is run here. The columns that loOsposition gets come
                // entirely from this query, and the row loop and the sort below read them by name.
                moDataadapter = new OracleDataAdapter(lcSql, gcConn);
                moDataadapter.Fill(loOsposition);

                //CLOSING RATES
                if (tnIgnorefirmnumber == 0)
                {
                    // With the firm respected, the angles listed here load rates with the flag
                    // true and a four-column key; all other angles load with the flag false and a
                    // one-column key. This list matches the one used for the four-value Find in
                    // the row loop, so key width and lookup width agree on this path.
                    if (lnAngle == 10 || lnAngle == 20 || lnAngle == 39 || lnAngle == 46 || lnAngle == 32 || lnAngle == 100 || lnAngle == 200 || lnAngle == 239 || lnAngle == 246 || lnAngle == 232 || lnAngle == 42 || lnAngle == 47)
                    {
                        loCotable = Closingmarketrate(tnDatasessionid, true, 2);
                        if (gcErrormessage.Substring(0, 2) != "OK")
                        {
                            return null;
                        }
                        loCotable.PrimaryKey = new DataColumn[] { loCotable.Columns[""], loCotable.Columns[""], loCotable.Columns[""], loCotable.Columns[""] };
                    }
                    else
                    {
                        // Angles outside the list use a single-column key, matching the one-value
                        // Find in the row loop.
                        loCotable = Closingmarketrate(tnDatasessionid, false, 2);
                        if (gcErrormessage.Substring(0, 2) != "OK")
                        {
                            return null;
                        }
                        loCotable.PrimaryKey = new DataColumn[] { loCotable.Columns[""] };
                    }
                }
                else
                {
                    // Ignoring the firm number loads the rate set with last argument 1 and always
                    // uses a single-column key.
                    loCotable = Closingmarketrate(tnDatasessionid, false, 1);
                    if (gcErrormessage.Substring(0, 2) != "OK")
                    {
                        return null;
                    }
                    loCotable.PrimaryKey = new DataColumn[] { loCotable.Columns[""] };
                }

                // The first ledger master is limited by firm number and gcFinancialyear. An empty
                // result is treated as a setup error, closes the connection and returns null.
                loFirstmaster = new DataTable();
                lcSql = "";
                lcSql = lcSql + "";
                lcSql = lcSql + "";
                lcSql = lcSql + "";
                lcSql = lcSql + "";
                lcSql = lcSql + "";
                lcSql = lcSql + "";
                lcSql = lcSql + "" + lcFirmnumber + "'";
                lcSql = lcSql + "" + gcFinancialyear + "'";
                lcSql = lcSql + "";
                lcSql = lcSql + "";
                lcSql = lcSql + "";
                moDataadapter = new OracleDataAdapter(lcSql, gcConn);
                moDataadapter.Fill(loFirstmaster);
                if (loFirstmaster.Rows.Count == 0)
                {
                    gcErrormessage = "EXCHANGE LEDGER MASTER IS NOT SETUP";
                    if (gcConn.State == ConnectionState.Open)
                    {
                        gcConn.Close();
                    }
                    return null;
                }

                // The second ledger master must also return at least one row; otherwise
                // gcErrormessage is set, the connection is closed and null is returned.
                loSecondmaster = new DataTable();
                lcSql = "";
                lcSql = lcSql + "";
                lcSql = lcSql + "";
                lcSql = lcSql + "";
                lcSql = lcSql + "";
                moDataadapter = new OracleDataAdapter(lcSql, gcConn);
                moDataadapter.Fill(loSecondmaster);
                if (loSecondmaster.Rows.Count == 0)
                {
                    gcErrormessage = "";
                    if (gcConn.State == ConnectionState.Open)
                    {
                        gcConn.Close();
                    }
                    return null;
                }
                // Keyed on one column before both masters go to getdescription for every row that
                // needs a description.
                loSecondmaster.PrimaryKey = new DataColumn[] { loSecondmaster.Columns[""] };

                lcDescription = null;
                loRaterow = null;
                // Each row is changed in place, and the steps run in a fixed order. Derived values
                // computed early, such as the quotients and the closing-rate fields, are read by
                // the sign and conversion steps that follow.
                for (lnN = 0; lnN <= loOsposition.Rows.Count - 1; ++lnN)
                {
                    loOsrow = loOsposition.Rows[lnN];

                    // For angle 1 only, two columns are overwritten from the company table row
                    // found by a value of the position row. A missing company row leaves them
                    // unchanged.
                    if (lnAngle == 1)
                    {
                        loCompanyrow = loCompanyexchbt.Rows.Find(new object[] { loOsrow[""] });
                        if (loCompanyrow != null)
                        {
                            // IndexOf followed by indexing returns the same row that Find already
                            // gave.
                            lnIndex = loCompanyexchbt.Rows.IndexOf(loCompanyrow);
                            loOsrow[""] = loCompanyexchbt.Rows[lnIndex][""];
                            loOsrow[""] = loCompanyexchbt.Rows[lnIndex][""];
                        }
                    }

                    // Only rows whose column is blank after trimming get a description. A
                    // getdescription status not starting with "OK" returns null in the middle of
                    // the loop without closing the connection.
                    if (string.IsNullOrEmpty(loOsrow[""].ToString().Trim()))
                    {
                        lcDescription = getdescription(Convert.ToString(loOsrow[""]), loFirstmaster, loSecondmaster);
                        if (gcErrormessage.Substring(0, 2) != "OK")
                        {
                            return null;
                        }
                        if (!string.IsNullOrEmpty(lcDescription))
                        {
                            loOsrow[""] = lcDescription;
                        }
                        else
                        {
                            // With no description found, a text is composed from another column of
                            // the same row.
                            loOsrow[""] = "" + loOsrow[""] + "";
                        }
                    }

                    // For these angles a database null in the date column is replaced with today's
                    // date; angle 42 is not in this list.
                    if (lnAngle == 10 || lnAngle == 20 || lnAngle == 39 || lnAngle == 46 || lnAngle == 32 || lnAngle == 100 || lnAngle == 200 || lnAngle == 239 || lnAngle == 246 || lnAngle == 232 || lnAngle == 47)
                    {
                        loOsrow[""] = Convert.IsDBNull(loOsrow[""]) ? (object)DateTime.Today : loOsrow[""];
                    }

                    // This list mixes absolute angles with a signed check for 14, so only a
                    // positive 14 qualifies, and it applies only when the tested column is zero.
                    // Two columns are then set to differences of other columns, such as 50 minus
                    // 20 giving 30.
                    if ((lnAngle == 10 || lnAngle == 12 || tnAngleselection == 14 || lnAngle == 20 || lnAngle == 22 || lnAngle == 37 || lnAngle == 31 || lnAngle == 39 || lnAngle == 46 || lnAngle == 32 || lnAngle == 42 || lnAngle == 47) && Convert.ToDouble(loOsrow[""]) == 0d)
                    {
                        loOsrow[""] = Convert.ToDouble(loOsrow[""]) - Convert.ToDouble(loOsrow[""]);
                        loOsrow[""] = Convert.ToDouble(loOsrow[""]) - Convert.ToDouble(loOsrow[""]);
                    }
                    else if (lnAngle == 100 || lnAngle == 200 || lnAngle == 239 || lnAngle == 246 || lnAngle == 232)
                    {
                        loOsrow[""] = Convert.ToDouble(loOsrow[""]) + Convert.ToDouble(loOsrow[""]) - Convert.ToDouble(loOsrow[""]);
                        loOsrow[""] = Convert.ToDouble(loOsrow[""]) + Convert.ToDouble(loOsrow[""]) - Convert.ToDouble(loOsrow[""]);
                        if (Convert.ToDouble(loOsrow[""]) != 0d && Convert.ToDouble(loOsrow[""]) != 0d)
                        {
                            loOsrow[""] = Convert.ToDouble(loOsrow[""]) / Convert.ToDouble(loOsrow[""]);
                        }
                    }

                    // Each quotient here is guarded so that it never divides by zero. With 1000
                    // over 10 the column becomes 100; non-positive operands leave the column
                    // unchanged.
                    if (Convert.ToDouble(loOsrow[""]) > 0d && Convert.ToDouble(loOsrow[""]) > 0d)
                    {
                        loOsrow[""] = Convert.ToDouble(loOsrow[""]) / Convert.ToDouble(loOsrow[""]);
                    }
                    if (Convert.ToDouble(loOsrow[""]) > 0d && Convert.ToDouble(loOsrow[""]) > 0d)
                    {
                        loOsrow[""] = Convert.ToDouble(loOsrow[""]) / Convert.ToDouble(loOsrow[""]);
                    }
                    // Only the tested column is checked against zero before this division.
                    if (Convert.ToDouble(loOsrow[""]) != 0d)
                    {
                        loOsrow[""] = Convert.ToDouble(loOsrow[""]) / Convert.ToDouble(loOsrow[""]);
                    }

                    // The flag stays 0 except for angles 32, 232 and 42 when their tested column
                    // is nonzero. It then forms the fourth key value, so flagged and unflagged
                    // rows find different rate rows.
                    lnKeyflag = 0;
                    if (lnAngle == 10 || lnAngle == 39 || lnAngle == 46 || lnAngle == 20 || lnAngle == 32 || lnAngle == 100 || lnAngle == 200 || lnAngle == 239 || lnAngle == 246 || lnAngle == 232 || lnAngle == 42 || lnAngle == 47)
                    {
                        if ((lnAngle == 32 && Convert.ToDouble(loOsrow[""]) != 0d) || (lnAngle == 232 && Convert.ToDouble(loOsrow[""]) != 0d) || (lnAngle == 42 && Convert.ToDouble(loOsrow[""]) != 0d))
                        {
                            lnKeyflag = 1;
                        }
                        // Three row values plus the flag must match the four-column key set above;
                        // when nothing matches, loRaterow is null.
                        loRaterow = loCotable.Rows.Find(new object[] { loOsrow[""], loOsrow[""], loOsrow[""], lnKeyflag });
                    }
                    else
                    {
                        // Other angles look up by a single row value, matching the one-column key.
                        loRaterow = loCotable.Rows.Find(new object[] { loOsrow[""] });
                    }

                    // Rate columns are filled only while the tested value is still zero. A found
                    // rate row supplies thirteen columns.
                    if (Convert.ToDouble(loOsrow[""]) == 0d)
                    {
                        if (loRaterow != null)
                        {
                            loOsrow[""] = loRaterow[""];
                            loOsrow[""] = loRaterow[""];
                            loOsrow[""] = loRaterow[""];
                            loOsrow[""] = loRaterow[""];
                            loOsrow[""] = loRaterow[""];
                            loOsrow[""] = loRaterow[""];
                            loOsrow[""] = loRaterow[""];
                            loOsrow[""] = loRaterow[""];
                            loOsrow[""] = loRaterow[""];
                            loOsrow[""] = loRaterow[""];
                            loOsrow[""] = loRaterow[""];
                            loOsrow[""] = loRaterow[""];
                            loOsrow[""] = loRaterow[""];
                        }
                        else
                        {
                            // Without a rate row, the date becomes today. When the value is still
                            // zero, a fallback column is chosen by the sign of another column,
                            // preferring whichever candidate is nonzero.
                            loOsrow[""] = DateTime.Today;
                            if (Convert.ToDouble(loOsrow[""]) == 0d)
                            {
                                if (Convert.ToDouble(loOsrow[""]) < 0d)
                                {
                                    loOsrow[""] = Convert.ToDouble(loOsrow[""]) != 0d ? loOsrow[""] : loOsrow[""];
                                }
                                else
                                {
                                    loOsrow[""] = Convert.ToDouble(loOsrow[""]) != 0d ? loOsrow[""] : loOsrow[""];
                                }
                            }
                        }
                    }

                    // A positive multiplier scales the column, for example 25 times 4 giving 100;
                    // zero or negative leaves it unchanged.
                    if (Convert.ToDouble(loOsrow[""]) > 0d)
                    {
                        loOsrow[""] = Convert.ToDouble(loOsrow[""]) * Convert.ToDouble(loOsrow[""]);
                    }

                    // The simple branch takes every angle outside the listed set, which includes
                    // 1, 15, 16 and 242, and always takes angles 42 and 32. Angles 10, 11, 20, 39,
                    // 46, 47 and the 100-series take it only when their tested column is zero;
                    // otherwise they fall to the sign-based branches below.
                    if ((lnAngle != 10 && lnAngle != 11 && lnAngle != 39 && lnAngle != 46 && lnAngle != 20 && lnAngle != 32 && lnAngle != 100 && lnAngle != 200 && lnAngle != 232 && lnAngle != 239 && lnAngle != 246 && lnAngle != 47)
                        || (lnAngle == 10 && Convert.ToDouble(loOsrow[""]) == 0d)
                        || (lnAngle == 100 && Convert.ToDouble(loOsrow[""]) == 0d)
                        || (lnAngle == 11 && Convert.ToDouble(loOsrow[""]) == 0d)
                        || (lnAngle == 39 && Convert.ToDouble(loOsrow[""]) == 0d)
                        || (lnAngle == 47 && Convert.ToDouble(loOsrow[""]) == 0d)
                        || (lnAngle == 239 && Convert.ToDouble(loOsrow[""]) == 0d)
                        || (lnAngle == 20 && Convert.ToDouble(loOsrow[""]) == 0d)
                        || (lnAngle == 200 && Convert.ToDouble(loOsrow[""]) == 0d)
                        || lnAngle == 42
                        || lnAngle == 32
                        || (lnAngle == 232 && Convert.ToDouble(loOsrow[""]) == 0d)
                        || (lnAngle == 46 && Convert.ToDouble(loOsrow[""]) == 0d)
                        || (lnAngle == 246 && Convert.ToDouble(loOsrow[""]) == 0d))
                    {
                        // Negative and positive values each take a difference of two columns, for
                        // example 30 minus 12 giving 18; a zero value is negated.
                        if (Convert.ToDouble(loOsrow[""]) < 0d)
                        {
                            loOsrow[""] = Convert.ToDouble(loOsrow[""]) - Convert.ToDouble(loOsrow[""]);
                        }
                        else if (Convert.ToDouble(loOsrow[""]) > 0d)
                        {
                            loOsrow[""] = Convert.ToDouble(loOsrow[""]) - Convert.ToDouble(loOsrow[""]);
                        }
                        else
                        {
                            loOsrow[""] = Convert.ToDouble(loOsrow[""]) * -1d;
                        }
                    }
                    else if (Convert.ToDouble(loOsrow[""]) < 0d)
                    {
                        // For a negative value, one of four formulas is picked by a text column
                        // and a comparison of two amounts. Here (a*b + c - d) is negated, so 10,
                        // 5, 3 and 8 give -45.
                        if (loOsrow[""].ToString() == "" && Convert.ToDouble(loOsrow[""]) > Convert.ToDouble(loOsrow[""]))
                        {
                            loOsrow[""] = (Convert.ToDouble(loOsrow[""]) * Convert.ToDouble(loOsrow[""]) + Convert.ToDouble(loOsrow[""]) - Convert.ToDouble(loOsrow[""])) * -1d;
                        }
                        else if (loOsrow[""].ToString() == "" && Convert.ToDouble(loOsrow[""]) <= Convert.ToDouble(loOsrow[""]))
                        {
                            // When the first comparison does not hold, the value is simply negated
                            // instead.
                            loOsrow[""] = Convert.ToDouble(loOsrow[""]) * -1d;
                        }
                        else if (loOsrow[""].ToString() == "" && Convert.ToDouble(loOsrow[""]) < Convert.ToDouble(loOsrow[""]))
                        {
                            // The other text value uses a - (b*c - d), negated, so 100, 10, 5 and
                            // 20 give -70.
                            loOsrow[""] = (Convert.ToDouble(loOsrow[""]) - (Convert.ToDouble(loOsrow[""]) * Convert.ToDouble(loOsrow[""]) - Convert.ToDouble(loOsrow[""]))) * -1d;
                        }
                        else if (loOsrow[""].ToString() == "" && Convert.ToDouble(loOsrow[""]) >= Convert.ToDouble(loOsrow[""]))
                        {
                            loOsrow[""] = Convert.ToDouble(loOsrow[""]) * -1d;
                        }
                    }
                    else if (Convert.ToDouble(loOsrow[""]) > 0d)
                    {
                        // For a positive value the same four-way choice applies. Here a - (b + c +
                        // d) is used, so 100, 20, 5 and 5 give 70.
                        if (loOsrow[""].ToString() == "" && Convert.ToDouble(loOsrow[""]) > Convert.ToDouble(loOsrow[""]))
                        {
                            loOsrow[""] = Convert.ToDouble(loOsrow[""]) - (Convert.ToDouble(loOsrow[""]) + Convert.ToDouble(loOsrow[""]) + Convert.ToDouble(loOsrow[""]));
                        }
                        else if (loOsrow[""].ToString() == "" && Convert.ToDouble(loOsrow[""]) <= Convert.ToDouble(loOsrow[""]))
                        {
                            loOsrow[""] = Convert.ToDouble(loOsrow[""]) * -1d;
                        }
                        else if (loOsrow[""].ToString() == "" && Convert.ToDouble(loOsrow[""]) < Convert.ToDouble(loOsrow[""]))
                        {
                            // This text value uses a*b - c - d, so 10, 5, 20 and 5 give 25.
                            loOsrow[""] = Convert.ToDouble(loOsrow[""]) * Convert.ToDouble(loOsrow[""]) - Convert.ToDouble(loOsrow[""]) - Convert.ToDouble(loOsrow[""]);
                        }
                        else if (loOsrow[""].ToString() == "" && Convert.ToDouble(loOsrow[""]) >= Convert.ToDouble(loOsrow[""]))
                        {
                            loOsrow[""] = Convert.ToDouble(loOsrow[""]) * -1d;
                        }
                    }
                    else
                    {
                        // A value that is neither positive nor negative is negated, which leaves
                        // zero as zero.
                        loOsrow[""] = Convert.ToDouble(loOsrow[""]) * -1d;
                    }

                    // Exchange conversion runs only for these angles and only when the first
                    // character of a row column differs from the literal compared. An empty value
                    // in that column makes Substring throw into the catch block.
                    if (lnAngle == 39 || lnAngle == 46 || lnAngle == 239 || lnAngle == 246 || lnAngle == 42 || lnAngle == 32 || lnAngle == 20)
                    {
                        if (loOsrow[""].ToString().Substring(0, 1) != "")
                        {
                            // Angles 39 and 239, or an exchange row whose first character matches,
                            // convert through Convertexchangevalue when two text columns of the
                            // row differ. Otherwise they scale by a factor.
                            if (lnAngle == 39 || lnAngle == 239 || (loExchrow != null && loExchrow[""].ToString().Substring(0, 1) == ""))
                            {
                                if (Convert.ToString(loOsrow[""]) != Convert.ToString(loOsrow[""]))
                                {
                                    // Angle 239 converts one more column than the others, before
                                    // the three common conversions.
                                    if (lnAngle == 239)
                                    {
                                        lnExchratio = Convertexchangevalue(Convert.ToDouble(loOsrow[""]), loOsrow[""].ToString().Trim(), loOsrow[""].ToString().Trim(), Convert.ToDouble(loOsrow[""]));
                                        loOsrow[""] = lnExchratio;
                                    }
                                    lnExchratio = Convertexchangevalue(Convert.ToDouble(loOsrow[""]), loOsrow[""].ToString().Trim(), loOsrow[""].ToString().Trim(), Convert.ToDouble(loOsrow[""]));
                                    loOsrow[""] = lnExchratio;
                                    lnExchratio = Convertexchangevalue(Convert.ToDouble(loOsrow[""]), loOsrow[""].ToString().Trim(), loOsrow[""].ToString().Trim(), Convert.ToDouble(loOsrow[""]));
                                    loOsrow[""] = lnExchratio;
                                    lnExchratio = Convertexchangevalue(Convert.ToDouble(loOsrow[""]), loOsrow[""].ToString().Trim(), loOsrow[""].ToString().Trim(), Convert.ToDouble(loOsrow[""]));
                                    loOsrow[""] = lnExchratio;
                                }
                                else
                                {
                                    if (lnAngle == 239)
                                    {
                                        // A factor above 1 multiplies the column and anything else
                                        // counts as 1, so a factor of 100 turns 2.5 into 250 while
                                        // a factor of 0.5 leaves it unchanged.
                                        loOsrow[""] = Convert.ToDouble(loOsrow[""]) * (Convert.ToDouble(loOsrow[""]) > 1d ? Convert.ToDouble(loOsrow[""]) : 1d);
                                    }
                                    loOsrow[""] = Convert.ToDouble(loOsrow[""]) * (Convert.ToDouble(loOsrow[""]) > 1d ? Convert.ToDouble(loOsrow[""]) : 1d);
                                    loOsrow[""] = Convert.ToDouble(loOsrow[""]) * (Convert.ToDouble(loOsrow[""]) > 1d ? Convert.ToDouble(loOsrow[""]) : 1d);
                                    loOsrow[""] = Convert.ToDouble(loOsrow[""]) * (Convert.ToDouble(loOsrow[""]) > 1d ? Convert.ToDouble(loOsrow[""]) : 1d);
                                }
                            }
                            else if (lnAngle == 46 || lnAngle == 246 || (tnEntireexchange == 0 && loExchrow != null && loExchrow[""].ToString().Substring(0, 1) == ""))
                            {
                                if (lnAngle == 246)
                                {
                                    // Each conversion is a*b/(c*d), so 10, 2, 4 and 5 give 1. A
                                    // zero divisor does not throw for doubles and gives infinity
                                    // or NaN.
                                    lnExchratio = Convert.ToDouble(loOsrow[""]) * Convert.ToDouble(loOsrow[""]) / (Convert.ToDouble(loOsrow[""]) * Convert.ToDouble(loOsrow[""]));
                                    loOsrow[""] = lnExchratio;
                                }
                                // These three conversions run for every row in this branch, after
                                // the extra one for angle 246.
                                lnExchratio = Convert.ToDouble(loOsrow[""]) * Convert.ToDouble(loOsrow[""]) / (Convert.ToDouble(loOsrow[""]) * Convert.ToDouble(loOsrow[""]));
                                loOsrow[""] = lnExchratio;
                                lnExchratio = Convert.ToDouble(loOsrow[""]) * Convert.ToDouble(loOsrow[""]) / (Convert.ToDouble(loOsrow[""]) * Convert.ToDouble(loOsrow[""]));
                                loOsrow[""] = lnExchratio;
                                lnExchratio = Convert.ToDouble(loOsrow[""]) * Convert.ToDouble(loOsrow[""]) / (Convert.ToDouble(loOsrow[""]) * Convert.ToDouble(loOsrow[""]));
                                loOsrow[""] = lnExchratio;
                            }
                        }
                    }
                }

                // The sort only sets the view order. The named columns must exist in the query
                // result, or setting Sort throws, and angles with no listed order, such as 47 or
                // 242, keep the query's row order.
                if (lnAngle == 1 || lnAngle == 15 || lnAngle == 2 || lnAngle == 35)
                {
                    loOsposition.DefaultView.Sort = "EXCHCODE,SHARENAME,SETTLEMENTNO,SETTLEMENTPREFIX,TRADEDATE";
                }
                else if (lnAngle == 10 || lnAngle == 39 || lnAngle == 46 || lnAngle == 20 || lnAngle == 32 || lnAngle == 42)
                {
                    loOsposition.DefaultView.Sort = "EXCHCODE,SHARENAME,TRADEDATE,SETTLEMENTNO,SETTLEMENTPREFIX";
                }
                else if (lnAngle == 100 || lnAngle == 239 || lnAngle == 246 || lnAngle == 200 || lnAngle == 232)
                {
                    loOsposition.DefaultView.Sort = "SHARENAME,TRADEDATE,SETTLEMENTNO,SETTLEMENTPREFIX";
                }
                else if (lnAngle == 16)
                {
                    loOsposition.DefaultView.Sort = "WORKINGDATE";
                }
                // On success gcErrormessage becomes a count such as "RECORD COUNT=12", which does
                // not start with "OK", so callers tell success by a non-null result.
                gcErrormessage = "RECORD COUNT=" + loOsposition.Rows.Count;

                // Frame 1 is the direct caller. The connection stays open only when that caller's
                // name, uppercased and trimmed, is GETPOSITIONREPORT, and every other caller gets
                // it closed here.
                loTrace = new StackTrace();
                if (loTrace.GetFrame(1).GetMethod().Name.ToUpper().Trim() != "GETPOSITIONREPORT")
                {
                    if (gcConn.State == ConnectionState.Open)
                    {
                        gcConn.Close();
                    }
                }
                // ToTable returns a new table in the view's sort order, and loOsposition itself
                // stays in query order.
                return loOsposition.DefaultView.ToTable();
            }
            catch (Exception e)
            {
                // lnline stays 0 when the stack trace carries no line information.
                lnline = 0;
                if (Regex.IsMatch(e.StackTrace, ":line"))
                {
                    if (Regex.Match(e.StackTrace, ":line").Index > 0)
                    {
                        // Skipping six characters passes ":line" and the space after it, and the
                        // leading digits that follow are parsed. A failed parse leaves lnline at
                        // 0.
                        int.TryParse(Regex.Match(e.StackTrace.Substring(e.StackTrace.IndexOf(":line", 0) + 6), "^\\d+").Value, out lnline);
                    }
                }

                // The message carries the exception text, the current method's name and the parsed
                // line number. It starts with "CATCH1:", so any caller check for an "OK" prefix
                // also treats it as a failure.
                gcErrormessage = "CATCH1: " + e.Message + Environment.NewLine + "Location: " + MethodBase.GetCurrentMethod().Name + "Line No." + lnline;
                if (gcConn.State == ConnectionState.Open)
                {
                    gcConn.Close();
                }
                // The log receives the raw client-code argument, not the escaped copy. Null is
                // returned after the connection has been closed.
                WriteToErrorLog("Ivrlibrary", e.StackTrace, gcErrormessage, gcFirmnumber, tcClientcode);
                return null;
            }
        }
    }
}
