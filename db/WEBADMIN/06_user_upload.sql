-- Bulk user upload and password/PTN reset upload: the staging tables SaveUploadedData /
-- SaveUploadedPwdPTNData bulk-copy into, the procedures that apply a batch (sTransactionId), the
-- batch error log and summary read by stp_GetErrorLogs, and stp_WAGetAllMappedAdminUsers.
-- The error log and summary tables are shared by the detail uploads (07_detail_uploads.sql).

-- Errors of a batch: sUserId/sGroupId are the client (or branch code/name for the branch upload).
CREATE TABLE tbl_WAUploadErrorLog (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  sTransactionId VARCHAR(100) NOT NULL,
  sEnteredBy VARCHAR(20),
  sUploadType VARCHAR(20),
  sUserId VARCHAR(50),
  sGroupId VARCHAR(100),
  sErrorMessage VARCHAR(500),
  dtEnteredOn DATETIME DEFAULT CURRENT_TIMESTAMP,
  KEY ix_WAUploadErrorLog (sTransactionId)
);

-- Totals of a batch (the bank upload reads the Total* columns).
CREATE TABLE tbl_WAUploadSummary (
  sTransactionId VARCHAR(100) PRIMARY KEY,
  sEnteredBy VARCHAR(20),
  sUploadType VARCHAR(20),
  nInserted INT DEFAULT 0,
  nModified INT DEFAULT 0,
  nDeleted INT DEFAULT 0,
  nTotalInsertModify INT DEFAULT 0,
  nTotalDeleted INT DEFAULT 0,
  nTotalOther INT DEFAULT 0
);

-- Staged users (User.UserUpload UploadUserDetails); phone, mobile and email are GenericMethods.Compress bytes.
CREATE TABLE tbl_WABulkUserDetails (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  sTransactionId VARCHAR(100), sUserId VARCHAR(20), sGroupId VARCHAR(20), cMode CHAR(1), nCategory INT,
  sRoleName VARCHAR(50), sBrokerCode VARCHAR(20), sSubBrokerCodeMF VARCHAR(15), nProductAllowed INT,
  sFirstName VARCHAR(50), sLastName VARCHAR(50), sDOB VARCHAR(20), sGender VARCHAR(2), sFatherHusbandName VARCHAR(50),
  sPANCardNo VARCHAR(10), sAddress1 VARCHAR(200), sAddress2 VARCHAR(200), sAddress3 VARCHAR(200), sCity VARCHAR(40),
  sState VARCHAR(40), sCountry VARCHAR(40), sPincode VARCHAR(10), sPhone VARBINARY(200), sMobile VARBINARY(200),
  sFax VARCHAR(20), sEmail VARBINARY(300), sOccupation VARCHAR(10), sTaxStatus VARCHAR(10), nKYCCompleted INT, nForm60Submitted INT,
  sMF2ndAppFirstName VARCHAR(50), sMF2ndAppLastName VARCHAR(50), sMF2ndAppPANNo VARCHAR(10), nMF2ndApplForm60Status INT,
  sMF3rdAppFirstName VARCHAR(50), sMF3rdAppLastName VARCHAR(50), sMF3rdAppPANNo VARCHAR(10), nMF3rdApplForm60Status INT,
  sMFGuardianFirstName VARCHAR(50), sMFGuardianLastName VARCHAR(50), sMFGuardianPANNo VARCHAR(10), sMFGuardianDOB VARCHAR(20),
  nMFGuardianForm60Status INT, sMFGuardianAddress VARCHAR(300),
  sMFNomineeFirstName VARCHAR(50), sMFNomineeLastName VARCHAR(50), sMFNomineeDOB VARCHAR(20), sMFNomineeRelation VARCHAR(50),
  sMFNomineeAddress VARCHAR(300), sMFKarvyPaymentMode VARCHAR(20), sMFKarvyPaymentCode VARCHAR(20), sMFCAMSPaymentMode VARCHAR(20),
  nAppCategoryCode INT, sClientTypeCode VARCHAR(10), nCommunicationMode INT, sEnteredBy VARCHAR(20), sMFHoldingMode VARCHAR(5),
  nError INT NOT NULL DEFAULT 0
);

-- Staged DP accounts (extended user upload and the DP upload, User.BankBranchDPUpload UploadDPDetails).
CREATE TABLE tbl_WABulkUserDPDetails (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  sTransactionId VARCHAR(100), sUserId VARCHAR(20), sGroupId VARCHAR(20), nStatus INT, cMode CHAR(1),
  sDPId VARCHAR(20), sClientBeneficiaryId VARCHAR(20), sHoldingType VARCHAR(10), bDefaultDP INT, sRemark VARCHAR(200),
  sGuardianFirstName VARCHAR(50), sGuardianLastName VARCHAR(50), sGuardianDOB VARCHAR(20), sGuardianPANNo VARCHAR(10), sGuardianAddress VARCHAR(300),
  sFirstHolderAddress VARCHAR(300),
  sSecondHolderFirstName VARCHAR(50), sSecondHolderLastName VARCHAR(50), sSecondHolderDOB VARCHAR(20), sSecondHolderPANNo VARCHAR(10), sSecondHolderAddress VARCHAR(300),
  sThirdHolderFirstName VARCHAR(50), sThirdHolderLastName VARCHAR(50), sThirdHolderDOB VARCHAR(20), sThirdHolderPANNo VARCHAR(10), sThirdHolderAddress VARCHAR(300),
  sEnteredBy VARCHAR(20),
  nError INT NOT NULL DEFAULT 0
);

-- Staged bank accounts (extended user upload and the bank upload, nAction 1 add/modify, 2 delete).
CREATE TABLE tbl_WABulkUserBankDetails (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  sTransactionId VARCHAR(100), sUserId VARCHAR(20), sGroupId VARCHAR(20), nStatus INT, cMode CHAR(1),
  sBankId VARCHAR(20), sBankBranchName VARCHAR(100), sBankBranchCity VARCHAR(50), sAccountNo VARCHAR(40),
  sIFSC VARCHAR(20), sCustomerId VARCHAR(40), nAccountTypeId INT, bDefault INT, sEnteredBy VARCHAR(20),
  sProductType VARCHAR(20), sProductTypeDesc VARCHAR(100), bWithdrawAllowed INT DEFAULT 1, nAction VARCHAR(5) DEFAULT '1',
  nError INT NOT NULL DEFAULT 0
);

-- Staged password/PTN resets: nOperationType 1 password, 2 PTN, 3 both; nSendingMode 1-7.
CREATE TABLE tbl_WABulkUserPwdPTNDetails (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  sTransactionId VARCHAR(100), sUserId VARCHAR(20), sGroupId VARCHAR(20), nOperationType INT, nSendingMode INT, sEnteredBy VARCHAR(20),
  nError INT NOT NULL DEFAULT 0
);

-- Reset requests for the mailer/SMS service (which makes and sends the new password or PTN).
CREATE TABLE tbl_WAPwdPTNResetRequest (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  nWAUserId INT NOT NULL,
  nOperationType INT NOT NULL,
  nSendingMode INT NOT NULL,
  nStatus INT NOT NULL DEFAULT 0,
  sTransactionId VARCHAR(100),
  sEnteredBy VARCHAR(20),
  dtEnteredOn DATETIME DEFAULT CURRENT_TIMESTAMP
);

DELIMITER $$
-- The admins (any category but 32) mapped to a branch the given admin is mapped to.
CREATE PROCEDURE stp_WAGetAllMappedAdminUsers(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Flag INT)
BEGIN
  SELECT DISTINCT u.nWAUserId, u.sLoginUserId, u.sLoginGroupId, u.nCategoryId, u.sFirstName, u.sLastName
  FROM tbl_WAUser a
  JOIN tbl_WAUserBranchMapping am ON am.nWAUserId = a.nWAUserId
  JOIN tbl_WAUserBranchMapping um ON um.sBranchId = am.sBranchId
  JOIN tbl_WAUser u ON u.nWAUserId = um.nWAUserId AND u.nCategoryId <> 32
  WHERE a.sLoginUserId = p_UserId AND a.sLoginGroupId = p_GroupId
  ORDER BY u.sLoginUserId;
END$$

-- Summary (T0) and error rows (T1, columns as SaveUploadedData's result table) of a batch; the
-- generated client ids of a user upload (type USERID) are listed in T1 but not counted as errors.
CREATE PROCEDURE stp_GetErrorLogs(IN p_TransactionId VARCHAR(100), IN p_EnteredBy VARCHAR(20))
BEGIN
  DECLARE v_Errors INT DEFAULT 0;
  DECLARE v_Type VARCHAR(20) DEFAULT '';
  SELECT COUNT(*) INTO v_Errors FROM tbl_WAUploadErrorLog WHERE sTransactionId = p_TransactionId AND sEnteredBy = p_EnteredBy AND sUploadType <> 'USERID';
  SELECT IFNULL(MAX(sUploadType), '') INTO v_Type FROM tbl_WAUploadSummary WHERE sTransactionId = p_TransactionId;
  SELECT IFNULL(s.nInserted, 0) AS InsertedRecords, IFNULL(s.nModified, 0) AS ModifiedRecords, v_Errors AS ErrorRecords,
         IFNULL(s.nDeleted, 0) AS DeletedRecords, IFNULL(s.nTotalInsertModify, 0) AS TotalInsertModifyRecords,
         IFNULL(s.nTotalDeleted, 0) AS TotalDeletedRecords, IFNULL(s.nTotalOther, 0) AS TotalOtherRecords
  FROM (SELECT 1 AS x) d LEFT JOIN tbl_WAUploadSummary s ON s.sTransactionId = p_TransactionId;
  IF v_Type = 'BRANCH' THEN
    SELECT sUserId AS BranchCode, sGroupId AS BranchName, sErrorMessage AS ErrorMessage FROM tbl_WAUploadErrorLog
    WHERE sTransactionId = p_TransactionId AND sEnteredBy = p_EnteredBy ORDER BY nId;
  ELSE
    SELECT sUserId AS ClientId, sGroupId AS GroupId, sErrorMessage AS ErrorMessage FROM tbl_WAUploadErrorLog
    WHERE sTransactionId = p_TransactionId AND sEnteredBy = p_EnteredBy ORDER BY nId;
  END IF;
END$$

CREATE PROCEDURE stp_GetErrorLogsResetPwdPTN(IN p_TransactionId VARCHAR(100), IN p_EnteredBy VARCHAR(20))
BEGIN
  DECLARE v_Errors INT DEFAULT 0;
  SELECT COUNT(*) INTO v_Errors FROM tbl_WAUploadErrorLog WHERE sTransactionId = p_TransactionId AND sEnteredBy = p_EnteredBy;
  SELECT v_Errors AS ErrorRecords;
  SELECT sUserId AS ClientId, sGroupId AS GroupId, sErrorMessage AS ErrorMessage FROM tbl_WAUploadErrorLog
  WHERE sTransactionId = p_TransactionId AND sEnteredBy = p_EnteredBy ORDER BY nId;
END$$

-- Starts a batch: clears an earlier log of the same transaction id and opens its summary row.
CREATE PROCEDURE stp_WAUploadBegin(IN p_TransactionId VARCHAR(100), IN p_EnteredBy VARCHAR(20), IN p_UploadType VARCHAR(20))
BEGIN
  DELETE FROM tbl_WAUploadErrorLog WHERE sTransactionId = p_TransactionId;
  REPLACE INTO tbl_WAUploadSummary (sTransactionId, sEnteredBy, sUploadType) VALUES (p_TransactionId, p_EnteredBy, p_UploadType);
END$$

-- Creates or updates the staged users of a batch (all three user uploads). A row fails when the
-- uploading admin may not manage its category, or when the user exists under another category.
-- A row with a blank id (client id auto-generation) gets the next number above every numeric id
-- in use or in the batch, reported in the result rows.
CREATE PROCEDURE stp_WAUploadUsers(IN p_TransactionId VARCHAR(100), IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20),
  IN p_SendPwdForNewUser VARCHAR(1), IN p_NoOfSuperAdminAllowed VARCHAR(10))
BEGIN
  DECLARE v_Inserted INT DEFAULT 0;
  DECLARE v_Modified INT DEFAULT 0;
  DECLARE v_LastId BIGINT DEFAULT 0;
  CALL stp_WAUploadBegin(p_TransactionId, p_UserId, 'USER');
  UPDATE tbl_WABulkUserDetails b SET b.nError = 1
  WHERE b.sTransactionId = p_TransactionId AND NOT EXISTS (SELECT 1 FROM tbl_WAUserCategoryMapping m
    JOIN tbl_WAUser a ON a.nWAUserId = m.nWAUserId WHERE a.sLoginUserId = p_UserId AND a.sLoginGroupId = p_GroupId AND m.nCategoryId = b.nCategory);
  INSERT INTO tbl_WAUploadErrorLog (sTransactionId, sEnteredBy, sUploadType, sUserId, sGroupId, sErrorMessage)
  SELECT p_TransactionId, p_UserId, 'USER', sUserId, sGroupId, 'Not allowed to upload users of this category | '
  FROM tbl_WABulkUserDetails WHERE sTransactionId = p_TransactionId AND nError = 1;
  SELECT IFNULL(MAX(CAST(i.sId AS UNSIGNED)), 0) INTO v_LastId FROM (SELECT sLoginUserId AS sId FROM tbl_WAUser
    UNION ALL SELECT sUserId FROM tbl_WABulkUserDetails WHERE sTransactionId = p_TransactionId) i WHERE i.sId REGEXP '^[0-9]+$';
  SET @nNextUserId = v_LastId;
  UPDATE tbl_WABulkUserDetails SET sUserId = (@nNextUserId := @nNextUserId + 1)
  WHERE sTransactionId = p_TransactionId AND nError = 0 AND sUserId = '' ORDER BY nId;
  INSERT INTO tbl_WAUploadErrorLog (sTransactionId, sEnteredBy, sUploadType, sUserId, sGroupId, sErrorMessage)
  SELECT p_TransactionId, p_UserId, 'USERID', sUserId, sGroupId, 'Client Id generated | '
  FROM tbl_WABulkUserDetails WHERE sTransactionId = p_TransactionId AND nError = 0 AND sUserId REGEXP '^[0-9]+$' AND CAST(sUserId AS UNSIGNED) > v_LastId;
  UPDATE tbl_WABulkUserDetails b JOIN tbl_WAUser u ON u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId
  SET b.nError = 2 WHERE b.sTransactionId = p_TransactionId AND b.nError = 0 AND u.nCategoryId <> b.nCategory;
  IF p_NoOfSuperAdminAllowed REGEXP '^[0-9]+$' THEN
    UPDATE tbl_WABulkUserDetails b SET b.nError = 3 WHERE b.sTransactionId = p_TransactionId AND b.nError = 0 AND b.nCategory = 1
      AND (SELECT COUNT(*) FROM tbl_WAUser WHERE nCategoryId = 1) >= CAST(p_NoOfSuperAdminAllowed AS UNSIGNED);
  END IF;
  INSERT INTO tbl_WAUploadErrorLog (sTransactionId, sEnteredBy, sUploadType, sUserId, sGroupId, sErrorMessage)
  SELECT p_TransactionId, p_UserId, 'USER', sUserId, sGroupId,
         IF(nError = 2, 'User Id already exists in another category | ', 'No more super admins allowed | ')
  FROM tbl_WABulkUserDetails WHERE sTransactionId = p_TransactionId AND nError IN (2, 3);

  SELECT COUNT(*) INTO v_Modified FROM tbl_WABulkUserDetails b JOIN tbl_WAUser u ON u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0;
  UPDATE tbl_WAUser u JOIN tbl_WABulkUserDetails b ON u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId
  SET u.cMode = 'M', u.sRoleName = b.sRoleName, u.sBrokerCode = b.sBrokerCode, u.sSubBrokerCodeMF = b.sSubBrokerCodeMF,
      u.nProductAllowed = IFNULL(b.nProductAllowed, u.nProductAllowed), u.sFirstName = b.sFirstName, u.sLastName = b.sLastName,
      u.sDOB = b.sDOB, u.sGender = b.sGender, u.sFatherHusbandName = b.sFatherHusbandName, u.sPANNo = b.sPANCardNo,
      u.sAddress1 = b.sAddress1, u.sAddress2 = b.sAddress2, u.sAddress3 = b.sAddress3, u.sCity = b.sCity, u.sState = b.sState,
      u.sPincode = b.sPincode, u.sPhone = b.sPhone, u.sMobileNo = b.sMobile, u.sFax = b.sFax, u.sEmail = b.sEmail,
      u.sOccupation = b.sOccupation, u.sTaxStatus = b.sTaxStatus, u.nKYCCompleted = IFNULL(b.nKYCCompleted, u.nKYCCompleted),
      u.nForm60Submitted = IFNULL(b.nForm60Submitted, u.nForm60Submitted), u.nCommunicationMode = IFNULL(b.nCommunicationMode, u.nCommunicationMode),
      u.sClientTypeCode = b.sClientTypeCode, u.sPAYMEC = b.sMFKarvyPaymentMode, u.sPAYMECCode = b.sMFKarvyPaymentCode,
      u.sCAMSPAYMEC = b.sMFCAMSPaymentMode, u.sMFHoldingMode = b.sMFHoldingMode
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0;
  INSERT INTO tbl_WAUser (sLoginUserId, sLoginGroupId, nCategoryId, nStatus, cMode, nProductAllowed, sRoleName, sBranchId, sBrokerCode,
    sSubBrokerCodeMF, sFirstName, sLastName, sDOB, sGender, sFatherHusbandName, sPANNo, sAddress1, sAddress2, sAddress3, sCity, sState,
    sCountry, sPincode, sPhone, sMobileNo, sEmail, sFax, sOccupation, sTaxStatus, nKYCCompleted, nForm60Submitted, nCommunicationMode,
    sClientTypeCode, nPwdSendMode, sPAYMEC, sPAYMECCode, sCAMSPAYMEC, sMFHoldingMode, sEnteredBy)
  SELECT b.sUserId, b.sGroupId, b.nCategory, 1, 'A', IFNULL(b.nProductAllowed, 0), b.sRoleName, b.sGroupId, b.sBrokerCode,
    b.sSubBrokerCodeMF, b.sFirstName, b.sLastName, b.sDOB, b.sGender, b.sFatherHusbandName, b.sPANCardNo, b.sAddress1, b.sAddress2,
    b.sAddress3, b.sCity, b.sState, b.sCountry, b.sPincode, b.sPhone, b.sMobile, b.sEmail, b.sFax, b.sOccupation, b.sTaxStatus,
    IFNULL(b.nKYCCompleted, 0), IFNULL(b.nForm60Submitted, 0), IFNULL(b.nCommunicationMode, 1), b.sClientTypeCode,
    IF(p_SendPwdForNewUser = 'Y', 1, 0), b.sMFKarvyPaymentMode, b.sMFKarvyPaymentCode, b.sMFCAMSPaymentMode, b.sMFHoldingMode, b.sEnteredBy
  FROM tbl_WABulkUserDetails b
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0
    AND NOT EXISTS (SELECT 1 FROM tbl_WAUser u WHERE u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId);
  SET v_Inserted = ROW_COUNT();

  -- MF applicants of retail users: second and third holder, guardian, nominee.
  REPLACE INTO tbl_WAUserMFApplicants (nWAUserId, sApplicantCode, sFirstName, sLastName, sPANNo, sDOB, bForm60, sRelation, sAddress)
  SELECT u.nWAUserId, a.sCode, a.sFirst, a.sLast, a.sPAN, a.sDOB, IFNULL(a.nForm60, 0), a.sRel, a.sAddr
  FROM (SELECT sTransactionId, nError, sUserId, sGroupId, 'MF-2' AS sCode, sMF2ndAppFirstName AS sFirst, sMF2ndAppLastName AS sLast, sMF2ndAppPANNo AS sPAN,
               '' AS sDOB, nMF2ndApplForm60Status AS nForm60, '' AS sRel, '' AS sAddr FROM tbl_WABulkUserDetails
        UNION ALL SELECT sTransactionId, nError, sUserId, sGroupId, 'MF-3', sMF3rdAppFirstName, sMF3rdAppLastName, sMF3rdAppPANNo, '', nMF3rdApplForm60Status, '', '' FROM tbl_WABulkUserDetails
        UNION ALL SELECT sTransactionId, nError, sUserId, sGroupId, 'MF-G', sMFGuardianFirstName, sMFGuardianLastName, sMFGuardianPANNo, sMFGuardianDOB, nMFGuardianForm60Status, '', sMFGuardianAddress FROM tbl_WABulkUserDetails
        UNION ALL SELECT sTransactionId, nError, sUserId, sGroupId, 'MF-N', sMFNomineeFirstName, sMFNomineeLastName, '', sMFNomineeDOB, 0, sMFNomineeRelation, sMFNomineeAddress FROM tbl_WABulkUserDetails) a
  JOIN tbl_WAUser u ON u.sLoginUserId = a.sUserId AND u.sLoginGroupId = a.sGroupId
  WHERE a.sTransactionId = p_TransactionId AND a.nError = 0 AND IFNULL(a.sFirst, '') <> '';

  -- New admins are mapped to their group's branch.
  INSERT IGNORE INTO tbl_WAUserBranchMapping (nWAUserId, sBranchId)
  SELECT u.nWAUserId, br.sBranchId FROM tbl_WABulkUserDetails b
  JOIN tbl_WAUser u ON u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId AND u.nCategoryId <> 32
  JOIN tbl_WABranchMaster br ON br.sBranchId = b.sGroupId
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0;

  UPDATE tbl_WAUploadSummary SET nInserted = v_Inserted, nModified = v_Modified, nTotalInsertModify = v_Inserted + v_Modified
  WHERE sTransactionId = p_TransactionId;
END$$

-- Retail users (sub-category 32).
CREATE PROCEDURE stp_WAUploadUserDetails(IN p_TransactionId VARCHAR(100), IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20),
  IN p_Category VARCHAR(20), IN p_AddACL VARCHAR(1), IN p_SendPwdForNewUser VARCHAR(1), IN p_UserDataInRedisFlag VARCHAR(10))
BEGIN
  CALL stp_WAUploadUsers(p_TransactionId, p_UserId, p_GroupId, p_SendPwdForNewUser, NULL);
  DELETE FROM tbl_WABulkUserDetails WHERE sTransactionId = p_TransactionId;
END$$

-- Extended users (sub-category 100): retail users with their default DP and bank account.
CREATE PROCEDURE stp_WAUploadExtendedUserDetails(IN p_TransactionId VARCHAR(100), IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20),
  IN p_Category VARCHAR(20), IN p_AddACL VARCHAR(1), IN p_SendPwdForNewUser VARCHAR(1), IN p_UserDataInRedisFlag VARCHAR(10))
BEGIN
  CALL stp_WAUploadUsers(p_TransactionId, p_UserId, p_GroupId, p_SendPwdForNewUser, NULL);
  UPDATE tbl_WAUserDPDetails d JOIN tbl_WAUser u ON u.nWAUserId = d.nWAUserId
  JOIN tbl_WABulkUserDetails b ON b.sUserId = u.sLoginUserId AND b.sGroupId = u.sLoginGroupId AND b.sTransactionId = p_TransactionId AND b.nError = 0
  SET d.bDefaultDP = 0;
  INSERT INTO tbl_WAUserDPDetails (nWAUserId, sDPId, sClientBeneficiaryId, sHoldingType, bDefaultDP, sRemark, sFirstHolderFirstName, sFirstHolderLastName,
    sGuardianFirstName, sGuardianLastName, sGuardianDOB, sGuardianPANNo, sSecondHolderFirstName, sSecondHolderLastName, sSecondHolderDOB, sSecondHolderPANNo,
    sThirdHolderFirstName, sThirdHolderLastName, sThirdHolderDOB, sThirdHolderPANNo)
  SELECT u.nWAUserId, d.sDPId, d.sClientBeneficiaryId, d.sHoldingType, 1, d.sRemark, u.sFirstName, u.sLastName,
    d.sGuardianFirstName, d.sGuardianLastName, d.sGuardianDOB, d.sGuardianPANNo, d.sSecondHolderFirstName, d.sSecondHolderLastName, d.sSecondHolderDOB, d.sSecondHolderPANNo,
    d.sThirdHolderFirstName, d.sThirdHolderLastName, d.sThirdHolderDOB, d.sThirdHolderPANNo
  FROM tbl_WABulkUserDPDetails d
  JOIN tbl_WABulkUserDetails b ON b.sTransactionId = d.sTransactionId AND b.sUserId = d.sUserId AND b.sGroupId = d.sGroupId AND b.nError = 0
  JOIN tbl_WAUser u ON u.sLoginUserId = d.sUserId AND u.sLoginGroupId = d.sGroupId
  WHERE d.sTransactionId = p_TransactionId AND IFNULL(d.sDPId, '') <> '';
  UPDATE tbl_WAUserBankDetails k JOIN tbl_WAUser u ON u.nWAUserId = k.nWAUserId
  JOIN tbl_WABulkUserDetails b ON b.sUserId = u.sLoginUserId AND b.sGroupId = u.sLoginGroupId AND b.sTransactionId = p_TransactionId AND b.nError = 0
  SET k.bDefault = 0;
  INSERT INTO tbl_WAUserBankDetails (nWAUserId, sBankId, sBankName, sBankBranchName, sBankBranchCity, sAccountNo, sIFSC, sCustomerId, nAccountTypeId, bDefault, sProductType, sProductTypeDesc)
  SELECT u.nWAUserId, k.sBankId, (SELECT m.sBankName FROM tbl_WABankMaster m WHERE m.sBankId = k.sBankId), k.sBankBranchName, k.sBankBranchCity, k.sAccountNo, k.sIFSC, k.sCustomerId, k.nAccountTypeId, 1, k.sProductType, k.sProductTypeDesc
  FROM tbl_WABulkUserBankDetails k
  JOIN tbl_WABulkUserDetails b ON b.sTransactionId = k.sTransactionId AND b.sUserId = k.sUserId AND b.sGroupId = k.sGroupId AND b.nError = 0
  JOIN tbl_WAUser u ON u.sLoginUserId = k.sUserId AND u.sLoginGroupId = k.sGroupId
  WHERE k.sTransactionId = p_TransactionId AND IFNULL(k.sBankId, '') <> '';
  DELETE FROM tbl_WABulkUserDPDetails WHERE sTransactionId = p_TransactionId;
  DELETE FROM tbl_WABulkUserBankDetails WHERE sTransactionId = p_TransactionId;
  DELETE FROM tbl_WABulkUserDetails WHERE sTransactionId = p_TransactionId;
END$$

-- Admin users (categories 2, 4, 8, 16; role and broker codes from the sheet).
CREATE PROCEDURE stp_WAUploadAdminUserDetails(IN p_TransactionId VARCHAR(100), IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20),
  IN p_Category VARCHAR(20), IN p_AddACL VARCHAR(1), IN p_NoOfSuperAdminAllowed VARCHAR(10))
BEGIN
  CALL stp_WAUploadUsers(p_TransactionId, p_UserId, p_GroupId, 'Y', p_NoOfSuperAdminAllowed);
  DELETE FROM tbl_WABulkUserDetails WHERE sTransactionId = p_TransactionId;
END$$

-- Password/PTN resets: each staged user must exist; a reset request is queued and the login lock cleared.
CREATE PROCEDURE stp_WAUploadResetPwdPTNDetails(IN p_TransactionId VARCHAR(100), IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20))
BEGIN
  CALL stp_WAUploadBegin(p_TransactionId, p_UserId, 'RESETPWDPTN');
  UPDATE tbl_WABulkUserPwdPTNDetails b SET b.nError = 1 WHERE b.sTransactionId = p_TransactionId
    AND NOT EXISTS (SELECT 1 FROM tbl_WAUser u WHERE u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId);
  INSERT INTO tbl_WAUploadErrorLog (sTransactionId, sEnteredBy, sUploadType, sUserId, sGroupId, sErrorMessage)
  SELECT p_TransactionId, sEnteredBy, 'RESETPWDPTN', sUserId, sGroupId, 'User does not exist | '
  FROM tbl_WABulkUserPwdPTNDetails WHERE sTransactionId = p_TransactionId AND nError = 1;
  INSERT INTO tbl_WAPwdPTNResetRequest (nWAUserId, nOperationType, nSendingMode, sTransactionId, sEnteredBy)
  SELECT u.nWAUserId, b.nOperationType, b.nSendingMode, p_TransactionId, b.sEnteredBy
  FROM tbl_WABulkUserPwdPTNDetails b JOIN tbl_WAUser u ON u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0;
  UPDATE tbl_WAUser u JOIN tbl_WABulkUserPwdPTNDetails b ON u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId
  SET u.nLoginAttempts = 0, u.nPwdSendMode = b.nSendingMode WHERE b.sTransactionId = p_TransactionId AND b.nError = 0;
  DELETE FROM tbl_WABulkUserPwdPTNDetails WHERE sTransactionId = p_TransactionId;
END$$
DELIMITER ;
