/*
 * Exercises each public job of Ivr through xUnit against the database that the IVR_DB_* variables
 * name, asserting the returned rows, chosen column values and the gcErrormessage text each job
 * leaves. Connect wraps Initconnection and varies only the session, branch and password; its
 * parameterless form also asserts that the connection succeeded. Column and Folio read results by
 * column name, and DataTable's case-insensitive column lookup lets names such as ISIN and folio
 * match however the columns are cased. The failure tests check for a null result, a closed gcConn
 * and a new record in ErrorLogs/Error_Exceptions.txt.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace Ivrresponder.Tests
{
    // Each test makes its own Ivr and connects it as a caller does, over the rows of tests/data.sql.
    public class IvrTests
    {
        private static readonly string gcSource = (Environment.GetEnvironmentVariable("IVR_DB_HOST") ?? "127.0.0.1") + ":" + (Environment.GetEnvironmentVariable("IVR_DB_PORT") ?? "55432") + "/" + (Environment.GetEnvironmentVariable("IVR_DB_NAME") ?? "ivr");
        private static readonly string gcUser = Environment.GetEnvironmentVariable("IVR_DB_USER") ?? "ivr";
        private static readonly string gcPassword = Environment.GetEnvironmentVariable("IVR_DB_PASSWORD") ?? "ivr";

        /// <summary>
        /// A null tcPassword means the configured password, and a test passes a wrong one to get a
        /// refused login; the result is handed back unchecked, so tests can examine failures.
        /// </summary>
        private static Ivr Connect(out string tcResult, int tnSessionid = 1, string tcBranchid = "YB1", string tcPassword = null)
        {
            var loIvr = new Ivr();
            tcResult = loIvr.Initconnection(gcSource, gcUser, tcPassword ?? gcPassword, "0013", "2026", "", "", tnSessionid, DateTime.Today, tcBranchid, false, "");
            return loIvr;
        }

        /// <summary>
        /// A call of Connect() with no arguments resolves to this overload, because the other needs
        /// an out argument; the test fails at once if Initconnection returns anything but empty
        /// text.
        /// </summary>
        private static Ivr Connect(string tcBranchid = "YB1")
        {
            Ivr loIvr = Connect(out string lcResult, 1, tcBranchid);
            Assert.Equal("", lcResult);
            return loIvr;
        }

        private static string[] Column(DataTable toTable, string tcColumn, bool tlSorted = false)
        {
            // Each cell goes through Convert.ToString, so numbers are compared as their default
            // text and DBNull as empty text.
            string[] laValues = toTable.Rows.Cast<DataRow>().Select(loRow => Convert.ToString(loRow[tcColumn])).ToArray();
            // Sorting is optional and ordinal, for jobs whose row order isn't fixed; tests that
            // don't sort also pin the order.
            return tlSorted ? laValues.OrderBy(lcValue => lcValue, StringComparer.Ordinal).ToArray() : laValues;
        }

        private static DataRow Folio(DataTable toTable, string tcFolio)
        {
            // Single fails unless exactly one row has the folio, so every lookup also checks that
            // each folio has one result row.
            return toTable.Select("folio='" + tcFolio + "'").Single();
        }

        [Fact]
        public void Initconnection_opens_the_callers_session()
        {
            Ivr loIvr = Connect(out string lcResult, 2);
            Assert.Equal("", lcResult);
            Assert.Equal("127.0.0.2", loIvr.gcLoginipaddress);
            Assert.Equal("B1", loIvr.gcBranchcode);
            Assert.Equal(ConnectionState.Open, loIvr.gcConn.State);
        }

        [Fact]
        public void Initconnection_refuses_a_blank_branch_a_wrong_password_and_an_unknown_session()
        {
            // A branch of one space counts as blank; the job returns the message and leaves gcConn
            // closed.
            Ivr loIvr = Connect(out string lcResult, 1, " ");
            Assert.Equal("Branch code Could not be blank", lcResult);
            Assert.Equal(ConnectionState.Closed, loIvr.gcConn.State);
            // OracleException.Run reports a refused login as Number 1017; for that case
            // Initconnection returns Connection failed. and ends gcErrormessage with the text
            // below.
            loIvr = Connect(out lcResult, 1, "YB1", "wrong");
            Assert.Equal("Connection failed.", lcResult);
            Assert.EndsWith("Invalid username or password", loIvr.gcErrormessage);
            // An unknown session returns null rather than a message, so only gcErrormessage gives
            // the reason; a caller that compares the result with empty text still counts this as a
            // failure.
            loIvr = Connect(out lcResult, 99);
            Assert.Null(lcResult);
            Assert.Equal("Session does not exist", loIvr.gcErrormessage);
        }

        [Fact]
        public void WriteToErrorLog_appends_a_record()
        {
            // Every test appends to the same log file, so a new Guid in the title finds this
            // record among the others.
            string lcTitle = "Title " + Guid.NewGuid();
            Connect().WriteToErrorLog("Message", "Trace", lcTitle, "0013", "C1");
            string lcLog = File.ReadAllText(AppContext.BaseDirectory + "ErrorLogs/Error_Exceptions.txt");
            Assert.Contains("Client: C1\nTitle: " + lcTitle + "\nMessage Details: Message\nStack Trace: Trace\n", lcLog);
        }

        [Fact]
        public void getIsinmaster_returns_the_firms_securities_but_TD()
        {
            Ivr loIvr = Connect();
            DataTable loIsin = loIvr.getIsinmaster(1, 1, "", "", "", "Oracle", 1);
            Assert.Equal("OK Total rows fetched from Database server: 2", loIvr.gcErrormessage);
            Assert.Equal(new[] { "INE477A01020", "INE636A01022" }, Column(loIsin, "ISIN"));
            // COMBINEDVALUE is compared as one joined string, so changing any of its parts, their
            // padding or their order breaks this assertion.
            Assert.Equal("CMNSENSEEQALPHA LTD500001ALPHA EQ102001-01-01INE477A010201", loIsin.Rows[0]["COMBINEDVALUE"]);
        }

        [Fact]
        public void A_failed_query_returns_null_closes_the_connection_and_logs()
        {
            Ivr loIvr = Connect();
            // The fourth argument is joined into the SQL text, so an unknown column makes the
            // server reject the query; the job then returns null, keeps the server's message and
            // closes gcConn.
            Assert.Null(loIvr.getIsinmaster(1, 1, "", " and nosuchcolumn=1", "", "Oracle", 1));
            Assert.StartsWith("Error: ", loIvr.gcErrormessage);
            Assert.Contains("nosuchcolumn", loIvr.gcErrormessage);
            Assert.Equal(ConnectionState.Closed, loIvr.gcConn.State);
            Assert.Contains("Message Details: getIsinmaster", File.ReadAllText(AppContext.BaseDirectory + "ErrorLogs/Error_Exceptions.txt"));
        }

        [Fact]
        public void Jobs_before_Initconnection_return_null()
        {
            var loIvr = new Ivr();
            // Without Initconnection each job stops at once; Closingmarketrate words its message
            // differently from the other two.
            Assert.Null(loIvr.getIsinmaster(1, 1, "", "", "", "Oracle", 1));
            Assert.Equal("Not connected to server.", loIvr.gcErrormessage);
            Assert.Null(loIvr.Closingmarketrate(1, false, 1));
            Assert.Equal("Database is not open while fetching data from Closingrate", loIvr.gcErrormessage);
            Assert.Null(loIvr.NetFinalDelivery(2, 1, "Oracle", "", "C1", "", 0, DateTime.Today, "", "", "", "", 0));
            Assert.Equal("Not connected to server.", loIvr.gcErrormessage);
        }

        [Fact]
        public void CompanyforExchange_Booktype_lists_companies_by_angle()
        {
            Ivr loIvr = Connect();
            // Angles 1 and 6 are sorted because their order isn't fixed; angle 6 returns two of
            // the three companies that angle 1 lists.
            Assert.Equal(new[] { "ALPHA LTD", "BETA LTD", "GAMMA LTD" }, Column(loIvr.CompanyforExchange_Booktype("", "", 1, "", 1, 1, "", 1), "COMPANYNAME", true));
            Assert.Equal(new[] { "ALPHA LTD", "BETA LTD" }, Column(loIvr.CompanyforExchange_Booktype("", "", 1, "", 1, 1, "", 6), "COMPANYNAME", true));
            DataTable loStock = loIvr.CompanyforExchange_Booktype("", "", 1, "", 1, 1, "", 2);
            Assert.Equal(new[] { "ALPHA LTD", "BETA LTD" }, Column(loStock, "COMPANYNAME"));
            // Angle 2 returns its rows in a fixed order, with FULLSTK 90 and 50 and the first
            // row's ISIN, exchange and book type.
            Assert.Equal(new[] { "90", "50" }, Column(loStock, "FULLSTK"));
            Assert.Equal(new object[] { "INE477A01020", "NSE", "N1" }, new[] { loStock.Rows[0]["ISIN"], loStock.Rows[0]["EXCHCODE"], loStock.Rows[0]["BOOKTYPE"] });
            // A third argument of -1 finds nothing: the job gives null, not an empty table, and
            // its message lacks the OK prefix that successful runs carry.
            Assert.Null(loIvr.CompanyforExchange_Booktype("", "", -1, "", 1, 1, "", 6));
            Assert.Equal("Total rows fetched from Database server: 0", loIvr.gcErrormessage);
        }

        [Fact]
        public void CompanyforExchange_Booktype_angle_1_by_exchange_and_book_type_and_D3_with_its_lazy_files()
        {
            Ivr loIvr = Connect();
            DataTable loStock = loIvr.CompanyforExchange_Booktype("NSE", "N1", 1, "", 1, 1, "", 1);
            Assert.Equal(new[] { "ALPHA LTD", "BETA LTD" }, Column(loStock, "COMPANYNAME"));
            Assert.Equal(new[] { "90", "50" }, Column(loStock, "FULLSTK"));
            // The same exchange and book type with 0 as the third argument gives FULLSTK 10 and 0
            // instead of 90 and 50.
            Assert.Equal(new[] { "10", "0" }, Column(loIvr.CompanyforExchange_Booktype("NSE", "N1", 0, "", 1, 1, "", 1), "FULLSTK"));
            // Book type D3: only the stock whose ISIN stands in a lazy file for NSE and N1.
            loStock = loIvr.CompanyforExchange_Booktype("NSE", "D3", 1, "", 1, 1, "", 1);
            Assert.Equal(new[] { "ALPHA LTD" }, Column(loStock, "COMPANYNAME"));
            Assert.Equal(new[] { "30" }, Column(loStock, "FULLSTK"));
        }

        [Fact]
        public void Closingmarketrate_cash_of_every_security_or_of_the_firms_list()
        {
            Ivr loIvr = Connect();
            DataTable loRates = loIvr.Closingmarketrate(1, false, 1);
            Assert.Equal("OK Closing Market Rate ,Total Records :4", loIvr.gcErrormessage);
            // Rates are looked up by SCRIPCODE and compared as text; Single also checks that each
            // ISIN has one row.
            Assert.Equal(new[] { "105", "50", "20", "1" }, new[] { "INE477A01020", "INE636A01022", "INE151A01013", "INE999Z01010" }.Select(lcIsin => Convert.ToString(loRates.Select("SCRIPCODE='" + lcIsin + "'").Single()["RATE"])));
            Assert.Equal("TRUCOLORS LTD", loRates.Select("SCRIPCODE='INE636A01022'").Single()["COMPANYNAME"]);
            // Angle 2 narrows the four securities to the two on the firm's list.
            Assert.Equal(new[] { "INE477A01020", "INE636A01022" }, Column(loIvr.Closingmarketrate(1, false, 2), "SCRIPCODE", true));
        }

        [Fact]
        public void Closingmarketrate_derivatives_join_isin_and_birthdate()
        {
            Ivr loIvr = Connect();
            DataTable loRates = loIvr.Closingmarketrate(1, true, 1);
            // Each derivative SCRIPCODE is the ISIN, a space, then further parts when the row has
            // them, so a bare ISIN still ends in a space; angle 1 keeps a fixed order.
            Assert.Equal(new[] { "INE002A01018 ", "INE002A01018 17 2026-12-31", "INE111Z01011 " }, Column(loRates, "SCRIPCODE"));
            // A name off the decode's list is kept as it is.
            Assert.Equal(new[] { "OTHER CO", "C.G RATHI INDUSTRIES", "Q LTD" }, Column(loRates, "COMPANYNAME"));
            loRates = loIvr.Closingmarketrate(1, true, 2);
            Assert.Equal(new[] { "INE002A01018 ", "INE002A01018 17 2026-12-31" }, Column(loRates, "SCRIPCODE", true));
            Assert.Equal(new[] { "C.G RATHI INDUSTRIES", "OTHER CO" }, Column(loRates, "COMPANYNAME", true));
        }

        [Fact]
        public void getBeneficiarymaster_with_and_without_the_current_firm()
        {
            Ivr loIvr = Connect();
            // An angle of -1 leaves out one holder that angle 2 includes.
            DataTable loHolders = loIvr.getBeneficiarymaster(1, "", -1);
            Assert.Equal(new[] { "10000001", "10000002" }, Column(loHolders, "DPCLIENTID", true));
            // Rows.Find needs a primary key, so this also checks that the table comes back keyed
            // on two columns, DPID and then DPClientId.
            Assert.Equal("N", loHolders.Rows.Find(new object[] { "IN300001", "10000002" })["SUBSTATUS"]);
            Assert.Equal(new[] { "10000001", "10000002", "10000003" }, Column(loIvr.getBeneficiarymaster(1, "", 2), "DPCLIENTID", true));
        }

        [Fact]
        public void GetNoDeliveryInformation_in_the_last_180_days_or_by_exchange_book_type_and_vallan()
        {
            Ivr loIvr = Connect();
            Assert.Equal(new[] { "INE477A01020" }, Column(loIvr.GetNoDeliveryInformation("", "", 0, "", 1), "ISIN"));
            Assert.Equal("OK getNoDeliveryInformation , Total Records :1", loIvr.gcErrormessage);
            Assert.Equal(new[] { "INE477A01020" }, Column(loIvr.GetNoDeliveryInformation("NSE", "N1", 5, "", 1), "ISIN"));
        }

        [Fact]
        public void getdescription_reads_the_two_alias_tables()
        {
            var loFirst = new DataTable();
            loFirst.Columns.Add("D_alias");
            loFirst.Rows.Add("Ticker");
            var loSecond = new DataTable();
            loSecond.Columns.Add("D_field");
            loSecond.Columns.Add("D_alias");
            loSecond.Columns.Add("D_Alias2");
            loSecond.Rows.Add("Cboard", "Board", "Board of directors");
            loSecond.Rows.Add("Ccode", "Company code", "Code");
            var loIvr = new Ivr();
            // These cases fix mappings that a change must keep: Symbol, padded or not, gives the
            // first table's alias; Scripcode comes back as passed, leading space included; Cboard
            // and Ccode come from the second table, and an unknown code gives empty text.
            Assert.Equal("Ticker", loIvr.getdescription(" Symbol ", loFirst, loSecond));
            Assert.Equal(" Scripcode", loIvr.getdescription(" Scripcode", loFirst, loSecond));
            Assert.Equal("Board of directors", loIvr.getdescription("Cboard", loFirst, loSecond));
            // The caller's first table keeps its rows after a code that reads the second one.
            Assert.Equal("Ticker", loIvr.getdescription("Symbol", loFirst, loSecond));
            // Clone keeps the columns but no rows, so Symbol then finds nothing and yields empty
            // text, not null.
            Assert.Equal("", loIvr.getdescription("Symbol", loFirst.Clone(), loSecond));
            Assert.Equal("Company code", loIvr.getdescription("Ccode", loFirst, loSecond));
            Assert.Equal("", loIvr.getdescription("Cnothing", loFirst, loSecond));
            Assert.Equal("", loIvr.gcErrormessage);
            // A null code returns null and puts the method's name in gcErrormessage, while the
            // misses above give empty text and leave the message empty.
            Assert.Null(loIvr.getdescription(null, loFirst, loSecond));
            Assert.Contains("getdescription", loIvr.gcErrormessage);
        }

        [Fact]
        public void NetFinalDelivery_nets_each_folio_and_isin()
        {
            Ivr loIvr = Connect();
            DataTable loNet = loIvr.NetFinalDelivery(2, 1, "Oracle", "", "C1", "", 0, DateTime.Today, "", "", "", "", 0);
            Assert.Equal("OK Total rows fetched from Database server: 10", loIvr.gcErrormessage);
            // Folios come back ordered as text, so F10 falls between F1 and F2.
            Assert.Equal(new[] { "F1", "F10", "F2", "F3", "F4", "F5", "F6", "F7", "F8", "F9" }, Column(loNet, "folio"));
            string[] laQuantities = { "holderqty", "todaystatusinqtydr", "todaystatusoutqtycr", "materialinqtydr", "materialoutqntycr", "balanceqty", "nodelivery", "tradingqty", "marketableqty", "rate", "marketrateinr" };
            // Physical holding 100 and an adjustment 11; a net purchase 20; delivered 20 and 9 (frozen: no-delivery 9);
            // received 25; POA 60; rate 105.
            Assert.Equal(new double[] { 111, 20, 20, 0, -34, 145, 9, 60, 205, 105, 21525 }, laQuantities.Select(lcColumn => Convert.ToDouble(Folio(loNet, "F1")[lcColumn])));
            Assert.Equal(new object[] { "ALPHA EQ", "NSE", "N1" }, new[] { Folio(loNet, "F1")["scripname"], Folio(loNet, "F1")["exchcode"], Folio(loNet, "F1")["booktype"] });
            // A cut share type: bought 40, adjusted 5. A net sale of 15. Given 12. POA only. A receipt (type 17) of 15,
            // a delivery (type 8) of 5, a frozen debit of 4, a delivery to an unknown holder, a frozen adjustment of -6.
            Assert.Equal(new double[] { 45, -15, -12, 8, 15, -5, 0, -3, -6 }, new[] { "F2", "F3", "F4", "F5", "F6", "F7", "F8", "F9", "F10" }.Select(lcFolio => Convert.ToDouble(Folio(loNet, lcFolio)["marketableqty"])));
            // F8's frozen debit of 4 appears as nodelivery -4, and F3's net sale of 15 as
            // negativebal -15.
            Assert.Equal(-4d, Convert.ToDouble(Folio(loNet, "F8")["nodelivery"]));
            Assert.Equal(-15d, Convert.ToDouble(Folio(loNet, "F3")["negativebal"]));
            // NetFinalDelivery closes gcConn even after a successful run, so each further job
            // needs a new Connect.
            Assert.Equal(ConnectionState.Closed, loIvr.gcConn.State);
        }

        [Fact]
        public void NetFinalDelivery_angle_software_type_branch_and_backend()
        {
            // Angle 1 with 1 as the last argument drops folio F8 and leaves rate and marketrateinr
            // at 0, while marketableqty stays 205.
            DataTable loNet = Connect().NetFinalDelivery(1, 1, "Oracle", "", "C1", "", 0, DateTime.Today, "", "", "", "", 1);
            Assert.DoesNotContain("F8", Column(loNet, "folio"));
            Assert.Equal(new double[] { 205, 0, 0 }, new[] { "marketableqty", "rate", "marketrateinr" }.Select(lcColumn => Convert.ToDouble(Folio(loNet, "F1")[lcColumn])));
            // Branch YBPM is exempt from the single-branch limit, and with it F1's
            // todaystatusinqtydr is 1020.
            loNet = Connect("YBPM").NetFinalDelivery(1, 1, "Oracle", "", "C1", "", 0, DateTime.Today, "", "", "", "", 0);
            Assert.Equal(1020d, Convert.ToDouble(Folio(loNet, "F1")["todaystatusinqtydr"]));
            Ivr loIvr = Connect();
            // A software type of SqlServer makes the job fail, returning null with an Error:
            // message.
            Assert.Null(loIvr.NetFinalDelivery(1, 1, "SqlServer", "", "C1", "", 0, DateTime.Today, "", "", "", "", 0));
            Assert.StartsWith("Error: ", loIvr.gcErrormessage);
        }
    }
}
