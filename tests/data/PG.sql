-- Rows only the tests use, loaded by scripts/test.sh after db/PG: balances and report rows of the
-- funds tests' clients.
INSERT INTO tbl_PGClientBalance (sClientId, sGroupId, nProductCode, nBalance, nLimit) VALUES
  ('I11OD1', 'I11G', 8, 1000.00, 0), ('I11NO1', 'I11G', 8, 2000.00, 0),
  ('I11RP1', 'I11G', 7, 150.00, 0), ('I11RP1', 'I11G', 8, 2000.00, 0);
-- I11RP1: a client whose rows only the reports read.
INSERT INTO tbl_PGTransaction (sTxnRefNo, sClientId, sGroupId, nProductCode, nAmount, sTransType, sBankId, sBankRefNo, sEnteredBy) VALUES
  ('FT11001', 'I11RP1', 'I11G', 8, 2000.00, 'FT', 'HDFC', 'HDFC11001', 'I11RP1');
INSERT INTO tbl_PGNFTRTGSDetails (sClientId, sGroupId, sMode, sUTRNo, sBankId, nAmount, sStatus, dtTransferDate) VALUES
  ('I11RP1', 'I11G', 'N', 'UTR11001', 'HDFC', 2000.00, 'Success', NOW());
INSERT INTO tbl_PGFundWithdrawalRequest (sTxnRefNo, nFromProductId, nToProductId, sClientId, sGroupId, nAmount, bViaODIN, sStatus, sEnteredBy) VALUES
  ('W11SEED', 1, 1, 'I11OD1', 'I11G', -100.00, 1, 'P', 'ADMIN');

