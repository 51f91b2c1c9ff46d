-- Funds: the payment gateway's client balances and limits, fund allocation and
-- withdrawal, the withdrawal products, periodicities and cut-offs, reports. Amounts of the
-- balances and the ledger are in rupees; the upload and withdrawal procedures get paisa.

-- Fund upload rows staged by FundUpload (modes 1 and 2); nAmount in paisa, sTxnRefNo set here.
CREATE TABLE tbl_WABulkPGFundUpload (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  sTransactionId VARCHAR(50),
  sClientId VARCHAR(20),
  sGroupId VARCHAR(20),
  nProductCode INT,
  nAmount DOUBLE,
  sEnteredBy VARCHAR(20),
  sTxnRefNo VARCHAR(30)
);

-- Last number given out per id type (stp_GetUniqueID).
CREATE TABLE tbl_PGUniqueID (
  nIdType INT PRIMARY KEY,
  nLastId BIGINT NOT NULL
);

-- A client's balance and limit per product (7 IPO, 8 MF, others trading).
CREATE TABLE tbl_PGClientBalance (
  sClientId VARCHAR(20),
  sGroupId VARCHAR(20),
  nProductCode INT,
  nBalance DECIMAL(16,2) NOT NULL DEFAULT 0,
  nLimit DECIMAL(16,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (sClientId, sGroupId, nProductCode)
);

-- The ledger: every allocation (+) and withdrawal (-).
CREATE TABLE tbl_PGTransaction (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  sTxnRefNo VARCHAR(30),
  sClientId VARCHAR(20),
  sGroupId VARCHAR(20),
  nProductCode INT,
  nAmount DECIMAL(16,2),
  sTransType VARCHAR(5),
  nPeriodicity INT,
  nStatus INT NOT NULL DEFAULT 1,
  sBankId VARCHAR(20),
  sBankRefNo VARCHAR(30),
  sEnteredBy VARCHAR(20),
  dtEnteredOn DATETIME DEFAULT CURRENT_TIMESTAMP
);

-- Withdrawal requests; sStatus N new, P in process (then the order manager's answer).
CREATE TABLE tbl_PGFundWithdrawalRequest (
  sTxnRefNo VARCHAR(30) PRIMARY KEY,
  nFromProductId INT,
  nToProductId INT,
  sClientId VARCHAR(20),
  sGroupId VARCHAR(20),
  nAmount DECIMAL(16,2),
  sBankId VARCHAR(20),
  sAccountNo VARCHAR(40),
  bViaODIN INT,
  sStatus CHAR(1) NOT NULL DEFAULT 'N',
  nAdminUser INT NOT NULL DEFAULT 0,
  sEnteredBy VARCHAR(20),
  dtRequestedOn DATETIME DEFAULT CURRENT_TIMESTAMP,
  dtUpdatedOn DATETIME
);

-- Products funds may be withdrawn from, with their names as the upload names them.
CREATE TABLE tbl_PGWithdrawProductMaster (
  nFromProductId INT PRIMARY KEY,
  sProductName VARCHAR(50),
  cStatus CHAR(1) NOT NULL DEFAULT 'A'
);

-- Periodicities of a product per order-manager version ('' = any version).
CREATE TABLE tbl_PGPeriodicityMapping (
  nProductId INT,
  sManagerVersion VARCHAR(20) NOT NULL DEFAULT '',
  nPGPeriodicityId INT
);

-- Withdrawal cut-off time per product (HH:mm).
CREATE TABLE tbl_PGFundWithdrawConfig (
  sProductId VARCHAR(10) PRIMARY KEY,
  dtCutOffTime VARCHAR(10)
);

-- NEFT/RTGS transfers (sMode N or R).
CREATE TABLE tbl_PGNFTRTGSDetails (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  sClientId VARCHAR(20),
  sGroupId VARCHAR(20),
  sMode CHAR(1),
  sUTRNo VARCHAR(30),
  sBankId VARCHAR(20),
  nAmount DECIMAL(16,2),
  sStatus VARCHAR(10),
  dtTransferDate DATETIME
);

DELIMITER $$
-- Books a staged allocation batch: a reference per row, the balances and the ledger. Table 0
-- holds the rows not booked (none here, or the "nothing staged" row); table 1 the booked rows.
-- The booked rows leave the staging table, so a later upload with the same key books only its own.
CREATE PROCEDURE stp_WAUploadPGFundDetails(IN p_TransactionId VARCHAR(50), IN p_EnteredBy VARCHAR(20))
BEGIN
  UPDATE tbl_WABulkPGFundUpload SET sTxnRefNo = CONCAT('FA', nId) WHERE sTransactionId = p_TransactionId;
  INSERT INTO tbl_PGClientBalance (sClientId, sGroupId, nProductCode, nBalance)
    SELECT sClientId, sGroupId, nProductCode, SUM(nAmount) / 100 FROM tbl_WABulkPGFundUpload
    WHERE sTransactionId = p_TransactionId GROUP BY sClientId, sGroupId, nProductCode
    ON DUPLICATE KEY UPDATE nBalance = nBalance + VALUES(nBalance);
  INSERT INTO tbl_PGTransaction (sTxnRefNo, sClientId, sGroupId, nProductCode, nAmount, sTransType, sEnteredBy)
    SELECT sTxnRefNo, sClientId, sGroupId, nProductCode, nAmount / 100, 'FA', p_EnteredBy FROM tbl_WABulkPGFundUpload
    WHERE sTransactionId = p_TransactionId;
  SELECT '' AS ClientId, '' AS GroupId, 'NO USERS FOUND TO INSERT OR UPDATE' AS ErrorMessage FROM DUAL
    WHERE NOT EXISTS (SELECT 1 FROM tbl_WABulkPGFundUpload WHERE sTransactionId = p_TransactionId);
  SELECT sTransactionId, sClientId, sGroupId, nProductCode, nAmount, sEnteredBy, sTxnRefNo FROM tbl_WABulkPGFundUpload
    WHERE sTransactionId = p_TransactionId;
  DELETE FROM tbl_WABulkPGFundUpload WHERE sTransactionId = p_TransactionId;
END$$

CREATE PROCEDURE stp_GetUniqueID(IN p_IdType INT)
BEGIN
  INSERT INTO tbl_PGUniqueID (nIdType, nLastId) VALUES (p_IdType, 1) ON DUPLICATE KEY UPDATE nLastId = nLastId + 1;
  SELECT CONCAT('W', nLastId) AS sUniqueId FROM tbl_PGUniqueID WHERE nIdType = p_IdType;
END$$

CREATE PROCEDURE stp_PGGetWithdrawProductMaster(IN p_Status CHAR(1))
BEGIN
  SELECT nFromProductId, sProductName FROM tbl_PGWithdrawProductMaster WHERE cStatus = p_Status ORDER BY nFromProductId;
END$$

CREATE PROCEDURE stp_GetMappedPeriodicity(IN p_ProductId INT, IN p_ManagerVersion VARCHAR(20))
BEGIN
  SELECT nPGPeriodicityId FROM tbl_PGPeriodicityMapping
  WHERE nProductId = p_ProductId AND sManagerVersion IN ('', IFNULL(p_ManagerVersion, '')) ORDER BY nPGPeriodicityId;
END$$

-- MF/IPO balance: the product id stands in the nPeriodicity column, the balance is column 1.
CREATE PROCEDURE stp_PGGetAvailableProductBalanceForMFIPO(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_ProductId INT)
BEGIN
  SELECT nProductCode AS nPeriodicity, nBalance FROM tbl_PGClientBalance
  WHERE sClientId = p_UserId AND sGroupId = p_GroupId AND nProductCode = p_ProductId;
END$$

CREATE PROCEDURE stp_GetFundWithdrawConfig()
BEGIN
  SELECT sProductId, dtCutOffTime FROM tbl_PGFundWithdrawConfig;
END$$

-- A withdrawal request (amount negative, in paisa).
CREATE PROCEDURE stp_PGInsertFundWithdrawalRequest(IN p_FromProductId INT, IN p_ToProductId INT, IN p_ClientId VARCHAR(20), IN p_Amount DOUBLE,
  IN p_TxnRefNo VARCHAR(30), IN p_EnteredBy VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_BankId VARCHAR(20), IN p_AccountNo VARCHAR(40), IN p_ViaODIN INT)
BEGIN
  INSERT INTO tbl_PGFundWithdrawalRequest (sTxnRefNo, nFromProductId, nToProductId, sClientId, sGroupId, nAmount, sBankId, sAccountNo, bViaODIN, sEnteredBy)
  VALUES (p_TxnRefNo, p_FromProductId, p_ToProductId, p_ClientId, p_GroupId, p_Amount / 100, p_BankId, p_AccountNo, p_ViaODIN, p_EnteredBy);
END$$

-- Moves an amount (paisa, negative to take out) on a product's balance, with its ledger row.
CREATE PROCEDURE stp_PGMoveFunds(IN p_FromProductId INT, IN p_ToProductId INT, IN p_ClientId VARCHAR(20), IN p_Amount DOUBLE, IN p_TxnRefNo VARCHAR(30),
  IN p_TransType VARCHAR(5), IN p_EnteredBy VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_ProductId INT)
BEGIN
  INSERT INTO tbl_PGTransaction (sTxnRefNo, sClientId, sGroupId, nProductCode, nAmount, sTransType, sEnteredBy)
  VALUES (p_TxnRefNo, p_ClientId, p_GroupId, p_ProductId, p_Amount / 100, p_TransType, p_EnteredBy);
  UPDATE tbl_PGClientBalance SET nBalance = nBalance + p_Amount / 100
  WHERE sClientId = p_ClientId AND sGroupId = p_GroupId AND nProductCode = p_ProductId;
END$$

-- An allocation (paisa; negative for a withdrawal) on one periodicity of a trading product.
CREATE PROCEDURE stp_PGInsertFundAllocationRequest(IN p_ProductId INT, IN p_ClientId VARCHAR(20), IN p_Amount DOUBLE, IN p_TxnRefNo VARCHAR(30),
  IN p_TransType VARCHAR(5), IN p_EnteredBy VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Periodicity INT, IN p_Status INT)
BEGIN
  INSERT INTO tbl_PGTransaction (sTxnRefNo, sClientId, sGroupId, nProductCode, nAmount, sTransType, nPeriodicity, nStatus, sEnteredBy)
  VALUES (p_TxnRefNo, p_ClientId, p_GroupId, p_ProductId, p_Amount / 100, p_TransType, p_Periodicity, p_Status, p_EnteredBy);
END$$

CREATE PROCEDURE stp_PGUpdateFundWithdrawalStatus(IN p_ClientId VARCHAR(20), IN p_TxnRefNo VARCHAR(30), IN p_Status CHAR(1), IN p_AdminUser INT)
BEGIN
  UPDATE tbl_PGFundWithdrawalRequest SET sStatus = p_Status, nAdminUser = p_AdminUser, dtUpdatedOn = NOW()
  WHERE sClientId = p_ClientId AND sTxnRefNo = p_TxnRefNo;
END$$

-- Withdrawal requests of a client ('' = all) between two yyyyMMdd dates, of a status ('' = any).
CREATE PROCEDURE stp_PGGetFundsWithdrawalRequests(IN p_ClientId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_FromDate BIGINT, IN p_ToDate BIGINT,
  IN p_Status VARCHAR(5), IN p_AdminUser INT)
BEGIN
  SELECT sTxnRefNo, sClientId, sGroupId, nFromProductId, nToProductId, nAmount, sStatus, dtRequestedOn FROM tbl_PGFundWithdrawalRequest
  WHERE (p_ClientId = '' OR (sClientId = p_ClientId AND sGroupId = p_GroupId))
    AND DATE_FORMAT(dtRequestedOn, '%Y%m%d') + 0 BETWEEN p_FromDate AND p_ToDate
    AND (p_Status = '' OR sStatus = p_Status)
  ORDER BY dtRequestedOn;
END$$

-- A client's balances and limits (product 0 = every product).
CREATE PROCEDURE stp_PGGetAvailableBalance(IN p_ProductCode INT, IN p_ClientId VARCHAR(20), IN p_Opt VARCHAR(5), IN p_GroupId VARCHAR(20))
BEGIN
  SELECT sClientId, sGroupId, nProductCode, nBalance, nLimit FROM tbl_PGClientBalance
  WHERE sClientId = p_ClientId AND sGroupId = p_GroupId AND (p_ProductCode = 0 OR nProductCode = p_ProductCode);
END$$

-- Sets a client's balance on a product.
CREATE PROCEDURE stp_PGUpdateTradingBalance(IN p_ProductCode INT, IN p_ClientId VARCHAR(20), IN p_Amount DOUBLE, IN p_GroupId VARCHAR(20))
BEGIN
  -- SET NOCOUNT ON: the caller takes -1 rows for success.
  INSERT INTO tbl_PGClientBalance (sClientId, sGroupId, nProductCode, nBalance) VALUES (p_ClientId, p_GroupId, p_ProductCode, p_Amount)
  ON DUPLICATE KEY UPDATE nBalance = p_Amount;
END$$

-- Sets a client's limit on a product.
CREATE PROCEDURE stp_PGUpdateUserLimit(IN p_ProductCode INT, IN p_ClientId VARCHAR(20), IN p_Amount DOUBLE, IN p_GroupId VARCHAR(20))
BEGIN
  -- SET NOCOUNT ON: the caller takes -1 rows for success.
  INSERT INTO tbl_PGClientBalance (sClientId, sGroupId, nProductCode, nLimit) VALUES (p_ClientId, p_GroupId, p_ProductCode, p_Amount)
  ON DUPLICATE KEY UPDATE nLimit = p_Amount;
END$$

-- Sets the limit to the balance on a product, for one client or ('' ) every client.
CREATE PROCEDURE stp_PGUpdateAllUserLimit(IN p_ProductCode VARCHAR(10), IN p_ClientId VARCHAR(20))
BEGIN
  -- SET NOCOUNT ON: the caller takes -1 rows for success.
  UPDATE tbl_PGClientBalance SET nLimit = nBalance WHERE nProductCode = p_ProductCode AND (p_ClientId = '' OR sClientId = p_ClientId);
END$$

-- Ledger rows of a client between two dd/MM/yyyy dates; type '' = any; condition <, >, = or ''
-- compares the amount.
CREATE PROCEDURE stp_PGGetLedgerReport(IN p_ClientId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Transaction VARCHAR(5), IN p_Condition VARCHAR(2),
  IN p_Amount DOUBLE, IN p_FromDate VARCHAR(10), IN p_ToDate VARCHAR(10), IN p_ProductCode INT)
BEGIN
  SELECT sTxnRefNo, sClientId, sGroupId, nProductCode, nAmount, sTransType, nStatus, dtEnteredOn FROM tbl_PGTransaction
  WHERE sClientId = p_ClientId AND sGroupId = p_GroupId
    AND (p_ProductCode = 0 OR nProductCode = p_ProductCode)
    AND (p_Transaction = '' OR sTransType = p_Transaction)
    AND (p_Condition = '' OR (p_Condition = '>' AND ABS(nAmount) > p_Amount) OR (p_Condition = '<' AND ABS(nAmount) < p_Amount) OR (p_Condition = '=' AND ABS(nAmount) = p_Amount))
    AND DATE(dtEnteredOn) BETWEEN STR_TO_DATE(p_FromDate, '%d/%m/%Y') AND STR_TO_DATE(p_ToDate, '%d/%m/%Y')
  ORDER BY nId;
END$$

-- IPO and MF balance of every client (as User.ExportCSVFile writes them).
CREATE PROCEDURE stp_PGClientBalanceReport()
BEGIN
  SELECT sGroupId, sClientId, SUM(CASE WHEN nProductCode = 7 THEN nBalance ELSE 0 END) AS IPO,
    SUM(CASE WHEN nProductCode = 8 THEN nBalance ELSE 0 END) AS MF
  FROM tbl_PGClientBalance GROUP BY sGroupId, sClientId ORDER BY sGroupId, sClientId;
END$$

-- NEFT/RTGS transfers of a client between two dd/MM/yyyy dates; mode '' = both.
CREATE PROCEDURE stp_LoadNFTRTGSDetails(IN p_GroupId VARCHAR(20), IN p_ClientId VARCHAR(20), IN p_Mode VARCHAR(2), IN p_FromDate VARCHAR(10), IN p_ToDate VARCHAR(10))
BEGIN
  SELECT sClientId, sGroupId, sMode, sUTRNo, sBankId, nAmount, sStatus, dtTransferDate FROM tbl_PGNFTRTGSDetails
  WHERE sClientId = p_ClientId AND sGroupId = p_GroupId AND (p_Mode = '' OR sMode = p_Mode)
    AND DATE(dtTransferDate) BETWEEN STR_TO_DATE(p_FromDate, '%d/%m/%Y') AND STR_TO_DATE(p_ToDate, '%d/%m/%Y')
  ORDER BY dtTransferDate;
END$$

-- Fund transfers between two dd/MM/yyyy dates; the bank, type and product lists are comma lists
-- ('' = all), status 0 = any; view-all 1 ignores the client.
CREATE PROCEDURE stp_GetPGFundTransferReport(IN p_ClientId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_FromDate VARCHAR(10), IN p_ToDate VARCHAR(10),
  IN p_AllBankId VARCHAR(500), IN p_TransTypes VARCHAR(100), IN p_TransStatus INT, IN p_TransRefNo VARCHAR(30), IN p_BankRefNo VARCHAR(30),
  IN p_AllProductId VARCHAR(100), IN p_ViewAll INT)
BEGIN
  SELECT sTxnRefNo, sClientId, sGroupId, nProductCode, nAmount, sTransType, nStatus, sBankId, sBankRefNo, dtEnteredOn FROM tbl_PGTransaction
  WHERE (p_ViewAll = 1 OR (sClientId = p_ClientId AND sGroupId = p_GroupId))
    AND DATE(dtEnteredOn) BETWEEN STR_TO_DATE(p_FromDate, '%d/%m/%Y') AND STR_TO_DATE(p_ToDate, '%d/%m/%Y')
    AND (p_AllBankId = '' OR FIND_IN_SET(sBankId, p_AllBankId))
    AND (p_TransTypes = '' OR FIND_IN_SET(sTransType, p_TransTypes))
    AND (p_TransStatus = 0 OR nStatus = p_TransStatus)
    AND (p_TransRefNo = '' OR sTxnRefNo = p_TransRefNo)
    AND (p_BankRefNo = '' OR sBankRefNo = p_BankRefNo)
    AND (p_AllProductId = '' OR FIND_IN_SET(nProductCode, p_AllProductId))
  ORDER BY nId;
END$$

-- The funds view of a non-ODIN client: IPO and MF balances.
CREATE PROCEDURE stp_GenerateFundsViewForNonOdinUser(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20))
BEGIN
  SELECT '+' AS sSign, 'Available Balance' AS sDescription,
    SUM(CASE WHEN nProductCode = 7 THEN nBalance ELSE 0 END) AS nIPO,
    SUM(CASE WHEN nProductCode = 8 THEN nBalance ELSE 0 END) AS nMF,
    SUM(CASE WHEN nProductCode IN (7, 8) THEN nBalance ELSE 0 END) AS nTotal
  FROM tbl_PGClientBalance WHERE sClientId = p_UserId AND sGroupId = p_GroupId;
END$$
DELIMITER ;

INSERT INTO tbl_PGWithdrawProductMaster (nFromProductId, sProductName) VALUES (1, 'Equity'), (7, 'IPO'), (8, 'Mutual Fund');
INSERT INTO tbl_PGPeriodicityMapping (nProductId, sManagerVersion, nPGPeriodicityId) VALUES (1, '', 1), (1, '', 2), (7, '', 7), (8, '', 8);
INSERT INTO tbl_PGFundWithdrawConfig VALUES ('1', '15:30'), ('7', '17:00'), ('8', '17:00');
