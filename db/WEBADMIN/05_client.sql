-- Client profile: the client tables beyond 00_core.sql, their masters, and the
-- procedures of the User class's load, save and checks.
-- Contact fields (sPhone, sMobileNo, sEmail) hold GenericMethods.Compress(text) (gzip).

-- Profile columns the User class reads and saves.
ALTER TABLE tbl_WAUser
  ADD COLUMN nRoleId INT DEFAULT 0,
  ADD COLUMN sManagerIP VARCHAR(50),
  ADD COLUMN nODINCategoryId INT DEFAULT 0,
  ADD COLUMN nScore INT NULL,
  ADD COLUMN sRiskProfile VARCHAR(50),
  ADD COLUMN dtRiskDateTime DATETIME NULL,
  ADD COLUMN sPAYMEC VARCHAR(20),
  ADD COLUMN sPAYMECCode VARCHAR(20),
  ADD COLUMN sCAMSPAYMEC VARCHAR(20),
  ADD COLUMN nWADealerId INT NULL,
  ADD COLUMN sMFHoldingMode VARCHAR(5),
  ADD COLUMN sAppCategoryCode VARCHAR(10),
  ADD COLUMN sNewUserRegsId VARCHAR(50),
  ADD COLUMN bMFIPOOrdersValidationStatus BIT NOT NULL DEFAULT 0;

-- DP type (NSDL/CDSL) of a depository account.
ALTER TABLE tbl_WAUserDPDetails
  ADD COLUMN sDPType VARCHAR(10) DEFAULT 'NSDL';

-- Occupation and tax-status codes with their descriptions.
CREATE TABLE tbl_WAOccupationMaster (
  sOccupationCode VARCHAR(10) PRIMARY KEY,
  sOccupationDesc VARCHAR(100)
);
CREATE TABLE tbl_WATaxStatusMaster (
  sTaxStatusId VARCHAR(10) PRIMARY KEY,
  sTaxStatusDesc VARCHAR(100),
  sTaxStatusType VARCHAR(5)
);

-- MF applicants of a client: sApplicantCode MF-2 (second holder), MF-3 (third holder),
-- MF-G (guardian), MF-N (nominee).
CREATE TABLE tbl_WAUserMFApplicants (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  nWAUserId INT NOT NULL,
  sApplicantCode VARCHAR(10) NOT NULL,
  sFirstName VARCHAR(50),
  sLastName VARCHAR(50),
  sPANNo VARCHAR(10),
  sDOB VARCHAR(20),
  bForm60 BIT DEFAULT 0,
  sRelation VARCHAR(50),
  sAddress VARCHAR(300),
  UNIQUE KEY uq_WAUserMFApplicants (nWAUserId, sApplicantCode)
);

-- MF exchange codes of a client (the exchange mask itself is tbl_WAUser.nMFExchangeAllowed).
CREATE TABLE tbl_WAUserMFExchangeDetails (
  nWAUserId INT PRIMARY KEY,
  sBSEUCC VARCHAR(20),
  nBSETransactionMode INT DEFAULT 0,
  nBSEUCCMode INT DEFAULT 0,
  sNSEUCC VARCHAR(20),
  sNSEUCCSecondHolder VARCHAR(20),
  sNSEUCCThirdHolder VARCHAR(20)
);

-- MF additional details (FATCA, KYC, exemptions) of a client; columns named as User.cs DBCol*.
CREATE TABLE tbl_WAUserMFAdditionalDetails (
  nWAUserId INT PRIMARY KEY,
  sPlaceBirth1 VARCHAR(50), sCountryBirth1 VARCHAR(50), sTaxRes1 VARCHAR(50), sTaxResID1 VARCHAR(50),
  sPlaceBirth2 VARCHAR(50), sCountryBirth2 VARCHAR(50), sTaxRes2 VARCHAR(50), sTaxResID2 VARCHAR(50),
  sPlaceBirth3 VARCHAR(50), sCountryBirth3 VARCHAR(50), sTaxRes3 VARCHAR(50), sTaxResID3 VARCHAR(50),
  sFormType VARCHAR(10), sCHA4STA VARCHAR(10), sSCFlag VARCHAR(10), sNIGOFlag VARCHAR(10),
  sFinStatus1 VARCHAR(10), sNetWorth1 VARCHAR(20), dtNetDateJ1 VARCHAR(20), sPEP1 VARCHAR(10),
  sFinStatus2 VARCHAR(10), sNetWorth2 VARCHAR(20), dtNetDateJ2 VARCHAR(20), sPEP2 VARCHAR(10), sOCCCOD2 VARCHAR(10),
  sFinStatus3 VARCHAR(10), sNetWorth3 VARCHAR(20), dtNetDateJ3 VARCHAR(20), sPEP3 VARCHAR(10), sOCCCOD3 VARCHAR(10),
  sFinStatusG VARCHAR(10), sNetWorthG VARCHAR(20), dtNetDateG VARCHAR(20), sPEPg VARCHAR(10), sOCCCODG VARCHAR(10),
  sForexMCS VARCHAR(10), sGameGable VARCHAR(10), sLSMLPA VARCHAR(10), sEmailACST VARCHAR(10),
  sFHPANExempt VARCHAR(5), sFHExemptCat VARCHAR(10), sFHKRAExemptNo VARCHAR(20),
  sJH1PANExempt VARCHAR(5), sJH1ExemptCat VARCHAR(10), sJH1KRAExemptNo VARCHAR(20),
  sJH2PANExempt VARCHAR(5), sJH2ExemptCat VARCHAR(10), sJH2KRAExemptNo VARCHAR(20),
  sGPANExempt VARCHAR(5), sGExemptCat VARCHAR(10), sGKRAExemptNo VARCHAR(20),
  sBankMandateProof VARCHAR(50),
  nFHCKYCRefNo BIGINT NULL, nJH1CKYCRefNo BIGINT NULL, nJH2CKYCRefNo BIGINT NULL, nGCKYCRefNo BIGINT NULL,
  dtJH1DOB VARCHAR(20), dtJH2DOB VARCHAR(20),
  sReserved1 VARCHAR(100), sReserved2 VARCHAR(100), sReserved3 VARCHAR(100), sReserved4 VARCHAR(100), sReserved5 VARCHAR(100)
);

-- Second-level authentication (2FA / OTP token) of a client.
CREATE TABLE tbl_WAUserSecondLevelAuth (
  nWAUserId INT PRIMARY KEY,
  sTokenId VARCHAR(50),
  nVendorId INT DEFAULT 0,
  nAuthStatus INT DEFAULT 0,
  nLoginAttempts INT DEFAULT 0,
  nTokenState INT DEFAULT 0,
  nLoginLevelStatus INT DEFAULT 0,
  nTransLevelStatus INT DEFAULT 0,
  sEnteredBy VARCHAR(20),
  dtEnteredOn DATETIME DEFAULT CURRENT_TIMESTAMP
);

-- Alternate (correspondence) address of a client.
CREATE TABLE tbl_WAUserAlternateAddress (
  nWAUserId INT PRIMARY KEY,
  sAlternateAddress1 VARCHAR(200),
  sAlternateAddress2 VARCHAR(200),
  sAlternateAddress3 VARCHAR(200),
  sAlternateCity VARCHAR(40),
  sAlternateState VARCHAR(40),
  sAlternateCountry VARCHAR(40),
  sAlternatePincode VARCHAR(10)
);

-- Seed: occupation and tax-status masters.
INSERT INTO tbl_WAOccupationMaster VALUES ('01', 'Business'), ('02', 'Service'), ('03', 'Professional'), ('04', 'Retired'), ('05', 'Student');
INSERT INTO tbl_WATaxStatusMaster VALUES ('01', 'Individual', 'I'), ('02', 'On behalf of minor', 'I'), ('11', 'NRI - Repatriable', 'NI'), ('21', 'NRE', 'NI');

DELIMITER $$
-- Text of one node of an XML document (ExtractValue leaves entities as they are).
CREATE FUNCTION fn_WAXmlText(p_Xml LONGTEXT, p_Path VARCHAR(500)) RETURNS TEXT
BEGIN
  RETURN REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(ExtractValue(p_Xml, p_Path),
    '&lt;', '<'), '&gt;', '>'), '&quot;', '"'), '&apos;', ''''), '&amp;', '&');
END$$

-- The client profile in the eight result sets User.GetUserDetails reads: 0 the user row, 1 the MF
-- applicants, 2 the DP accounts, 3 their holders, 4 bank accounts, 5 ODIN database details,
-- 6 MF exchange codes, 7 additional MF details.
CREATE PROCEDURE stp_WAGetUser(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20))
BEGIN
  DECLARE v_UserId INT;
  SELECT nWAUserId INTO v_UserId FROM tbl_WAUser WHERE sLoginUserId = p_UserId AND sLoginGroupId = p_GroupId;

  SELECT u.sLoginUserId, u.sLoginGroupId, u.nWAUserId, u.sODINGroupId, u.nStatus, u.nScore, u.sRiskProfile,
    u.dtRiskDateTime AS dtDateTime, u.bLoginThruODIN, u.bODINUser, u.nCategoryId, u.nRoleId, u.sBrokerCode,
    u.sSubBrokerCodeMF, u.sManagerIP, u.nODINCategoryId, u.nProductAllowed, u.sFirstName AS sFName,
    u.sLastName AS sLName, u.sPANNo AS sPAN, u.sDOB, u.sOccupation, u.sTaxStatus AS sTaxStatusId,
    o.sOccupationDesc, t.sTaxStatusType, t.sTaxStatusDesc, u.sFatherHusbandName AS sFHName,
    u.sAddress1, u.sAddress2, u.sAddress3, u.sCity, u.sState, u.sCity AS sCityDesc, u.sState AS sStateDesc,
    u.sCountry, u.sPincode AS sPIN, IFNULL(u.sPhone, x'') AS sPhoneNo, IFNULL(u.sMobileNo, x'') AS sMobileNo,
    IFNULL(u.sEmail, x'') AS sEmail, u.sFax,
    IF(u.nKYCCompleted = 1, 'True', 'False') AS bKYC, IF(u.nForm60Submitted = 1, 'True', 'False') AS bForm60,
    u.sPAYMEC, u.sPAYMECCode, u.sCAMSPAYMEC, u.nWADealerId, u.sMFHoldingMode AS sHoldingMode, u.sClientTypeCode,
    u.nPwdSendMode AS nPasswordSendMode, u.sGender, a.sTokenId, a.nVendorId, a.nAuthStatus, a.nLoginAttempts,
    a.nTokenState, IF(a.nLoginLevelStatus = 1, 'True', 'False') AS bLoginLevelStatus,
    IF(a.nTransLevelStatus = 1, 'True', 'False') AS bTransLevelStatus, u.sNewUserRegsId, u.bMFIPOOrdersValidationStatus
  FROM tbl_WAUser u
  LEFT JOIN tbl_WAOccupationMaster o ON o.sOccupationCode = u.sOccupation
  LEFT JOIN tbl_WATaxStatusMaster t ON t.sTaxStatusId = u.sTaxStatus
  LEFT JOIN tbl_WAUserSecondLevelAuth a ON a.nWAUserId = u.nWAUserId
  WHERE u.nWAUserId = v_UserId;

  SELECT sApplicantCode, sFirstName, sLastName, sPANNo, sDOB, bForm60, sRelation, sAddress
  FROM tbl_WAUserMFApplicants WHERE nWAUserId = v_UserId;

  SELECT sDPType, sDPId, sClientBeneficiaryId, sHoldingType, sRemark, bDefaultDP
  FROM tbl_WAUserDPDetails WHERE nWAUserId = v_UserId ORDER BY nId;

  SELECT sDPId, sClientBeneficiaryId, 'DP-1' AS sApplicantCode, sFirstHolderFirstName AS sFirstName, sFirstHolderLastName AS sLastName,
    sFirstHolderPANNo AS sPANNo, sFirstHolderDOB AS sDOB, sFirstHolderAddress AS sAddress, '' AS sRelation
  FROM tbl_WAUserDPDetails WHERE nWAUserId = v_UserId AND IFNULL(sFirstHolderFirstName, '') <> ''
  UNION ALL
  SELECT sDPId, sClientBeneficiaryId, 'DP-2', sSecondHolderFirstName, sSecondHolderLastName, sSecondHolderPANNo, sSecondHolderDOB, sSecondHolderAddress, ''
  FROM tbl_WAUserDPDetails WHERE nWAUserId = v_UserId AND IFNULL(sSecondHolderFirstName, '') <> ''
  UNION ALL
  SELECT sDPId, sClientBeneficiaryId, 'DP-3', sThirdHolderFirstName, sThirdHolderLastName, sThirdHolderPANNo, sThirdHolderDOB, sThirdHolderAddress, ''
  FROM tbl_WAUserDPDetails WHERE nWAUserId = v_UserId AND IFNULL(sThirdHolderFirstName, '') <> ''
  UNION ALL
  SELECT sDPId, sClientBeneficiaryId, 'DP-G', sGuardianFirstName, sGuardianLastName, sGuardianPANNo, sGuardianDOB, sGuardianAddress, 'Guardian'
  FROM tbl_WAUserDPDetails WHERE nWAUserId = v_UserId AND IFNULL(sGuardianFirstName, '') <> '';

  SELECT sBankId, sProductType, sBankBranchName, sBankBranchCity, sAccountNo, sIFSC, sCustomerId, nAccountTypeId,
    bDefault, sBankName, bWithdrawAllowed
  FROM tbl_WAUserBankDetails WHERE nWAUserId = v_UserId ORDER BY nId;

  SELECT sDBIP, sDBName, sDBLoginId, sDBPassword FROM tbl_WAUserODINDBDetails WHERE nWAUserId = v_UserId;

  SELECT IFNULL(u.nMFExchangeAllowed, 0) AS nExchangeAllowed, IFNULL(e.sBSEUCC, '') AS sBSEUCC,
    IFNULL(e.nBSETransactionMode, 0) AS nBSETransactionMode, IFNULL(e.nBSEUCCMode, 0) AS nBSEUCCMode,
    IFNULL(e.sNSEUCC, '') AS sNSEUCC, IFNULL(e.sNSEUCCSecondHolder, '') AS sNSEUCCSecondHolder,
    IFNULL(e.sNSEUCCThirdHolder, '') AS sNSEUCCThirdHolder
  FROM tbl_WAUser u LEFT JOIN tbl_WAUserMFExchangeDetails e ON e.nWAUserId = u.nWAUserId
  WHERE u.nWAUserId = v_UserId;

  SELECT m.*, u.sMobileNo FROM tbl_WAUserMFAdditionalDetails m JOIN tbl_WAUser u ON u.nWAUserId = m.nWAUserId
  WHERE m.nWAUserId = v_UserId;
END$$

-- Second-level authentication (2FA) settings of a client.
CREATE PROCEDURE stp_WAGetSecondLevelAuthDetails(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20))
BEGIN
  SELECT u.nWAUserId, u.sLoginUserId, u.sLoginGroupId, a.sTokenId, a.nVendorId, a.nAuthStatus, a.nLoginAttempts,
    a.nTokenState, a.nLoginLevelStatus, a.nTransLevelStatus
  FROM tbl_WAUser u JOIN tbl_WAUserSecondLevelAuth a ON a.nWAUserId = u.nWAUserId
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId;
END$$

-- Bank accounts of a client for a product; an empty bank name or account number matches all.
CREATE PROCEDURE stp_WAGetUserProductBankDetails(IN p_UserId VARCHAR(20), IN p_ProductType VARCHAR(20), IN p_BankName VARCHAR(100), IN p_AccountNo VARCHAR(40))
BEGIN
  SELECT u.nWAUserId, u.sLoginUserId, u.sLoginGroupId, u.sFirstName, u.sLastName, b.sBankId, b.sBankName,
    b.sBankBranchName, b.sBankBranchCity, b.sAccountNo, b.sIFSC, b.sCustomerId, b.nAccountTypeId, b.bDefault,
    b.bWithdrawAllowed, b.sProductType, b.sProductTypeDesc
  FROM tbl_WAUser u JOIN tbl_WAUserBankDetails b ON b.nWAUserId = u.nWAUserId
  WHERE u.sLoginUserId = p_UserId
    AND (IFNULL(p_ProductType, '') = '' OR IFNULL(b.sProductType, '0') = p_ProductType)
    AND (IFNULL(p_BankName, '') = '' OR b.sBankName = p_BankName OR b.sBankId = p_BankName)
    AND (IFNULL(p_AccountNo, '') = '' OR b.sAccountNo = p_AccountNo)
  ORDER BY b.nId;
END$$

-- Whether a dealer may place IPO/MF orders for a client: the client is active and KYC complete.
CREATE PROCEDURE stp_WAValidationforIPOMForders(IN p_ClientId INT, IN p_ValidationKey VARCHAR(50))
BEGIN
  DECLARE v_Eligible INT DEFAULT 0;
  SELECT IF(nStatus = 1 AND nKYCCompleted = 1, 1, 0) INTO v_Eligible FROM tbl_WAUser WHERE nWAUserId = p_ClientId;
  SELECT v_Eligible AS bEligible;
END$$
DELIMITER ;

DELIMITER $$
-- Adds (Mode A) or modifies (Mode M) each <UserDetails> of a <UserList> document made by the User
-- class's XML builders; only the sections present are applied. Returns 0 ErrorRecords, 1 the
-- ErrorMessage of each rejected user, 2 the saved users as the cache service keeps them.
CREATE PROCEDURE stp_WASaveUser(IN p_UserXML LONGTEXT, IN p_EnteredBy VARCHAR(20), IN p_RedisFlag VARCHAR(5))
BEGIN
  DECLARE v_Count, v_Index, v_SubCount, v_SubIndex, v_HolderCount, v_HolderIndex, v_UserId, v_DPRowId, v_ErrorRecords INT DEFAULT 0;
  DECLARE v_Base, v_Sub, v_Holder VARCHAR(300);
  DECLARE v_ClientId, v_GroupId VARCHAR(20);
  DECLARE v_Mode, v_Code VARCHAR(10);
  DECLARE v_Error VARCHAR(200);
  DECLARE v_OMDBName VARCHAR(50);

  DROP TEMPORARY TABLE IF EXISTS tmp_WASaveUserErrors;
  CREATE TEMPORARY TABLE tmp_WASaveUserErrors (sClientId VARCHAR(20), sGroupId VARCHAR(20), ErrorMessage VARCHAR(200));
  DROP TEMPORARY TABLE IF EXISTS tmp_WASavedUsers;
  CREATE TEMPORARY TABLE tmp_WASavedUsers (nWAUserId INT PRIMARY KEY, sODINPassword VARBINARY(200));
  DROP TEMPORARY TABLE IF EXISTS tmp_WASaveUserDPType;
  CREATE TEMPORARY TABLE tmp_WASaveUserDPType (sDPId VARCHAR(20), sClientBeneficiaryId VARCHAR(20), sDPType VARCHAR(10));

  SET v_Count = ExtractValue(p_UserXML, 'count(/UserList/UserDetails)');
  SET v_Index = 1;
  WHILE v_Index <= v_Count DO
    SET v_Base = CONCAT('/UserList/UserDetails[', v_Index, ']');
    SET v_ClientId = TRIM(fn_WAXmlText(p_UserXML, CONCAT(v_Base, '/@ClientId')));
    SET v_GroupId = TRIM(fn_WAXmlText(p_UserXML, CONCAT(v_Base, '/@GroupId')));
    SET v_Mode = TRIM(fn_WAXmlText(p_UserXML, CONCAT(v_Base, '/@Mode')));
    SET v_UserId = NULL;
    SET v_Error = NULL;
    SELECT nWAUserId INTO v_UserId FROM tbl_WAUser WHERE sLoginUserId = v_ClientId AND sLoginGroupId = v_GroupId;

    IF v_ClientId = '' OR v_GroupId = '' THEN
      SET v_Error = 'Client Id and Group Id are required';
    ELSEIF v_Mode = 'A' AND v_UserId IS NOT NULL THEN
      SET v_Error = CONCAT('User ', v_ClientId, ' already exists in group ', v_GroupId);
    ELSEIF v_Mode = 'M' AND v_UserId IS NULL THEN
      SET v_Error = CONCAT('User ', v_ClientId, ' does not exist in group ', v_GroupId);
    ELSEIF v_Mode NOT IN ('A', 'M') THEN
      SET v_Error = CONCAT('Invalid mode ', v_Mode);
    END IF;

    IF v_Error IS NOT NULL THEN
      INSERT INTO tmp_WASaveUserErrors VALUES (v_ClientId, v_GroupId, v_Error);
    ELSE
      IF v_Mode = 'A' THEN
        INSERT INTO tbl_WAUser (sLoginUserId, sLoginGroupId, cMode, sEnteredBy) VALUES (v_ClientId, v_GroupId, 'A', p_EnteredBy);
        SET v_UserId = LAST_INSERT_ID();
      END IF;
      UPDATE tbl_WAUser SET cMode = v_Mode, sEnteredBy = p_EnteredBy,
        nStatus = IFNULL(NULLIF(fn_WAXmlText(p_UserXML, CONCAT(v_Base, '/@Status')), ''), nStatus),
        sNewUserRegsId = IFNULL(NULLIF(fn_WAXmlText(p_UserXML, CONCAT(v_Base, '/@NewUserRegsId')), ''), sNewUserRegsId)
      WHERE nWAUserId = v_UserId;

      -- Basic information.
      IF ExtractValue(p_UserXML, CONCAT('count(', v_Base, '/BasicInformation)')) > 0 THEN
        SET v_Sub = CONCAT(v_Base, '/BasicInformation/');
        UPDATE tbl_WAUser SET
          sPassword = IFNULL(NULLIF(fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'Password')), ''), sPassword),
          nCategoryId = IFNULL(NULLIF(fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'CategoryId')), ''), nCategoryId),
          nRoleId = IFNULL(NULLIF(fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'RoleId')), ''), nRoleId),
          sBrokerCode = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'BrokerCode')),
          sSubBrokerCodeMF = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'SubBrokerCode')),
          nProductAllowed = IFNULL(NULLIF(fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'ProductsAllowed')), ''), nProductAllowed),
          bLoginThruODIN = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'LoginThruODIN')) = '1',
          bODINUser = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'ODINUser')) = '1'
        WHERE nWAUserId = v_UserId;
      END IF;

      -- Contact details; phone, mobile and e-mail come as Base64 of the compressed bytes.
      IF ExtractValue(p_UserXML, CONCAT('count(', v_Base, '/ContactDetails)')) > 0 THEN
        SET v_Sub = CONCAT(v_Base, '/ContactDetails/');
        UPDATE tbl_WAUser SET
          sFirstName = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'FirstName')),
          sLastName = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'LastName')),
          sDOB = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'DOB')),
          sGender = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'Gender')),
          sFatherHusbandName = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'FatherHusbandName')),
          sPANNo = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'PanNo')),
          sAddress1 = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'Address1')),
          sAddress2 = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'Address2')),
          sAddress3 = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'Address3')),
          sCity = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'City')),
          sState = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'State')),
          sCountry = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'Country')),
          sPincode = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'PinCode')),
          sPhone = IF(ExtractValue(p_UserXML, CONCAT('count(', v_Sub, 'PhoneNo)')) > 0, FROM_BASE64(fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'PhoneNo'))), sPhone),
          sMobileNo = IF(ExtractValue(p_UserXML, CONCAT('count(', v_Sub, 'MobileNo)')) > 0, FROM_BASE64(fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'MobileNo'))), sMobileNo),
          sEmail = IF(ExtractValue(p_UserXML, CONCAT('count(', v_Sub, 'Email)')) > 0, FROM_BASE64(fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'Email'))), sEmail),
          sFax = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'FaxNo')),
          sOccupation = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'Occupation')),
          sTaxStatus = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'TaxStatus')),
          nKYCCompleted = IF(fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'KYC')) = '1', 1, 0),
          nForm60Submitted = IF(fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'Form60')) = '1', 1, 0)
        WHERE nWAUserId = v_UserId;
      END IF;

      -- Bank accounts: the list sent replaces the stored one.
      IF ExtractValue(p_UserXML, CONCAT('count(', v_Base, '/BankDetails)')) > 0 THEN
        DELETE FROM tbl_WAUserBankDetails WHERE nWAUserId = v_UserId;
        SET v_SubCount = ExtractValue(p_UserXML, CONCAT('count(', v_Base, '/BankDetails/Bank)'));
        SET v_SubIndex = 1;
        WHILE v_SubIndex <= v_SubCount DO
          SET v_Sub = CONCAT(v_Base, '/BankDetails/Bank[', v_SubIndex, ']/');
          INSERT INTO tbl_WAUserBankDetails (nWAUserId, sBankId, sBankName, sProductType, sBankBranchName, sBankBranchCity, sAccountNo,
            sIFSC, sCustomerId, nAccountTypeId, bDefault, bWithdrawAllowed)
          VALUES (v_UserId, fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'BankId')),
            (SELECT sBankName FROM tbl_WABankMaster WHERE sBankId = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'BankId'))),
            fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'ProductType')), fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'BranchName')),
            fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'BranchCity')), fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'AccountNo')),
            fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'IFSC')), fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'CustomerId')),
            NULLIF(fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'AccountType')), ''),
            fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'DefaultBank')) = '1', fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'WithdrawAllowed')) = '1');
          SET v_SubIndex = v_SubIndex + 1;
        END WHILE;
      END IF;

      -- IPO category and client type.
      IF ExtractValue(p_UserXML, CONCAT('count(', v_Base, '/ProductDetails/IPO)')) > 0 THEN
        UPDATE tbl_WAUser SET sAppCategoryCode = fn_WAXmlText(p_UserXML, CONCAT(v_Base, '/ProductDetails/IPO/@ApplicationCategory')),
          sClientTypeCode = fn_WAXmlText(p_UserXML, CONCAT(v_Base, '/ProductDetails/IPO/@ClientType'))
        WHERE nWAUserId = v_UserId;
      END IF;

      -- DP accounts and their holders: the list sent replaces the stored one (DP type kept).
      IF ExtractValue(p_UserXML, CONCAT('count(', v_Base, '/ProductDetails/DPDetails)')) > 0 THEN
        DELETE FROM tmp_WASaveUserDPType;
        INSERT INTO tmp_WASaveUserDPType SELECT sDPId, sClientBeneficiaryId, sDPType FROM tbl_WAUserDPDetails WHERE nWAUserId = v_UserId;
        DELETE FROM tbl_WAUserDPDetails WHERE nWAUserId = v_UserId;
        SET v_SubCount = ExtractValue(p_UserXML, CONCAT('count(', v_Base, '/ProductDetails/DPDetails/DPDetail)'));
        SET v_SubIndex = 1;
        WHILE v_SubIndex <= v_SubCount DO
          SET v_Sub = CONCAT(v_Base, '/ProductDetails/DPDetails/DPDetail[', v_SubIndex, ']');
          INSERT INTO tbl_WAUserDPDetails (nWAUserId, sDPId, sClientBeneficiaryId, sHoldingType, bDefaultDP, sRemark, sDPType)
          SELECT v_UserId, fn_WAXmlText(p_UserXML, CONCAT(v_Sub, '/@DPId')), fn_WAXmlText(p_UserXML, CONCAT(v_Sub, '/@ClientBeneficiaryId')),
            fn_WAXmlText(p_UserXML, CONCAT(v_Sub, '/@HoldingType')), fn_WAXmlText(p_UserXML, CONCAT(v_Sub, '/@DefaultDP')) = '1',
            fn_WAXmlText(p_UserXML, CONCAT(v_Sub, '/@Remark')),
            IFNULL((SELECT MAX(sDPType) FROM tmp_WASaveUserDPType WHERE sDPId = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, '/@DPId'))), 'NSDL');
          SET v_DPRowId = LAST_INSERT_ID();
          SET v_HolderCount = ExtractValue(p_UserXML, CONCAT('count(', v_Sub, '/DP)'));
          SET v_HolderIndex = 1;
          WHILE v_HolderIndex <= v_HolderCount DO
            SET v_Holder = CONCAT(v_Sub, '/DP[', v_HolderIndex, ']/');
            SET v_Code = fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'Code'));
            UPDATE tbl_WAUserDPDetails SET
              sFirstHolderFirstName = IF(v_Code = 'DP-1', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'FName')), sFirstHolderFirstName),
              sFirstHolderLastName = IF(v_Code = 'DP-1', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'LName')), sFirstHolderLastName),
              sFirstHolderPANNo = IF(v_Code = 'DP-1', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'PanNo')), sFirstHolderPANNo),
              sFirstHolderDOB = IF(v_Code = 'DP-1', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'DOB')), sFirstHolderDOB),
              sFirstHolderAddress = IF(v_Code = 'DP-1', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'Address')), sFirstHolderAddress),
              sSecondHolderFirstName = IF(v_Code = 'DP-2', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'FName')), sSecondHolderFirstName),
              sSecondHolderLastName = IF(v_Code = 'DP-2', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'LName')), sSecondHolderLastName),
              sSecondHolderPANNo = IF(v_Code = 'DP-2', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'PanNo')), sSecondHolderPANNo),
              sSecondHolderDOB = IF(v_Code = 'DP-2', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'DOB')), sSecondHolderDOB),
              sSecondHolderAddress = IF(v_Code = 'DP-2', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'Address')), sSecondHolderAddress),
              sThirdHolderFirstName = IF(v_Code = 'DP-3', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'FName')), sThirdHolderFirstName),
              sThirdHolderLastName = IF(v_Code = 'DP-3', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'LName')), sThirdHolderLastName),
              sThirdHolderPANNo = IF(v_Code = 'DP-3', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'PanNo')), sThirdHolderPANNo),
              sThirdHolderDOB = IF(v_Code = 'DP-3', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'DOB')), sThirdHolderDOB),
              sThirdHolderAddress = IF(v_Code = 'DP-3', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'Address')), sThirdHolderAddress),
              sGuardianFirstName = IF(v_Code = 'DP-G', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'FName')), sGuardianFirstName),
              sGuardianLastName = IF(v_Code = 'DP-G', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'LName')), sGuardianLastName),
              sGuardianPANNo = IF(v_Code = 'DP-G', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'PanNo')), sGuardianPANNo),
              sGuardianDOB = IF(v_Code = 'DP-G', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'DOB')), sGuardianDOB),
              sGuardianAddress = IF(v_Code = 'DP-G', fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'Address')), sGuardianAddress)
            WHERE nId = v_DPRowId;
            SET v_HolderIndex = v_HolderIndex + 1;
          END WHILE;
          SET v_SubIndex = v_SubIndex + 1;
        END WHILE;
      END IF;

      -- Mutual fund: payment modes, holding mode, exchange codes and the four applicants.
      IF ExtractValue(p_UserXML, CONCAT('count(', v_Base, '/ProductDetails/MutualFund)')) > 0 THEN
        SET v_Sub = CONCAT(v_Base, '/ProductDetails/MutualFund');
        UPDATE tbl_WAUser SET sPAYMEC = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, '/@PAYMEC')),
          sPAYMECCode = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, '/@PAYMECCode')),
          sCAMSPAYMEC = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, '/@CAMSPAYMEC')),
          sMFHoldingMode = fn_WAXmlText(p_UserXML, CONCAT(v_Sub, '/@HOLDINGMODE')),
          nMFExchangeAllowed = IFNULL(NULLIF(fn_WAXmlText(p_UserXML, CONCAT(v_Sub, '/@MFEXCHANGEALLOWED')), ''), 0)
        WHERE nWAUserId = v_UserId;
        REPLACE INTO tbl_WAUserMFExchangeDetails (nWAUserId, sBSEUCC, nBSETransactionMode, nBSEUCCMode, sNSEUCC, sNSEUCCSecondHolder, sNSEUCCThirdHolder)
        VALUES (v_UserId, fn_WAXmlText(p_UserXML, CONCAT(v_Sub, '/@BSEUCC')),
          IFNULL(NULLIF(fn_WAXmlText(p_UserXML, CONCAT(v_Sub, '/@BSETransactionMode')), ''), 0),
          IFNULL(NULLIF(fn_WAXmlText(p_UserXML, CONCAT(v_Sub, '/@BSEUCCMode')), ''), 0),
          fn_WAXmlText(p_UserXML, CONCAT(v_Sub, '/@NSEUCC')), fn_WAXmlText(p_UserXML, CONCAT(v_Sub, '/@NSEUCC2')),
          fn_WAXmlText(p_UserXML, CONCAT(v_Sub, '/@NSEUCC3')));
        SET v_SubCount = ExtractValue(p_UserXML, CONCAT('count(', v_Sub, '/MF)'));
        SET v_SubIndex = 1;
        WHILE v_SubIndex <= v_SubCount DO
          SET v_Holder = CONCAT(v_Sub, '/MF[', v_SubIndex, ']/');
          REPLACE INTO tbl_WAUserMFApplicants (nWAUserId, sApplicantCode, sFirstName, sLastName, sPANNo, sDOB, bForm60, sRelation, sAddress)
          VALUES (v_UserId, fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'Code')), fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'FName')),
            fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'LName')), fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'PanNo')),
            fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'DOB')), fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'Form60')) = '1',
            fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'Relation')), fn_WAXmlText(p_UserXML, CONCAT(v_Holder, 'Address')));
          SET v_SubIndex = v_SubIndex + 1;
        END WHILE;
      END IF;

      -- Password send mode.
      IF ExtractValue(p_UserXML, CONCAT('count(', v_Base, '/PtnDetails)')) > 0 THEN
        UPDATE tbl_WAUser SET nPwdSendMode = IFNULL(NULLIF(fn_WAXmlText(p_UserXML, CONCAT(v_Base, '/PtnDetails/PwdSendMode')), ''), nPwdSendMode)
        WHERE nWAUserId = v_UserId;
      END IF;

      -- Second-level authentication.
      IF ExtractValue(p_UserXML, CONCAT('count(', v_Base, '/AuthDetails)')) > 0 THEN
        SET v_Sub = CONCAT(v_Base, '/AuthDetails/');
        REPLACE INTO tbl_WAUserSecondLevelAuth (nWAUserId, sTokenId, nVendorId, nAuthStatus, nLoginAttempts, nTokenState, nLoginLevelStatus, nTransLevelStatus, sEnteredBy)
        VALUES (v_UserId, fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'TokenId')),
          IFNULL(NULLIF(fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'VendorId')), ''), 0),
          IFNULL(NULLIF(fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'AuthStatus')), ''), 0),
          IFNULL(NULLIF(fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'LoginAttempts')), ''), 0),
          IFNULL(NULLIF(fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'TokenState')), ''), 0),
          IFNULL(NULLIF(fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'LoginLevelStatus')), ''), 0),
          IFNULL(NULLIF(fn_WAXmlText(p_UserXML, CONCAT(v_Sub, 'TransLevelStatus')), ''), 0), p_EnteredBy);
      END IF;

      INSERT IGNORE INTO tmp_WASavedUsers (nWAUserId) VALUES (v_UserId);
      -- For the cache, the ODIN password kept in TDS form in the user's order-manager database.
      SET v_OMDBName = NULL;
      SELECT sDBName INTO v_OMDBName FROM tbl_WAUserODINDBDetails WHERE nWAUserId = v_UserId;
      IF v_OMDBName IS NOT NULL AND IFNULL(p_RedisFlag, '') = 'ON' THEN
        PREPARE stmt_ODINPassword FROM CONCAT('UPDATE tmp_WASavedUsers SET sODINPassword = (SELECT sODINPassword FROM `', v_OMDBName,
          '`.tbl_ODINUserPassword WHERE sUserId = ? AND bPasswordInTDS = 1) WHERE nWAUserId = ?');
        EXECUTE stmt_ODINPassword USING v_ClientId, v_UserId;
        DEALLOCATE PREPARE stmt_ODINPassword;
      END IF;
    END IF;
    SET v_Index = v_Index + 1;
  END WHILE;

  SELECT COUNT(*) INTO v_ErrorRecords FROM tmp_WASaveUserErrors;
  SELECT v_ErrorRecords AS ErrorRecords;
  SELECT sClientId, sGroupId, ErrorMessage FROM tmp_WASaveUserErrors;
  -- The saved users as the cache service keeps them (read by Redis.CommonMethod.FillUserData).
  SELECT u.nWAUserId, u.sLoginUserId, u.sLoginGroupId, CONCAT_WS(' ', u.sFirstName, u.sLastName) AS sUserName, u.sODINGroupId,
    u.nProductAllowed, u.nCategoryId, CAST(u.bLoginThruODIN AS INT) AS bLoginThruODIN, CAST(u.bODINUser AS INT) AS bODINUser,
    u.sMobileNo, u.sEmail, u.sPANNo AS sPAN, u.sDOB, a.sTokenId, a.nVendorId, a.nAuthStatus, a.nLoginAttempts, a.nTokenState,
    a.nLoginLevelStatus AS bLoginLevelStatus, a.nTransLevelStatus AS bTransLevelStatus, a.nRegenCipherCount, u.sPTN,
    t.sTemplateId, s.sODINPassword
  FROM tmp_WASavedUsers s JOIN tbl_WAUser u ON u.nWAUserId = s.nWAUserId
  LEFT JOIN tbl_WAUserSecondLevelAuth a ON a.nWAUserId = u.nWAUserId
  LEFT JOIN tbl_WAUserTemplateMapping t ON t.nWAUserId = u.nWAUserId
  WHERE IFNULL(p_RedisFlag, '') = 'ON';
END$$
DELIMITER ;
