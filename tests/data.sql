-- The tests' rows: firm 0013, client C1 of branch B1, session 1.
insert into session_ref values (1, '127.0.0.1', '*', ''), (2, '127.0.0.2', 'B1', 'C1');

insert into isinmaster (settor, segment, exchcode, exchinst, series, company, companyname, scripcode, scripname, issuerate, issuedate, isincode, facevalue, prodcode) values
  ('0013', 'CM', 'NSE', 'NSE', 'EQ', 'ALPHA', 'ALPHA LTD', '500001', 'ALPHA EQ', 10, '2001-01-01', 'INE477A01020', 1, 'P1'),
  ('0013', 'CM', 'NSE', 'NSE', 'EQ', 'BETA', 'BETA LTD', '500002', 'BETA EQ', 20, '2002-02-02', 'INE636A01022', 2, 'P1'),
  ('0013', 'CM', 'NSE', 'TD', 'EQ', 'GAMMA', 'GAMMA LTD', '500003', 'GAMMA TD', 30, '2003-03-03', 'INE151A01013', 3, 'P1'),
  ('0099', 'CM', 'NSE', 'NSE', 'EQ', 'DELTA', 'DELTA LTD', '500004', 'DELTA EQ', 40, '2004-04-04', 'INE969B01016', 4, 'P1');
insert into scrip1 values ('NSE', 1, 'P1', 'INE477A01020'), ('NSE', 2, 'P1', 'INE636A01022'), ('NSE', 3, 'P1', 'INE477A01020'),
  ('NSE', 4, 'P1', 'INE636A01022');
-- sycodes 3 and 4 have no COMPMAST row: their D3 stock stays out of angle 2. Only ALPHA stands in a lazy file for NSE N1.
insert into stklimit values ('0013', 'NSE', 'N1', 1, 'INE477A01020', 100, 10), ('0013', 'NSE', 'N1', 2, 'INE636A01022', 50, 0),
  ('0013', 'NSE', 'D3', 3, 'INE477A01020', 30, 0), ('0013', 'NSE', 'D3', 4, 'INE636A01022', 40, 0), ('0099', 'NSE', 'N1', 1, 'INE477A01020', 500, 0);
insert into lzsaud_file values ('NSE', 'N1', 'INE477A01020');
insert into lzpro_file values ('NSE', 'N2', 'INE636A01022');
insert into compmast values ('0013', 1, 'ALPHA LTD'), ('0013', 2, 'BETA LTD'), ('0099', 9, 'OTHER LTD');

insert into datasession values (1), (2);
insert into closingscripwiserate values (2, '0013', 'NSE', 'S', 'INE477A01020', 0, ' ', 'ALPHA LTD', 100, 5),
  (2, '0013', 'NSE', 'S', 'INE636A01022', 0, ' ', 'TRUCOLOR LTD', 50, 0), (2, '0099', 'NSE', 'S', 'INE151A01013', 0, ' ', 'GAMMA LTD', 20, 0),
  (2, '0013', 'NSE', 'S', 'INE999Z01010', 0, ' ', 'ZETA LTD', 1, 0), (1, '0013', 'NSE', 'S', 'INE477A01020', 0, ' ', 'ALPHA LTD', 90, 0),
  (2, '0013', 'BSE', 'S', 'INE477A01020', 0, ' ', 'ALPHA LTD', 70, 0);
insert into scripwiserate_derivatives values (2, '0013', 'NSE', 'S', 'INE002A01018', 'X1', 0, '2026-12-31', 'C.G.RATHI INDUSTRIES', 10, 1),
  (2, '0013', 'NSE', 'S', 'INE002A01018', 'X2', 0, ' ', 'OTHER CO', 20, 0), (2, '0099', 'NSE', 'S', 'INE111Z01011', 'X3', 0, ' ', 'Q LTD', 5, 0);

insert into mark.beneficiarymaster values
  ('0099', '0013-SAMPLE HOLDINGS LTD', 'IN300001', '10000001', '2010-01-01', '2020-12-31', '2012-01-01', '2015-12-31', 'Y'),
  ('0099', '0013-SAMPLE HOLDINGS LTD', 'IN300001', '10000002', '2010-01-01', '2020-12-31', '2012-01-01', '2015-12-31', 'N'),
  ('0013', '0013-SAMPLE HOLDINGS LTD', 'IN300001', '10000003', '2010-01-01', '2020-12-31', '2012-01-01', '2015-12-31', 'Y'),
  ('0099', 'OTHER HOLDINGS LTD', 'IN300001', '10000004', '2010-01-01', '2020-12-31', '2012-01-01', '2015-12-31', 'Y'),
  ('0099', '0013-SAMPLE HOLDINGS LTD', 'IN300001', '10000005', '2010-01-01', '2020-12-31', '2014-01-01', '2015-12-31', 'Y');

insert into mark.nodeliveryinformation values ('0013', 'NSE', 'N1', 5, 'INE477A01020', 'E', 'NOR', 0, 'clerk', current_date),
  ('0013', 'NSE', 'N1', 5, 'INE636A01022', 'E', 'NOR', 0, 'dematupload', current_date),
  ('0013', 'NSE', 'N1', 6, 'INE151A01013', 'E', 'NOR', 0, 'clerk', current_date - 400),
  ('0099', 'NSE', 'N1', 5, 'INE969B01016', 'E', 'NOR', 0, 'clerk', current_date);

-- NetFinalDelivery for client C1
insert into holding values ('P', 'F1', 'INE477A01020', '500001', 100), ('D', 'F1', 'INE636A01022', '500002', 999);
insert into trans values ('0013', 'B1', 'C1', 'F1', 'INE477A01020', '500001', 'E', 'NOR', 1, 'N', 'AMC1', 30, 0),
  ('0013', 'B1', 'C1', 'F1', 'INE477A01020', '500001', 'E', 'NOR', 1, 'N', 'AMC1', -10, 0),
  ('0013', 'B1', 'C1', 'F2', 'INE636A01022', '500002', 'E', 'CUT', 1, 'N', 'AMC1', 40, 5),
  ('0013', 'B1', 'C1', 'F3', 'INE636A01022', '500002', 'E', 'NOR', 1, 'N', 'AMC1', -15, 0),
  ('0013', 'B1', 'C1', 'F1', 'INE477A01020', '500001', 'E', 'NOR', 0, 'N', 'AMC1', 7, 0),
  ('0013', 'B1', 'C1', 'F1', 'INE477A01020', '500001', 'E', 'NOR', 1, 'PF', 'AMC1', 1000, 0),
  ('0013', 'B1', 'C1', 'F1', 'INE477A01020', '500001', 'E', 'NOR', 1, 'N', 'CAPCINT', 1000, 0),
  ('0013', 'B2', 'C1', 'F1', 'INE477A01020', '500001', 'E', 'NOR', 1, 'N', 'AMC1', 1000, 0),
  ('0013', 'B1', 'C2', 'F1', 'INE477A01020', '500001', 'E', 'NOR', 1, 'N', 'AMC1', 1000, 0);
insert into sharesmovement values ('0013', 'C1', 'F1', 'INE477A01020', '500001', 'NSE', 'N1', current_date, 25, 0),
  ('0013', 'C1', 'F4', 'INE151A01013', '500003', 'NSE', 'N1', current_date, 0, 12),
  ('0013', 'C1', 'F1', 'INE477A01020', '500001', 'NSE', 'N1', current_date - 1, 500, 0);
insert into poa values ('0013', 'C1', 'F1', 'INE477A01020', '500001', '2099-12-31', 60), ('0013', 'C1', 'F5', 'INE477A01020', '500001', '2099-12-31', 8),
  ('0013', 'C1', 'F1', 'INE636A01022', '500002', '2000-01-01', 70);
insert into demattrans (firmnumber, clientcode, folio, isin, scripcode, account_type, sequence_no, entity_type, sharetype, balancetype,
  entityflag, statuscode, transactiontype, pledgeflag, beneaccount, debitqty, creditqty, depository, adjustflag) values
  ('0013', 'C1', 'F1', 'INE477A01020', '500001', 'IN300001', '10000001', 'E', 'NOR', 0, 'Y', 0, 8, 'N', '', 0, 20, 'Y', 'N'),
  ('0013', 'C1', 'F6', 'INE636A01022', '500002', 'IN300001', '10000001', 'E', 'NOR', 0, 'Y', 0, 17, 'N', '', 15, 0, 'Y', 'N'),
  ('0013', 'C1', 'F7', 'INE636A01022', '500002', 'IN300001', '10000001', 'E', 'NOR', 0, 'Y', 0, 8, 'N', '', 0, 5, 'Y', 'N'),
  ('0013', 'C1', 'F1', 'INE477A01020', '500001', 'IN300001', '10000002', 'E', 'NOR', 0, 'Y', 0, 8, 'N', '', 0, 9, 'Y', 'N'),
  ('0013', 'C1', 'F8', 'INE636A01022', '500002', 'IN300001', '10000002', 'E', 'NOR', 0, 'Y', 0, 8, 'N', '', 4, 0, 'Y', 'N'),
  ('0013', 'C1', 'F9', 'INE636A01022', '500002', 'IN300001', '99999999', 'E', 'NOR', 1, 'Y', 0, 8, 'N', '', 0, 3, 'Y', 'N'),
  ('0013', 'C1', 'F1', 'INE477A01020', '500001', 'IN300001', '10000001', 'E', 'NOR', 0, 'N', 0, 8, 'N', '', 0, 1000, 'Y', 'N'),
  ('0013', 'C1', 'F1', 'INE477A01020', '500001', 'IN300001', '10000001', 'E', 'NOR', 0, 'Y', 1, 8, 'N', '', 0, 1000, 'Y', 'N'),
  ('0013', 'C1', 'F1', 'INE477A01020', '500001', 'IN300001', '10000002', 'E', 'NOR', 0, 'Y', 0, 8, 'N', '', 0, 11, 'N', 'Y'),
  ('0013', 'C1', 'F1', 'INE477A01020', '500001', 'IN300001', '10000001', 'E', 'NOR', 0, 'Y', 0, 8, 'N', '', 0, 1000, 'N', 'Y'),
  ('0013', 'C1', 'F10', 'INE636A01022', '500002', 'IN300001', '10000002', 'E', 'NOR', 0, 'Y', 0, 8, 'N', '', 6, 0, 'N', 'Y');
