-- Bulk uploads of client details: staging tables and the procedures that apply a batch
-- to the client tables, logging failed rows in tbl_WAUploadErrorLog and the totals in
-- tbl_WAUploadSummary (06_user_upload.sql) for stp_GetErrorLogs. The DP and bank staging tables
-- are in 06_user_upload.sql; the dealer mapping tables in 13_mappings.sql; the 2FA, MF additional
-- and alternate address tables in 05_client.sql.

CREATE TABLE tbl_WABulkUserContactDetails (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  sTransactionId VARCHAR(100), sUserId VARCHAR(20), sGroupId VARCHAR(20), sEmail VARBINARY(300), sMobile VARBINARY(200), sEnteredBy VARCHAR(20),
  nError INT NOT NULL DEFAULT 0
);

CREATE TABLE tbl_WABulkUserProductsAllowed (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  sTransactionId VARCHAR(100), sUserId VARCHAR(20), sGroupId VARCHAR(20), cMFAllowed CHAR(1), cIPOAllowed CHAR(1), cBondAllowed CHAR(1), sEnteredBy VARCHAR(20),
  nError INT NOT NULL DEFAULT 0
);

-- MF / IPO / Bond permission of a client (Y/N).
CREATE TABLE tbl_WAUserProductsAllowed (
  nWAUserId INT PRIMARY KEY,
  cMFAllowed CHAR(1) NOT NULL DEFAULT 'N',
  cIPOAllowed CHAR(1) NOT NULL DEFAULT 'N',
  cBondAllowed CHAR(1) NOT NULL DEFAULT 'N',
  sEnteredBy VARCHAR(20)
);

-- nStatus (optional column of the sheet): 1 activate, 2 deactivate, 3 unlock.
CREATE TABLE tbl_WADumpSecondLevelAuthDetails (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  sTransactionId VARCHAR(100), sUserId VARCHAR(20), sGroupId VARCHAR(20), sTokenId VARCHAR(50), nVendorId INT, nAuthStatus INT,
  nLoginLevelStatus INT, nTransLevelStatus INT, sEnteredBy VARCHAR(20), nStatus INT,
  nError INT NOT NULL DEFAULT 0
);

-- nAction 1 map, 0 unmap.
CREATE TABLE tbl_WABulkUserMCTChannelMappingDetails (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  sTransactionId VARCHAR(100), sUserId VARCHAR(20), sGroupId VARCHAR(20), sMsgCatTemplateName VARCHAR(20), sChannelName VARCHAR(20),
  nMCTStatus INT, nAction INT, sEnteredBy VARCHAR(20), sOnlineOption VARCHAR(5),
  nError INT NOT NULL DEFAULT 0
);

-- Message-category template of a client on a channel (ONLINE with option 3/6/9/0).
CREATE TABLE tbl_WAUserMCTChannelMapping (
  nWAUserId INT NOT NULL,
  sMsgCatTemplateName VARCHAR(20) NOT NULL,
  sChannelName VARCHAR(20) NOT NULL,
  nStatus INT NOT NULL DEFAULT 1,
  sOnlineOption VARCHAR(5),
  sEnteredBy VARCHAR(20),
  PRIMARY KEY (nWAUserId, sMsgCatTemplateName, sChannelName)
);

CREATE TABLE tbl_WABulkMFAdditionalDetails (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  sTransactionId VARCHAR(100), sUserId VARCHAR(20), sGroupId VARCHAR(20),
  sAlternateAddress1 VARCHAR(200), sAlternateAddress2 VARCHAR(200), sAlternateAddress3 VARCHAR(200), sAlternateCity VARCHAR(40),
  sAlternateState VARCHAR(40), sAlternateCountry VARCHAR(40), sAlternatePincode VARCHAR(40),
  sReserved1 VARCHAR(100), sReserved2 VARCHAR(100), sReserved3 VARCHAR(100), sReserved4 VARCHAR(100), sReserved5 VARCHAR(100),
  sPlaceBirth1 VARCHAR(60), sCountryBirth1 VARCHAR(50), sTaxRes1 VARCHAR(50), sTaxResID1 VARCHAR(50),
  sPlaceBirth2 VARCHAR(60), sCountryBirth2 VARCHAR(50), sTaxRes2 VARCHAR(50), sTaxResID2 VARCHAR(50),
  sPlaceBirth3 VARCHAR(60), sCountryBirth3 VARCHAR(50), sTaxRes3 VARCHAR(50), sTaxResID3 VARCHAR(50),
  sFormType VARCHAR(20), sCHA4STA VARCHAR(60), sSCFlag VARCHAR(10), sNIGOFlag VARCHAR(10),
  sFinStatus1 VARCHAR(30), sNetWorth1 VARCHAR(25), dtNetDateJ1 VARCHAR(20), sPEP1 VARCHAR(10),
  sFinStatus2 VARCHAR(30), sNetWorth2 VARCHAR(25), dtNetDateJ2 VARCHAR(20), sPEP2 VARCHAR(10), sOCCCOD2 VARCHAR(10),
  sFinStatus3 VARCHAR(30), sNetWorth3 VARCHAR(25), dtNetDateJ3 VARCHAR(20), sPEP3 VARCHAR(10), sOCCCOD3 VARCHAR(10),
  sFinStatusG VARCHAR(30), sNetWorthG VARCHAR(25), dtNetDateG VARCHAR(20), sPEPg VARCHAR(10), sOCCCODG VARCHAR(10),
  sForexMCS VARCHAR(10), sGameGable VARCHAR(10), sLSMLPA VARCHAR(10),
  sFHExemptCat VARCHAR(10), sFHKRAExemptNo VARCHAR(20), sJH1ExemptCat VARCHAR(10), sJH1KRAExemptNo VARCHAR(20),
  sJH2ExemptCat VARCHAR(10), sJH2KRAExemptNo VARCHAR(20), sGExemptCat VARCHAR(10), sGKRAExemptNo VARCHAR(20),
  nFHCKYCRefNo VARCHAR(20), nJH1CKYCRefNo VARCHAR(20), nJH2CKYCRefNo VARCHAR(20), nGCKYCRefNo VARCHAR(20),
  dtJH1DOB VARCHAR(20), dtJH2DOB VARCHAR(20), sEnteredBy VARCHAR(20),
  nError INT NOT NULL DEFAULT 0
);

-- nStatus 1 active, 2 disabled.
CREATE TABLE tbl_WAUserStatusTemp (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  sTransactionId VARCHAR(100), sUserId VARCHAR(20), sGroupId VARCHAR(20), nStatus INT, sEnteredBy VARCHAR(20),
  nError INT NOT NULL DEFAULT 0
);

-- Copied by ordinal (User.BankBranchDPUpload UploadBranchDetails): the column order is the contract.
CREATE TABLE tbl_WABulkBranchUpload (
  nIsPhoenix INT, sTransactionId VARCHAR(100), sEnteredBy VARCHAR(20), sBranchId VARCHAR(20), sBranchName VARCHAR(100),
  nGroupAdminId INT, nStatus INT, sAddress VARCHAR(200), sLongitude VARCHAR(30), sLatitude VARCHAR(30), sCity VARCHAR(50),
  sPinCode VARCHAR(10), sContact VARCHAR(100), nCategory INT, sContactPerson VARCHAR(100), sBranchRemark VARCHAR(200),
  nError INT NOT NULL DEFAULT 0
);

DELIMITER $$
-- Bank accounts: nAction 1 (or blank) adds or modifies the account (user, bank, account no), 2 deletes it.
CREATE PROCEDURE stp_WAUploadBankDetails(IN p_TransactionId VARCHAR(100), IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Category VARCHAR(20))
BEGIN
  DECLARE v_Inserted INT DEFAULT 0;
  DECLARE v_Modified INT DEFAULT 0;
  DECLARE v_Deleted INT DEFAULT 0;
  DECLARE v_TotIM INT DEFAULT 0;
  DECLARE v_TotDel INT DEFAULT 0;
  DECLARE v_TotOther INT DEFAULT 0;
  CALL stp_WAUploadBegin(p_TransactionId, p_UserId, 'BANK');
  SELECT COUNT(*) INTO v_TotIM FROM tbl_WABulkUserBankDetails WHERE sTransactionId = p_TransactionId AND IFNULL(nAction, '1') IN ('1', '');
  SELECT COUNT(*) INTO v_TotDel FROM tbl_WABulkUserBankDetails WHERE sTransactionId = p_TransactionId AND nAction = '2';
  SET v_TotOther = (SELECT COUNT(*) FROM tbl_WABulkUserBankDetails WHERE sTransactionId = p_TransactionId) - v_TotIM - v_TotDel;
  UPDATE tbl_WABulkUserBankDetails b SET b.nError = 1 WHERE b.sTransactionId = p_TransactionId
    AND NOT EXISTS (SELECT 1 FROM tbl_WAUser u WHERE u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId);
  UPDATE tbl_WABulkUserBankDetails b SET b.nError = 2 WHERE b.sTransactionId = p_TransactionId AND b.nError = 0 AND IFNULL(b.nAction, '1') NOT IN ('1', '', '2');
  UPDATE tbl_WABulkUserBankDetails b SET b.nError = 3 WHERE b.sTransactionId = p_TransactionId AND b.nError = 0 AND b.nAction = '2'
    AND NOT EXISTS (SELECT 1 FROM tbl_WAUserBankDetails k JOIN tbl_WAUser u ON u.nWAUserId = k.nWAUserId
      WHERE u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId AND k.sBankId = b.sBankId AND k.sAccountNo = b.sAccountNo);
  INSERT INTO tbl_WAUploadErrorLog (sTransactionId, sEnteredBy, sUploadType, sUserId, sGroupId, sErrorMessage)
  SELECT p_TransactionId, p_UserId, 'BANK', sUserId, sGroupId,
         ELT(nError, 'User does not exist | ', 'Invalid Action | ', 'Bank account does not exist | ')
  FROM tbl_WABulkUserBankDetails WHERE sTransactionId = p_TransactionId AND nError > 0;

  -- A default account being uploaded clears the user's other defaults.
  UPDATE tbl_WAUserBankDetails k JOIN tbl_WAUser u ON u.nWAUserId = k.nWAUserId
  JOIN tbl_WABulkUserBankDetails b ON b.sUserId = u.sLoginUserId AND b.sGroupId = u.sLoginGroupId
  SET k.bDefault = 0 WHERE b.sTransactionId = p_TransactionId AND b.nError = 0 AND IFNULL(b.nAction, '1') IN ('1', '') AND b.bDefault = 1;
  SELECT COUNT(*) INTO v_Modified FROM tbl_WABulkUserBankDetails b JOIN tbl_WAUser u ON u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId
  JOIN tbl_WAUserBankDetails k ON k.nWAUserId = u.nWAUserId AND k.sBankId = b.sBankId AND k.sAccountNo = b.sAccountNo
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0 AND IFNULL(b.nAction, '1') IN ('1', '');
  UPDATE tbl_WAUserBankDetails k JOIN tbl_WAUser u ON u.nWAUserId = k.nWAUserId
  JOIN tbl_WABulkUserBankDetails b ON b.sUserId = u.sLoginUserId AND b.sGroupId = u.sLoginGroupId AND k.sBankId = b.sBankId AND k.sAccountNo = b.sAccountNo
  SET k.sBankBranchName = b.sBankBranchName, k.sBankBranchCity = b.sBankBranchCity, k.sIFSC = b.sIFSC, k.sCustomerId = b.sCustomerId,
      k.nAccountTypeId = b.nAccountTypeId, k.bDefault = b.bDefault, k.bWithdrawAllowed = b.bWithdrawAllowed,
      k.sProductType = b.sProductType, k.sProductTypeDesc = b.sProductTypeDesc
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0 AND IFNULL(b.nAction, '1') IN ('1', '');
  INSERT INTO tbl_WAUserBankDetails (nWAUserId, sBankId, sBankName, sBankBranchName, sBankBranchCity, sAccountNo, sIFSC, sCustomerId, nAccountTypeId,
    bDefault, bWithdrawAllowed, sProductType, sProductTypeDesc)
  SELECT u.nWAUserId, b.sBankId, (SELECT m.sBankName FROM tbl_WABankMaster m WHERE m.sBankId = b.sBankId), b.sBankBranchName, b.sBankBranchCity, b.sAccountNo, b.sIFSC, b.sCustomerId, b.nAccountTypeId,
    b.bDefault, b.bWithdrawAllowed, b.sProductType, b.sProductTypeDesc
  FROM tbl_WABulkUserBankDetails b JOIN tbl_WAUser u ON u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0 AND IFNULL(b.nAction, '1') IN ('1', '')
    AND NOT EXISTS (SELECT 1 FROM tbl_WAUserBankDetails k WHERE k.nWAUserId = u.nWAUserId AND k.sBankId = b.sBankId AND k.sAccountNo = b.sAccountNo);
  SET v_Inserted = ROW_COUNT();
  DELETE k FROM tbl_WAUserBankDetails k JOIN tbl_WAUser u ON u.nWAUserId = k.nWAUserId
  JOIN tbl_WABulkUserBankDetails b ON b.sUserId = u.sLoginUserId AND b.sGroupId = u.sLoginGroupId AND k.sBankId = b.sBankId AND k.sAccountNo = b.sAccountNo
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0 AND b.nAction = '2';
  SET v_Deleted = ROW_COUNT();
  UPDATE tbl_WAUploadSummary SET nInserted = v_Inserted, nModified = v_Modified, nDeleted = v_Deleted,
    nTotalInsertModify = v_TotIM, nTotalDeleted = v_TotDel, nTotalOther = v_TotOther WHERE sTransactionId = p_TransactionId;
  DELETE FROM tbl_WABulkUserBankDetails WHERE sTransactionId = p_TransactionId;
END$$

-- DP accounts: adds or modifies the account (user, DP id, beneficiary id) with its holders.
CREATE PROCEDURE stp_WAUploadDPDetails(IN p_TransactionId VARCHAR(100), IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Category VARCHAR(20))
BEGIN
  DECLARE v_Inserted INT DEFAULT 0;
  DECLARE v_Modified INT DEFAULT 0;
  CALL stp_WAUploadBegin(p_TransactionId, p_UserId, 'DP');
  UPDATE tbl_WABulkUserDPDetails b SET b.nError = 1 WHERE b.sTransactionId = p_TransactionId
    AND NOT EXISTS (SELECT 1 FROM tbl_WAUser u WHERE u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId);
  INSERT INTO tbl_WAUploadErrorLog (sTransactionId, sEnteredBy, sUploadType, sUserId, sGroupId, sErrorMessage)
  SELECT p_TransactionId, p_UserId, 'DP', sUserId, sGroupId, 'User does not exist | '
  FROM tbl_WABulkUserDPDetails WHERE sTransactionId = p_TransactionId AND nError = 1;
  UPDATE tbl_WAUserDPDetails d JOIN tbl_WAUser u ON u.nWAUserId = d.nWAUserId
  JOIN tbl_WABulkUserDPDetails b ON b.sUserId = u.sLoginUserId AND b.sGroupId = u.sLoginGroupId
  SET d.bDefaultDP = 0 WHERE b.sTransactionId = p_TransactionId AND b.nError = 0 AND b.bDefaultDP = 1;
  SELECT COUNT(*) INTO v_Modified FROM tbl_WABulkUserDPDetails b JOIN tbl_WAUser u ON u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId
  JOIN tbl_WAUserDPDetails d ON d.nWAUserId = u.nWAUserId AND d.sDPId = b.sDPId AND d.sClientBeneficiaryId = b.sClientBeneficiaryId
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0;
  UPDATE tbl_WAUserDPDetails d JOIN tbl_WAUser u ON u.nWAUserId = d.nWAUserId
  JOIN tbl_WABulkUserDPDetails b ON b.sUserId = u.sLoginUserId AND b.sGroupId = u.sLoginGroupId AND d.sDPId = b.sDPId AND d.sClientBeneficiaryId = b.sClientBeneficiaryId
  SET d.sHoldingType = b.sHoldingType, d.bDefaultDP = b.bDefaultDP, d.sRemark = b.sRemark,
      d.sGuardianFirstName = b.sGuardianFirstName, d.sGuardianLastName = b.sGuardianLastName, d.sGuardianDOB = b.sGuardianDOB, d.sGuardianPANNo = b.sGuardianPANNo,
      d.sSecondHolderFirstName = b.sSecondHolderFirstName, d.sSecondHolderLastName = b.sSecondHolderLastName, d.sSecondHolderDOB = b.sSecondHolderDOB, d.sSecondHolderPANNo = b.sSecondHolderPANNo,
      d.sThirdHolderFirstName = b.sThirdHolderFirstName, d.sThirdHolderLastName = b.sThirdHolderLastName, d.sThirdHolderDOB = b.sThirdHolderDOB, d.sThirdHolderPANNo = b.sThirdHolderPANNo
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0;
  INSERT INTO tbl_WAUserDPDetails (nWAUserId, sDPId, sClientBeneficiaryId, sHoldingType, bDefaultDP, sRemark, sFirstHolderFirstName, sFirstHolderLastName,
    sGuardianFirstName, sGuardianLastName, sGuardianDOB, sGuardianPANNo, sSecondHolderFirstName, sSecondHolderLastName, sSecondHolderDOB, sSecondHolderPANNo,
    sThirdHolderFirstName, sThirdHolderLastName, sThirdHolderDOB, sThirdHolderPANNo)
  SELECT u.nWAUserId, b.sDPId, b.sClientBeneficiaryId, b.sHoldingType, b.bDefaultDP, b.sRemark, u.sFirstName, u.sLastName,
    b.sGuardianFirstName, b.sGuardianLastName, b.sGuardianDOB, b.sGuardianPANNo, b.sSecondHolderFirstName, b.sSecondHolderLastName, b.sSecondHolderDOB, b.sSecondHolderPANNo,
    b.sThirdHolderFirstName, b.sThirdHolderLastName, b.sThirdHolderDOB, b.sThirdHolderPANNo
  FROM tbl_WABulkUserDPDetails b JOIN tbl_WAUser u ON u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0
    AND NOT EXISTS (SELECT 1 FROM tbl_WAUserDPDetails d WHERE d.nWAUserId = u.nWAUserId AND d.sDPId = b.sDPId AND d.sClientBeneficiaryId = b.sClientBeneficiaryId);
  SET v_Inserted = ROW_COUNT();
  UPDATE tbl_WAUploadSummary SET nInserted = v_Inserted, nModified = v_Modified, nTotalInsertModify = v_Inserted + v_Modified WHERE sTransactionId = p_TransactionId;
  DELETE FROM tbl_WABulkUserDPDetails WHERE sTransactionId = p_TransactionId;
END$$

-- Contacts: the client's e-mail and mobile (compressed as staged).
CREATE PROCEDURE stp_WAUploadContactDetails(IN p_TransactionId VARCHAR(100), IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20),
  IN p_Category VARCHAR(20), IN p_RedisFlag VARCHAR(10))
BEGIN
  CALL stp_WAUploadBegin(p_TransactionId, p_UserId, 'CONTACT');
  UPDATE tbl_WABulkUserContactDetails b SET b.nError = 1 WHERE b.sTransactionId = p_TransactionId
    AND NOT EXISTS (SELECT 1 FROM tbl_WAUser u WHERE u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId);
  INSERT INTO tbl_WAUploadErrorLog (sTransactionId, sEnteredBy, sUploadType, sUserId, sGroupId, sErrorMessage)
  SELECT p_TransactionId, p_UserId, 'CONTACT', sUserId, sGroupId, 'User does not exist | '
  FROM tbl_WABulkUserContactDetails WHERE sTransactionId = p_TransactionId AND nError = 1;
  UPDATE tbl_WAUser u JOIN tbl_WABulkUserContactDetails b ON u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId
  SET u.sEmail = b.sEmail, u.sMobileNo = b.sMobile, u.cMode = 'M' WHERE b.sTransactionId = p_TransactionId AND b.nError = 0;
  UPDATE tbl_WAUploadSummary SET nModified = (SELECT COUNT(*) FROM tbl_WABulkUserContactDetails WHERE sTransactionId = p_TransactionId AND nError = 0)
  WHERE sTransactionId = p_TransactionId;
  DELETE FROM tbl_WABulkUserContactDetails WHERE sTransactionId = p_TransactionId;
END$$

-- Products allowed: MF / IPO / Bond flags of the client.
CREATE PROCEDURE stp_WAUploadProductsAllowedDetails(IN p_TransactionId VARCHAR(100), IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20),
  IN p_Category VARCHAR(20), IN p_RedisFlag VARCHAR(10))
BEGIN
  CALL stp_WAUploadBegin(p_TransactionId, p_UserId, 'PRODUCTS');
  UPDATE tbl_WABulkUserProductsAllowed b SET b.nError = 1 WHERE b.sTransactionId = p_TransactionId
    AND NOT EXISTS (SELECT 1 FROM tbl_WAUser u WHERE u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId);
  INSERT INTO tbl_WAUploadErrorLog (sTransactionId, sEnteredBy, sUploadType, sUserId, sGroupId, sErrorMessage)
  SELECT p_TransactionId, p_UserId, 'PRODUCTS', sUserId, sGroupId, 'User does not exist | '
  FROM tbl_WABulkUserProductsAllowed WHERE sTransactionId = p_TransactionId AND nError = 1;
  REPLACE INTO tbl_WAUserProductsAllowed (nWAUserId, cMFAllowed, cIPOAllowed, cBondAllowed, sEnteredBy)
  SELECT u.nWAUserId, UPPER(b.cMFAllowed), UPPER(b.cIPOAllowed), UPPER(b.cBondAllowed), b.sEnteredBy
  FROM tbl_WABulkUserProductsAllowed b JOIN tbl_WAUser u ON u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0;
  DELETE FROM tbl_WABulkUserProductsAllowed WHERE sTransactionId = p_TransactionId;
END$$

-- Second-level authentication: token, vendor and levels; nStatus 1 activates, 2 deactivates, 3 unlocks.
CREATE PROCEDURE stp_WAUploadSecondLevelAuthDetails(IN p_TransactionId VARCHAR(100), IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20),
  IN p_Category VARCHAR(20), IN p_RedisFlag VARCHAR(10))
BEGIN
  CALL stp_WAUploadBegin(p_TransactionId, p_UserId, '2FA');
  UPDATE tbl_WADumpSecondLevelAuthDetails b SET b.nError = 1 WHERE b.sTransactionId = p_TransactionId
    AND NOT EXISTS (SELECT 1 FROM tbl_WAUser u WHERE u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId);
  INSERT INTO tbl_WAUploadErrorLog (sTransactionId, sEnteredBy, sUploadType, sUserId, sGroupId, sErrorMessage)
  SELECT p_TransactionId, p_UserId, '2FA', sUserId, sGroupId, 'User does not exist | '
  FROM tbl_WADumpSecondLevelAuthDetails WHERE sTransactionId = p_TransactionId AND nError = 1;
  INSERT INTO tbl_WAUserSecondLevelAuth (nWAUserId, sTokenId, nVendorId, nAuthStatus, nLoginAttempts, nTokenState, nLoginLevelStatus, nTransLevelStatus, sEnteredBy)
  SELECT u.nWAUserId, b.sTokenId, b.nVendorId, b.nAuthStatus, 0, IF(b.nStatus = 2, 0, 1), b.nLoginLevelStatus, b.nTransLevelStatus, b.sEnteredBy
  FROM tbl_WADumpSecondLevelAuthDetails b JOIN tbl_WAUser u ON u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0
  ON DUPLICATE KEY UPDATE sTokenId = VALUES(sTokenId), nVendorId = VALUES(nVendorId), nAuthStatus = VALUES(nAuthStatus),
    nLoginLevelStatus = VALUES(nLoginLevelStatus), nTransLevelStatus = VALUES(nTransLevelStatus), sEnteredBy = VALUES(sEnteredBy),
    nTokenState = IF(b.nStatus IN (1, 2), VALUES(nTokenState), tbl_WAUserSecondLevelAuth.nTokenState),
    nLoginAttempts = IF(b.nStatus = 3, 0, tbl_WAUserSecondLevelAuth.nLoginAttempts);
  DELETE FROM tbl_WADumpSecondLevelAuthDetails WHERE sTransactionId = p_TransactionId;
END$$

-- Message-category template / channel mapping: nAction 1 maps (with nMCTStatus), 0 removes the mapping.
CREATE PROCEDURE stp_WAUploadUserMCTChannelMappingDetails(IN p_TransactionId VARCHAR(100), IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Category VARCHAR(20))
BEGIN
  CALL stp_WAUploadBegin(p_TransactionId, p_UserId, 'MCT');
  UPDATE tbl_WABulkUserMCTChannelMappingDetails b SET b.nError = 1 WHERE b.sTransactionId = p_TransactionId
    AND NOT EXISTS (SELECT 1 FROM tbl_WAUser u WHERE u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId);
  INSERT INTO tbl_WAUploadErrorLog (sTransactionId, sEnteredBy, sUploadType, sUserId, sGroupId, sErrorMessage)
  SELECT p_TransactionId, p_UserId, 'MCT', sUserId, sGroupId, 'User does not exist | '
  FROM tbl_WABulkUserMCTChannelMappingDetails WHERE sTransactionId = p_TransactionId AND nError = 1;
  REPLACE INTO tbl_WAUserMCTChannelMapping (nWAUserId, sMsgCatTemplateName, sChannelName, nStatus, sOnlineOption, sEnteredBy)
  SELECT u.nWAUserId, b.sMsgCatTemplateName, b.sChannelName, b.nMCTStatus, b.sOnlineOption, b.sEnteredBy
  FROM tbl_WABulkUserMCTChannelMappingDetails b JOIN tbl_WAUser u ON u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0 AND b.nAction = 1;
  DELETE m FROM tbl_WAUserMCTChannelMapping m JOIN tbl_WAUser u ON u.nWAUserId = m.nWAUserId
  JOIN tbl_WABulkUserMCTChannelMappingDetails b ON b.sUserId = u.sLoginUserId AND b.sGroupId = u.sLoginGroupId
    AND b.sMsgCatTemplateName = m.sMsgCatTemplateName AND b.sChannelName = m.sChannelName
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0 AND b.nAction = 0;
  DELETE FROM tbl_WABulkUserMCTChannelMappingDetails WHERE sTransactionId = p_TransactionId;
END$$

-- MF additional details: the alternate address and the FATCA / KYC details of the client.
CREATE PROCEDURE stp_WAUploadAdditionalMFDetails(IN p_TransactionId VARCHAR(100), IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Category VARCHAR(20))
BEGIN
  CALL stp_WAUploadBegin(p_TransactionId, p_UserId, 'MFADDITIONAL');
  UPDATE tbl_WABulkMFAdditionalDetails b SET b.nError = 1 WHERE b.sTransactionId = p_TransactionId
    AND NOT EXISTS (SELECT 1 FROM tbl_WAUser u WHERE u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId);
  INSERT INTO tbl_WAUploadErrorLog (sTransactionId, sEnteredBy, sUploadType, sUserId, sGroupId, sErrorMessage)
  SELECT p_TransactionId, p_UserId, 'MFADDITIONAL', sUserId, sGroupId, 'User does not exist | '
  FROM tbl_WABulkMFAdditionalDetails WHERE sTransactionId = p_TransactionId AND nError = 1;
  REPLACE INTO tbl_WAUserAlternateAddress (nWAUserId, sAlternateAddress1, sAlternateAddress2, sAlternateAddress3, sAlternateCity,
    sAlternateState, sAlternateCountry, sAlternatePincode)
  SELECT u.nWAUserId, b.sAlternateAddress1, b.sAlternateAddress2, b.sAlternateAddress3, b.sAlternateCity, b.sAlternateState,
    b.sAlternateCountry, b.sAlternatePincode
  FROM tbl_WABulkMFAdditionalDetails b JOIN tbl_WAUser u ON u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0;
  REPLACE INTO tbl_WAUserMFAdditionalDetails (nWAUserId, sPlaceBirth1, sCountryBirth1, sTaxRes1, sTaxResID1, sPlaceBirth2, sCountryBirth2,
    sTaxRes2, sTaxResID2, sPlaceBirth3, sCountryBirth3, sTaxRes3, sTaxResID3, sFormType, sCHA4STA, sSCFlag, sNIGOFlag,
    sFinStatus1, sNetWorth1, dtNetDateJ1, sPEP1, sFinStatus2, sNetWorth2, dtNetDateJ2, sPEP2, sOCCCOD2,
    sFinStatus3, sNetWorth3, dtNetDateJ3, sPEP3, sOCCCOD3, sFinStatusG, sNetWorthG, dtNetDateG, sPEPg, sOCCCODG,
    sForexMCS, sGameGable, sLSMLPA, sFHExemptCat, sFHKRAExemptNo, sJH1ExemptCat, sJH1KRAExemptNo, sJH2ExemptCat, sJH2KRAExemptNo,
    sGExemptCat, sGKRAExemptNo, nFHCKYCRefNo, nJH1CKYCRefNo, nJH2CKYCRefNo, nGCKYCRefNo, dtJH1DOB, dtJH2DOB,
    sReserved1, sReserved2, sReserved3, sReserved4, sReserved5)
  SELECT u.nWAUserId, b.sPlaceBirth1, b.sCountryBirth1, b.sTaxRes1, b.sTaxResID1, b.sPlaceBirth2, b.sCountryBirth2,
    b.sTaxRes2, b.sTaxResID2, b.sPlaceBirth3, b.sCountryBirth3, b.sTaxRes3, b.sTaxResID3, b.sFormType, b.sCHA4STA, b.sSCFlag, b.sNIGOFlag,
    b.sFinStatus1, b.sNetWorth1, b.dtNetDateJ1, b.sPEP1, b.sFinStatus2, b.sNetWorth2, b.dtNetDateJ2, b.sPEP2, b.sOCCCOD2,
    b.sFinStatus3, b.sNetWorth3, b.dtNetDateJ3, b.sPEP3, b.sOCCCOD3, b.sFinStatusG, b.sNetWorthG, b.dtNetDateG, b.sPEPg, b.sOCCCODG,
    b.sForexMCS, b.sGameGable, b.sLSMLPA, b.sFHExemptCat, b.sFHKRAExemptNo, b.sJH1ExemptCat, b.sJH1KRAExemptNo, b.sJH2ExemptCat, b.sJH2KRAExemptNo,
    b.sGExemptCat, b.sGKRAExemptNo, NULLIF(b.nFHCKYCRefNo, ''), NULLIF(b.nJH1CKYCRefNo, ''), NULLIF(b.nJH2CKYCRefNo, ''), NULLIF(b.nGCKYCRefNo, ''),
    b.dtJH1DOB, b.dtJH2DOB, b.sReserved1, b.sReserved2, b.sReserved3, b.sReserved4, b.sReserved5
  FROM tbl_WABulkMFAdditionalDetails b JOIN tbl_WAUser u ON u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0;
  DELETE FROM tbl_WABulkMFAdditionalDetails WHERE sTransactionId = p_TransactionId;
END$$

-- Occupation codes (User.OTPAndSSO GetOccupationMaster / ValidateOccupation); an empty code gives all.
CREATE PROCEDURE stp_WAGetOccupationMaster(IN p_OccupationCode VARCHAR(10))
BEGIN
  SELECT sOccupationCode, sOccupationDesc FROM tbl_WAOccupationMaster
  WHERE p_OccupationCode IS NULL OR p_OccupationCode = '' OR sOccupationCode = p_OccupationCode ORDER BY sOccupationCode;
END$$

-- User - dealer mapping: a retail user (category 32) to a dealer (an admin); nAction 0 removes the
-- mapping, any other value maps with the default products (MF 2, IPO 4). The summary counts the
-- mappings inserted, modified and deleted.
CREATE PROCEDURE stp_WAUploadUserDealerMapping(IN p_TransactionId VARCHAR(100), IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Category VARCHAR(20))
BEGIN
  DECLARE v_Inserted INT DEFAULT 0;
  DECLARE v_Modified INT DEFAULT 0;
  DECLARE v_Deleted INT DEFAULT 0;
  CALL stp_WAUploadBegin(p_TransactionId, p_UserId, 'USERMAPPING');
  UPDATE tbl_WAUserDealerMappingTemp t SET t.nStatus = 1 WHERE t.sTransactionId = p_TransactionId
    AND NOT EXISTS (SELECT 1 FROM tbl_WAUser u WHERE u.sLoginUserId = t.sUserId AND u.sLoginGroupId = t.sGroupId AND u.nCategoryId = 32);
  UPDATE tbl_WAUserDealerMappingTemp t SET t.nStatus = 2 WHERE t.sTransactionId = p_TransactionId AND t.nStatus = 0
    AND NOT EXISTS (SELECT 1 FROM tbl_WAUser d WHERE d.sLoginUserId = t.sDealerId AND d.nCategoryId <> 32);
  INSERT INTO tbl_WAUploadErrorLog (sTransactionId, sEnteredBy, sUploadType, sUserId, sGroupId, sErrorMessage)
  SELECT p_TransactionId, p_UserId, 'USERMAPPING', sUserId, sGroupId, IF(nStatus = 1, 'Retail user does not exist | ', 'Dealer does not exist | ')
  FROM tbl_WAUserDealerMappingTemp WHERE sTransactionId = p_TransactionId AND nStatus > 0;
  SELECT COUNT(m.nWAUserId), COUNT(*) - COUNT(m.nWAUserId) INTO v_Modified, v_Inserted FROM tbl_WAUserDealerMappingTemp t
  JOIN tbl_WAUser u ON u.sLoginUserId = t.sUserId AND u.sLoginGroupId = t.sGroupId AND u.nCategoryId = 32
  JOIN tbl_WAUser d ON d.sLoginUserId = t.sDealerId AND d.nCategoryId <> 32
  LEFT JOIN tbl_WAUserDealerMapping m ON m.nWAUserId = u.nWAUserId AND m.nDealerId = d.nWAUserId
  WHERE t.sTransactionId = p_TransactionId AND t.nStatus = 0 AND IFNULL(t.nAction, 1) <> 0;
  INSERT INTO tbl_WAUserDealerMapping (nWAUserId, nDealerId, nDefaultProduct, sEnteredBy)
  SELECT u.nWAUserId, d.nWAUserId, IFNULL(t.nDefaultProduct, 0), t.sEnteredBy FROM tbl_WAUserDealerMappingTemp t
  JOIN tbl_WAUser u ON u.sLoginUserId = t.sUserId AND u.sLoginGroupId = t.sGroupId AND u.nCategoryId = 32
  JOIN tbl_WAUser d ON d.sLoginUserId = t.sDealerId AND d.nCategoryId <> 32
  WHERE t.sTransactionId = p_TransactionId AND t.nStatus = 0 AND IFNULL(t.nAction, 1) <> 0
  ON DUPLICATE KEY UPDATE nDefaultProduct = VALUES(nDefaultProduct), sEnteredBy = VALUES(sEnteredBy);
  DELETE m FROM tbl_WAUserDealerMapping m
  JOIN tbl_WAUser u ON u.nWAUserId = m.nWAUserId JOIN tbl_WAUser d ON d.nWAUserId = m.nDealerId
  JOIN tbl_WAUserDealerMappingTemp t ON t.sUserId = u.sLoginUserId AND t.sGroupId = u.sLoginGroupId AND t.sDealerId = d.sLoginUserId
  WHERE t.sTransactionId = p_TransactionId AND t.nStatus = 0 AND t.nAction = 0;
  SET v_Deleted = ROW_COUNT();
  UPDATE tbl_WAUploadSummary SET nInserted = v_Inserted, nModified = v_Modified, nDeleted = v_Deleted WHERE sTransactionId = p_TransactionId;
  DELETE FROM tbl_WAUserDealerMappingTemp WHERE sTransactionId = p_TransactionId;
END$$

-- User status: 1 active, 2 disabled.
CREATE PROCEDURE stp_WAUploadUserStatus(IN p_TransactionId VARCHAR(100), IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Category VARCHAR(20))
BEGIN
  CALL stp_WAUploadBegin(p_TransactionId, p_UserId, 'USERSTATUS');
  UPDATE tbl_WAUserStatusTemp b SET b.nError = 1 WHERE b.sTransactionId = p_TransactionId
    AND NOT EXISTS (SELECT 1 FROM tbl_WAUser u WHERE u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId);
  INSERT INTO tbl_WAUploadErrorLog (sTransactionId, sEnteredBy, sUploadType, sUserId, sGroupId, sErrorMessage)
  SELECT p_TransactionId, p_UserId, 'USERSTATUS', sUserId, sGroupId, 'User does not exist | '
  FROM tbl_WAUserStatusTemp WHERE sTransactionId = p_TransactionId AND nError = 1;
  UPDATE tbl_WAUser u JOIN tbl_WAUserStatusTemp b ON u.sLoginUserId = b.sUserId AND u.sLoginGroupId = b.sGroupId
  SET u.nStatus = b.nStatus WHERE b.sTransactionId = p_TransactionId AND b.nError = 0;
  DELETE FROM tbl_WAUserStatusTemp WHERE sTransactionId = p_TransactionId;
END$$

-- Branches: adds or modifies the branch; the status must be 0 or 1.
CREATE PROCEDURE stp_WAUploadBranchDetails(IN p_TransactionId VARCHAR(100), IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Category VARCHAR(20))
BEGIN
  DECLARE v_Modified INT DEFAULT 0;
  DECLARE v_Inserted INT DEFAULT 0;
  CALL stp_WAUploadBegin(p_TransactionId, p_UserId, 'BRANCH');
  UPDATE tbl_WABulkBranchUpload SET nError = 1 WHERE sTransactionId = p_TransactionId AND IFNULL(nStatus, -1) NOT IN (0, 1);
  INSERT INTO tbl_WAUploadErrorLog (sTransactionId, sEnteredBy, sUploadType, sUserId, sGroupId, sErrorMessage)
  SELECT p_TransactionId, p_UserId, 'BRANCH', sBranchId, sBranchName, 'Status should be 1 or 0 | '
  FROM tbl_WABulkBranchUpload WHERE sTransactionId = p_TransactionId AND nError = 1;
  SELECT COUNT(*) INTO v_Modified FROM tbl_WABulkBranchUpload b JOIN tbl_WABranchMaster m ON m.sBranchId = b.sBranchId
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0;
  SET v_Inserted = (SELECT COUNT(*) FROM tbl_WABulkBranchUpload WHERE sTransactionId = p_TransactionId AND nError = 0) - v_Modified;
  INSERT INTO tbl_WABranchMaster (sBranchId, sBranchName, sAddress, sCity, nStatus)
  SELECT b.sBranchId, b.sBranchName, b.sAddress, b.sCity, b.nStatus FROM tbl_WABulkBranchUpload b
  WHERE b.sTransactionId = p_TransactionId AND b.nError = 0
  ON DUPLICATE KEY UPDATE sBranchName = VALUES(sBranchName), nStatus = VALUES(nStatus),
    sAddress = IFNULL(VALUES(sAddress), tbl_WABranchMaster.sAddress), sCity = IFNULL(VALUES(sCity), tbl_WABranchMaster.sCity);
  UPDATE tbl_WAUploadSummary SET nInserted = v_Inserted, nModified = v_Modified, nTotalInsertModify = v_Inserted + v_Modified
  WHERE sTransactionId = p_TransactionId;
  DELETE FROM tbl_WABulkBranchUpload WHERE sTransactionId = p_TransactionId;
END$$
DELIMITER ;
