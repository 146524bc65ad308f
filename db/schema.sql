-- The back end's tables and the function mMax, with the columns that the jobs' SQL names, in their plainest
-- form.
create schema mark;

-- Initconnection
create table session_ref (sessionid numeric primary key, ipaddress varchar(40), branchcode varchar(10), cltcode varchar(20));

-- getIsinmaster, CompanyforExchange_Booktype
create table isinmaster (settor varchar(10), segment varchar(10), exchcode varchar(10), exchinst varchar(10), series varchar(10),
  company varchar(100), companyname varchar(100), scripcode varchar(20), scripname varchar(100), issuerate numeric, issuedate date,
  tickersymbol varchar(20), instrumenttype varchar(10), bondtype varchar(10), isincode varchar(12), nextinterestdate date,
  interestpayment numeric, maturitydate date, extendmatdate date, confirmmatdt date, facevalue numeric, prodcode varchar(10));
create table stklimit (settor varchar(10), exchcode varchar(10), booktype varchar(10), sycode numeric, isin varchar(12), qty numeric, blankqty numeric);
create table scrip1 (exchcode varchar(10), sycode numeric, prodcode varchar(10), isin varchar(12));
create table lzsaud_file (exchcode varchar(10), booktype varchar(10), isincode varchar(12));
create table lzpro_file (exchcode varchar(10), booktype varchar(10), isincode varchar(12));
create table compmast (settor varchar(10), sycode numeric, comp varchar(100));

-- Closingmarketrate: mMax returns the latest data session id.
create table datasession (datasessionid numeric primary key);
create or replace function mMax(numeric) returns numeric language sql stable as $$ select max(datasessionid) from datasession $$;
create table closingscripwiserate (datasessionid numeric, firmnumber varchar(10), exchangecode varchar(10), booktypecode varchar(10),
  isin varchar(12), dp_transactiontype numeric, birthdate varchar(20), companyname varchar(100), closingrate numeric, netcashamountpu numeric);
create table scripwiserate_derivatives (datasessionid numeric, firmnumber varchar(10), exchangecode varchar(10), booktypecode varchar(10),
  isin varchar(12), scripcode varchar(40), dp_transactiontype numeric, birthdate varchar(20), companyname varchar(100), closingrate numeric, netcashamountpu numeric);

-- getBeneficiarymaster (substatus: NetFinalDelivery)
create table mark.beneficiarymaster (firmnumber varchar(10), firmname varchar(100), dpid varchar(16), dpclientid varchar(16),
  registrationdate date, expirationdate date, clientregdate date, clientexpdate date, substatus varchar(1));

-- GetNoDeliveryInformation (isin, entity_type, sharetype, balancetype: NetFinalDelivery)
create table mark.nodeliveryinformation (firmnumber varchar(10), exchangecode varchar(10), booktypecode varchar(10), vallan numeric,
  isin varchar(12), entity_type varchar(10), sharetype varchar(10), balancetype numeric, updatedby varchar(20), upddate date);

-- NetFinalDelivery
create table holding (accounttype varchar(1), folio varchar(20), isin varchar(12), scripcode varchar(20), qty numeric);
create table area (firmnumber varchar(10), entity_type varchar(10), sharetype varchar(10), balancetype numeric, folio varchar(20),
  account_type varchar(16), sequence_no varchar(16));
create table trans (firmnumber varchar(10), branchcode varchar(10), clientcode varchar(20), folio varchar(20), isin varchar(12),
  scripcode varchar(20), entity_type varchar(10), sharetype varchar(10), balancetype numeric, plantype varchar(10), amc varchar(10),
  qty numeric, adjqty numeric);
create table sharesmovement (firmnumber varchar(10), clientcode varchar(20), folio varchar(20), isin varchar(12), scripcode varchar(20),
  exchcode varchar(10), booktype varchar(10), trandate date, recqty numeric, givqty numeric);
create table poa (firmnumber varchar(10), clientcode varchar(20), folio varchar(20), isin varchar(12), scripcode varchar(20),
  expirydate date, qty numeric);
create table demattrans (firmnumber varchar(10), clientcode varchar(20), folio varchar(20), isin varchar(12), scripcode varchar(20),
  account_type varchar(16), sequence_no varchar(16), entity_type varchar(10), sharetype varchar(10), balancetype numeric, entityflag varchar(1),
  statuscode numeric, transactiontype numeric, pledgeflag varchar(1), beneaccount varchar(16), debitqty numeric, creditqty numeric,
  depository varchar(1), adjustflag varchar(1), dpqtyformat numeric default 0, transqtyformat numeric default 0);
