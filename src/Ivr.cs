/*
 * Opens an Oracle session, stores firm, branch and login details on the instance, and runs
 * read-only queries against security and stock tables for that firm. Initconnection must run
 * first, because it replaces gcConn and sets gcFirmnumber, which every later query binds. The
 * query methods return null and set gcErrormessage if the connection is not open. Each query
 * builds SQL text, fills a DataTable through the shared moDataadapter, and reports its status
 * through gcErrormessage. On an exception, a method records the method name and a line number
 * parsed from the stack trace, closes gcConn, usually appends a block to a local error log, and
 * returns null, so Initconnection must run again before further queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Oracle.DataAccess.Client;
using System.Text.RegularExpressions;
namespace Ivrresponder
{
    public partial class Ivr
    {
        /// <summary>
        /// gcErrormessage is the status channel for callers. It is "" after a successful
        /// Initconnection, "OK Total rows fetched..." after a successful query, and error text
        /// otherwise. Callers should read it after every call, because null returns do not say why
        /// they failed.
        /// </summary>
        public string gcErrormessage, gcBranchid, gcBranchcode, gcFirmnumber, gcFinancialyear;
        public DateTime gdlogindate;
        public string gcGlobalonMarket, gcLoginipaddress;
        /// <summary>
        /// This is the single connection shared by every method. Initconnection replaces it, and
        /// the error path of any method closes it.
        /// </summary>
        public OracleConnection gcConn = new OracleConnection();
        /// <summary>
        /// Each query assigns a new adapter here, so the field only ever holds the adapter from the
        /// most recent query.
        /// </summary>
        public OracleDataAdapter moDataadapter = new OracleDataAdapter();
        public DataSet moDataset = new DataSet();
        #region InitConnection
        /// <summary>
        /// Returns "" on success and a message string for several failures ("Database server
        /// connection failed", a blank branch, "Network error", "Connection failed."). It returns
        /// null when the session row is missing or on a non-Oracle exception, so callers must check
        /// for null as well as for non-empty text.
        /// </summary>
        public string Initconnection(String tcSqlsource, String tcSqluser, String tcSQlpassword, string tcFirmnumber, string tcFinancialyear, string tcExtension, string tcDatadirectory, int tndatasessionid, DateTime tdlogindate, string tcBranchid, bool tlOleclass, string tcIpaddress)
        {
            string lcConnection, lcSelect;
            try
            {
                // Builds the connection string as plain key=value pairs from the source, user and
                // password arguments.
                lcConnection = "Data Source=" + tcSqlsource + ";User ID=" + tcSqluser + ";Password=" + tcSQlpassword + ";";
                gcConn = new OracleConnection(lcConnection);
                gcConn.Open();
                var ldtData = new DataTable();
                // Runs a probe query against dual. An empty result, or a value other than "1" in
                // column A, is treated as a failed connection, and the connection is closed before
                // returning.
                lcSelect = "select 1 as A   from Dual";
                moDataadapter = new OracleDataAdapter(lcSelect, gcConn);
                moDataadapter.Fill(ldtData);
                if (ldtData.Rows.Count == 0)
                {
                    gcErrormessage = "Database server connection failed";
                    gcConn.Close();
                    return gcErrormessage;
                }
                if (Convert.ToString(ldtData.Rows[0]["A"]) != "1")
                {
                    gcErrormessage = "Database server connection failed";
                    gcConn.Close();
                    return gcErrormessage;
                }
                gcFirmnumber = tcFirmnumber;
                gcFinancialyear = tcFinancialyear;
                gdlogindate = tdlogindate;
                // These checks run after the firm number, year and login date have been stored, so
                // those fields keep the new values even when the branch is rejected. A null
                // tcBranchid makes Trim throw, which lands in the general catch and returns null.
                if (string.IsNullOrEmpty(tcBranchid.Trim()))
                {
                    gcConn.Close();
                    return "Branch code Could not be blank";
                }
                gcBranchid = tcBranchid;
                // Drops the first character of the branch id, so "B001" becomes "001". A
                // one-character id gives "".
                gcBranchcode = tcBranchid.Substring(1);
                gcGlobalonMarket = "Y";
                #region IpAddress Capture
                if (gcConn.State == ConnectionState.Broken)
                {
                    gcConn.Close();
                    return "Network error";
                }
                DataTable ldtSession = new DataTable();
                DataTable ldtSubbroker = new DataTable();
                lcSelect = "";
                lcSelect += " Select ipaddress ";
                lcSelect += " from   Session_ref Where ";
                // The session id is an int, so it is appended directly as digits.
                lcSelect += " Sessionid=" + tndatasessionid;
                moDataadapter = new OracleDataAdapter(lcSelect, gcConn);
                moDataadapter.Fill(ldtSession);
                // Only the first matching row's ipaddress is kept. With no row, the message is
                // stored in gcErrormessage but null is returned.
                if (ldtSession.Rows.Count > 0)
                {
                    gcLoginipaddress = ldtSession.Rows[0]["ipaddress"].ToString();
                }
                else
                {
                    gcErrormessage = "Session does not exist";
                    gcConn.Close();
                    return null;
                }
                #endregion
                #region Subbroker code
                lcSelect = "";
                // GlobalClient is 'Y' only when branchCode concatenated with cltcode is exactly
                // '*'. Because Oracle concatenation treats NULL as empty, branchCode '*' with a
                // NULL cltcode also gives 'Y'.
                lcSelect += " Select (case branchCode||cltcode when '*' then 'Y' else 'N' END) as GlobalClient";
                lcSelect += " from   Session_ref Where Sessionid=:sessionid";
                moDataadapter = new OracleDataAdapter(lcSelect, gcConn);
                // With a single bind variable, positional and named binding give the same result.
                moDataadapter.SelectCommand.Parameters.Add("sessionid", tndatasessionid);
                moDataadapter.Fill(ldtSubbroker);
                #endregion
                gcErrormessage = "";
                return gcErrormessage;
            }
            catch (OracleException e)
            {
                // Oracle errors append a line to any text already in gcErrormessage rather than
                // replacing it, and known error numbers are mapped to user-facing wording.
                // Whatever the number, the return value is always "Connection failed.", and this
                // branch does not write to the error log.
                if (e.Number == 19)
                {
                    gcErrormessage += Environment.NewLine + "Tried to enter more than one session for same person at same time";
                }
                else if (e.Number == 1005)
                {
                    gcErrormessage += Environment.NewLine + "Error 1005. Kindly contact quabetec support team";
                }
                else if (e.Number == 1014 || e.ErrorCode == 1090)
                {
                    gcErrormessage += Environment.NewLine + "Connection timeout has occured check your internet connection and try to login again";
                }
                else if (e.Number == 1017)
                {
                    gcErrormessage += Environment.NewLine + "Invalid username or password";
                }
                else if (e.Number == 1033)
                {
                    gcErrormessage += Environment.NewLine + "Backend is not ready try after sometime";
                }
                else if (e.Number == 1045)
                {
                    gcErrormessage += Environment.NewLine + "Connecting to Taltanex server, Kindly wait..";
                }
                else if (e.Number == 1925)
                {
                    gcErrormessage += Environment.NewLine + "You cannot use role ADMIN, GRANT, ALTER or REVOKE";
                }
                else if (e.Number == 12154)
                {
                    gcErrormessage += Environment.NewLine + "Network Error - Kindly try to login again later";
                }
                else if (e.Number == 12203)
                {
                    gcErrormessage += Environment.NewLine + "Connection Timeout - Please try to login again";
                }
                else if (e.Number == 28000)
                {
                    gcErrormessage += Environment.NewLine + "The account is locked, you entered wrong password thrice consecutively, contact quabetec support team";
                }
                else if (e.Number == 28001)
                {
                    gcErrormessage += Environment.NewLine + "Your Password has expired, contact quabetec support team";
                }
                else if (e.Number == 28002)
                {
                    gcErrormessage += Environment.NewLine + "The password will expire in not more than 7 days contact quabetec support team";
                }
                else
                {
                    gcErrormessage = gcErrormessage + Environment.NewLine + e.Message;
                }

                // Closes only an open connection, so a connection that never opened is left
                // untouched.
                if (gcConn.State == ConnectionState.Open) { gcConn.Close(); }
                return "Connection failed.";
            }
            catch (Exception ex)
            {
                int lnLineno = 0;
                if (Regex.IsMatch(ex.StackTrace, @":line (\d+)$")) { if (Regex.Match(ex.StackTrace, @":line (\d+)$").Index > 0) { lnLineno = Convert.ToInt32(Regex.Match(ex.StackTrace, @":line (\d+)$").Groups[1].Value); } }
                // GetCurrentMethod returns the method that contains this catch, so the message
                // names "Initconnection".
                gcErrormessage = "Error: " + ex.Message + Environment.NewLine + "Error occurred in: " + MethodInfo.GetCurrentMethod().Name + " on line no " + lnLineno;
                if (gcConn.State == ConnectionState.Open) { gcConn.Close(); }
                // The method name goes in as the message argument and the composed error text as
                // the title. WriteToErrorLog writes them to the "Message Details" and "Title"
                // lines.
                WriteToErrorLog("Initconnection", ex.StackTrace, gcErrormessage, tcFirmnumber, "");
                return null;
            }
        }
        #endregion
        #region Writetoerrorlog
        /// <summary>
        /// Appends one block of diagnostics to ErrorLogs/Error_Exceptions.txt under the application
        /// base directory, creating the folder if needed. Any failure inside is swallowed here, so
        /// logging never throws to the caller.
        /// </summary>
        public void WriteToErrorLog(string tcMessage, String tcStkTrace, String tcTitle, String tcFirmnumber, String tcClientcode)
        {
            System.IO.FileStream lofileStream = null;
            System.IO.StreamWriter lowriter = null;
            try
            {
                // Paths are joined by plain concatenation, which relies on BaseDirectory ending
                // with a directory separator.
                string folder = System.AppDomain.CurrentDomain.BaseDirectory;
                if (!(System.IO.Directory.Exists(folder + "ErrorLogs")))
                {
                    System.IO.Directory.CreateDirectory(folder + "ErrorLogs");
                }

                // OpenOrCreate followed by an immediate close makes sure the file exists without
                // truncating any existing contents.
                System.IO.FileStream lofileStream1 = new System.IO.FileStream(folder + "ErrorLogs//Error_Exceptions.txt", System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
                System.IO.StreamWriter lowriter1 = new System.IO.StreamWriter(lofileStream1);
                lowriter1.Close();
                lofileStream1.Close();

                string machname = System.Environment.MachineName;
                int cores = System.Environment.ProcessorCount;
                string OSname = System.Environment.OSVersion.ToString();
                long MemUsage = System.Environment.WorkingSet;
                bool shutdown = System.Environment.HasShutdownStarted;
                string username = System.Environment.UserName;

                // FileShare.ReadWrite lets other handles keep the log open for reading or writing
                // while this block is appended.
                lofileStream = new System.IO.FileStream(folder + "ErrorLogs//Error_Exceptions.txt", System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
                lowriter = new System.IO.StreamWriter(lofileStream);
                // This line carries no value. The timestamp is written further down on the "Time
                // log" line.
                lowriter.WriteLine("Dated:");
                lowriter.WriteLine("Client: " + tcClientcode);
                lowriter.WriteLine("Title: " + tcTitle);
                lowriter.WriteLine("Message Details: " + tcMessage);
                lowriter.WriteLine("Stack Trace: " + tcStkTrace);
                lowriter.WriteLine("Machine Name: " + machname);
                lowriter.WriteLine("Core Proc.Count: " + cores);
                lowriter.WriteLine("Operating System: " + OSname);
                lowriter.WriteLine("Memory Current Usage: " + MemUsage);
                lowriter.WriteLine("Is System shutting down?: " + (shutdown ? "Yes" : "No"));
                lowriter.WriteLine("Username: " + username);
                lowriter.WriteLine("Time log: " + DateTime.Now.ToString());
                // Writes gcConn's state, not a connection string. Because callers close the
                // connection before logging, this is normally "Closed".
                lowriter.WriteLine("Connection Srtings: " + gcConn.State.ToString());
                lowriter.WriteLine("-----------------------------END-----------------------------------------");
                lowriter.Close();
                lofileStream.Close();
            }
            catch (Exception ex)
            {
                // If logging itself fails, gcErrormessage is overwritten with this failure,
                // replacing the caller's error text, and the connection and any opened writer and
                // stream are closed.
                int lnLineno = 0;
                if (Regex.IsMatch(ex.StackTrace, @":line (\d+)$")) { if (Regex.Match(ex.StackTrace, @":line (\d+)$").Index > 0) { lnLineno = Convert.ToInt32(Regex.Match(ex.StackTrace, @":line (\d+)$").Groups[1].Value); } }
                gcErrormessage = "Error: " + ex.Message + Environment.NewLine + "Error occurred in: " + MethodInfo.GetCurrentMethod().Name + " on line no " + lnLineno;
                if (gcConn.State == ConnectionState.Open)
                {
                    gcConn.Close();
                }
                if (lowriter != null)
                {
                    lowriter.Close();
                }
                if (lofileStream != null)
                {
                    lofileStream.Close();
                }
            }
        }
        #endregion
        #region getMaster
        /// <summary>
        /// Returns the firm's isinmaster rows, excluding exchinst 'TD' and ordered by company and
        /// scrip name. COMBINEDVALUE joins 19 columns with no separator, so it works as a single
        /// comparison value but cannot be split back into its fields. Only the firm number is
        /// bound, and tcMainstring and tcSubstring are inserted as raw SQL.
        /// </summary>
        public DataTable getIsinmaster(int tnAngleselection, int tnDatasessionid, String tcDbfalias, String tcMainstring, string tcSubstring, string tcBackend, int tnIndexOrder)
        {
            String lcSelect;
            try
            {
                // Needs the connection Initconnection opened. Otherwise it returns null without
                // logging.
                if (gcConn.State != ConnectionState.Open)
                {
                    gcErrormessage = "Not connected to server.";
                    return null;
                }
                var ldtisinmaster = new DataTable();
                lcSelect = "";
                lcSelect += " select TO_CHAR(SEGMENT)||TO_CHAR(EXCHCODE)||TO_CHAR(EXCHINST)||TO_CHAR(SERIES)||TO_CHAR(COMPANYNAME)||TO_CHAR(SCRIPCODE)||TO_CHAR(SCRIPNAME)";
                lcSelect += "||TO_CHAR(ISSUERATE)||TO_CHAR(ISSUEDATE)||TO_CHAR(TICKERSYMBOL)||TO_CHAR(INSTRUMENTTYPE)||TO_CHAR(BONDTYPE)||TO_CHAR(ISINCODE)";
                lcSelect += "||TO_CHAR(NEXTINTERESTDATE)||TO_CHAR(INTERESTPAYMENT)||TO_CHAR(MATURITYDATE)||TO_CHAR(EXTENDMATDATE)||TO_CHAR(CONFIRMMATDT)||TO_CHAR(FACEVALUE) as COMBINEDVALUE ";
                lcSelect += ",ISINCODE as ISIN,SCRIPNAME ";
                lcSelect = lcSelect + "  from   isinmaster where settor=:firmnumber";
                // Both fragments land between "settor=:firmnumber" and "and exchinst", so each
                // must be empty or a complete clause starting with a conjunction. For example, "
                // and segment='X'" gives "where settor=:firmnumber and segment='X' and
                // exchinst...".
                lcSelect = lcSelect + tcMainstring + tcSubstring + " ";
                lcSelect += "  and exchinst !='TD'  ";
                lcSelect += "  	Order By company,Scripname ";
                OracleCommand loCommand = new OracleCommand(lcSelect, gcConn);
                // Named binding matches :firmnumber by name rather than by position.
                loCommand.BindByName = true;
                // A null firm number binds as DBNull. Since settor = NULL is never true in SQL,
                // the result is an empty table.
                loCommand.Parameters.Add("firmnumber", (object)gcFirmnumber ?? DBNull.Value);
                moDataadapter = new OracleDataAdapter(loCommand);
                moDataadapter.Fill(ldtisinmaster);
                // For 12 rows the status reads "OK Total rows fetched from Database server: 12".
                gcErrormessage = "OK Total rows fetched from Database server: " + ldtisinmaster.Rows.Count.ToString();
                // Returns a new table built from the default view. With no sort or filter set, it
                // holds the same rows in the same order.
                return ldtisinmaster.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                int lnLineno = 0;
                if (Regex.IsMatch(ex.StackTrace, @":line (\d+)$")) { if (Regex.Match(ex.StackTrace, @":line (\d+)$").Index > 0) { lnLineno = Convert.ToInt32(Regex.Match(ex.StackTrace, @":line (\d+)$").Groups[1].Value); } }
                gcErrormessage = "Error: " + ex.Message + Environment.NewLine + "Error occurred in: " + MethodInfo.GetCurrentMethod().Name + " on line no " + lnLineno;
                if (gcConn.State == ConnectionState.Open)
                {
                    gcConn.Close();
                }
                WriteToErrorLog("getIsinmaster", ex.StackTrace, gcErrormessage, gcFirmnumber, "");
                return null;
            }
        }
        #endregion
        #region CompanyforExchange_Booktype
        /// <summary>
        /// Returns company names cut to 40 characters, with the query chosen by the absolute value
        /// of tnAngleselection (1, 2 or 6). Any other value leaves lcSelect empty. A negative
        /// tnFullstkcode runs the query but discards the result and returns null.
        /// </summary>
        public DataTable CompanyforExchange_Booktype(string tcExchangecode, string tcBooktypecode, int tnFullstkcode, String tcDbfalias, int tnIndexorder, int tnDatasessionid, string tcMainstring, int tnAngleselection)
        {
            var ldtCompany = new DataTable();
            String lcSelect, lcLazysel, lcSelsubsql;



            try
            {
                if (gcConn.State != ConnectionState.Open)
                {
                    gcErrormessage = "Not connected to server.";
                    return null;
                }
                lcSelect = "";
                lcSelsubsql = "";
                lcLazysel = "";
                List<OracleParameter> loParameters = new List<OracleParameter>();
                // The firm number is always bound. Exchange and book type are added only on the
                // path whose SQL references them, so the parameter list matches the bind variables
                // in use.
                loParameters.Add(new OracleParameter("firmnumber", (object)gcFirmnumber ?? DBNull.Value));
                // Math.Abs makes -1 behave like 1. int.MinValue makes Math.Abs throw an
                // OverflowException, which the catch turns into a null return.
                switch (Math.Abs(tnAngleselection))
                {
                    case 1:
                        // tnFullstkcode 1 sums net stock. Any other value, including negatives,
                        // sums blank quantity under the same fullstk alias.
                        if (tnFullstkcode == 1)
                        {
                            lcSelsubsql = " sum(fullstk) as fullstk ";
                        }
                        else
                        {
                            lcSelsubsql = " sum(blankqty) as fullstk ";
                        }
                        lcLazysel = "";
                        // For book type D3, stock rows are kept only if their exchange and ISIN
                        // pair, compared as one concatenated string, appears in lzsaud_file or
                        // lzpro_file for exchange NSE with book type N1.
                        if (tcBooktypecode == "D3")
                        {
                            lcLazysel = "";
                            lcLazysel += " Join (select distinct exchcode,isin";
                            lcLazysel += "    from ( select exchcode,isincode as isin";
                            lcLazysel += "             from   lzsaud_file lz ";
                            lcLazysel += "             where lz.exchcode='NSE' and booktype='N1'";
                            lcLazysel += "             Union All";
                            lcLazysel += "             Select exchcode,isincode as isin";
                            lcLazysel += "             from   lzpro_file lz";
                            lcLazysel += "             where lz.exchcode='NSE' and booktype='N1')";
                            lcLazysel += "        )Y on (d3.exchcode || d3.isin=Y.exchcode || Y.isin)";
                        }
                        // Only when both codes are empty does this return a plain company list
                        // from ISINMASTER. An empty exchange with a book type falls through to the
                        // stock query with that empty exchange code bound.
                        if (string.IsNullOrEmpty(tcExchangecode))
                        {
                            if (string.IsNullOrEmpty(tcBooktypecode))
                            {
                                lcSelect = "";
                                lcSelect += " Select DISTINCT Substr(COMPANYNAME,1,40) AS COMPANYNAME";
                                lcSelect += " from   ISINMASTER";
                                lcSelect += " where 1=1";
                                lcSelect = lcSelect + " and settor=:firmnumber";
                                break;
                            }
                        }
                        lcSelect = "";
                        lcSelect = lcSelect + " Select DISTINCT Substr(COMPANYNAME,1,40) AS COMPANYNAME," + lcSelsubsql + " ";
                        lcSelect += "  from   isinmaster isin";
                        // Per product, exchange and ISIN, fullstk is qty minus blankqty with NULLs
                        // treated as 0. With qty 100 and blankqty 30, fullstk is 70 and blankqty
                        // is 30, so the outer sum gives 70 or 30 depending on tnFullstkcode.
                        lcSelect += " join (select s.prodcode,d3.exchcode,d3.isin,nvl(sum(qty),0)-nvl(sum(blankqty),0) as fullstk,Sum(d3.blankqty) as blankqty";
                        lcSelect += " from   stklimit d3";
                        lcSelect += " join (select distinct exchcode,sycode,prodcode,isin from   scrip1";
                        lcSelect += " ) s on (s.sycode=d3.sycode and s.exchcode=d3.exchcode and s.isin=d3.isin) ";
                        lcSelect = lcSelect + " " + lcLazysel + " ";
                        lcSelect += "  where (d3.qty<>0 or blankqty<>0) ";
                        lcSelect = lcSelect + "  and d3.settor=:firmnumber ";
                        lcSelect = lcSelect + "  and d3.exchcode=:exchcode ";
                        // tcMainstring is inserted raw inside the inner WHERE clause, before its
                        // GROUP BY, so it can filter stklimit rows.
                        lcSelect = lcSelect + "  and d3.booktype=:booktype " + tcMainstring + " ";
                        loParameters.Add(new OracleParameter("exchcode", (object)tcExchangecode ?? DBNull.Value));
                        loParameters.Add(new OracleParameter("booktype", (object)tcBooktypecode ?? DBNull.Value));
                        // The aggregated stock is joined back to isinmaster, with stklimit's
                        // exchcode matched against isinmaster's exchinst.
                        lcSelect += "Group By s.prodcode,d3.exchcode,d3.isin) Y on (y.prodcode=isin.prodcode AND y.exchcode=isin.exchinst and y.isin=isin.isincode)";
                        lcSelect += "  WHERE fullstk <>0 ";
                        // Grouping on the 40-character prefix merges companies whose names share
                        // their first 40 characters into one row with combined stock.
                        lcSelect += "  Group By Substr(COMPANYNAME,1,40)";
                        lcSelect = lcSelect + "  ORDER BY Substr(COMPANYNAME,1,40)";
                        break;
                    case 2:
                        lcSelect = "";
                        // Lists every COMPMAST company joined to stklimit by sycode, skipping
                        // sycode 0. It returns net stock per company, ISIN, exchange and book
                        // type, with no exchange or book type filter.
                        lcSelect += " Select DISTINCT Substr(comp,1,40) as COMPANYNAME,(nvl(sum(qty),0)-nvl(sum(blankqty),0)) as Fullstk";
                        lcSelect += ",stk.isin,stk.exchcode,stk.booktype";
                        lcSelect += " from   STKLIMIT STK, COMPMAST MST";
                        lcSelect += "  WHERE stk.sycode = mst.sycode";
                        lcSelect = lcSelect + "  AND stk.settor=:firmnumber";
                        lcSelect += "  AND stk.sycode <> 0";
                        lcSelect = lcSelect + " Group BY  mst.comp";
                        lcSelect += ",stk.isin,stk.exchcode,stk.booktype";
                        lcSelect = lcSelect + " ORDER BY Substr(comp,1,40)";
                        break;
                    case 6:
                        lcSelect = "";
                        // Gives the distinct company names in COMPMAST for the firm, without stock
                        // figures.
                        lcSelect += " SELECT DISTINCT Substr(comp,1,40) as COMPANYNAME";
                        lcSelect += " from   COMPMAST ";
                        lcSelect += " where 1=1";
                        lcSelect = lcSelect + " and settor=:firmnumber";
                        break;
                }
                OracleCommand loCommand = new OracleCommand(lcSelect, gcConn);
                loCommand.BindByName = true;
                foreach (OracleParameter loParameter in loParameters)
                {
                    loCommand.Parameters.Add(loParameter);
                }
                moDataadapter = new OracleDataAdapter(loCommand);
                moDataadapter.Fill(ldtCompany);
                // A negative tnFullstkcode discards the filled rows, reports 0 rows, closes the
                // connection and returns null, so Initconnection is needed again.
                if (tnFullstkcode >= 0)
                {
                    gcErrormessage = "OK Total rows fetched from Database server: " + ldtCompany.Rows.Count.ToString();
                    return ldtCompany;
                }
                gcErrormessage = "Total rows fetched from Database server: 0";
                if (gcConn.State == ConnectionState.Open)
                {
                    gcConn.Close();
                }
                return null;
            }
            catch (Exception ex)
            {
                int lnLineno = 0;
                // Same line-number extraction as in Initconnection. The message names this method,
                // the connection is closed, and the error is logged with the firm number.
                if (Regex.IsMatch(ex.StackTrace, @":line (\d+)$")) { if (Regex.Match(ex.StackTrace, @":line (\d+)$").Index > 0) { lnLineno = Convert.ToInt32(Regex.Match(ex.StackTrace, @":line (\d+)$").Groups[1].Value); } }
                gcErrormessage = "Error: " + ex.Message + Environment.NewLine + "Error occurred in: " + MethodInfo.GetCurrentMethod().Name + " on line no " + lnLineno;
                if (gcConn.State == ConnectionState.Open)
                {
                    gcConn.Close();
                }
                WriteToErrorLog("CompanyforExchange_Booktype", ex.StackTrace, gcErrormessage, gcFirmnumber, "");
                return null;
            }
        }
        #endregion

    }
}
