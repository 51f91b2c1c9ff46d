-- Funds: staging of the fund uploads and the user-template bank mapping upload, the
-- order managers (status, dealer id).

-- Fund upload rows staged for the user check (FundUpload.ValidateUserDetails); nAmount in paisa.
CREATE TABLE tbl_WABulkUserFundDetails (
  sTransactionId VARCHAR(50),
  sClientId VARCHAR(20),
  sGroupId VARCHAR(20),
  nProductCode INT,
  nAmount DOUBLE,
  sEnteredBy VARCHAR(20)
);

-- User-template bank mapping rows staged by FundUpload.SaveUploaded (mode 3).
CREATE TABLE tbl_WABulkUserBankMapping (
  sTransactionId VARCHAR(50),
  sUserId VARCHAR(20),
  sGroupId VARCHAR(20),
  sTemplateId VARCHAR(20),
  sEnteredBy VARCHAR(20)
);

-- The bank template of a user.
CREATE TABLE tbl_WAUserBankTemplateMapping (
  nWAUserId INT PRIMARY KEY,
  sTemplateId VARCHAR(20),
  sEnteredBy VARCHAR(20),
  dtEnteredOn DATETIME DEFAULT CURRENT_TIMESTAMP
);

-- Order managers by IP: the service status ("0" = running) and the dealer id of the gateway.
CREATE TABLE tbl_WAManagerDetails (
  sManagerIP VARCHAR(50) PRIMARY KEY,
  sDealerId VARCHAR(20),
  sStatus VARCHAR(5)
);

DELIMITER $$
-- The staged rows of a fund upload whose user exists and is in the admin's branches (category 1
-- sees every branch): table 0 the accepted rows, table 1 the rejected ones.
CREATE PROCEDURE stp_WAUploadFundDetails(IN p_TransactionId VARCHAR(50), IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20),
  IN p_Category INT, IN p_ManagerIP VARCHAR(50))
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmp_WAFundCheck;
  CREATE TEMPORARY TABLE tmp_WAFundCheck AS
    SELECT b.sTransactionId, b.sClientId, b.sGroupId, b.nProductCode, b.nAmount, b.sEnteredBy,
      CASE WHEN u.nWAUserId IS NULL THEN 'User does not exist'
           WHEN p_Category <> 1 AND NOT EXISTS (SELECT 1 FROM tbl_WAUserBranchMapping m JOIN tbl_WAUser a ON a.nWAUserId = m.nWAUserId
             WHERE a.sLoginUserId = p_UserId AND a.sLoginGroupId = p_GroupId AND m.sBranchId = u.sBranchId) THEN 'User is not mapped to you'
           ELSE '' END AS sError
    FROM tbl_WABulkUserFundDetails b
    LEFT JOIN tbl_WAUser u ON u.sLoginUserId = b.sClientId AND u.sLoginGroupId = b.sGroupId
    WHERE b.sTransactionId = p_TransactionId;
  SELECT sTransactionId, sClientId, sGroupId, nProductCode, nAmount, sEnteredBy FROM tmp_WAFundCheck WHERE sError = '';
  SELECT sClientId AS ClientId, sGroupId AS GroupId, sError AS ErrorMessage FROM tmp_WAFundCheck WHERE sError <> '';
  DELETE FROM tbl_WABulkUserFundDetails WHERE sTransactionId = p_TransactionId;
END$$

-- Maps the staged users to their bank template; unknown users go to the batch's error log
-- (tbl_WAUploadErrorLog, read by stp_GetErrorLogs).
CREATE PROCEDURE stp_WAUploadUserBankMapping(IN p_TransactionId VARCHAR(50), IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Category INT)
BEGIN
  INSERT INTO tbl_WAUploadErrorLog (sTransactionId, sEnteredBy, sUploadType, sUserId, sGroupId, sErrorMessage)
    SELECT b.sTransactionId, b.sEnteredBy, 'BANKMAP', b.sUserId, b.sGroupId, 'User does not exist'
    FROM tbl_WABulkUserBankMapping b
    WHERE b.sTransactionId = p_TransactionId
      AND NOT EXISTS (SELECT 1 FROM tbl_WAUser u WHERE u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId);
  REPLACE INTO tbl_WAUserBankTemplateMapping (nWAUserId, sTemplateId, sEnteredBy)
    SELECT u.nWAUserId, b.sTemplateId, b.sEnteredBy
    FROM tbl_WABulkUserBankMapping b JOIN tbl_WAUser u ON u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId
    WHERE b.sTransactionId = p_TransactionId;
END$$

CREATE PROCEDURE stp_GetManagerStatus(IN p_ManagerIP VARCHAR(50))
BEGIN
  SELECT sStatus FROM tbl_WAManagerDetails WHERE sManagerIP = p_ManagerIP;
END$$

CREATE PROCEDURE stp_GetManagerDealerID(IN p_ManagerIP VARCHAR(50))
BEGIN
  SELECT sDealerId FROM tbl_WAManagerDetails WHERE sManagerIP = p_ManagerIP;
END$$
DELIMITER ;
