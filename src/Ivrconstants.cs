/*
 * Holds only string constants, so every SQL statement they form is fixed text plus the values
 * placed between fragments. Each SQL fragment starts with its own space, so fragments can be
 * joined end to end. Fragments that end in an open quote, such as cAndclientcode, need a value and
 * then cFixedquotes, or cClosebracket after an in list. The filter fragments begin with and, which
 * is why a select that lacks a where clause needs cWherecondition first.
 */
namespace Ivrconstants.ivrlibrary
{
    /// <summary>
    /// The constants that NetFinalDelivery reads: its messages, the values it compares, the
    /// column names of its tables and the fragments that it joins, in order, into its SQL over db/schema.sql.
    /// </summary>
    public static class ivrlibrary
    {
        // Messages and the catch block, as in the other methods.
        public const string cEmpty = "";
        public const string cOK = "OK";
        public const string cNotconnected = "Not connected to server.";
        /// <summary>
        /// The row count is appended to this text; with ten rows it reads OK Total rows fetched
        /// from Database server: 10, as the tests expect.
        /// </summary>
        public const string cRecordcount = "OK Total rows fetched from Database server: ";
        public const string cLinepattern = @":line (\d+)$";
        /// <summary>
        /// The tests expect the gcErrormessage of a failed job to start with this text.
        /// </summary>
        public const string cErrorprefix = "Error: ";
        public const string cErrormethod = "Error occurred in: ";
        public const string cAtline = " on line no ";
        public const string cMethodname = "NetFinalDelivery";
        // The caller under which the connection stays open, as in GlobalNetOutstandingPosition.
        public const string cPositionreportcaller = "GETPOSITIONREPORT";

        // Compared values. Branch ids beginning cBranchprefix, other than cAllbranches, see only their branch.
        public const string cOracle = "Oracle";
        public const string cBranchprefix = "Y";
        public const string cAllbranches = "YBPM";
        public const string cStatusflag = "Y";
        public const string cPhysical = "P";
        public const string cCut = "CUT";
        public const string cCuttype2 = "CUT2";
        public const string cCuttype3 = "CUT3";
        public const string cCuttype4 = "CUT4";
        public const string cPf = "PF";
        public const string cSec = "SEC";
        public const string cFo = "FO";
        public const string cCapcint = "CAPCINT";
        /// <summary>
        /// This is a .NET date format that matches the mask mm/dd/yyyy in cPoaexpiryend, so a date
        /// formatted with it parses in to_date; the two must change together.
        /// </summary>
        public const string cMMddyyyy = "MM/dd/yyyy";
        /// <summary>
        /// As a DataView sort expression this orders by folio and then isin, both as text, so folio
        /// F10 falls between F1 and F2, as the tests expect.
        /// </summary>
        public const string cFoliocontinousasccending = "folio,isin";

        // Aliases handed to the helpers, which don't read them.
        public const string cNodeliverytype = "nodeliveryinformation";
        public const string cBeneficiarytype = "beneficiarymaster";
        public const string cCompanyalias = "cat";
        public const string cIsinmasteralias = "xz";

        // Column names. cIsin, cMarketrate, cSecurityname, cCmpexchcd and cBookstatus are also those of
        // the helpers' rows; cAccount_type and cSequence_no meet getBeneficiarymaster's key DPID, DPClientId.
        public const string cFolio = "folio";
        public const string cIsin = "isin";
        public const string cScripcode = "scripcode";
        public const string cScripcodesrc = "scripcodesrc";
        public const string cHolderqty = "holderqty";
        public const string cTodaystatusinqtydr = "todaystatusinqtydr";
        public const string cTodaystatusoutqtycr = "todaystatusoutqtycr";
        public const string cMaterialinqtydr = "materialinqtydr";
        public const string cMaterialoutqntycr = "materialoutqntycr";
        public const string cBalanceqty = "balanceqty";
        public const string cHoldercr = "holdercr";
        public const string cNodelivery = "nodelivery";
        public const string cTradingqty = "tradingqty";
        public const string cMarketableqty = "marketableqty";
        public const string cMarketrateinr = "marketrateinr";
        /// <summary>
        /// The column is named rate; in the tests, F1 has rate 105 and marketrateinr 21525, which
        /// is its 205 marketable shares times 105.
        /// </summary>
        public const string cMarketrate = "rate";
        public const string cSecurityname = "scripname";
        public const string cCmpexchcd = "exchcode";
        public const string cBookstatus = "booktype";
        public const string cNegativebal = "negativebal";
        public const string cNetqty = "netqty";
        public const string cAdjqty = "adjqty";
        public const string cSharesqty = "sharesqty";
        public const string cPoaqty = "poaqty";
        public const string cEntity_type = "entity_type";
        public const string cSharetype = "sharetype";
        public const string cBalancetype = "balancetype";
        public const string cAccount_type = "account_type";
        public const string cSequence_no = "sequence_no";
        public const string cEntityflag = "entityflag";
        public const string cStatuscode = "statuscode";
        public const string cTransactiontype = "transactiontype";
        public const string cPledgeflag = "pledgeflag";
        public const string cBeneaccount = "beneaccount";
        public const string cBenedebitqty = "benedebitqty";
        public const string cBenecreditqty = "benecreditqty";
        public const string cSubstatus = "substatus";

        // Shared pieces of the SQL.
        public const string cFixedquotes = "'";
        /// <summary>
        /// Closes a quoted value and an in list together, as in ('A','B').
        /// </summary>
        public const string cClosebracket = "')";
        /// <summary>
        /// This condition is always true, so the and fragments can follow a from clause without
        /// checking whether another filter came first.
        /// </summary>
        public const string cWherecondition = " where 1=1";

        // The result: physical holdings per folio and ISIN, with the columns that the method fills.
        public const string cResultsql1 = " select folio,";
        public const string cResultsql2 = " isin,";
        public const string cResultsql3 = " scripcode,";
        /// <summary>
        /// Joined from cResultsql1 to cResultsql19, these read select folio, isin, scripcode, qty
        /// as holderqty, then constant placeholders, from holding where 1=1; only those first four
        /// columns come from the table.
        /// </summary>
        public const string cResultsql4 = " qty as holderqty,";
        public const string cResultsql5 = " 0.0 as todaystatusinqtydr,";
        public const string cResultsql6 = " 0.0 as todaystatusoutqtycr,";
        public const string cResultsql7 = " 0.0 as materialinqtydr,";
        public const string cResultsql8 = " 0.0 as materialoutqntycr,";
        public const string cResultsql9 = " 0.0 as balanceqty,";
        public const string cResultsql10 = " 0.0 as holdercr,";
        public const string cResultsql11 = " 0.0 as nodelivery,";
        public const string cResultsql12 = " 0.0 as tradingqty,";
        public const string cResultsql13 = " 0.0 as marketableqty,";
        public const string cResultsql14 = " 0.0 as marketrateinr,";
        public const string cResultsql15 = " 0.0 as rate,";
        public const string cResultsql16 = " ' ' as scripname,";
        public const string cResultsql17 = " ' ' as exchcode,";
        public const string cResultsql18 = " ' ' as booktype,";
        /// <summary>
        /// This fragment ends the select and opens the where clause itself, so cAndaccounttype can
        /// follow directly; with a value X and cFixedquotes, the query ends and accounttype='X'.
        /// </summary>
        public const string cResultsql19 = " 0.0 as negativebal from holding where 1=1";
        public const string cAndaccounttype = " and accounttype='";

        // The firm's areas.
        public const string cAreasql1 = " select entity_type,";
        public const string cAreasql2 = " sharetype,";
        public const string cAreasql3 = " balancetype,";
        public const string cAreasql4 = " folio,";
        public const string cAreasql5 = " account_type,";
        public const string cAreasql6 = " sequence_no";
        public const string cAreasql7 = " from area where 1=1";
        /// <summary>
        /// Joined with a firm value and cFixedquotes after cAreasql1 to cAreasql7, this limits the
        /// area rows to one firm; its entity_type, sharetype, balancetype, account_type and
        /// sequence_no are names the trans and demat fragments also use.
        /// </summary>
        public const string cAndareafirmnumber = " and firmnumber='";

        // The client's net transactions, plans CUT, PF, SEC and FO and the AMC CAPCINT left out.
        public const string cTranssql1 = " select folio,";
        public const string cTranssql2 = " isin,";
        /// <summary>
        /// Renaming scripcode to scripcodesrc keeps these rows apart from the scripcode column of
        /// the result rows.
        /// </summary>
        public const string cTranssql3 = " scripcode as scripcodesrc,";
        public const string cTranssql4 = " entity_type,";
        public const string cTranssql5 = " sharetype,";
        public const string cTranssql6 = " balancetype,";
        public const string cTranssql7 = " sum(qty) as netqty,";
        /// <summary>
        /// For one group with quantities 30 and -10, netqty is 20 and todaystatusinqtydr is 30,
        /// because the case expression sums only positive quantities.
        /// </summary>
        public const string cTranssql8 = " sum(case when qty>0 then qty else 0 end) as todaystatusinqtydr,";
        public const string cTranssql9 = " sum(adjqty) as adjqty";
        /// <summary>
        /// Nothing follows trans but filters, so cWherecondition must come next, before the firm,
        /// branch, plan and client fragments.
        /// </summary>
        public const string cTranssql10 = " from trans";
        public const string cAndfirmcondition = " and firmnumber='";
        public const string cAndbranchid = " and branchcode='";
        /// <summary>
        /// Joined as cPlanprefix, CUT, cPlanseparator, PF, cPlanmiddle, SEC, cPlanseparator, FO,
        /// cFixedquotes, cAndcapcint, CAPCINT and cFixedquotes, these give and plantype not in
        /// ('CUT','PF','SEC','FO') and amc&lt;&gt;'CAPCINT'. Because cAndcapcint starts with the
        /// closing bracket, the last plan needs cFixedquotes before it.
        /// </summary>
        public const string cPlanprefix = " and plantype not in ('";
        public const string cPlanseparator = "','";
        public const string cPlanmiddle = "','";
        public const string cAndcapcint = ") and amc<>'";
        public const string cAndclientcode = " and clientcode='";
        /// <summary>
        /// The group by must name every column of cTranssql1 to cTranssql6 that is not summed,
        /// which is why scripcode appears here rather than its alias.
        /// </summary>
        public const string cTranssql11 = " group by folio,";
        public const string cTranssql12 = " isin,";
        public const string cTranssql13 = " scripcode, entity_type,";
        public const string cTranssql14 = " sharetype, balancetype";
        public const string cTranssql15 = " order by folio,";
        public const string cTranssql16 = " isin,";
        public const string cTranssql17 = " entity_type,";
        public const string cTranssql18 = " sharetype,";
        public const string cTranssql19 = " balancetype";

        // The day's shares received and given.
        public const string cAndsharefirm = " and firmnumber in ('";
        public const string cSharesrecsql1 = " select folio,";
        public const string cSharesgivsql1 = " select folio,";
        public const string cSharessql2 = " isin,";
        public const string cSharessql3 = " scripcode as scripcodesrc,";
        public const string cSharessql4 = " exchcode,";
        public const string cSharessql5 = " booktype,";
        /// <summary>
        /// Receipts sum recqty and issues sum givqty under the same name, sharesqty, so both result
        /// sets have one shape.
        /// </summary>
        public const string cSharesrecsql6 = " sum(recqty) as sharesqty";
        public const string cSharesgivsql6 = " sum(givqty) as sharesqty";
        public const string cSharessql7 = " from sharesmovement";
        /// <summary>
        /// Comparing to_char with yyyymmdd on both sides keeps only movements dated today, whatever
        /// their time of day.
        /// </summary>
        public const string cSharessql8 = " where to_char(trandate,'yyyymmdd')=to_char(sysdate,'yyyymmdd')";
        public const string cSharesrecwhere = " and recqty<>0";
        /// <summary>
        /// This opens a bracket that cSharesgivend closes, so any condition placed between them is
        /// grouped with the givqty test.
        /// </summary>
        public const string cSharesgivwhere = " and (givqty<>0";
        public const string cSharesgivend = ")";
        public const string cSharesrecclient = " and clientcode='";
        public const string cSharesgivclient = " and clientcode='";
        public const string cSharesrecsql9 = " group by folio,";
        public const string cSharesgivsql9 = " group by folio,";
        public const string cSharesrecsql10 = " isin,";
        public const string cSharesgivsql10 = " isin,";
        public const string cSharessql11 = " scripcode,";
        public const string cSharesrecsql12 = " exchcode,";
        public const string cSharesgivsql12 = " exchcode,";
        public const string cSharessql13 = " booktype";
        public const string cSharessql14 = " isin,";
        public const string cSharessql15 = " exchcode,";
        public const string cSharesrecsql16 = " booktype";
        public const string cSharesgivsql16 = " booktype";

        // Demat issues (through the depository) and beneficiary adjustments.
        public const string cAnddematfirm = " and firmnumber in ('";
        public const string cDematsql1 = " select folio,";
        public const string cDematsql2 = " isin,";
        /// <summary>
        /// This fragment ends in a comma, so an issue or adjustment column list must come between
        /// it and cDematsql4.
        /// </summary>
        public const string cDematsql3 = " account_type,";
        public const string cDematsql4 = " from demattrans";
        public const string cDematissuesql1 = " sequence_no,";
        public const string cDematissuesql2 = " entity_type,";
        public const string cDematissuesql3 = " sharetype,";
        public const string cDematissuesql4 = " balancetype,";
        public const string cDematissuesql5 = " entityflag,";
        public const string cDematissuesql6 = " statuscode,";
        public const string cDematissuesql7 = " transactiontype,";
        public const string cDematissuesql8 = " pledgeflag,";
        public const string cDematissuesql9 = " beneaccount,";
        /// <summary>
        /// debitqty and creditqty are renamed benedebitqty and benecreditqty, the same names the
        /// adjustment query gives its sums.
        /// </summary>
        public const string cDematissuesql10 = " debitqty as benedebitqty,";
        public const string cDematissuesql11 = " creditqty as benecreditqty";
        public const string cDematissueclient = " and clientcode='";
        public const string cDematissueflag = " and depository='";
        public const string cDpqtyformat = " and dpqtyformat=";
        /// <summary>
        /// cDpqtyformat and this fragment end without a quote, so their values go in unquoted, as
        /// numbers.
        /// </summary>
        public const string cTransqtyformat = " and transqtyformat<=";
        public const string cDematissuesql12 = " order by folio,";
        public const string cDematissuesql13 = " isin";
        public const string cBeneadjsql1 = " sequence_no,";
        public const string cBeneadjsql2 = " sum(debitqty) as benedebitqty, sum(creditqty) as benecreditqty";
        public const string cBeneadjclient = " and clientcode='";
        public const string cBeneadjflag = " and adjustflag='";
        /// <summary>
        /// Grouping by scripcode and sequence_no as well gives one adjustment row per folio, isin,
        /// scripcode, account type and sequence, with debits and credits summed separately.
        /// </summary>
        public const string cBeneadjsql3 = " group by folio, isin, scripcode, account_type, sequence_no";
        public const string cBeneadjsql4 = " order by folio, isin";

        // The POA (trading) quantity that has not expired by the given date.
        public const string cAndpoafirm = " and firmnumber in ('";
        public const string cPoasql1 = " select clientcode,";
        public const string cPoasql2 = " folio,";
        public const string cPoasql3 = " scripcode as scripcodesrc, sum(qty) as poaqty";
        public const string cPoasql4 = " from poa";
        /// <summary>
        /// Joined with a date formatted by cMMddyyyy and then cPoaexpiryend, this keeps only POA
        /// rows whose expirydate is on or after that date.
        /// </summary>
        public const string cPoaexpiry = " and expirydate>=to_date('";
        public const string cPoaexpiryend = "','mm/dd/yyyy')";
        public const string cPoaclient = " and clientcode='";
        public const string cPoasql5 = " group by clientcode,";
        public const string cPoasql6 = " folio,";
        public const string cPoasql7 = " isin";
        public const string cPoasql8 = " order by folio,";
        public const string cPoasql9 = " isin";
    }
}
