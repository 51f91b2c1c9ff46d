-- Rows only the tests use, loaded by scripts/test.sh after db/OMDB.
INSERT INTO tbl_OMUserProfile (sUserId, sGroupId, nCategoryId, nProductAllowed, sFirstName, sLastName, sPANNo, sCity)
  VALUES ('ODIN01', 'G1', 32, 15, 'Odin', 'Client', 'ABCDE1234F', 'Mumbai');

-- The funds tests' ODIN client.
INSERT INTO tbl_OMClientFunds VALUES ('I11OD1', 'I11G', 1, 5000.00), ('I11OD1', 'I11G', 2, 3000.00);
INSERT INTO tbl_OMFundWithdrawalRequest (sTxnRefNo, nFromProductId, nToProductId, sClientId, sGroupId, nAmount, bViaODIN, sStatus, sEnteredBy) VALUES
  ('W11SEED', 1, 1, 'I11OD1', 'I11G', -100.00, 1, 'P', 'ADMIN');

-- I12U01: Odin@123 in TDS form; I12U02: Odin@456 compressed.
INSERT INTO tbl_ODINUserPassword VALUES
  ('I12U01', 1, 0xF67B1F395AE9AD757133F3AE1227F12F),
  ('I12U02', 0, 0x1F8B0800000000000003F34FC9CC7330313503003EB2623608000000);

