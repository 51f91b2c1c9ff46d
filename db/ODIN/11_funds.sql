-- Funds: the ODIN side: client limits and funds views, margin segments, dealer and
-- group codes, RMS recalculation requests (answered by stubs/RmsManager), balances and limits.

-- A client's funds per periodicity and product.
CREATE TABLE tbl_ODINClientFunds (
  sClientId VARCHAR(20),
  sGroupId VARCHAR(20),
  nPeriodicity INT,
  sPeriodicity VARCHAR(20),
  nTrading DECIMAL(16,2) NOT NULL DEFAULT 0,
  nIPO DECIMAL(16,2) NOT NULL DEFAULT 0,
  nMF DECIMAL(16,2) NOT NULL DEFAULT 0,
  nMarginUsed DECIMAL(16,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (sClientId, sGroupId, nPeriodicity)
);

-- Market segments a client trades in (margin report).
CREATE TABLE tbl_ODINClientSegment (
  sClientId VARCHAR(20),
  sGroupId VARCHAR(20),
  nMarketSegmentId INT,
  sSegmentName VARCHAR(30)
);

-- Dealer and group code of a client.
CREATE TABLE tbl_ODINDealerCode (
  sClientId VARCHAR(20),
  sGroupId VARCHAR(20),
  sDealerCode VARCHAR(10),
  sGroupCode VARCHAR(10),
  PRIMARY KEY (sClientId, sGroupId)
);

-- RMS recalculation requests the RMS manager has answered (nTransactionTypeId 1 = done).
CREATE TABLE tbl_RMSRequest (
  sTransactionId VARCHAR(40) PRIMARY KEY,
  sUserId VARCHAR(20),
  sGroupId VARCHAR(20),
  nRequestType INT,
  nTransactionTypeId INT NOT NULL DEFAULT 0,
  dtProcessedOn DATETIME DEFAULT CURRENT_TIMESTAMP
);

-- The ODIN copy of a client's balance and limit per product.
CREATE TABLE tbl_ODINClientBalance (
  sClientId VARCHAR(20),
  sGroupId VARCHAR(20),
  nProductCode INT,
  nBalance DECIMAL(16,2) NOT NULL DEFAULT 0,
  nLimit DECIMAL(16,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (sClientId, sGroupId, nProductCode)
);

DELIMITER $$
CREATE PROCEDURE stp_GetClientLimits(IN p_UserId VARCHAR(20), IN p_Type CHAR(1), IN p_Mode INT, IN p_Segment INT, IN p_Product INT, IN p_GroupId VARCHAR(20))
BEGIN
  SELECT nPeriodicity, sPeriodicity FROM tbl_ODINClientFunds WHERE sClientId = p_UserId AND sGroupId = p_GroupId ORDER BY nPeriodicity;
END$$

CREATE PROCEDURE stp_GenerateClientFundsView(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Segment INT, IN p_Periodicity BIGINT, IN p_Product INT)
BEGIN
  SELECT '+' AS sSign, 'Funds Allocated' AS sDescription, nTrading, nIPO, nMF, nTrading + nIPO + nMF AS nTotal
  FROM tbl_ODINClientFunds WHERE sClientId = p_UserId AND sGroupId = p_GroupId AND nPeriodicity = p_Periodicity;
END$$

CREATE PROCEDURE stp_RMSBasedStockWatchAndFundsView(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Segment INT, IN p_Periodicity BIGINT, IN p_Product INT)
BEGIN
  SELECT '+' AS sSign, 'Funds Allocated' AS sDescription, nTrading, nIPO, nMF, nTrading + nIPO + nMF AS nTotal
  FROM tbl_ODINClientFunds WHERE sClientId = p_UserId AND sGroupId = p_GroupId AND nPeriodicity = p_Periodicity
  UNION ALL
  SELECT '-', 'Margin Used', nMarginUsed, 0, 0, nMarginUsed
  FROM tbl_ODINClientFunds WHERE sClientId = p_UserId AND sGroupId = p_GroupId AND nPeriodicity = p_Periodicity;
END$$

CREATE PROCEDURE stp_RMSMarginQuery(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Segment INT, IN p_Mode INT, IN p_Product INT)
BEGIN
  SELECT nMarketSegmentId, sSegmentName FROM tbl_ODINClientSegment WHERE sClientId = p_UserId AND sGroupId = p_GroupId ORDER BY nMarketSegmentId;
END$$

CREATE PROCEDURE stp_GetDealerCodeDetails(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20))
BEGIN
  SELECT sDealerCode, sGroupCode FROM tbl_ODINDealerCode WHERE sClientId = p_UserId AND sGroupId = p_GroupId;
END$$

-- 1 once the RMS manager has answered the request, else 0.
CREATE PROCEDURE stp_GetTransactionTypeId(IN p_TransactionId VARCHAR(40))
BEGIN
  DECLARE v INT DEFAULT 0;
  SELECT nTransactionTypeId INTO v FROM tbl_RMSRequest WHERE sTransactionId = p_TransactionId;
  SELECT v AS nTransactionTypeId;
END$$

CREATE PROCEDURE stp_PGUpdateTradingBalance(IN p_ProductCode INT, IN p_ClientId VARCHAR(20), IN p_Amount DOUBLE, IN p_GroupId VARCHAR(20))
BEGIN
  -- SET NOCOUNT ON: the caller takes -1 rows for success.
  INSERT INTO tbl_ODINClientBalance (sClientId, sGroupId, nProductCode, nBalance) VALUES (p_ClientId, p_GroupId, p_ProductCode, p_Amount)
  ON DUPLICATE KEY UPDATE nBalance = p_Amount;
END$$

CREATE PROCEDURE stp_PGUpdateUserLimit(IN p_ProductCode INT, IN p_ClientId VARCHAR(20), IN p_Amount DOUBLE, IN p_GroupId VARCHAR(20))
BEGIN
  -- SET NOCOUNT ON: the caller takes -1 rows for success.
  INSERT INTO tbl_ODINClientBalance (sClientId, sGroupId, nProductCode, nLimit) VALUES (p_ClientId, p_GroupId, p_ProductCode, p_Amount)
  ON DUPLICATE KEY UPDATE nLimit = p_Amount;
END$$

CREATE PROCEDURE stp_PGUpdateAllUserLimit(IN p_ProductCode VARCHAR(10), IN p_ClientId VARCHAR(20))
BEGIN
  -- SET NOCOUNT ON: the caller takes -1 rows for success.
  UPDATE tbl_ODINClientBalance SET nLimit = nBalance WHERE nProductCode = p_ProductCode AND (p_ClientId = '' OR sClientId = p_ClientId);
END$$
DELIMITER ;
