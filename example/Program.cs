// A caller's part: Initconnection on the stand-in (with example/data.sql loaded), then each job once.
using System;
using System.Data;
using Ivrresponder;

string lcSource = (Environment.GetEnvironmentVariable("IVR_DB_HOST") ?? "127.0.0.1") + ":" + (Environment.GetEnvironmentVariable("IVR_DB_PORT") ?? "55432") + "/" + (Environment.GetEnvironmentVariable("IVR_DB_NAME") ?? "ivr");
var loIvr = new Ivr();
// These are the same fixed arguments that the tests' Connect passes; the tests show that the
// branch id YB1 becomes gcBranchcode B1.
string lcResult = loIvr.Initconnection(lcSource, Environment.GetEnvironmentVariable("IVR_DB_USER") ?? "ivr", Environment.GetEnvironmentVariable("IVR_DB_PASSWORD") ?? "ivr",
    "0013", "2026", "", "", 1, DateTime.Today, "YB1", false, "");
Console.WriteLine("Initconnection: \"" + lcResult + "\", IP address " + loIvr.gcLoginipaddress + " " + loIvr.gcErrormessage);
// Success is empty text; any other text, or the null that an unknown session gives in the tests,
// ends the run with exit code 1 before any job runs.
if (lcResult != "")
{
    return 1;
}
// The arguments are, in order, message, stack trace, title, then a firm value and the client, as
// the record the tests read back shows.
loIvr.WriteToErrorLog("example", "", "Example entry", loIvr.gcFirmnumber, "C7");
Console.WriteLine("WriteToErrorLog: " + AppContext.BaseDirectory + "ErrorLogs/Error_Exceptions.txt");
Show("getIsinmaster", loIvr.getIsinmaster(1, 1, "", "", "", "Oracle", 1));
Show("CompanyforExchange_Booktype angle 1", loIvr.CompanyforExchange_Booktype("", "", 1, "", 1, 1, "", 1));
Show("CompanyforExchange_Booktype angle 1, NSE N1", loIvr.CompanyforExchange_Booktype("NSE", "N1", 1, "", 1, 1, "", 1));
Show("CompanyforExchange_Booktype angle 1, NSE D3", loIvr.CompanyforExchange_Booktype("NSE", "D3", 1, "", 1, 1, "", 1));
Show("CompanyforExchange_Booktype angle 2", loIvr.CompanyforExchange_Booktype("", "", 1, "", 1, 1, "", 2));
Show("CompanyforExchange_Booktype angle 6", loIvr.CompanyforExchange_Booktype("", "", 1, "", 1, 1, "", 6));
Show("Closingmarketrate cash, angle 1", loIvr.Closingmarketrate(1, false, 1));
Show("Closingmarketrate cash, the firm's ISINs", loIvr.Closingmarketrate(1, false, 2));
Show("Closingmarketrate derivatives, angle 1", loIvr.Closingmarketrate(1, true, 1));
Show("Closingmarketrate derivatives, the firm's ISINs", loIvr.Closingmarketrate(1, true, 2));
Show("getBeneficiarymaster, other firms", loIvr.getBeneficiarymaster(1, "", 1));
Show("getBeneficiarymaster", loIvr.getBeneficiarymaster(1, "", 2));
Show("GetNoDeliveryInformation, last 180 days", loIvr.GetNoDeliveryInformation("", "", 0, "", 1));
Show("GetNoDeliveryInformation, NSE N1 vallan 3", loIvr.GetNoDeliveryInformation("NSE", "N1", 3, "", 1));
var loAliases = new DataTable();
loAliases.Columns.Add("D_field");
loAliases.Columns.Add("D_alias");
loAliases.Columns.Add("D_Alias2");
loAliases.Rows.Add("Cboard", "Board", "Board of directors");
// Clone copies the columns but no rows, so the first table is empty; Cboard is read from the
// second table, which the tests show yields its D_Alias2 text, Board of directors.
Console.WriteLine("getdescription(\"Cboard\"): " + loIvr.getdescription("Cboard", loAliases.Clone(), loAliases));
// NetFinalDelivery closes the connection when it is done, so it comes last.
Show("NetFinalDelivery for C7, angle 2", loIvr.NetFinalDelivery(2, 1, "Oracle", "", "C7", "", 0, DateTime.Today, "", "", "", "", 0));
return 0;

// Prints the job name with whatever gcErrormessage holds after the call, then one line per row; a
// null table prints that line alone.
void Show(string tcJob, DataTable toTable)
{
    Console.WriteLine();
    Console.WriteLine(tcJob + ": " + loIvr.gcErrormessage);
    if (toTable == null)
    {
        return;
    }
    foreach (DataRow loRow in toTable.Rows)
    {
        // Convert.ToString turns DBNull cells into empty text, so null columns show as nothing
        // between the separators.
        Console.WriteLine("  " + string.Join(" | ", Array.ConvertAll(loRow.ItemArray, Convert.ToString)));
    }
}
