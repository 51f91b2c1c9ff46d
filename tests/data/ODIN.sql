-- Rows only the tests use, loaded by scripts/test.sh after db/ODIN: the funds tests' ODIN client.
INSERT INTO tbl_ODINClientFunds VALUES ('I11OD1', 'I11G', 1, 'Daily', 5000.00, 0, 1000.00, 1200.00), ('I11OD1', 'I11G', 2, 'Expiry', 3000.00, 0, 0, 0);
INSERT INTO tbl_ODINClientSegment VALUES ('I11OD1', 'I11G', 1, 'NSE Cash'), ('I11OD1', 'I11G', 2, 'NSE Derivatives');
INSERT INTO tbl_ODINDealerCode VALUES ('I11OD1', 'I11G', 'DL11', 'GC11');
INSERT INTO tbl_ODINClientBalance VALUES ('I11OD1', 'I11G', 8, 1000.00, 0);

