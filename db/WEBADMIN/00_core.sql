-- Web admin database: the tables every job shares, and the procedures of the shared libraries
-- (UserInfo, SSOUser, message templates, country of a registration).
-- Passwords are kept in the form GenericMethods.EncryptPassword gives (AES, ENCRYPTION_KEY
-- "test-key" of the test and example settings); the seed passwords are Admin@123 and
-- Branch@123.

CREATE TABLE tbl_WAUser (
  nWAUserId INT AUTO_INCREMENT PRIMARY KEY,
  sLoginUserId VARCHAR(20) NOT NULL,
  sLoginGroupId VARCHAR(20) NOT NULL,
  sPassword VARCHAR(200),
  sPTN VARCHAR(200),
  nCategoryId INT NOT NULL DEFAULT 32,
  nStatus INT NOT NULL DEFAULT 1,
  cMode CHAR(1) DEFAULT 'A',
  bODINUser BIT NOT NULL DEFAULT 0,
  bLoginThruODIN BIT NOT NULL DEFAULT 0,
  sODINGroupId VARCHAR(20),
  nProductAllowed INT NOT NULL DEFAULT 0,
  sRoleName VARCHAR(50),
  sBranchId VARCHAR(20),
  sBrokerCode VARCHAR(20),
  sSubBrokerCodeMF VARCHAR(15),
  sFirstName VARCHAR(50),
  sLastName VARCHAR(50),
  sDOB VARCHAR(20),
  sGender VARCHAR(2),
  sFatherHusbandName VARCHAR(50),
  sPANNo VARCHAR(10),
  sAddress1 VARCHAR(200),
  sAddress2 VARCHAR(200),
  sAddress3 VARCHAR(200),
  sCity VARCHAR(40),
  sState VARCHAR(40),
  sCountry VARCHAR(40),
  sPincode VARCHAR(10),
  sPhone VARBINARY(200),
  sMobileNo VARBINARY(200),
  sEmail VARBINARY(300),
  sFax VARCHAR(20),
  sOccupation VARCHAR(10),
  sTaxStatus VARCHAR(10),
  nKYCCompleted INT DEFAULT 0,
  nForm60Submitted INT DEFAULT 0,
  nCommunicationMode INT DEFAULT 1,
  sClientTypeCode VARCHAR(10),
  nPwdSendMode INT DEFAULT 0,
  nMFExchangeAllowed INT DEFAULT 0,
  nAllowedACLCategory INT,
  sACL TEXT,
  nLoginAttempts INT NOT NULL DEFAULT 0,
  dtLastLogin DATETIME,
  dtPasswordChanged DATETIME DEFAULT CURRENT_TIMESTAMP,
  sEnteredBy VARCHAR(20),
  dtEnteredOn DATETIME DEFAULT CURRENT_TIMESTAMP,
  UNIQUE KEY uq_WAUser (sLoginUserId, sLoginGroupId)
);

-- Depository accounts of a client.
CREATE TABLE tbl_WAUserDPDetails (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  nWAUserId INT NOT NULL,
  sDPId VARCHAR(20),
  sClientBeneficiaryId VARCHAR(20),
  sHoldingType VARCHAR(10),
  bDefaultDP BIT DEFAULT 0,
  sRemark VARCHAR(200),
  sFirstHolderFirstName VARCHAR(50), sFirstHolderLastName VARCHAR(50), sFirstHolderDOB VARCHAR(20), sFirstHolderPANNo VARCHAR(10), sFirstHolderAddress VARCHAR(300),
  sSecondHolderFirstName VARCHAR(50), sSecondHolderLastName VARCHAR(50), sSecondHolderDOB VARCHAR(20), sSecondHolderPANNo VARCHAR(10), sSecondHolderAddress VARCHAR(300),
  sThirdHolderFirstName VARCHAR(50), sThirdHolderLastName VARCHAR(50), sThirdHolderDOB VARCHAR(20), sThirdHolderPANNo VARCHAR(10), sThirdHolderAddress VARCHAR(300),
  sGuardianFirstName VARCHAR(50), sGuardianLastName VARCHAR(50), sGuardianDOB VARCHAR(20), sGuardianPANNo VARCHAR(10), sGuardianAddress VARCHAR(300)
);

-- Bank accounts of a client.
CREATE TABLE tbl_WAUserBankDetails (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  nWAUserId INT NOT NULL,
  sBankId VARCHAR(20),
  sBankName VARCHAR(100),
  sBankBranchName VARCHAR(100),
  sBankBranchCity VARCHAR(50),
  sAccountNo VARCHAR(40),
  sIFSC VARCHAR(20),
  sCustomerId VARCHAR(40),
  nAccountTypeId INT,
  bDefault BIT DEFAULT 0,
  bWithdrawAllowed BIT DEFAULT 1,
  sProductType VARCHAR(20),
  sProductTypeDesc VARCHAR(100)
);

-- Where an ODIN user's order-manager database is (read by UserInfo).
CREATE TABLE tbl_WAUserODINDBDetails (
  nWAUserId INT PRIMARY KEY,
  sDBIP VARCHAR(100),
  sDBName VARCHAR(50),
  sDBLoginId VARCHAR(50),
  sDBPassword VARCHAR(200),
  sOCProfileDBName VARCHAR(50)
);

-- Users registered with the SSO gateway (read by SSOUser).
CREATE TABLE tbl_WASSOUser (
  nWAUserId INT PRIMARY KEY,
  bSSOEnabled BIT NOT NULL DEFAULT 0,
  sAPPId VARCHAR(50),
  sInstanceId VARCHAR(50),
  sSSOTokenId VARCHAR(100)
);

-- Mail and SMS templates.
CREATE TABLE tbl_WATemplateMaster (
  sTemplateCode VARCHAR(20) PRIMARY KEY,
  sSubject VARCHAR(200),
  sText TEXT
);

-- Country given at registration.
CREATE TABLE tbl_WANewUserCountry (
  sRegistrationId VARCHAR(50) PRIMARY KEY,
  sCountry VARCHAR(50)
);

DELIMITER $$
CREATE PROCEDURE stp_WAGetUserODINDBDetails(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20))
BEGIN
  SELECT d.sDBIP, d.sDBName, d.sDBLoginId, d.sDBPassword, d.sOCProfileDBName
  FROM tbl_WAUserODINDBDetails d JOIN tbl_WAUser u ON u.nWAUserId = d.nWAUserId
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId;
END$$

CREATE PROCEDURE stp_WAGetSSOUserDetails(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20))
BEGIN
  SELECT s.bSSOEnabled, s.sAPPId, s.sInstanceId, s.sSSOTokenId
  FROM tbl_WASSOUser s JOIN tbl_WAUser u ON u.nWAUserId = s.nWAUserId
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId;
END$$

CREATE PROCEDURE stp_WAGetTemplateMasterDetails(IN p_TemplateCode VARCHAR(20))
BEGIN
  SELECT sTemplateCode, sSubject, sText FROM tbl_WATemplateMaster WHERE sTemplateCode = p_TemplateCode;
END$$

CREATE PROCEDURE stp_WASaveCountryForUser(IN p_RegistrationId VARCHAR(50), IN p_Country VARCHAR(50), IN p_Mode CHAR(1))
BEGIN
  -- Mode 'A' saves the country; every mode returns the saved country, and mode 'D' then removes it.
  IF p_Mode = 'A' THEN
    REPLACE INTO tbl_WANewUserCountry (sRegistrationId, sCountry) VALUES (p_RegistrationId, p_Country);
  END IF;
  SELECT sCountry FROM tbl_WANewUserCountry WHERE sRegistrationId = p_RegistrationId;
  IF p_Mode = 'D' THEN
    DELETE FROM tbl_WANewUserCountry WHERE sRegistrationId = p_RegistrationId;
  END IF;
END$$
DELIMITER ;

-- Seed: the head-office super admin (category 1) and the branch admin of BR01 (category 4).
INSERT INTO tbl_WAUser (sLoginUserId, sLoginGroupId, sPassword, nCategoryId, nProductAllowed, sFirstName, sLastName, sBranchId, sACL) VALUES
  ('ADMIN', 'HO', 'MA9OpEUPM4S1kSgEh7xJaw==', 1, 0, 'Super', 'Admin', NULL, NULL),
  ('BRADMIN', 'BR01', 'NROgs10fcirNNsmMzypCgg==', 4, 0, 'Branch', 'Admin', 'BR01', NULL);
