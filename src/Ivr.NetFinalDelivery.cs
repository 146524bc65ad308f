/*
 * Builds one client's net security position table, with one row per folio and ISIN, from a chain
 * of Oracle queries run over the shared connection gcConn. A seed query fixes the result table's
 * columns and its folio-plus-ISIN key. Rows from each source query (transactions, shares received,
 * shares given, POA, beneficiary adjustments and demat issue lines) are then merged into it,
 * either by adding to an existing row's quantity columns or by adding a new zero-filled row. After
 * the merges, every row gets an exchange code, book status, security name and, on request, a
 * closing rate. Its net and marketable quantities are computed, and a sorted copy is returned.
 * Helper methods report success through the leading two characters of the shared gcErrormessage
 * field, and any failure ends in a null return with gcErrormessage describing why.
 */
using System;

using Oracle.DataAccess.Client;
using System.Data;
using System.Diagnostics;

namespace Ivrresponder
{
    public partial class Ivr
    {
        /// <summary>
        /// Returns the merged position table for tcClientcode, or null when the connection is
        /// closed, a helper reports failure, or any exception is caught. When tnIgnorefirmnumber is
        /// 0, each query is filtered by gcFirmnumber. When it is 1, the caller-built fragments
        /// tcSharesrec, tcSharesgiv, tcDematstring and tcPoaFilter are used instead.
        /// tnAngleselection of 2 or -2 adds market rates, and tnSoftwaretype of 1 drops rows whose
        /// marketable quantity is zero. tnDatasessionid is passed through to the helper calls.
        /// </summary>
        public DataTable NetFinalDelivery(int tnAngleselection, int tnDatasessionid, string tcBackend, string tcDbfalias, string tcClientcode, string tcSubstring,
        int tnIgnorefirmnumber, DateTime tdPoadate, string tcSharesrec, string tcSharesgiv, string tcDematstring, string tcPoaFilter, int tnSoftwaretype)
        {
            string lcString;
            string lcSql;
            // Accumulator for the whole method; its columns come from the seed query, and every
            // later loop writes into it through Rows.Find on its folio-plus-ISIN key.
            DataTable loDaresult;
            // One table per source query or helper call; each is filled once and read by a single
            // merge or lookup loop.
            DataTable loDaarea = new DataTable();
            DataTable loDatrans = new DataTable();
            DataTable loDanodelivery = new DataTable();
            DataTable loDaholding = new DataTable();
            DataTable loDademat = new DataTable();
            DataTable loDadematissue = new DataTable();
            DataTable loDabeneadj = new DataTable();
            DataTable loDabenepoa = new DataTable();
            DataTable loDaholder = new DataTable();
            DataTable loDaclosing = new DataTable();
            DataTable loDaexchange = new DataTable();
            DataTable loDaisinmaster = new DataTable();
            string lcBranchcriteria;
            string lcExchangecriteria;
            string lcCutpf;
            string lcCutsec;
            string lcCut;
            string lcFolio;
            string lcAmc;
            string lcPlan;
            string lcDepository;
            int lnDp_qtyformat;
            int lnTrans_qtyformat;
            // Holds the Nodelivery value for a new row in the frozen-holder branch: the credit
            // quantity when positive, otherwise the negated debit quantity.
            double lnBursreceipts;
            // Per-row net quantity computed in the final pass; its sign decides whether it is
            // stored as Balanceqty or as Negativebal.
            double lnNetbalance;
            string lcSharecriteria;
            string lcDematcriteria;
            string lcAccounttype;
            bool llHolderstatus;
            bool llExecute;
            int lnI;
            int lnLineno;
            DataRow loDrnodelivery;
            DataRow loDrtrans;
            DataRow loDrtransnew;
            DataRow loDrtransnet;
            int lnTransindex;
            DataRow loDrpoa;
            DataRow loDrpoanew;
            int lnPoaindex;
            DataRow loDrholder;
            int lnHolderindex;
            DataRow loDradj;
            DataRow loDradjnew;
            int lnAdjindex;
            DataRow loDrholding;
            DataRow loDrholdingnew;
            int lnHoldingindex;
            DataRow loDrdemat;
            DataRow loDrdematnew;
            int lnDematindex;
            DataRow loDrbene;
            int lnBeneindex;
            DataRow loDrdematissue;
            DataRow loDrdematissuenew;
            int lnDematissueindex;
            DataRow loDrdelivery;
            DataRow loDrdeliverynew;
            int lnDeliveryindex;
            DataRow loDrreceipt;
            DataRow loDrreceiptnew;
            int lnReceiptindex;
            DataRow loDrfreeze;
            DataRow loDrfreezenew;
            int lnFreezeindex;
            DataRow loDradjust;
            int lnAdjustindex;
            DataRow loDrarea;
            DataRow loDrareamatch;
            int lnAreaindex;
            DataRow loDrindex;
            int lnFoundindex;
            int lnRecsindex;
            DataRow loDrclosing;
            int lnClosingindex;

            try
            {
                // The method never opens the connection itself, so the caller must open gcConn
                // first; a closed connection yields null with the not-connected message in
                // gcErrormessage.
                if (gcConn.State != ConnectionState.Open)
                {
                    gcErrormessage = Ivrconstants.ivrlibrary.ivrlibrary.cNotconnected;
                    return null;
                }
                // The client code is pasted directly into several SQL literals below. A null
                // becomes an empty string and each single quote is doubled, so that a code such as
                // O'NEIL reaches the SQL as O''NEIL inside the quotes.
                tcClientcode = (tcClientcode ?? "").Replace("'", "''");
                lcSharecriteria = "";
                lcSql = "";
                // Working variables are reset here; most are assigned again before use further
                // down.
                loDaresult = new DataTable();
                lcAccounttype = null;
                lcExchangecriteria = null;
                lcBranchcriteria = null;
                lcCutpf = null;
                lcCutsec = null;
                lcCut = null;
                lcFolio = null;
                lcAmc = null;
                lcPlan = null;
                lcDepository = null;
                lnDp_qtyformat = 0;
                lnTrans_qtyformat = 0;
                lnBursreceipts = 0;
                lnNetbalance = 0;
                lcDematcriteria = null;
                lcString = null;
                llHolderstatus = false;
                llExecute = false;
                // With the firm filter switched off, tcSubstring is cleared, so the transaction
                // query's where clause receives no extra fragment from it.
                if (tnIgnorefirmnumber == 1)
                {
                    tcSubstring = "";
                }
                // This account type is appended as the last condition of the seed query below.
                lcAccounttype = Ivrconstants.ivrlibrary.ivrlibrary.cPhysical;
                if (tcBackend == Ivrconstants.ivrlibrary.ivrlibrary.cOracle)
                {
                    lcSql = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                    // The seed query is concatenated from fixed fragments and closed with the
                    // account-type condition; it is built only for the Oracle backend.
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cResultsql1;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cResultsql2;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cResultsql3;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cResultsql4;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cResultsql5;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cResultsql6;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cResultsql7;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cResultsql8;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cResultsql9;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cResultsql10;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cResultsql11;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cResultsql12;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cResultsql13;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cResultsql14;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cResultsql15;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cResultsql16;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cResultsql17;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cResultsql18;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cResultsql19;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cAndaccounttype + lcAccounttype + Ivrconstants.ivrlibrary.ivrlibrary.cFixedquotes;
                }
                // moDataadapter is a shared field, and it is replaced by a new adapter for each
                // query in this method.
                moDataadapter = new OracleDataAdapter(lcSql, gcConn);
                moDataadapter.Fill(loDaresult);
                // The composite key of folio and ISIN makes Rows.Find possible. Adding a second
                // row with the same pair would throw a ConstraintException, which is why every
                // merge loop calls Find before it calls NewRow and Add.
                loDaresult.PrimaryKey = new DataColumn[2] { loDaresult.Columns[Ivrconstants.ivrlibrary.ivrlibrary.cFolio], loDaresult.Columns[Ivrconstants.ivrlibrary.ivrlibrary.cIsin] };
                lcSql = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                // The area query is limited to the current firm through gcFirmnumber and is used
                // only by the fallback branch of the demat issue loop.
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cAreasql1;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cAreasql2;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cAreasql3;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cAreasql4;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cAreasql5;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cAreasql6;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cAreasql7;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cAndareafirmnumber + gcFirmnumber + Ivrconstants.ivrlibrary.ivrlibrary.cFixedquotes;
                moDataadapter = new OracleDataAdapter(lcSql, gcConn);
                moDataadapter.Fill(loDaarea);
                // The six-part key matches the six values looked up at the area check near the end
                // of the demat issue loop. Find needs the whole tuple to match, so a row that
                // differs in any part, for example sequence number, is treated as not found.
                loDaarea.PrimaryKey = new DataColumn[6] { loDaarea.Columns[Ivrconstants.ivrlibrary.ivrlibrary.cEntity_type], loDaarea.Columns[Ivrconstants.ivrlibrary.ivrlibrary.cSharetype], loDaarea.Columns[Ivrconstants.ivrlibrary.ivrlibrary.cBalancetype], loDaarea.Columns[Ivrconstants.ivrlibrary.ivrlibrary.cFolio], loDaarea.Columns[Ivrconstants.ivrlibrary.ivrlibrary.cAccount_type], loDaarea.Columns[Ivrconstants.ivrlibrary.ivrlibrary.cSequence_no] };
                // Exchange criteria stays empty in this method, so it contributes nothing to the
                // where clauses it is appended to.
                lcExchangecriteria = "";
                lcBranchcriteria = "";
                // Only branch ids starting with the branch prefix, other than the all-branches
                // value, add a branch filter using gcBranchcode. An empty gcBranchid makes
                // Substring throw, and the catch turns that into a null result.
                if (gcBranchid.Substring(0, 1) == Ivrconstants.ivrlibrary.ivrlibrary.cBranchprefix)
                {
                    if (gcBranchid != Ivrconstants.ivrlibrary.ivrlibrary.cAllbranches)
                    {
                        lcBranchcriteria = Ivrconstants.ivrlibrary.ivrlibrary.cAndbranchid + gcBranchcode + Ivrconstants.ivrlibrary.ivrlibrary.cFixedquotes;
                    }
                }
                // The plan fragment is assembled from fixed constants only, so it is the same text
                // on every call and is appended to the transaction where clause.
                lcCutpf = Ivrconstants.ivrlibrary.ivrlibrary.cPf;
                lcCutsec = Ivrconstants.ivrlibrary.ivrlibrary.cSec;
                lcCut = Ivrconstants.ivrlibrary.ivrlibrary.cCut;
                lcFolio = Ivrconstants.ivrlibrary.ivrlibrary.cFo;
                lcAmc = Ivrconstants.ivrlibrary.ivrlibrary.cCapcint;
                lcPlan = Ivrconstants.ivrlibrary.ivrlibrary.cPlanprefix + lcCut + Ivrconstants.ivrlibrary.ivrlibrary.cPlanseparator + lcCutpf + Ivrconstants.ivrlibrary.ivrlibrary.cPlanmiddle + lcCutsec + Ivrconstants.ivrlibrary.ivrlibrary.cPlanseparator + lcFolio + Ivrconstants.ivrlibrary.ivrlibrary.cFixedquotes;
                // With the firm filter on, the criterion is the firm condition, and tcSubstring is
                // appended after it unchanged. With it off, both lcSharecriteria and tcSubstring
                // are empty, because tcSubstring was cleared above.
                lcSharecriteria = tnIgnorefirmnumber == 0 ? Ivrconstants.ivrlibrary.ivrlibrary.cAndfirmcondition + gcFirmnumber + Ivrconstants.ivrlibrary.ivrlibrary.cFixedquotes : tcSubstring;
                if (tcBackend == Ivrconstants.ivrlibrary.ivrlibrary.cOracle)
                {
                    lcSql = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql1;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql2;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql3;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql4;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql5;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql6;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql7;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql8;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql9;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql10;
                    // The transaction where clause chains, in order, the firm or caller criterion,
                    // tcSubstring, the empty exchange criterion, the branch criterion and the plan
                    // fragment. Each fragment must carry its own leading connector for the result
                    // to be valid SQL.
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cWherecondition + lcSharecriteria + tcSubstring + lcExchangecriteria + lcBranchcriteria + lcPlan + Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cAndcapcint + lcAmc + Ivrconstants.ivrlibrary.ivrlibrary.cFixedquotes;
                    // The escaped client code sits between the client condition and a closing
                    // quote.
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cAndclientcode + tcClientcode + Ivrconstants.ivrlibrary.ivrlibrary.cFixedquotes;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql11;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql12;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql13;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql14;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql15;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql16;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql17;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql18;
                    lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql19;
                }
                // The transaction rows carry folio, ISIN, share type, entity type, balance type,
                // net quantity, adjusted quantity and the source script code read by the merge
                // loop below.
                moDataadapter = new OracleDataAdapter(lcSql, gcConn);
                moDataadapter.Fill(loDatrans);
                // The no-delivery table is fetched for all ISINs through empty filter arguments,
                // and is then keyed on ISIN, entity type, share type and balance type for the
                // exclusion check in the loop.
                loDanodelivery = GetNoDeliveryInformation("", "", 0, Ivrconstants.ivrlibrary.ivrlibrary.cNodeliverytype, tnDatasessionid);
                // Helpers report through gcErrormessage rather than return codes. A result
                // starting with anything other than the OK marker stops the method with the
                // helper's message left in place. A message shorter than two characters would make
                // Substring throw.
                if (gcErrormessage.Substring(0, 2) != Ivrconstants.ivrlibrary.ivrlibrary.cOK)
                {
                    return null;
                }
                loDanodelivery.PrimaryKey = new DataColumn[4] { loDanodelivery.Columns[Ivrconstants.ivrlibrary.ivrlibrary.cIsin], loDanodelivery.Columns[Ivrconstants.ivrlibrary.ivrlibrary.cEntity_type], loDanodelivery.Columns[Ivrconstants.ivrlibrary.ivrlibrary.cSharetype], loDanodelivery.Columns[Ivrconstants.ivrlibrary.ivrlibrary.cBalancetype] };
                if (gcErrormessage.Substring(0, 2) != Ivrconstants.ivrlibrary.ivrlibrary.cOK)
                {
                    return null;
                }
                // Only transactions with a non-zero net quantity, or with one of the four cut
                // share types, are merged. A zero-quantity row of any other share type is skipped.
                for (lnI = 0; lnI <= loDatrans.Rows.Count - 1; lnI++)
                {
                    if (System.Convert.ToDouble(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cNetqty]) != 0
                        || System.Convert.ToString(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSharetype]) == Ivrconstants.ivrlibrary.ivrlibrary.cCut
                        || System.Convert.ToString(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSharetype]) == Ivrconstants.ivrlibrary.ivrlibrary.cCuttype2
                        || System.Convert.ToString(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSharetype]) == Ivrconstants.ivrlibrary.ivrlibrary.cCuttype3
                        || System.Convert.ToString(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSharetype]) == Ivrconstants.ivrlibrary.ivrlibrary.cCuttype4)
                    {
                        // A transaction whose ISIN, entity type, share type and balance type match
                        // a no-delivery entry is left out of the position entirely.
                        loDrnodelivery = loDanodelivery.Rows.Find(new object[] { loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin], loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cEntity_type], loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSharetype], loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBalancetype] });
                        if (loDrnodelivery == null)
                        {
                            // Looks for an existing position row with the same folio and ISIN, so
                            // that repeated transactions accumulate instead of violating the key.
                            loDrtrans = loDaresult.Rows.Find(new object[] { loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio], loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin] });
                            if (loDrtrans == null)
                            {
                                // Cut share types keep their incoming and adjusted quantities as
                                // they stand. All other types have their net quantity split by
                                // sign, as below.
                                if (System.Convert.ToString(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSharetype]) == Ivrconstants.ivrlibrary.ivrlibrary.cCut
                                    || System.Convert.ToString(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSharetype]) == Ivrconstants.ivrlibrary.ivrlibrary.cCuttype2
                                    || System.Convert.ToString(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSharetype]) == Ivrconstants.ivrlibrary.ivrlibrary.cCuttype3
                                    || System.Convert.ToString(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSharetype]) == Ivrconstants.ivrlibrary.ivrlibrary.cCuttype4)
                                {
                                    loDrtransnew = loDaresult.NewRow();
                                    loDrtransnew[Ivrconstants.ivrlibrary.ivrlibrary.cFolio] = loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio];
                                    loDrtransnew[Ivrconstants.ivrlibrary.ivrlibrary.cIsin] = loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin];
                                    loDrtransnew[Ivrconstants.ivrlibrary.ivrlibrary.cScripcode] = loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cScripcodesrc];
                                    loDrtransnew[Ivrconstants.ivrlibrary.ivrlibrary.cHolderqty] = 0;
                                    loDrtransnew[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusinqtydr] = loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusinqtydr];
                                    loDrtransnew[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr] = 0;
                                    // For cut types, the adjusted quantity feeds Materialinqtydr
                                    // directly, whatever its sign.
                                    loDrtransnew[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialinqtydr] = loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cAdjqty];
                                    loDrtransnew[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr] = 0;
                                    loDrtransnew[Ivrconstants.ivrlibrary.ivrlibrary.cBalanceqty] = 0;
                                    loDrtransnew[Ivrconstants.ivrlibrary.ivrlibrary.cHoldercr] = 0;
                                    loDrtransnew[Ivrconstants.ivrlibrary.ivrlibrary.cNodelivery] = 0;
                                    loDrtransnew[Ivrconstants.ivrlibrary.ivrlibrary.cTradingqty] = 0;
                                    loDrtransnew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketableqty] = 0;
                                    loDrtransnew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrateinr] = 0;
                                    loDrtransnew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrate] = 0;
                                    loDrtransnew[Ivrconstants.ivrlibrary.ivrlibrary.cSecurityname] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                    loDrtransnew[Ivrconstants.ivrlibrary.ivrlibrary.cCmpexchcd] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                    loDrtransnew[Ivrconstants.ivrlibrary.ivrlibrary.cBookstatus] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                    loDaresult.Rows.Add(loDrtransnew);
                                }
                                else
                                {
                                    loDrtransnet = loDaresult.NewRow();
                                    loDrtransnet[Ivrconstants.ivrlibrary.ivrlibrary.cFolio] = loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio];
                                    loDrtransnet[Ivrconstants.ivrlibrary.ivrlibrary.cIsin] = loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin];
                                    loDrtransnet[Ivrconstants.ivrlibrary.ivrlibrary.cScripcode] = loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cScripcodesrc];
                                    loDrtransnet[Ivrconstants.ivrlibrary.ivrlibrary.cHolderqty] = 0;
                                    // The net quantity is split by sign. A net of 40 gives
                                    // Todaystatusinqtydr 40 and Materialinqtydr 0. A net of -50
                                    // gives Todaystatusinqtydr 0 and Materialinqtydr -50, which
                                    // later lowers the net balance by 50.
                                    loDrtransnet[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusinqtydr] = System.Convert.ToDouble(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cNetqty]) > 0 ? loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cNetqty] : (object)0;
                                    loDrtransnet[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr] = 0;
                                    loDrtransnet[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialinqtydr] = System.Convert.ToDouble(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cNetqty]) < 0 ? loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cNetqty] : (object)0;
                                    loDrtransnet[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr] = 0;
                                    loDrtransnet[Ivrconstants.ivrlibrary.ivrlibrary.cBalanceqty] = 0;
                                    loDrtransnet[Ivrconstants.ivrlibrary.ivrlibrary.cHoldercr] = 0;
                                    loDrtransnet[Ivrconstants.ivrlibrary.ivrlibrary.cNodelivery] = 0;
                                    loDrtransnet[Ivrconstants.ivrlibrary.ivrlibrary.cTradingqty] = 0;
                                    loDrtransnet[Ivrconstants.ivrlibrary.ivrlibrary.cMarketableqty] = 0;
                                    loDrtransnet[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrateinr] = 0;
                                    loDrtransnet[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrate] = 0;
                                    loDrtransnet[Ivrconstants.ivrlibrary.ivrlibrary.cSecurityname] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                    loDrtransnet[Ivrconstants.ivrlibrary.ivrlibrary.cCmpexchcd] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                    loDrtransnet[Ivrconstants.ivrlibrary.ivrlibrary.cBookstatus] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                    loDaresult.Rows.Add(loDrtransnet);
                                }
                            }
                            else
                            {
                                // IndexOf turns the found row back into a position, so the columns
                                // can be updated through Rows[index].
                                lnTransindex = loDaresult.Rows.IndexOf(loDrtrans);
                                if (System.Convert.ToString(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSharetype]) == Ivrconstants.ivrlibrary.ivrlibrary.cCut
                                    || System.Convert.ToString(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSharetype]) == Ivrconstants.ivrlibrary.ivrlibrary.cCuttype2
                                    || System.Convert.ToString(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSharetype]) == Ivrconstants.ivrlibrary.ivrlibrary.cCuttype3
                                    || System.Convert.ToString(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSharetype]) == Ivrconstants.ivrlibrary.ivrlibrary.cCuttype4)
                                {
                                    // For an existing row, cut types add both their incoming and
                                    // adjusted quantities to what is already stored.
                                    loDaresult.Rows[lnTransindex][Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusinqtydr] = System.Convert.ToDouble(loDaresult.Rows[lnTransindex][Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusinqtydr]) + System.Convert.ToDouble(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusinqtydr]);
                                    loDaresult.Rows[lnTransindex][Ivrconstants.ivrlibrary.ivrlibrary.cMaterialinqtydr] = System.Convert.ToDouble(loDaresult.Rows[lnTransindex][Ivrconstants.ivrlibrary.ivrlibrary.cMaterialinqtydr]) + System.Convert.ToDouble(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cAdjqty]);
                                }
                                else
                                {
                                    // Same sign split as for a new row, but added to existing
                                    // totals. With a stored 10 and a net of 25, Todaystatusinqtydr
                                    // becomes 35 and Materialinqtydr is unchanged.
                                    loDaresult.Rows[lnTransindex][Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusinqtydr] = System.Convert.ToDouble(loDaresult.Rows[lnTransindex][Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusinqtydr]) + (System.Convert.ToDouble(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cNetqty]) > 0 ? System.Convert.ToDouble(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cNetqty]) : 0);
                                    loDaresult.Rows[lnTransindex][Ivrconstants.ivrlibrary.ivrlibrary.cMaterialinqtydr] = System.Convert.ToDouble(loDaresult.Rows[lnTransindex][Ivrconstants.ivrlibrary.ivrlibrary.cMaterialinqtydr]) + (System.Convert.ToDouble(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cNetqty]) < 0 ? System.Convert.ToDouble(loDatrans.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cNetqty]) : 0);
                                }
                            }
                        }
                    }
                }
                lcExchangecriteria = "";
                // The received-shares query uses its own firm condition closed with a bracket.
                // When the firm filter is off, the caller's tcSharesrec replaces it.
                lcSharecriteria = tnIgnorefirmnumber == 0 ? Ivrconstants.ivrlibrary.ivrlibrary.cAndsharefirm + gcFirmnumber + Ivrconstants.ivrlibrary.ivrlibrary.cClosebracket : tcSharesrec;
                lcSql = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharesrecsql1;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql2;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql3;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql4;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql5;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharesrecsql6;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql7;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql8;
                // The where clause has the same shape as before, and the client condition follows
                // on the next line.
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharesrecwhere + lcSharecriteria + lcExchangecriteria + Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharesrecclient + tcClientcode + Ivrconstants.ivrlibrary.ivrlibrary.cFixedquotes;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharesrecsql9;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharesrecsql10;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql11;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharesrecsql12;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql13;
                // The received-shares query reuses one fragment of the transaction query between
                // its own fragments.
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql15;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql14;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql15;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharesrecsql16;
                moDataadapter = new OracleDataAdapter(lcSql, gcConn);
                // These rows feed Materialoutqntycr through the holding loop further down.
                moDataadapter.Fill(loDaholding);
                // Built the same way as the received query, but with the caller's tcSharesgiv when
                // the firm filter is off.
                lcSharecriteria = tnIgnorefirmnumber == 0 ? Ivrconstants.ivrlibrary.ivrlibrary.cAndsharefirm + gcFirmnumber + Ivrconstants.ivrlibrary.ivrlibrary.cClosebracket : tcSharesgiv;
                lcSql = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharesgivsql1;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql2;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql3;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql4;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql5;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharesgivsql6;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql7;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql8;
                // Unlike the received query, this where clause is closed by its own end fragment
                // before the client condition.
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharesgivwhere + lcSharecriteria + lcExchangecriteria + Ivrconstants.ivrlibrary.ivrlibrary.cSharesgivend;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharesgivclient + tcClientcode + Ivrconstants.ivrlibrary.ivrlibrary.cFixedquotes;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharesgivsql9;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharesgivsql10;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql11;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharesgivsql12;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql13;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql15;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql14;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql15;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharesgivsql16;
                moDataadapter = new OracleDataAdapter(lcSql, gcConn);
                // These rows feed Todaystatusoutqtycr through the demat loop further down.
                moDataadapter.Fill(loDademat);
                // The status flag constant serves as both the depository value in this query and
                // the match value for several status columns read later.
                lcDepository = Ivrconstants.ivrlibrary.ivrlibrary.cStatusflag;
                lnDp_qtyformat = 0;
                // The two quantity-format values are appended to the SQL as their decimal text, 0
                // and 16.
                lnTrans_qtyformat = 16;
                // The demat issue query and the beneficiary adjustment query below share this
                // criterion, which is the firm condition or the caller's tcDematstring.
                lcSharecriteria = tnIgnorefirmnumber == 0 ? Ivrconstants.ivrlibrary.ivrlibrary.cAnddematfirm + gcFirmnumber + Ivrconstants.ivrlibrary.ivrlibrary.cClosebracket : tcDematstring;
                lcSql = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematsql1;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematsql2;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql3;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematsql3;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematissuesql1;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematissuesql2;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematissuesql3;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematissuesql4;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematissuesql5;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematissuesql6;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematissuesql7;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematissuesql8;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematissuesql9;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematissuesql10;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematissuesql11;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematsql4;
                // The where clause is followed by client, depository flag and the two
                // quantity-format conditions, each built by plain concatenation.
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cWherecondition + lcSharecriteria + lcExchangecriteria + Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematissueclient + tcClientcode + Ivrconstants.ivrlibrary.ivrlibrary.cFixedquotes;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematissueflag + lcDepository + Ivrconstants.ivrlibrary.ivrlibrary.cFixedquotes;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDpqtyformat + lnDp_qtyformat + Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTransqtyformat + lnTrans_qtyformat + Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematissuesql12;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematissuesql13;
                moDataadapter = new OracleDataAdapter(lcSql, gcConn);
                // Each issue row carries folio, ISIN, account type, sequence number, entity flag,
                // status code, balance type, debit and credit quantities, transaction type, pledge
                // flag and beneficiary account, which drive the long branch logic below.
                moDataadapter.Fill(loDadematissue);
                // The beneficiary adjustment query is filtered with the same status flag value as
                // the depository condition above.
                lcDematcriteria = Ivrconstants.ivrlibrary.ivrlibrary.cStatusflag;
                lcSql = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematsql1;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematsql2;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql3;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematsql3;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cBeneadjsql1;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cBeneadjsql2;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cDematsql4;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cWherecondition + lcSharecriteria;
                lcSql = lcSql + lcExchangecriteria + Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cBeneadjclient + tcClientcode + Ivrconstants.ivrlibrary.ivrlibrary.cFixedquotes;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cBeneadjflag + lcDematcriteria + Ivrconstants.ivrlibrary.ivrlibrary.cFixedquotes;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cBeneadjsql3;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cBeneadjsql4;
                moDataadapter = new OracleDataAdapter(lcSql, gcConn);
                // The adjustment rows are merged into Holderqty only for holders whose sub-status
                // differs from the flag.
                moDataadapter.Fill(loDabeneadj);
                // Rows.Find on loDaholder relies on the table already having a two-part key of
                // account type and sequence number, since this method sets no key on it.
                loDaholder = getBeneficiarymaster(1, Ivrconstants.ivrlibrary.ivrlibrary.cBeneficiarytype, 1);
                if (gcErrormessage.Substring(0, 2) != Ivrconstants.ivrlibrary.ivrlibrary.cOK)
                {
                    return null;
                }
                // The POA query takes the firm condition, or the caller's tcPoaFilter when the
                // firm filter is off.
                lcSharecriteria = tnIgnorefirmnumber == 0 ? Ivrconstants.ivrlibrary.ivrlibrary.cAndpoafirm + gcFirmnumber + Ivrconstants.ivrlibrary.ivrlibrary.cClosebracket : tcPoaFilter;
                // The POA expiry condition carries tdPoadate formatted with the constant date
                // pattern, wrapped in its opening and closing fragments.
                lcString = string.IsNullOrEmpty(tdPoadate.ToString()) ? "" : Ivrconstants.ivrlibrary.ivrlibrary.cPoaexpiry + tdPoadate.ToString(Ivrconstants.ivrlibrary.ivrlibrary.cMMddyyyy) + Ivrconstants.ivrlibrary.ivrlibrary.cPoaexpiryend;
                lcSql = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cPoasql1;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cPoasql2;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cTranssql2;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cPoasql3;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cPoasql4;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cWherecondition + lcSharecriteria;
                // The expiry condition sits between the POA criterion and the client condition.
                lcSql = lcSql + lcString + Ivrconstants.ivrlibrary.ivrlibrary.cPoaclient + tcClientcode + Ivrconstants.ivrlibrary.ivrlibrary.cFixedquotes;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cPoasql5;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cPoasql6;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cSharessql11;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cPoasql7;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cPoasql8;
                lcSql = lcSql + Ivrconstants.ivrlibrary.ivrlibrary.cPoasql9;
                moDataadapter = new OracleDataAdapter(lcSql, gcConn);
                // Each POA row supplies a Poaqty value, which becomes the row's trading quantity.
                moDataadapter.Fill(loDabenepoa);
                // POA rows run before the adjustment, holding and demat merges, so they can create
                // position rows that those merges then add to.
                for (lnI = 0; lnI <= loDabenepoa.Rows.Count - 1; lnI++)
                {
                    loDrpoa = loDaresult.Rows.Find(new object[] { loDabenepoa.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio], loDabenepoa.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin] });
                    if (loDrpoa == null)
                    {
                        loDrpoanew = loDaresult.NewRow();
                        loDrpoanew[Ivrconstants.ivrlibrary.ivrlibrary.cFolio] = loDabenepoa.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio];
                        loDrpoanew[Ivrconstants.ivrlibrary.ivrlibrary.cIsin] = loDabenepoa.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin];
                        loDrpoanew[Ivrconstants.ivrlibrary.ivrlibrary.cScripcode] = loDabenepoa.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cScripcodesrc];
                        loDrpoanew[Ivrconstants.ivrlibrary.ivrlibrary.cHolderqty] = 0;
                        loDrpoanew[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusinqtydr] = 0;
                        loDrpoanew[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr] = 0;
                        loDrpoanew[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialinqtydr] = 0;
                        loDrpoanew[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr] = 0;
                        loDrpoanew[Ivrconstants.ivrlibrary.ivrlibrary.cBalanceqty] = 0;
                        loDrpoanew[Ivrconstants.ivrlibrary.ivrlibrary.cHoldercr] = 0;
                        loDrpoanew[Ivrconstants.ivrlibrary.ivrlibrary.cNodelivery] = 0;
                        // A new row created from a POA entry starts with all balances at zero and
                        // only the trading quantity set.
                        loDrpoanew[Ivrconstants.ivrlibrary.ivrlibrary.cTradingqty] = loDabenepoa.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cPoaqty];
                        loDrpoanew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketableqty] = 0;
                        loDrpoanew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrateinr] = 0;
                        loDrpoanew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrate] = 0;
                        loDrpoanew[Ivrconstants.ivrlibrary.ivrlibrary.cSecurityname] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                        loDrpoanew[Ivrconstants.ivrlibrary.ivrlibrary.cCmpexchcd] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                        loDrpoanew[Ivrconstants.ivrlibrary.ivrlibrary.cBookstatus] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                        loDaresult.Rows.Add(loDrpoanew);
                    }
                    else
                    {
                        lnPoaindex = loDaresult.Rows.IndexOf(loDrpoa);
                        // The trading quantity is overwritten rather than added, so when several
                        // POA rows share a folio and ISIN, the last one read wins.
                        loDaresult.Rows[lnPoaindex][Ivrconstants.ivrlibrary.ivrlibrary.cTradingqty] = loDabenepoa.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cPoaqty];
                    }
                }
                for (lnI = 0; lnI <= loDabeneadj.Rows.Count - 1; lnI++)
                {
                    // Each adjustment is matched to its holder by account type and sequence
                    // number. An adjustment with no matching holder is ignored.
                    loDrholder = loDaholder.Rows.Find(new object[] { loDabeneadj.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cAccount_type], loDabeneadj.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSequence_no] });
                    llHolderstatus = false;
                    if (loDrholder != null)
                    {
                        lnHolderindex = loDaholder.Rows.IndexOf(loDrholder);
                        // Holders whose sub-status equals the flag are skipped; only the remaining
                        // holders have their adjustments merged.
                        llHolderstatus = System.Convert.ToString(loDaholder.Rows[lnHolderindex][Ivrconstants.ivrlibrary.ivrlibrary.cSubstatus]) == Ivrconstants.ivrlibrary.ivrlibrary.cStatusflag;
                        if (!llHolderstatus)
                        {
                            loDradj = loDaresult.Rows.Find(new object[] { loDabeneadj.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio], loDabeneadj.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin] });
                            if (loDradj == null)
                            {
                                loDradjnew = loDaresult.NewRow();
                                loDradjnew[Ivrconstants.ivrlibrary.ivrlibrary.cFolio] = loDabeneadj.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio];
                                loDradjnew[Ivrconstants.ivrlibrary.ivrlibrary.cIsin] = loDabeneadj.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin];
                                loDradjnew[Ivrconstants.ivrlibrary.ivrlibrary.cScripcode] = loDabeneadj.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cScripcodesrc];
                                // A non-zero debit is stored negated, and otherwise the credit is
                                // stored. A debit of 30 gives Holderqty -30, while a debit of 0
                                // with a credit of 20 gives 20.
                                loDradjnew[Ivrconstants.ivrlibrary.ivrlibrary.cHolderqty] = System.Convert.ToDouble(loDabeneadj.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenedebitqty]) != 0 ? (object)(System.Convert.ToDouble(loDabeneadj.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenedebitqty]) * -1) : loDabeneadj.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty];
                                loDradjnew[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusinqtydr] = 0;
                                loDradjnew[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr] = 0;
                                loDradjnew[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialinqtydr] = 0;
                                loDradjnew[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr] = 0;
                                loDradjnew[Ivrconstants.ivrlibrary.ivrlibrary.cBalanceqty] = 0;
                                loDradjnew[Ivrconstants.ivrlibrary.ivrlibrary.cHoldercr] = 0;
                                loDradjnew[Ivrconstants.ivrlibrary.ivrlibrary.cNodelivery] = 0;
                                loDradjnew[Ivrconstants.ivrlibrary.ivrlibrary.cTradingqty] = 0;
                                loDradjnew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketableqty] = 0;
                                loDradjnew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrateinr] = 0;
                                loDradjnew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrate] = 0;
                                loDradjnew[Ivrconstants.ivrlibrary.ivrlibrary.cSecurityname] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                loDradjnew[Ivrconstants.ivrlibrary.ivrlibrary.cCmpexchcd] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                loDradjnew[Ivrconstants.ivrlibrary.ivrlibrary.cBookstatus] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                loDaresult.Rows.Add(loDradjnew);
                            }
                            else
                            {
                                lnAdjindex = loDaresult.Rows.IndexOf(loDradj);
                                // The same debit-or-credit choice is added to the existing
                                // Holderqty. A stored 100 plus a debit of 30 becomes 70.
                                loDaresult.Rows[lnAdjindex][Ivrconstants.ivrlibrary.ivrlibrary.cHolderqty] = System.Convert.ToDouble(loDaresult.Rows[lnAdjindex][Ivrconstants.ivrlibrary.ivrlibrary.cHolderqty]) + (System.Convert.ToDouble(loDabeneadj.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenedebitqty]) != 0 ? System.Convert.ToDouble(loDabeneadj.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenedebitqty]) * -1 : System.Convert.ToDouble(loDabeneadj.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty]));
                            }
                        }
                    }
                }
                // Received-share quantities are stored negated in Materialoutqntycr. The net
                // formula subtracts that column, so a received 100 is stored as -100 and adds 100
                // to the balance.
                for (lnI = 0; lnI <= loDaholding.Rows.Count - 1; lnI++)
                {
                    loDrholding = loDaresult.Rows.Find(new object[] { loDaholding.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio], loDaholding.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin] });
                    if (loDrholding == null)
                    {
                        loDrholdingnew = loDaresult.NewRow();
                        loDrholdingnew[Ivrconstants.ivrlibrary.ivrlibrary.cFolio] = loDaholding.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio];
                        loDrholdingnew[Ivrconstants.ivrlibrary.ivrlibrary.cIsin] = loDaholding.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin];
                        loDrholdingnew[Ivrconstants.ivrlibrary.ivrlibrary.cScripcode] = loDaholding.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cScripcodesrc];
                        loDrholdingnew[Ivrconstants.ivrlibrary.ivrlibrary.cHolderqty] = 0;
                        loDrholdingnew[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusinqtydr] = 0;
                        loDrholdingnew[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr] = 0;
                        loDrholdingnew[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialinqtydr] = 0;
                        loDrholdingnew[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr] = System.Convert.ToDouble(loDaholding.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSharesqty]) * -1;
                        loDrholdingnew[Ivrconstants.ivrlibrary.ivrlibrary.cBalanceqty] = 0;
                        loDrholdingnew[Ivrconstants.ivrlibrary.ivrlibrary.cHoldercr] = 0;
                        loDrholdingnew[Ivrconstants.ivrlibrary.ivrlibrary.cNodelivery] = 0;
                        loDrholdingnew[Ivrconstants.ivrlibrary.ivrlibrary.cTradingqty] = 0;
                        loDrholdingnew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketableqty] = 0;
                        loDrholdingnew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrateinr] = 0;
                        loDrholdingnew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrate] = 0;
                        loDrholdingnew[Ivrconstants.ivrlibrary.ivrlibrary.cSecurityname] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                        loDrholdingnew[Ivrconstants.ivrlibrary.ivrlibrary.cCmpexchcd] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                        loDrholdingnew[Ivrconstants.ivrlibrary.ivrlibrary.cBookstatus] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                        loDaresult.Rows.Add(loDrholdingnew);
                    }
                    else
                    {
                        lnHoldingindex = loDaresult.Rows.IndexOf(loDrholding);
                        // Several received rows for one folio and ISIN accumulate. Two rows of 100
                        // and 50 leave -150, worth +150 in the net balance.
                        loDaresult.Rows[lnHoldingindex][Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr] = System.Convert.ToDouble(loDaresult.Rows[lnHoldingindex][Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr]) + System.Convert.ToDouble(loDaholding.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSharesqty]) * -1;
                    }
                }
                // Given-share quantities go positive into Todaystatusoutqtycr, so the net formula
                // subtracts them from the balance.
                for (lnI = 0; lnI <= loDademat.Rows.Count - 1; lnI++)
                {
                    loDrdemat = loDaresult.Rows.Find(new object[] { loDademat.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio], loDademat.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin] });
                    if (loDrdemat == null)
                    {
                        loDrdematnew = loDaresult.NewRow();
                        loDrdematnew[Ivrconstants.ivrlibrary.ivrlibrary.cFolio] = loDademat.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio];
                        loDrdematnew[Ivrconstants.ivrlibrary.ivrlibrary.cIsin] = loDademat.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin];
                        loDrdematnew[Ivrconstants.ivrlibrary.ivrlibrary.cScripcode] = loDademat.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cScripcodesrc];
                        loDrdematnew[Ivrconstants.ivrlibrary.ivrlibrary.cHolderqty] = 0;
                        loDrdematnew[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusinqtydr] = 0;
                        loDrdematnew[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr] = loDademat.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSharesqty];
                        loDrdematnew[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialinqtydr] = 0;
                        loDrdematnew[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr] = 0;
                        loDrdematnew[Ivrconstants.ivrlibrary.ivrlibrary.cBalanceqty] = 0;
                        loDrdematnew[Ivrconstants.ivrlibrary.ivrlibrary.cHoldercr] = 0;
                        loDrdematnew[Ivrconstants.ivrlibrary.ivrlibrary.cNodelivery] = 0;
                        loDrdematnew[Ivrconstants.ivrlibrary.ivrlibrary.cTradingqty] = 0;
                        loDrdematnew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketableqty] = 0;
                        loDrdematnew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrateinr] = 0;
                        loDrdematnew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrate] = 0;
                        loDrdematnew[Ivrconstants.ivrlibrary.ivrlibrary.cSecurityname] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                        loDrdematnew[Ivrconstants.ivrlibrary.ivrlibrary.cCmpexchcd] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                        loDrdematnew[Ivrconstants.ivrlibrary.ivrlibrary.cBookstatus] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                        loDaresult.Rows.Add(loDrdematnew);
                    }
                    else
                    {
                        lnDematindex = loDaresult.Rows.IndexOf(loDrdemat);
                        // A stored 20 plus a given 30 becomes 50, which lowers the net balance by
                        // 50.
                        loDaresult.Rows[lnDematindex][Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr] = System.Convert.ToDouble(loDaresult.Rows[lnDematindex][Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr]) + System.Convert.ToDouble(loDademat.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSharesqty]);
                    }
                }
                // Only issue rows whose entity flag equals the status flag and whose status code
                // is 0 are considered; all others are skipped.
                for (lnI = 0; lnI <= loDadematissue.Rows.Count - 1; lnI++)
                {
                    if (System.Convert.ToString(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cEntityflag]) == Ivrconstants.ivrlibrary.ivrlibrary.cStatusflag)
                    {
                        if (System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cStatuscode]) == 0)
                        {
                            // llExecute records whether an earlier branch has already handled this
                            // row, and it decides whether the fallback block at the end runs.
                            llExecute = false;
                            // The issue row's account type and sequence number are looked up among
                            // the beneficiary holders, and the outcome selects one of the branches
                            // below.
                            loDrbene = loDaholder.Rows.Find(new object[] { loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cAccount_type], loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSequence_no] });
                            lnBeneindex = 0;
                            if (loDrbene == null)
                            {
                                // With no matching holder, only a non-zero balance type is merged
                                // here. A debit goes negated into Materialoutqntycr, otherwise a
                                // positive credit goes into Todaystatusoutqtycr.
                                if (System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBalancetype]) != 0)
                                {
                                    loDrdematissue = loDaresult.Rows.Find(new object[] { loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio], loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin] });
                                    if (loDrdematissue != null)
                                    {
                                        lnDematissueindex = loDaresult.Rows.IndexOf(loDrdematissue);
                                        if (System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenedebitqty]) > 0)
                                        {
                                            loDaresult.Rows[lnDematissueindex][Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr] = System.Convert.ToDouble(loDaresult.Rows[lnDematissueindex][Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr]) + System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenedebitqty]) * -1;
                                        }
                                        else if (System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty]) > 0)
                                        {
                                            loDaresult.Rows[lnDematissueindex][Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr] = System.Convert.ToDouble(loDaresult.Rows[lnDematissueindex][Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr]) + System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty]);
                                        }
                                    }
                                    else
                                    {
                                        // A new row from an unmatched issue entry takes the
                                        // positive credit as outgoing quantity and the positive
                                        // debit negated as material out. For example, debit 0 and
                                        // credit 25 give Todaystatusoutqtycr 25 and
                                        // Materialoutqntycr 0.
                                        loDrdematissuenew = loDaresult.NewRow();
                                        loDrdematissuenew[Ivrconstants.ivrlibrary.ivrlibrary.cFolio] = loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio];
                                        loDrdematissuenew[Ivrconstants.ivrlibrary.ivrlibrary.cIsin] = loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin];
                                        loDrdematissuenew[Ivrconstants.ivrlibrary.ivrlibrary.cScripcode] = loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cScripcodesrc];
                                        loDrdematissuenew[Ivrconstants.ivrlibrary.ivrlibrary.cHolderqty] = 0;
                                        loDrdematissuenew[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusinqtydr] = 0;
                                        loDrdematissuenew[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr] = System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty]) > 0 ? System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty]) : 0;
                                        loDrdematissuenew[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialinqtydr] = 0;
                                        loDrdematissuenew[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr] = System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenedebitqty]) > 0 ? System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenedebitqty]) * -1 : 0;
                                        loDrdematissuenew[Ivrconstants.ivrlibrary.ivrlibrary.cBalanceqty] = 0;
                                        loDrdematissuenew[Ivrconstants.ivrlibrary.ivrlibrary.cHoldercr] = 0;
                                        loDrdematissuenew[Ivrconstants.ivrlibrary.ivrlibrary.cNodelivery] = 0;
                                        loDrdematissuenew[Ivrconstants.ivrlibrary.ivrlibrary.cTradingqty] = 0;
                                        loDrdematissuenew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketableqty] = 0;
                                        loDrdematissuenew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrateinr] = 0;
                                        loDrdematissuenew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrate] = 0;
                                        loDrdematissuenew[Ivrconstants.ivrlibrary.ivrlibrary.cSecurityname] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                        loDrdematissuenew[Ivrconstants.ivrlibrary.ivrlibrary.cCmpexchcd] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                        loDrdematissuenew[Ivrconstants.ivrlibrary.ivrlibrary.cBookstatus] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                        loDaresult.Rows.Add(loDrdematissuenew);
                                    }
                                    // Marks the row as handled, so the fallback block below is not
                                    // entered for it.
                                    llExecute = true;
                                }
                            }
                            // When a holder matches, llHolderstatus is set from its sub-status and
                            // llExecute becomes true for a flagged sub-status. When no holder
                            // matches, both flags are decided by the earlier branch alone.
                            if (loDrbene != null)
                            {
                                lnBeneindex = loDaholder.Rows.IndexOf(loDrbene);
                                llHolderstatus = System.Convert.ToString(loDaholder.Rows[lnBeneindex][Ivrconstants.ivrlibrary.ivrlibrary.cSubstatus]) == Ivrconstants.ivrlibrary.ivrlibrary.cStatusflag;
                                llExecute = System.Convert.ToString(loDaholder.Rows[lnBeneindex][Ivrconstants.ivrlibrary.ivrlibrary.cSubstatus]) == Ivrconstants.ivrlibrary.ivrlibrary.cStatusflag ? true : llExecute;
                            }
                            else
                            {
                                // With no holder, llHolderstatus is reset to false, so a value
                                // left over from an earlier row cannot steer the branches below.
                                lnBeneindex = 0;
                                llHolderstatus = false;
                            }
                            // Both flags hold only when a holder matched and its sub-status equals
                            // the flag. An unmatched row handled above has llHolderstatus false
                            // and does not enter here.
                            if (llExecute && llHolderstatus)
                            {
                                // For flagged holders, only transaction types 8 and 17 change the
                                // position. Type 8 with a positive credit adds to
                                // Todaystatusoutqtycr. Type 17 with a positive debit adds the
                                // negated debit to Materialoutqntycr.
                                if (System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cTransactiontype]) == 8)
                                {
                                    if (System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty]) > 0)
                                    {
                                        // Type 8 credits are added to an existing row, or else
                                        // start a new row with the credit as its only outgoing
                                        // quantity.
                                        loDrdelivery = loDaresult.Rows.Find(new object[] { loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio], loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin] });
                                        if (loDrdelivery != null)
                                        {
                                            lnDeliveryindex = loDaresult.Rows.IndexOf(loDrdelivery);
                                            loDaresult.Rows[lnDeliveryindex][Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr] = System.Convert.ToDouble(loDaresult.Rows[lnDeliveryindex][Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr]) + System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty]);
                                        }
                                        else
                                        {
                                            loDrdeliverynew = loDaresult.NewRow();
                                            loDrdeliverynew[Ivrconstants.ivrlibrary.ivrlibrary.cFolio] = loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio];
                                            loDrdeliverynew[Ivrconstants.ivrlibrary.ivrlibrary.cIsin] = loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin];
                                            loDrdeliverynew[Ivrconstants.ivrlibrary.ivrlibrary.cScripcode] = loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cScripcodesrc];
                                            loDrdeliverynew[Ivrconstants.ivrlibrary.ivrlibrary.cHolderqty] = 0;
                                            loDrdeliverynew[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusinqtydr] = 0;
                                            loDrdeliverynew[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr] = loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty];
                                            loDrdeliverynew[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialinqtydr] = 0;
                                            loDrdeliverynew[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr] = 0;
                                            loDrdeliverynew[Ivrconstants.ivrlibrary.ivrlibrary.cBalanceqty] = 0;
                                            loDrdeliverynew[Ivrconstants.ivrlibrary.ivrlibrary.cHoldercr] = 0;
                                            loDrdeliverynew[Ivrconstants.ivrlibrary.ivrlibrary.cNodelivery] = 0;
                                            loDrdeliverynew[Ivrconstants.ivrlibrary.ivrlibrary.cTradingqty] = 0;
                                            loDrdeliverynew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketableqty] = 0;
                                            loDrdeliverynew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrateinr] = 0;
                                            loDrdeliverynew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrate] = 0;
                                            loDrdeliverynew[Ivrconstants.ivrlibrary.ivrlibrary.cSecurityname] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                            loDrdeliverynew[Ivrconstants.ivrlibrary.ivrlibrary.cCmpexchcd] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                            loDrdeliverynew[Ivrconstants.ivrlibrary.ivrlibrary.cBookstatus] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                            loDaresult.Rows.Add(loDrdeliverynew);
                                        }
                                    }
                                }
                                else if (System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cTransactiontype]) == 17)
                                {
                                    if (System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenedebitqty]) > 0)
                                    {
                                        // Type 17 debits are added negated to an existing row, or
                                        // else start a new row. A debit of 12 becomes
                                        // Materialoutqntycr -12, which adds 12 to the net balance.
                                        loDrreceipt = loDaresult.Rows.Find(new object[] { loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio], loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin] });
                                        if (loDrreceipt != null)
                                        {
                                            lnReceiptindex = loDaresult.Rows.IndexOf(loDrreceipt);
                                            loDaresult.Rows[lnReceiptindex][Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr] = System.Convert.ToDouble(loDaresult.Rows[lnReceiptindex][Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr]) + System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenedebitqty]) * -1;
                                        }
                                        else
                                        {
                                            loDrreceiptnew = loDaresult.NewRow();
                                            loDrreceiptnew[Ivrconstants.ivrlibrary.ivrlibrary.cFolio] = loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio];
                                            loDrreceiptnew[Ivrconstants.ivrlibrary.ivrlibrary.cIsin] = loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin];
                                            loDrreceiptnew[Ivrconstants.ivrlibrary.ivrlibrary.cScripcode] = loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cScripcodesrc];
                                            loDrreceiptnew[Ivrconstants.ivrlibrary.ivrlibrary.cHolderqty] = 0;
                                            loDrreceiptnew[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusinqtydr] = 0;
                                            loDrreceiptnew[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr] = 0;
                                            loDrreceiptnew[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialinqtydr] = 0;
                                            loDrreceiptnew[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr] = System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenedebitqty]) > 0 ? System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenedebitqty]) * -1 : 0;
                                            loDrreceiptnew[Ivrconstants.ivrlibrary.ivrlibrary.cBalanceqty] = 0;
                                            loDrreceiptnew[Ivrconstants.ivrlibrary.ivrlibrary.cHoldercr] = 0;
                                            loDrreceiptnew[Ivrconstants.ivrlibrary.ivrlibrary.cNodelivery] = 0;
                                            loDrreceiptnew[Ivrconstants.ivrlibrary.ivrlibrary.cTradingqty] = 0;
                                            loDrreceiptnew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketableqty] = 0;
                                            loDrreceiptnew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrateinr] = 0;
                                            loDrreceiptnew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrate] = 0;
                                            loDrreceiptnew[Ivrconstants.ivrlibrary.ivrlibrary.cSecurityname] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                            loDrreceiptnew[Ivrconstants.ivrlibrary.ivrlibrary.cCmpexchcd] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                            loDrreceiptnew[Ivrconstants.ivrlibrary.ivrlibrary.cBookstatus] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                            loDaresult.Rows.Add(loDrreceiptnew);
                                        }
                                    }
                                }
                                // Any other transaction type still counts as handled, so the
                                // fallback block is not entered.
                                llExecute = true;
                            }
                            else if (loDrbene != null && !llHolderstatus)
                            {
                                // A matched holder whose sub-status is not the flag has its
                                // movement tracked in Nodelivery. A debit lowers it and a credit
                                // raises it: a stored 10 with a debit of 4 leaves 6.
                                loDrfreeze = loDaresult.Rows.Find(new object[] { loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio], loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin] });
                                if (loDrfreeze != null)
                                {
                                    lnFreezeindex = loDaresult.Rows.IndexOf(loDrfreeze);
                                    if (System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenedebitqty]) > 0)
                                    {
                                        loDaresult.Rows[lnFreezeindex][Ivrconstants.ivrlibrary.ivrlibrary.cNodelivery] = System.Convert.ToDouble(loDaresult.Rows[lnFreezeindex][Ivrconstants.ivrlibrary.ivrlibrary.cNodelivery]) - System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenedebitqty]);
                                    }
                                    else if (System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty]) > 0)
                                    {
                                        loDaresult.Rows[lnFreezeindex][Ivrconstants.ivrlibrary.ivrlibrary.cNodelivery] = System.Convert.ToDouble(loDaresult.Rows[lnFreezeindex][Ivrconstants.ivrlibrary.ivrlibrary.cNodelivery]) + System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty]);
                                    }
                                    // Apart from Nodelivery, a credit whose pledge flag differs
                                    // from the flag and whose balance type is 0 is also added
                                    // negated to Materialoutqntycr. A credit of 8 therefore adds 8
                                    // to the net balance as well.
                                    if (System.Convert.ToString(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cPledgeflag]) != Ivrconstants.ivrlibrary.ivrlibrary.cStatusflag)
                                    {
                                        if (System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBalancetype]) == 0)
                                        {
                                            if (System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty]) > 0)
                                            {
                                                loDaresult.Rows[lnFreezeindex][Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr] = System.Convert.ToDouble(loDaresult.Rows[lnFreezeindex][Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr]) + System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty]) * -1;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // For a new row, the credit is used when positive, and
                                    // otherwise the debit negated. A debit of 15 with no credit
                                    // gives Nodelivery -15, and a credit of 15 gives +15.
                                    lnBursreceipts = System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty]) > 0 ? System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty]) : System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenedebitqty]) * -1;
                                    loDrfreezenew = loDaresult.NewRow();
                                    loDrfreezenew[Ivrconstants.ivrlibrary.ivrlibrary.cFolio] = loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio];
                                    loDrfreezenew[Ivrconstants.ivrlibrary.ivrlibrary.cIsin] = loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin];
                                    loDrfreezenew[Ivrconstants.ivrlibrary.ivrlibrary.cScripcode] = loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cScripcodesrc];
                                    loDrfreezenew[Ivrconstants.ivrlibrary.ivrlibrary.cHolderqty] = 0;
                                    loDrfreezenew[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusinqtydr] = 0;
                                    loDrfreezenew[Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr] = 0;
                                    loDrfreezenew[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialinqtydr] = 0;
                                    // The same pledge, balance-type and positive-credit test as
                                    // for an existing row decides whether the new row's
                                    // Materialoutqntycr gets the negated credit, or else 0.
                                    loDrfreezenew[Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr] = System.Convert.ToString(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cPledgeflag]) != Ivrconstants.ivrlibrary.ivrlibrary.cStatusflag
                                        && System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBalancetype]) == 0
                                        && System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty]) > 0
                                        ? System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty]) * -1 : 0;
                                    loDrfreezenew[Ivrconstants.ivrlibrary.ivrlibrary.cBalanceqty] = 0;
                                    loDrfreezenew[Ivrconstants.ivrlibrary.ivrlibrary.cHoldercr] = 0;
                                    loDrfreezenew[Ivrconstants.ivrlibrary.ivrlibrary.cNodelivery] = lnBursreceipts;
                                    loDrfreezenew[Ivrconstants.ivrlibrary.ivrlibrary.cTradingqty] = 0;
                                    loDrfreezenew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketableqty] = 0;
                                    loDrfreezenew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrateinr] = 0;
                                    loDrfreezenew[Ivrconstants.ivrlibrary.ivrlibrary.cMarketrate] = 0;
                                    loDrfreezenew[Ivrconstants.ivrlibrary.ivrlibrary.cSecurityname] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                    loDrfreezenew[Ivrconstants.ivrlibrary.ivrlibrary.cCmpexchcd] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                    loDrfreezenew[Ivrconstants.ivrlibrary.ivrlibrary.cBookstatus] = Ivrconstants.ivrlibrary.ivrlibrary.cEmpty;
                                    loDaresult.Rows.Add(loDrfreezenew);
                                }
                                // Every matched holder with a non-flag sub-status counts as
                                // handled here, whether or not any quantity was applied.
                                llExecute = true;
                            }
                            // The fallback runs only when none of the branches above marked the
                            // row as handled.
                            if (llExecute == false)
                            {
                                // The first test accepts a non-zero balance type with a
                                // beneficiary account. The second accepts a non-zero balance type
                                // with no beneficiary account, a sequence number and no account
                                // type. Either way the row is merged only into an existing
                                // position row.
                                if ((System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBalancetype]) != 0 && !string.IsNullOrEmpty(System.Convert.ToString(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBeneaccount])))
                                    || (System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBalancetype]) != 0 && string.IsNullOrEmpty(System.Convert.ToString(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBeneaccount])) && !string.IsNullOrEmpty(System.Convert.ToString(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSequence_no])) && string.IsNullOrEmpty(System.Convert.ToString(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cAccount_type]))))
                                {
                                    // No row is created here: if the folio and ISIN pair is not
                                    // already in the result, the movement is dropped.
                                    loDradjust = loDaresult.Rows.Find(new object[] { loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio], loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin] });
                                    if (loDradjust != null)
                                    {
                                        lnAdjustindex = loDaresult.Rows.IndexOf(loDradjust);
                                        if (System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenedebitqty]) > 0)
                                        {
                                            loDaresult.Rows[lnAdjustindex][Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr] = System.Convert.ToDouble(loDaresult.Rows[lnAdjustindex][Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr]) + System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenedebitqty]) * -1;
                                        }
                                        else if (System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty]) > 0)
                                        {
                                            loDaresult.Rows[lnAdjustindex][Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr] = System.Convert.ToDouble(loDaresult.Rows[lnAdjustindex][Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr]) + System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty]);
                                        }
                                    }
                                }
                                else if (System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBalancetype]) != 0)
                                {
                                    // A non-zero balance type without a beneficiary account is
                                    // merged only when the area table has the exact six-part match
                                    // and a result row already exists. Debits are then added
                                    // negated to Materialoutqntycr, and otherwise positive credits
                                    // to Todaystatusoutqtycr.
                                    if (string.IsNullOrEmpty(System.Convert.ToString(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBeneaccount])))
                                    {
                                        loDrarea = loDaarea.Rows.Find(new object[] { loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cEntity_type], loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSharetype], loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBalancetype], loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio], loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cAccount_type], loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSequence_no] });
                                        if (loDrarea != null)
                                        {
                                            loDrareamatch = loDaresult.Rows.Find(new object[] { loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cFolio], loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin] });
                                            if (loDrareamatch != null)
                                            {
                                                lnAreaindex = loDaresult.Rows.IndexOf(loDrareamatch);
                                                if (System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenedebitqty]) > 0)
                                                {
                                                    loDaresult.Rows[lnAreaindex][Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr] = System.Convert.ToDouble(loDaresult.Rows[lnAreaindex][Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr]) + System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenedebitqty]) * -1;
                                                }
                                                else if (System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty]) > 0)
                                                {
                                                    loDaresult.Rows[lnAreaindex][Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr] = System.Convert.ToDouble(loDaresult.Rows[lnAreaindex][Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr]) + System.Convert.ToDouble(loDadematissue.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBenecreditqty]);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The merge sources are no longer needed once their rows are folded into
                // loDaresult, so they are emptied before the lookup tables are loaded.
                loDadematissue.Clear();
                loDabeneadj.Clear();
                loDatrans.Clear();
                // The exchange helper gives each ISIN a company exchange code and book status, and
                // its result is keyed on ISIN for the final pass.
                loDaexchange = CompanyforExchange_Booktype("", "", 0, Ivrconstants.ivrlibrary.ivrlibrary.cCompanyalias, 3, tnDatasessionid, "", 2);
                if (gcErrormessage.Substring(0, 2) != Ivrconstants.ivrlibrary.ivrlibrary.cOK)
                {
                    return null;
                }
                loDaexchange.PrimaryKey = new DataColumn[1] { loDaexchange.Columns[Ivrconstants.ivrlibrary.ivrlibrary.cIsin] };
                // The ISIN master supplies security names, again keyed on ISIN; a failure reported
                // by the helper ends the method with null.
                loDaisinmaster = getIsinmaster(1, 1, Ivrconstants.ivrlibrary.ivrlibrary.cIsinmasteralias, "", "", tcBackend, 1);
                if (gcErrormessage.Substring(0, 2) != Ivrconstants.ivrlibrary.ivrlibrary.cOK)
                {
                    return null;
                }
                loDaisinmaster.PrimaryKey = new DataColumn[1] { loDaisinmaster.Columns[Ivrconstants.ivrlibrary.ivrlibrary.cIsin] };
                // Closing rates are loaded only when tnAngleselection is 2 or -2. The same
                // Math.Abs test guards their use below, so loDaclosing is never searched without
                // its key.
                if (Math.Abs(tnAngleselection) == 2)
                {
                    loDaclosing = Closingmarketrate(tnDatasessionid, false, 2);
                    if (gcErrormessage.Substring(0, 2) != Ivrconstants.ivrlibrary.ivrlibrary.cOK)
                    {
                        return null;
                    }
                    loDaclosing.PrimaryKey = new DataColumn[1] { loDaclosing.Columns[Ivrconstants.ivrlibrary.ivrlibrary.cIsin] };
                }
                // The final pass runs over every merged row, including rows that came straight
                // from the seed query.
                for (lnI = 0; lnI <= loDaresult.Rows.Count - 1; lnI++)
                {
                    // Rows whose ISIN is missing from the exchange table keep the empty exchange
                    // code and book status they were created with.
                    loDrindex = loDaexchange.Rows.Find(new object[1] { loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin] });
                    if (loDrindex != null)
                    {
                        lnFoundindex = loDaexchange.Rows.IndexOf(loDrindex);
                        loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cCmpexchcd] = loDaexchange.Rows[lnFoundindex][Ivrconstants.ivrlibrary.ivrlibrary.cCmpexchcd];
                        loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBookstatus] = loDaexchange.Rows[lnFoundindex][Ivrconstants.ivrlibrary.ivrlibrary.cBookstatus];
                    }
                    // Rows with no ISIN master entry keep an empty security name.
                    loDrindex = loDaisinmaster.Rows.Find(new object[1] { loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin] });
                    if (loDrindex != null)
                    {
                        lnRecsindex = loDaisinmaster.Rows.IndexOf(loDrindex);
                        loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cSecurityname] = loDaisinmaster.Rows[lnRecsindex][Ivrconstants.ivrlibrary.ivrlibrary.cSecurityname];
                    }
                    // Net = Holderqty + (Todaystatusinqtydr - Todaystatusoutqtycr) +
                    // (Materialinqtydr - Materialoutqntycr). For example, 10 + (20 - 5) + (-3 -
                    // (-100)) = 10 + 15 + 97 = 122.
                    lnNetbalance = System.Convert.ToDouble(loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cHolderqty]) + (System.Convert.ToDouble(loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusinqtydr]) - System.Convert.ToDouble(loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cTodaystatusoutqtycr])) + (System.Convert.ToDouble(loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cMaterialinqtydr]) - System.Convert.ToDouble(loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cMaterialoutqntycr]));
                    // A positive net is stored as Balanceqty, and marketable becomes net plus
                    // trading quantity. With net 122 and trading 30, Marketableqty is 152.
                    if (lnNetbalance > 0)
                    {
                        loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBalanceqty] = lnNetbalance;
                        loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cMarketableqty] = System.Convert.ToDouble(loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cBalanceqty]) + System.Convert.ToDouble(loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cTradingqty]);
                    }
                    else
                    {
                        // A net of zero or below goes to Negativebal instead, and Balanceqty keeps
                        // its earlier value. A net of -20 with trading 30 gives Marketableqty 10.
                        loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cNegativebal] = lnNetbalance;
                        loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cMarketableqty] = System.Convert.ToDouble(loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cNegativebal]) + System.Convert.ToDouble(loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cTradingqty]);
                    }
                    if (Math.Abs(tnAngleselection) == 2)
                    {
                        // The rate is copied as it is, and Marketrateinr is marketable quantity
                        // times rate, so 152 at 4.5 gives 684. Rows without a closing entry keep 0
                        // in both columns.
                        loDrclosing = loDaclosing.Rows.Find(new object[1] { loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cIsin] });
                        if (loDrclosing != null)
                        {
                            lnClosingindex = loDaclosing.Rows.IndexOf(loDrclosing);
                            loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cMarketrate] = loDaclosing.Rows[lnClosingindex][Ivrconstants.ivrlibrary.ivrlibrary.cMarketrate];
                            loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cMarketrateinr] = System.Convert.ToDouble(loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cMarketableqty]) * System.Convert.ToDouble(loDaclosing.Rows[lnClosingindex][Ivrconstants.ivrlibrary.ivrlibrary.cMarketrate]);
                        }
                    }
                }
                // Rows with zero marketable quantity are dropped when tnSoftwaretype is 1.
                if (tnSoftwaretype == 1)
                {
                    // The loop runs backwards because Delete on a row added in this call removes
                    // it from Rows at once, which shifts the later indexes. Rows loaded by Fill
                    // are only marked deleted instead.
                    for (lnI = loDaresult.Rows.Count - 1; lnI >= 0; lnI--)
                    {
                        if (System.Convert.ToDouble(loDaresult.Rows[lnI][Ivrconstants.ivrlibrary.ivrlibrary.cMarketableqty]) == 0)
                        {
                            loDaresult.Rows[lnI].Delete();
                        }
                    }
                }
                // Setting the sort on DefaultView orders the returned copy without reordering
                // loDaresult itself.
                loDaresult.DefaultView.Sort = Ivrconstants.ivrlibrary.ivrlibrary.cFoliocontinousasccending;
                // On success, gcErrormessage carries the record-count prefix and the number of
                // rows visible in the view, which excludes deleted rows.
                gcErrormessage = Ivrconstants.ivrlibrary.ivrlibrary.cRecordcount + loDaresult.DefaultView.Count.ToString();
                StackTrace t = new StackTrace();
                // The caller is found from the stack frame above this one. Only when the caller's
                // upper-cased, trimmed name differs from the position-report caller is the
                // connection closed. That caller therefore keeps gcConn open for its own later
                // queries.
                if (t.GetFrame(1).GetMethod().Name.ToUpper().Trim() != Ivrconstants.ivrlibrary.ivrlibrary.cPositionreportcaller)
                {
                    if (gcConn.State == ConnectionState.Open)
                    {
                        gcConn.Close();
                    }
                }
                // ToTable copies the sorted view, so the caller receives a new table without the
                // rows deleted above and in sort order.
                return loDaresult.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                // The line number defaults to 0 when the stack trace has no match, or when the
                // first match starts at index 0.
                lnLineno = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, Ivrconstants.ivrlibrary.ivrlibrary.cLinepattern))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, Ivrconstants.ivrlibrary.ivrlibrary.cLinepattern).Index > 0)
                    {
                        // The first capture group of the line pattern is parsed as the line
                        // number. A capture that is not numeric would make ToInt32 throw from
                        // inside the catch.
                        lnLineno = Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(ex.StackTrace, Ivrconstants.ivrlibrary.ivrlibrary.cLinepattern).Groups[1].Value);
                    }
                }
                // The message joins the error prefix, the exception text, a new line, the method
                // name taken by reflection and the parsed line number.
                gcErrormessage = Ivrconstants.ivrlibrary.ivrlibrary.cErrorprefix + ex.Message + System.Environment.NewLine + Ivrconstants.ivrlibrary.ivrlibrary.cErrormethod + System.Reflection.MethodBase.GetCurrentMethod().Name + Ivrconstants.ivrlibrary.ivrlibrary.cAtline + lnLineno;
                // The connection is closed on failure regardless of the caller, unlike the success
                // path, which keeps it open for the position-report caller.
                if (gcConn.State == ConnectionState.Open)
                {
                    gcConn.Close();
                }
                // The error is logged with the stack trace, the composed message, the firm number
                // and the escaped client code before null is returned.
                WriteToErrorLog(Ivrconstants.ivrlibrary.ivrlibrary.cMethodname, ex.StackTrace, gcErrormessage, gcFirmnumber, tcClientcode);
                return null;
            }
        }

    }
}
