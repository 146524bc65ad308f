-- The example's sample rows: firm 0013, client C7 of branch B1, session 1.
insert into session_ref values (1, '127.0.0.1', 'B1', 'C7');
insert into isinmaster (settor, segment, exchcode, exchinst, series, company, companyname, scripcode, scripname, issuerate, issuedate, isincode, facevalue, prodcode) values
  ('0013', 'CM', 'NSE', 'NSE', 'EQ', 'OMEGA', 'OMEGA INDUSTRIES', '532001', 'OMEGA', 5, '2010-05-05', 'INE059B01016', 10, 'P9'),
  ('0013', 'CM', 'BSE', 'BSE', 'EQ', 'SIGMA', 'SIGMA POWER', '532002', 'SIGMA', 8, '2011-06-06', 'INE127E01012', 10, 'P9');
insert into scrip1 values ('NSE', 11, 'P9', 'INE059B01016'), ('BSE', 12, 'P9', 'INE127E01012'), ('NSE', 13, 'P9', 'INE059B01016');
insert into stklimit values ('0013', 'NSE', 'N1', 11, 'INE059B01016', 400, 40), ('0013', 'BSE', 'N1', 12, 'INE127E01012', 250, 0),
  ('0013', 'NSE', 'D3', 13, 'INE059B01016', 60, 0);
insert into lzpro_file values ('NSE', 'N1', 'INE059B01016');
insert into compmast values ('0013', 11, 'OMEGA INDUSTRIES'), ('0013', 12, 'SIGMA POWER');
insert into datasession values (7);
insert into closingscripwiserate values (7, '0013', 'NSE', 'S', 'INE059B01016', 0, ' ', 'OMEGA INDUSTRIES', 212.5, 0.5),
  (7, '0013', 'NSE', 'S', 'INE127E01012', 0, ' ', 'SIGMA POWER', 88, 0);
insert into scripwiserate_derivatives values (7, '0013', 'NSE', 'S', 'INE095A01012', 'OMEGAFUT', 0, '2026-12-31', 'D.C.M. LTD.', 215, 0);
insert into mark.beneficiarymaster values ('0042', '0013-SAMPLE HOLDINGS LTD', 'IN301234', '20000001', '2012-04-01', '2030-03-31', '2013-01-01', '2030-03-31', 'Y');
insert into mark.nodeliveryinformation values ('0013', 'NSE', 'N1', 3, 'INE127E01012', 'E', 'NOR', 0, 'desk', current_date);

-- NetFinalDelivery for client C7
insert into holding values ('P', 'K1', 'INE059B01016', '532001', 50);
insert into trans values ('0013', 'B1', 'C7', 'K1', 'INE059B01016', '532001', 'E', 'NOR', 1, 'N', 'AMC1', 20, 0);
insert into sharesmovement values ('0013', 'C7', 'K2', 'INE127E01012', '532002', 'BSE', 'N1', current_date, 30, 0);
insert into poa values ('0013', 'C7', 'K1', 'INE059B01016', '532001', '2030-01-01', 10);
insert into demattrans (firmnumber, clientcode, folio, isin, scripcode, account_type, sequence_no, entity_type, sharetype, balancetype,
  entityflag, statuscode, transactiontype, pledgeflag, beneaccount, debitqty, creditqty, depository, adjustflag) values
  ('0013', 'C7', 'K1', 'INE059B01016', '532001', 'IN301234', '20000001', 'E', 'NOR', 0, 'Y', 0, 8, 'N', '', 0, 15, 'Y', 'N');
