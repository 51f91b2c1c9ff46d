-- Funds: the order manager's side of fund allocation and withdrawal: the allocation
-- upload, client funds per periodicity, withdrawal requests and the allocation ledger.

-- Allocation rows forwarded by FundUpload (mode 1) from the payment gateway; nAmount in paisa.
CREATE TABLE tbl_WABulkODINFundUpload (
  sTransactionId VARCHAR(50),
  sClientId VARCHAR(20),
  sGroupId VARCHAR(20),
  nProductCode INT,
  nAmount DOUBLE,
  sEnteredBy VARCHAR(20),
  sTxnRefNo VARCHAR(30)
);

-- A client's funds per periodicity, as the manager's RMS sees them.
CREATE TABLE tbl_OMClientFunds (
  sClientId VARCHAR(20),
  sGroupId VARCHAR(20),
  nPeriodicity INT,
  nAvailableBalance DECIMAL(16,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (sClientId, sGroupId, nPeriodicity)
);

-- Allocations (+) and withdrawals (-) booked in the manager, in rupees.
CREATE TABLE tbl_OMFundAllocation (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  sTxnRefNo VARCHAR(30),
  sClientId VARCHAR(20),
  sGroupId VARCHAR(20),
  nProductCode INT,
  nAmount DECIMAL(16,2),
  sTransType VARCHAR(5),
  nPeriodicity INT,
  sEnteredBy VARCHAR(20),
  dtEnteredOn DATETIME DEFAULT CURRENT_TIMESTAMP
);

-- The manager's copy of the withdrawal requests.
CREATE TABLE tbl_OMFundWithdrawalRequest (
  sTxnRefNo VARCHAR(30) PRIMARY KEY,
  nFromProductId INT,
  nToProductId INT,
  sClientId VARCHAR(20),
  sGroupId VARCHAR(20),
  nAmount DECIMAL(16,2),
  bViaODIN INT,
  sStatus CHAR(1) NOT NULL DEFAULT 'N',
  nAdminUser INT NOT NULL DEFAULT 0,
  sEnteredBy VARCHAR(20),
  dtRequestedOn DATETIME DEFAULT CURRENT_TIMESTAMP
);

DELIMITER $$
-- Books the forwarded allocation batch for the clients the manager knows; table 0 lists the rows
-- it could not book. The batch then leaves the staging table.
CREATE PROCEDURE stp_WAUploadODINFundDetails(IN p_TransactionId VARCHAR(50), IN p_EnteredBy VARCHAR(20))
BEGIN
  SELECT b.sClientId AS ClientId, b.sGroupId AS GroupId, 'Client not found in the order manager' AS ErrorMessage
  FROM tbl_WABulkODINFundUpload b
  WHERE b.sTransactionId = p_TransactionId
    AND NOT EXISTS (SELECT 1 FROM tbl_OMClientFunds f WHERE f.sClientId = b.sClientId AND f.sGroupId = b.sGroupId);
  INSERT INTO tbl_OMFundAllocation (sTxnRefNo, sClientId, sGroupId, nProductCode, nAmount, sTransType, sEnteredBy)
    SELECT b.sTxnRefNo, b.sClientId, b.sGroupId, b.nProductCode, b.nAmount / 100, 'FA', p_EnteredBy
    FROM tbl_WABulkODINFundUpload b
    WHERE b.sTransactionId = p_TransactionId
      AND EXISTS (SELECT 1 FROM tbl_OMClientFunds f WHERE f.sClientId = b.sClientId AND f.sGroupId = b.sGroupId);
  DELETE FROM tbl_WABulkODINFundUpload WHERE sTransactionId = p_TransactionId;
END$$

-- Funds of a client per periodicity: nPeriodicity, then the available balance (column 1).
CREATE PROCEDURE stp_RMSBasedFundsViewForAll(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20))
BEGIN
  SELECT nPeriodicity, nAvailableBalance FROM tbl_OMClientFunds WHERE sClientId = p_UserId AND sGroupId = p_GroupId ORDER BY nPeriodicity;
END$$

CREATE PROCEDURE stp_PGInsertFundWithdrawalRequest(IN p_FromProductId INT, IN p_ToProductId INT, IN p_ClientId VARCHAR(20), IN p_Amount DOUBLE,
  IN p_TxnRefNo VARCHAR(30), IN p_EnteredBy VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_BankId VARCHAR(20), IN p_AccountNo VARCHAR(40), IN p_ViaODIN INT)
BEGIN
  INSERT INTO tbl_OMFundWithdrawalRequest (sTxnRefNo, nFromProductId, nToProductId, sClientId, sGroupId, nAmount, bViaODIN, sEnteredBy)
  VALUES (p_TxnRefNo, p_FromProductId, p_ToProductId, p_ClientId, p_GroupId, p_Amount / 100, p_ViaODIN, p_EnteredBy);
END$$

CREATE PROCEDURE stp_PGMoveFunds(IN p_FromProductId INT, IN p_ToProductId INT, IN p_ClientId VARCHAR(20), IN p_Amount DOUBLE, IN p_TxnRefNo VARCHAR(30),
  IN p_TransType VARCHAR(5), IN p_EnteredBy VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_ProductId INT)
BEGIN
  INSERT INTO tbl_OMFundAllocation (sTxnRefNo, sClientId, sGroupId, nProductCode, nAmount, sTransType, sEnteredBy)
  VALUES (p_TxnRefNo, p_ClientId, p_GroupId, p_ProductId, p_Amount / 100, p_TransType, p_EnteredBy);
END$$

CREATE PROCEDURE stp_PGInsertFundAllocationRequest(IN p_ProductId INT, IN p_ClientId VARCHAR(20), IN p_Amount DOUBLE, IN p_TxnRefNo VARCHAR(30),
  IN p_TransType VARCHAR(5), IN p_EnteredBy VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Periodicity INT, IN p_Status INT)
BEGIN
  INSERT INTO tbl_OMFundAllocation (sTxnRefNo, sClientId, sGroupId, nProductCode, nAmount, sTransType, nPeriodicity, sEnteredBy)
  VALUES (p_TxnRefNo, p_ClientId, p_GroupId, p_ProductId, p_Amount / 100, p_TransType, p_Periodicity, p_EnteredBy);
  UPDATE tbl_OMClientFunds SET nAvailableBalance = nAvailableBalance + p_Amount / 100
  WHERE sClientId = p_ClientId AND sGroupId = p_GroupId AND nPeriodicity = p_Periodicity;
END$$

CREATE PROCEDURE stp_PGUpdateFundWithdrawalStatus(IN p_ClientId VARCHAR(20), IN p_TxnRefNo VARCHAR(30), IN p_Status CHAR(1), IN p_AdminUser INT)
BEGIN
  UPDATE tbl_OMFundWithdrawalRequest SET sStatus = p_Status, nAdminUser = p_AdminUser WHERE sClientId = p_ClientId AND sTxnRefNo = p_TxnRefNo;
END$$
DELIMITER ;
