/*
 * Reads rate, beneficiary and no-delivery rows from an Oracle database into DataTables through
 * three methods that share one shape. Each method checks that the shared connection gcConn is
 * open, picks a fixed SQL text from its arguments, binds named parameters on the shared adapter
 * moDataadapter, fills a new table and writes a status with the row count into gcErrormessage. On
 * any exception each one puts the message, the method name and a line number taken from the stack
 * trace into gcErrormessage, logs it through WriteToErrorLog, closes gcConn and returns null.
 * Because a failure closes the connection, later calls return null with a "Database is not open"
 * message until gcConn is opened again, so callers must check for null and read gcErrormessage.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Oracle.DataAccess.Client;
namespace Ivrresponder
{
    public partial class Ivr
    {
        /// <summary>
        /// Returns one row per distinct rate, transaction type, ISIN, company name and birthdate
        /// for exchange NSE and book type S, where rate is Closingrate plus netcashamountpu.
        /// tlDerivatives picks the table, closingscripwiserate or scripwiserate_derivatives. A
        /// tnAngleselection of 1 reads every ISIN for all firms, while any other value limits rows
        /// to a fixed ISIN list and to the firm in gcFirmnumber.
        /// </summary>
        public DataTable Closingmarketrate(int tndatasessionid, bool tlDerivatives, int tnAngleselection)
        {
            string lcSql;
            DataTable mDataTable;
            Int32 lnLineno;
            try
            {

                // Returning null here leaves the reason in gcErrormessage, and no query is tried
                // on a connection that isn't open.
                if (gcConn.State != ConnectionState.Open)
                {
                    gcErrormessage = "Database is not open while fetching data from Closingrate";
                    return null;
                }
                lcSql = "";
                mDataTable = new DataTable();
                if (tnAngleselection == 1)
                {
                    if (tlDerivatives == false)
                    {
                                // decode swaps each listed company name for the name that follows
                                // it and keeps companyname for any other value. Grouping by every
                                // selected expression folds rows with identical values into one.
                                lcSql = "select (Closingrate+netcashamountpu) as rate, ";
                                lcSql = lcSql + "dp_transactionType, isin as Scripcode,birthdate,decode(companyname,'CALTEX INDIA LTD','CHEVRON GLOBAL ENERGY INC. C/O CALTEX INDIA LTD',";
                                lcSql = lcSql + "'TRUCOLOR LTD','TRUCOLORS LTD',";
                                lcSql = lcSql + "'BOC INDIA LTD.','BRIDGESTONE INDIA PRIVATE LTD',";
                                lcSql = lcSql + "'KANPUR ELECTRICITY SUPPLY CO.','UJJAIN MACCAS G.M.NENAGO NSMLT',";
                                lcSql = lcSql + "'D.C.M. LTD.','DCW LTD.',";
                                lcSql = lcSql + "'INTERNATIONAL ANIMANTION','INTERNATIONAL ANIMATION',";
                                lcSql = lcSql + "'C.G.RATHI INDUSTRIES','C.G RATHI INDUSTRIES',companyname) as companyname ";
                                lcSql = lcSql + "from closingscripwiserate where datasessionid=mMax(DataSessionID) ";
                                lcSql = lcSql + "and exchangecode='NSE' and booktypecode='S'";
                                lcSql = lcSql + "group by isin,dp_transactiontype,companyname,(Closingrate+netcashamountpu),birthdate";
                    }
                    else
                    {
                                // Scripcode is the ISIN joined to ' 17 ' and the birthdate when
                                // birthdate isn't a single space, so ISIN 'A' with birthdate 'B'
                                // gives 'A 17 B'; a single-space or null birthdate gives the ISIN
                                // followed by a space.
                                lcSql = "select Closingrate+netcashamountpu as rate, dp_transactionType, isin||(case when birthdate!=' ' then ' 17 '||birthdate else ' ' end) as ";
                                lcSql = lcSql + "Scripcode,birthdate,decode(companyname,'CALTEX INDIA LTD','CHEVRON GLOBAL ENERGY INC. C/O CALTEX INDIA LTD',";
                                lcSql = lcSql + "'TRUCOLOR LTD','TRUCOLORS LTD',";
                                lcSql = lcSql + "'BOC INDIA LTD.','BRIDGESTONE INDIA PRIVATE LTD',";
                                lcSql = lcSql + "'KANPUR ELECTRICITY SUPPLY CO.','UJJAIN MACCAS G.M.NENAGO NSMLT',";
                                lcSql = lcSql + "'D.C.M. LTD.','DCW LTD.',";
                                lcSql = lcSql + "'INTERNATIONAL ANIMANTION','INTERNATIONAL ANIMATION',";
                                lcSql = lcSql + "'C.G.RATHI INDUSTRIES','C.G RATHI INDUSTRIES',companyname) as companyname ";
                                lcSql = lcSql + "from scripwiserate_derivatives where datasessionid=mMax(DataSessionID) ";
                                lcSql = lcSql + "and exchangecode='NSE' and booktypecode='S'";
                                // Grouping also by scripcode, which isn't selected as it stands,
                                // keeps source rows with different scripcodes apart even when
                                // every returned column matches. Only this branch sorts, highest
                                // rate first.
                                lcSql = lcSql + "group by isin,dp_transactiontype,companyname,(Closingrate+netcashamountpu),scripcode";
                                lcSql = lcSql + ",birthdate order by rate desc ";
                    }
                }
                else
                {
                    if (tlDerivatives == false)
                    {
                                // Unlike the branch for selection 1, this query also returns isin
                                // as a separate column beside Scripcode.
                                lcSql = "select (Closingrate+netcashamountpu) as rate, ";
                                lcSql = lcSql + "isin, ";
                                lcSql = lcSql + "dp_transactionType, isin as Scripcode,birthdate,decode(companyname,'CALTEX INDIA LTD','CHEVRON GLOBAL ENERGY INC. C/O CALTEX INDIA LTD',";
                                lcSql = lcSql + "'TRUCOLOR LTD','TRUCOLORS LTD',";
                                lcSql = lcSql + "'BOC INDIA LTD.','BRIDGESTONE INDIA PRIVATE LTD',";
                                lcSql = lcSql + "'KANPUR ELECTRICITY SUPPLY CO.','UJJAIN MACCAS G.M.NENAGO NSMLT',";
                                lcSql = lcSql + "'D.C.M. LTD.','DCW LTD.',";
                                lcSql = lcSql + "'INTERNATIONAL ANIMANTION','INTERNATIONAL ANIMATION',";
                                lcSql = lcSql + "'C.G.RATHI INDUSTRIES','C.G RATHI INDUSTRIES',companyname) as companyname ";
                                lcSql = lcSql + "from closingscripwiserate where datasessionid=mMax(DataSessionID) ";
                                // The securities read are set by this literal ISIN list, so
                                // changing which securities are returned means editing the SQL
                                // text.
                                lcSql = lcSql + "and exchangecode='NSE' and booktypecode='S' and isin in('IN0002400011','INE477A01020','INE636A01022',";
                                lcSql = lcSql + "'INE151A01013','INE969B01016','INE809B01014','INE346A01011','INE016B01011',";
                                lcSql = lcSql + "'INE490A01011','INE150A01013','INE059B01016','INE127E01012','INE128J01027',";
                                lcSql = lcSql + "'INE977A01014','INE847A01014','INE301A01014','INE132A01035','INE274B01018','INE744B01020',";
                                lcSql = lcSql + "'INE741B01010', 'INE061B01014', 'INE331A01012') ";
                                // The :firmnumber placeholder appears only in the two branches for
                                // selections other than 1, and the binding below follows the same
                                // test.
                                lcSql = lcSql + "and firmnumber=:firmnumber ";
                                lcSql = lcSql + "group by isin,dp_transactiontype,companyname,(Closingrate+netcashamountpu),birthdate";
                    }
                    else
                    {
                                // Same Scripcode rule as the other derivatives query, but limited
                                // to its own fixed ISIN list and the current firm, and with no
                                // ordering.
                                lcSql = "select (Closingrate+netcashamountpu) as rate, ";
                                lcSql=lcSql + "dp_transactionType, isin||(case when birthdate!=' ' then ' 17 '||birthdate else ' ' end) as ";
                                lcSql=lcSql + "Scripcode,birthdate,decode(companyname,'CALTEX INDIA LTD','CHEVRON GLOBAL ENERGY INC. C/O CALTEX INDIA LTD',";
                                lcSql = lcSql + "'TRUCOLOR LTD','TRUCOLORS LTD',";
                                lcSql = lcSql + "'BOC INDIA LTD.','BRIDGESTONE INDIA PRIVATE LTD',";
                                lcSql = lcSql + "'KANPUR ELECTRICITY SUPPLY CO.','UJJAIN MACCAS G.M.NENAGO NSMLT',";
                                lcSql = lcSql + "'D.C.M. LTD.','DCW LTD.',";
                                lcSql = lcSql + "'INTERNATIONAL ANIMANTION','INTERNATIONAL ANIMATION',";
                                lcSql=lcSql + "'C.G.RATHI INDUSTRIES','C.G RATHI INDUSTRIES',companyname) as companyname ";
                                lcSql=lcSql + "from scripwiserate_derivatives where datasessionid=mMax(DataSessionID) ";
                                lcSql=lcSql + "and exchangecode='NSE' and booktypecode='S' and isin in('IN0002400011','INE095A01012','INE238A01034',";
                                lcSql=lcSql + "'INE155A01022','INE092A01019','INE437A01024','INE062A01012','INE733E01010','INE021A01026','INE044A01036',";
                                lcSql=lcSql + "'INE075A01022','INE0BAK01018','INE018A01030','INE121A08RC4','INE191H01014','INE115A01026','INE040A01034',";
                                lcSql=lcSql + "'INE009A01021','INE089A01023','INE214W01026','INE796A01032','INE100A01010','INE471A01018','INE039A01010',";
                                lcSql=lcSql + "'INE160A01022','INE498L01015','INE030A01027','INE742F01042','INE171A01029','INE14HM01033','INE029A01011',";
                                lcSql=lcSql + "'INE348B01021','INE012A01025','INE103A01014','INE667A01018','INE017A01032','INE271C01023','INE126A01031',";
                                lcSql = lcSql + "'INE292G01018','INE477A01020','INE499G01016','INE05F701013','INE0BKA01024','INE181A01020','INE181F01015','INE101A01026',";
                                lcSql = lcSql + "'INE095N20018','INE091Q01012','INE336L01012','INE000A01025','INE722B01012','INE476H01022','INE075H01019','INE006H01014',"; 
                                lcSql = lcSql + "'INE031J01011','INE003J01018','INE007A01025','INE002A01018','INE0DB301011','INE377N01015','INE727L01011','INE140A01024',";
                                lcSql = lcSql + "'INE602D01014','INE094A01015','INE052A01027','INE902L01015','INE137K01035','INE090H01011','INE445J01026','INE451J01021','INE006A01044',";
                                lcSql = lcSql + "'INE441L01013','INE676H01020','INE043B01017','INE080A01011','INE080A09JK2','INE179A01014','INE744B01020','INE230A01023','INE133E01013','INE229A01013',";
                                lcSql = lcSql + "'INE886H01012','INE064R01014','INE00HN01010','INE274H01018','INE202E01016','INE255H01018','INE762B01011','INE531B01014','INE447J01018','INE146B01010',";
                                lcSql = lcSql + "'INE436J01010','INE182A01018','INE399G01012','INE205A01013','INE034A01011','INE00N110AO4','INE840H01012','INE980S01010','INE024W01016','INE621H01010',";
                                lcSql = lcSql + "'INE649J01013','INE435N01017','INE843P01016','INE597A01018','INE713W01019','INE727N01018','INE263A01032','INE576M01021','INE618L01014','INE044A09PA8') ";
                                lcSql = lcSql + "and firmnumber=:firmnumber ";
                                lcSql = lcSql + "group by isin,dp_transactiontype,companyname,(Closingrate+netcashamountpu),scripcode,birthdate";
                    }
                }
                
               
                
             
                // moDataadapter is a shared field, so each call replaces the adapter left by the
                // one before.
                moDataadapter = new OracleDataAdapter(lcSql, gcConn);
                // BindByName makes ODP.NET match parameters to the :names in the text rather than
                // by position.
                moDataadapter.SelectCommand.BindByName = true;
                if (tnAngleselection != 1)
                {
                    // A null gcFirmnumber is sent as DBNull, and firmnumber = NULL is never true
                    // in SQL, so the query then returns no rows.
                    moDataadapter.SelectCommand.Parameters.Add("firmnumber", (object)gcFirmnumber ?? DBNull.Value);
                }
                // Fill builds the table's columns from the query result, so column names follow
                // the SQL aliases such as rate and Scripcode.
                moDataadapter.Fill(mDataTable);
                gcErrormessage = "OK Closing Market Rate ,Total Records :" + mDataTable.Rows.Count.ToString();
                return mDataTable;
            }
            catch (Exception err)
            {
                lnLineno = 0;
                // Stack traces carry line numbers only when symbol information is available;
                // without them the reported line stays 0.
                if (Regex.IsMatch(err.StackTrace, @"line (\d+)"))
                {
                    if (Regex.Match(err.StackTrace, @"line (\d+)").Index > 0)
                    {
                        // The number is the digits after the first "line ", so the frames after it
                        // are left out.
                        lnLineno = Convert.ToInt32(Regex.Match(err.StackTrace, @"line (\d+)").Groups[1].Value);
                    }
                }
                gcErrormessage = "Error Number :" + err.Message + Environment.NewLine + "Method name: " + System.Reflection.MethodBase.GetCurrentMethod().Name + ", Line :" + lnLineno;
                // The log entry gets the "DAL" tag, the full stack trace, the built message and
                // the current firm number.
                WriteToErrorLog("DAL", err.StackTrace, gcErrormessage, gcFirmnumber, "");
                // Closing the shared connection here makes every later call in this class return
                // null until it is reopened.
                if (gcConn.State == ConnectionState.Open)
                {
                    gcConn.Close();
                }
                return null;
            }
        }
        /// <summary>
        /// Loads beneficiary master rows for one fixed firm name whose registration period and
        /// client period both include one fixed day. The result is keyed on DPID and DPClientId so
        /// rows can be looked up by that pair.
        /// </summary>
        public DataTable getBeneficiarymaster(Int32 tnDatasessionid, string tcDbfalias,int tnAngleselection)
        {
            string lcSql = null;
            DataTable mDataTable = new DataTable();
            Int32 lnLineno;
            try
            {
                if (gcConn.State != ConnectionState.Open)
                {
                    gcErrormessage = "Database is not open while fetching data from getBeneficiarymaster";
                    return null;
                }
                // Math.Abs lets both 1 and -1 take this branch, which leaves out rows of the
                // current firm through firmnumber<>:firmnumber; any other value keeps all firm
                // numbers.
                if (Math.Abs(tnAngleselection) == 1)
                {
                    // Each date is turned into yyyymmdd text and compared with one fixed day, so a
                    // row qualifies when that day falls within both periods, bounds included.
                    lcSql = "select * from mark.beneficiarymaster where firmname='0013-SAMPLE HOLDINGS LTD'";
                    lcSql = lcSql + "and to_char(registrationdate,'yyyymmdd')<='20130426' and to_char(expirationdate,'yyyymmdd')>='20130426' ";
                    lcSql = lcSql + "and to_char(clientregdate,'yyyymmdd')<='20130426' and to_char(clientexpdate,'yyyymmdd')>='20130426' and firmnumber<>:firmnumber";
                }
                else
                {
                    lcSql = "select * from mark.beneficiarymaster where firmname='0013-SAMPLE HOLDINGS LTD'";
                    lcSql = lcSql + "and to_char(registrationdate,'yyyymmdd')<='20130426' and to_char(expirationdate,'yyyymmdd')>='20130426' ";
                    lcSql = lcSql + "and to_char(clientregdate,'yyyymmdd')<='20130426' and to_char(clientexpdate,'yyyymmdd')>='20130426'";
                }
            
            moDataadapter = new OracleDataAdapter(lcSql, gcConn);
            moDataadapter.SelectCommand.BindByName = true;
            // Same test as the branch above, so the parameter is bound exactly when its
            // placeholder is in the text.
            if (Math.Abs(tnAngleselection) == 1)
            {
                moDataadapter.SelectCommand.Parameters.Add("firmnumber", (object)gcFirmnumber ?? DBNull.Value);
            }
            moDataadapter.Fill(mDataTable);
            // With this key, callers can use Rows.Find with a DPID and DPClientId pair; duplicate
            // pairs in the result make setting the key throw, and the catch below then returns
            // null.
            mDataTable.PrimaryKey = new DataColumn[] { mDataTable.Columns["DPID"], mDataTable.Columns["DPClientId"] };
            gcErrormessage = "OK Beneficiarymaster , Total Records :" + mDataTable.Rows.Count.ToString();
            return mDataTable;
            }
    
            catch (Exception err)
        {
        lnLineno = 0;
        if (Regex.IsMatch(err.StackTrace, @"line (\d+)"))
        {
            if (Regex.Match(err.StackTrace, @"line (\d+)").Index > 0)
            {
                lnLineno = Convert.ToInt32(Regex.Match(err.StackTrace, @"line (\d+)").Groups[1].Value);
            }
        }
        gcErrormessage = "Error Number :" + err.Message + Environment.NewLine + "Method name: " + System.Reflection.MethodBase.GetCurrentMethod().Name + ", Line :" + lnLineno;
        // Here the connection is closed before the log is written, the reverse of the rate method.
        if (gcConn.State == ConnectionState.Open)
        {
            gcConn.Close();
        }
        WriteToErrorLog("DAL", err.StackTrace, gcErrormessage, gcFirmnumber, "");
        return null;
        }
            }
        /// <summary>
        /// Reads no-delivery rows for the current firm, leaving out rows updated by 'dematupload'.
        /// With no exchange and no book type it returns rows updated within the last 180 days;
        /// otherwise it filters by exchange, book type and tnVallan with no date limit. The table
        /// is named nodeliveryinformation, which sets its name if it is added to a DataSet.
        /// </summary>
        public DataTable GetNoDeliveryInformation(string tcExchangecode, string tcBooktypecode, int tnVallan, string tcDbfalias, int tnDatasessionid)
        {
            DataTable mDataTable;
            string lcSql;
            string lcTablealias;
            int lnLineno;
            try
            {
                if (gcConn.State != ConnectionState.Open)
                {
                    gcErrormessage = "Database is not open while fetching data from getNoDeliveryInformation";
                    return null;
                }
                mDataTable = new DataTable();
                mDataTable.TableName = "nodeliveryinformation";
                lcSql = "";
                // " la" is the table's alias, added after the table name in each query.
                lcTablealias = " la";
                // Both values must be null or empty to take the date-window branch; if only one is
                // given the other branch runs and binds the empty one, which Oracle treats as
                // NULL, so no rows match.
                if (string.IsNullOrEmpty(tcExchangecode) && string.IsNullOrEmpty(tcBooktypecode))
                {
                    lcSql = "select * from mark.nodeliveryinformation" + lcTablealias + " where firmnumber=:firmnumber ";
                    lcSql = lcSql + ' ' + " and updatedby not in ('dematupload')" + ' ';
                    // The dates are compared as yyyymmdd text, which sorts the same as the dates.
                    lcSql = lcSql + "and to_char(upddate,'yyyymmdd')>=to_char(sysdate-180,'yyyymmdd') ";
                    // Together with the lower bound this covers 181 calendar days counting today,
                    // because to_char drops the time: a row updated late today or early on the day
                    // 180 days back is included.
                    lcSql=lcSql + "and to_char(upddate,'yyyymmdd')<=to_char(sysdate,'yyyymmdd') ";
               }
               else
               {
                    lcSql = "select * from mark.nodeliveryinformation" + lcTablealias + " where firmnumber=:firmnumber ";
                    lcSql = lcSql + "and exchangecode=:exchangecode ";
                    lcSql = lcSql + "and booktypecode=:booktypecode ";
                    // tnVallan is written into the text as a quoted number, so 5 gives vallan='5'
                    // and the column is compared with a string.
                    lcSql = lcSql + "and vallan='" + tnVallan.ToString() + "' ";
                    lcSql = lcSql + "and updatedby not in ('dematupload') ";
               }
                moDataadapter = new OracleDataAdapter(lcSql, gcConn);
                moDataadapter.SelectCommand.BindByName = true;
                // firmnumber is bound in both branches, because both texts contain :firmnumber.
                moDataadapter.SelectCommand.Parameters.Add("firmnumber", (object)gcFirmnumber ?? DBNull.Value);
                // This test must stay the exact opposite of the branch test above, so the bound
                // names always match the placeholders in the chosen text.
                if (!(string.IsNullOrEmpty(tcExchangecode) && string.IsNullOrEmpty(tcBooktypecode)))
                {
                    moDataadapter.SelectCommand.Parameters.Add("exchangecode", (object)tcExchangecode ?? DBNull.Value);
                    moDataadapter.SelectCommand.Parameters.Add("booktypecode", (object)tcBooktypecode ?? DBNull.Value);
                }
                moDataadapter.Fill(mDataTable);
                // The status holds the row count, so an empty result still reports OK with a count
                // of 0.
                gcErrormessage = "OK getNoDeliveryInformation , Total Records :" + mDataTable.Rows.Count.ToString();
                return mDataTable;

            }
            catch (Exception err)
            {
                lnLineno = 0;
                if (Regex.IsMatch(err.StackTrace, @"line (\d+)"))
                {
                    if (Regex.Match(err.StackTrace, @"line (\d+)").Index > 0)
                    {
                        lnLineno = Convert.ToInt32(Regex.Match(err.StackTrace, @"line (\d+)").Groups[1].Value);
                    }
                }
                gcErrormessage = "Error Number :" + err.Message + Environment.NewLine + "Method name: " + System.Reflection.MethodBase.GetCurrentMethod().Name + ", Line :" + lnLineno;
                // As in the other methods, closing the connection here makes later calls fail fast
                // until it is reopened.
                if (gcConn.State == ConnectionState.Open)
                {
                    gcConn.Close();
                }
                WriteToErrorLog("DAL", err.StackTrace, gcErrormessage, gcFirmnumber, "");
                return null;
            }
        }
    }
}
