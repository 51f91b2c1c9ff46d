-- Web admin database: master data (AdminMaster.CreateMasterCache), forgot-password and
-- fund-transfer settings, the offline fund-transfer check and the IPO syndicate-member master.

CREATE TABLE tbl_WAStatusMaster (
  nStatusId INT PRIMARY KEY,
  sStatusDesc VARCHAR(50) NOT NULL
);

CREATE TABLE tbl_WARoleMaster (
  nRoleId INT PRIMARY KEY,
  sRoleName VARCHAR(50) NOT NULL
);

CREATE TABLE tbl_WABankMaster (
  sBankId VARCHAR(20) PRIMARY KEY,
  sBankName VARCHAR(100) NOT NULL
);

CREATE TABLE tbl_WABankAccountTypeMaster (
  nAccountTypeId INT PRIMARY KEY,
  sAccountTypeDesc VARCHAR(50) NOT NULL
);

CREATE TABLE tbl_WAClientTypeMaster (
  sClientTypeCode VARCHAR(10) PRIMARY KEY,
  sClientTypeDesc VARCHAR(50) NOT NULL
);

CREATE TABLE tbl_WADPMaster (
  sDPId VARCHAR(20) PRIMARY KEY,
  sDPName VARCHAR(100) NOT NULL
);

CREATE TABLE tbl_WACityMaster (
  sCityCode VARCHAR(10) PRIMARY KEY,
  sCityDesc VARCHAR(50) NOT NULL,
  sStateMappingCode VARCHAR(10) NOT NULL
);

-- Forgot-password settings: the parameters an admin may choose from, and the one saved choice.
CREATE TABLE tbl_WAForgotPwdParamsMaster (
  nParameterId INT PRIMARY KEY,
  sParameterName VARCHAR(50) NOT NULL
);

CREATE TABLE tbl_WAForgotPwdParams (
  nId INT PRIMARY KEY,
  nParameter1 INT, sDisplayName1 VARCHAR(50),
  nParameter2 INT, sDisplayName2 VARCHAR(50),
  nParameter3 INT, sDisplayName3 VARCHAR(50),
  sSecretQuStatus VARCHAR(5), sDisplayNameSec VARCHAR(50),
  sCaptchaStatus VARCHAR(5), sAllowedChar VARCHAR(100),
  sEnteredBy VARCHAR(20), dtModifiedOn DATETIME(6)
);

-- Fund-transfer settings, the same way.
CREATE TABLE tbl_WAFundTransParamsMaster (
  nParameterId INT PRIMARY KEY,
  sParameterName VARCHAR(50) NOT NULL
);

CREATE TABLE tbl_WAFundTransParams (
  nId INT PRIMARY KEY,
  nParameter1 INT, sDisplayName1 VARCHAR(50),
  nParameter2 INT, sDisplayName2 VARCHAR(50),
  sDisclaimer VARCHAR(1000),
  sEnteredBy VARCHAR(20), dtModifiedOn DATETIME(6)
);

-- IPO syndicate members, one code each.
CREATE TABLE tbl_WAMemberMaster (
  sMemberCode VARCHAR(20) PRIMARY KEY,
  sGroupId VARCHAR(20),
  sMemberName VARCHAR(100),
  sSyndicateCode VARCHAR(20),
  sEmailID VARCHAR(100),
  sAddress1 VARCHAR(200), sAddress2 VARCHAR(200), sAddress3 VARCHAR(200),
  sPhone1 VARCHAR(20), sPhone2 VARCHAR(20), sFaxNo VARCHAR(20)
);

DELIMITER $$
CREATE PROCEDURE stp_WAGetAdminMasters(IN p_CacheItemId INT)
BEGIN
  IF p_CacheItemId = 0 THEN
    SELECT nStatusId, sStatusDesc FROM tbl_WAStatusMaster ORDER BY nStatusId;
  ELSEIF p_CacheItemId = 2 THEN
    SELECT nRoleId, sRoleName FROM tbl_WARoleMaster ORDER BY nRoleId;
  ELSEIF p_CacheItemId = 5 THEN
    SELECT sBankId, sBankName FROM tbl_WABankMaster ORDER BY sBankName;
  ELSEIF p_CacheItemId = 10 THEN
    SELECT nAccountTypeId, sAccountTypeDesc FROM tbl_WABankAccountTypeMaster ORDER BY nAccountTypeId;
  ELSEIF p_CacheItemId = 11 THEN
    SELECT sClientTypeCode, sClientTypeDesc FROM tbl_WAClientTypeMaster ORDER BY sClientTypeCode;
  ELSEIF p_CacheItemId = 15 THEN
    SELECT sDPId, sDPName FROM tbl_WADPMaster ORDER BY sDPId;
  ELSEIF p_CacheItemId = 16 THEN
    SELECT sCityCode, sCityDesc, sStateMappingCode FROM tbl_WACityMaster ORDER BY sCityDesc;
  ELSE
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Unknown master id';
  END IF;
END$$

CREATE PROCEDURE stp_WAGetForgotPwdParamsMaster()
BEGIN
  SELECT nParameterId, sParameterName FROM tbl_WAForgotPwdParamsMaster ORDER BY nParameterId;
END$$

CREATE PROCEDURE stp_WAGetForgotPwdParams()
BEGIN
  SELECT nParameter1, sDisplayName1, nParameter2, sDisplayName2, nParameter3, sDisplayName3,
    sSecretQuStatus, sDisplayNameSec, sCaptchaStatus, sAllowedChar, sEnteredBy, dtModifiedOn
  FROM tbl_WAForgotPwdParams WHERE nId = 1;
END$$

CREATE PROCEDURE stp_WAUpdateForgotPwdParams(IN p_Parameter1 INT, IN p_DisplayName1 VARCHAR(50),
  IN p_Parameter2 INT, IN p_DisplayName2 VARCHAR(50), IN p_Parameter3 INT, IN p_DisplayName3 VARCHAR(50),
  IN p_SecretQuStatus VARCHAR(5), IN p_DisplayNameSec VARCHAR(50), IN p_CaptchaStatus VARCHAR(5),
  IN p_AllowedChar VARCHAR(100), IN p_EnteredBy VARCHAR(20))
BEGIN
  UPDATE tbl_WAForgotPwdParams SET nParameter1 = p_Parameter1, sDisplayName1 = p_DisplayName1,
    nParameter2 = p_Parameter2, sDisplayName2 = p_DisplayName2, nParameter3 = p_Parameter3,
    sDisplayName3 = p_DisplayName3, sSecretQuStatus = p_SecretQuStatus, sDisplayNameSec = p_DisplayNameSec,
    sCaptchaStatus = p_CaptchaStatus, sAllowedChar = p_AllowedChar, sEnteredBy = p_EnteredBy,
    dtModifiedOn = NOW(6)
  WHERE nId = 1;
END$$

CREATE PROCEDURE stp_WAGetFundTransParamsMaster()
BEGIN
  SELECT nParameterId, sParameterName FROM tbl_WAFundTransParamsMaster ORDER BY nParameterId;
END$$

CREATE PROCEDURE stp_WAGetFundTransParams()
BEGIN
  SELECT nParameter1, sDisplayName1, nParameter2, sDisplayName2, sDisclaimer, sEnteredBy, dtModifiedOn
  FROM tbl_WAFundTransParams WHERE nId = 1;
END$$

CREATE PROCEDURE stp_WAUpdateFundTransParams(IN p_Parameter1 INT, IN p_DisplayName1 VARCHAR(50),
  IN p_Parameter2 INT, IN p_DisplayName2 VARCHAR(50), IN p_Disclaimer VARCHAR(1000), IN p_EnteredBy VARCHAR(20))
BEGIN
  UPDATE tbl_WAFundTransParams SET nParameter1 = p_Parameter1, sDisplayName1 = p_DisplayName1,
    nParameter2 = p_Parameter2, sDisplayName2 = p_DisplayName2, sDisclaimer = p_Disclaimer,
    sEnteredBy = p_EnteredBy, dtModifiedOn = NOW(6)
  WHERE nId = 1;
END$$

-- Email and mobile arrive as GenericMethods.Compress(text), the form tbl_WAUser stores them in:
-- the same text gives the same bytes, so they are compared as they are. 1 = the details match.
CREATE PROCEDURE stp_WAValidateDataForOfflineFundTrans(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20),
  IN p_Email VARBINARY(300), IN p_MobileNo VARBINARY(200), IN p_PAN VARCHAR(10))
BEGIN
  DECLARE v_Result INT DEFAULT 0;
  IF EXISTS (SELECT 1 FROM tbl_WAUser WHERE sLoginUserId = p_UserId AND sLoginGroupId = p_GroupId
      AND sEmail = p_Email AND sMobileNo = p_MobileNo AND sPANNo = p_PAN) THEN
    SET v_Result = 1;
  END IF;
  SELECT v_Result AS nResult;
END$$

-- Mode A adds (0; -1 when the code exists), mode E edits (0; 1 when no such code).
CREATE PROCEDURE stp_WAInsertUpdateMemberDetails(IN p_GroupId VARCHAR(20), IN p_MemberCode VARCHAR(20),
  IN p_MemberName VARCHAR(100), IN p_SyndicateCode VARCHAR(20), IN p_EmailID VARCHAR(100),
  IN p_Address1 VARCHAR(200), IN p_Address2 VARCHAR(200), IN p_Address3 VARCHAR(200),
  IN p_Phone1 VARCHAR(20), IN p_Phone2 VARCHAR(20), IN p_FaxNo VARCHAR(20), IN p_Mode CHAR(1))
BEGIN
  DECLARE v_Result INT DEFAULT 0;
  IF p_Mode = 'A' THEN
    IF EXISTS (SELECT 1 FROM tbl_WAMemberMaster WHERE sMemberCode = p_MemberCode) THEN
      SET v_Result = -1;
    ELSE
      INSERT INTO tbl_WAMemberMaster (sMemberCode, sGroupId, sMemberName, sSyndicateCode, sEmailID,
        sAddress1, sAddress2, sAddress3, sPhone1, sPhone2, sFaxNo)
      VALUES (p_MemberCode, p_GroupId, p_MemberName, p_SyndicateCode, p_EmailID,
        p_Address1, p_Address2, p_Address3, p_Phone1, p_Phone2, p_FaxNo);
    END IF;
  ELSEIF p_Mode = 'E' THEN
    IF EXISTS (SELECT 1 FROM tbl_WAMemberMaster WHERE sMemberCode = p_MemberCode) THEN
      UPDATE tbl_WAMemberMaster SET sGroupId = p_GroupId, sMemberName = p_MemberName,
        sSyndicateCode = p_SyndicateCode, sEmailID = p_EmailID, sAddress1 = p_Address1,
        sAddress2 = p_Address2, sAddress3 = p_Address3, sPhone1 = p_Phone1, sPhone2 = p_Phone2,
        sFaxNo = p_FaxNo
      WHERE sMemberCode = p_MemberCode;
    ELSE
      SET v_Result = 1;
    END IF;
  END IF;
  SELECT v_Result AS nResult;
END$$

CREATE PROCEDURE stp_WAGetMemberMaster(IN p_GroupId VARCHAR(20))
BEGIN
  SELECT sMemberCode, sGroupId, sMemberName, sSyndicateCode, sEmailID, sAddress1, sAddress2, sAddress3,
    sPhone1, sPhone2, sFaxNo
  FROM tbl_WAMemberMaster WHERE sGroupId = p_GroupId ORDER BY sMemberCode;
END$$
DELIMITER ;

INSERT INTO tbl_WAStatusMaster VALUES (0, 'Pending'), (1, 'Active'), (2, 'Inactive'), (3, 'Deleted');
INSERT INTO tbl_WARoleMaster VALUES (1, 'Super Admin'), (2, 'Admin'), (4, 'Branch Admin'), (32, 'Client');
INSERT INTO tbl_WABankMaster VALUES ('HDFC', 'HDFC Bank'), ('ICICI', 'ICICI Bank'), ('SBI', 'State Bank of India');
INSERT INTO tbl_WABankAccountTypeMaster VALUES (1, 'Savings'), (2, 'Current'), (3, 'NRE'), (4, 'NRO');
INSERT INTO tbl_WAClientTypeMaster VALUES ('I', 'Individual'), ('J', 'Joint'), ('C', 'Corporate');
INSERT INTO tbl_WADPMaster VALUES ('IN300001', 'NSDL Participant One'), ('12000100', 'CDSL Participant One');
INSERT INTO tbl_WACityMaster VALUES ('MUM', 'Mumbai', 'MH'), ('PUN', 'Pune', 'MH'), ('DEL', 'Delhi', 'DL'), ('OTH', 'Other', 'OT');
INSERT INTO tbl_WAForgotPwdParamsMaster VALUES (1, 'Date of Birth'), (2, 'PAN'), (3, 'Mobile No'), (4, 'Email Id');
INSERT INTO tbl_WAForgotPwdParams VALUES (1, 1, 'Date of Birth', 2, 'PAN', 0, '', 'OFF', '', 'ON', '@#$', 'ADMIN', NOW(6));
INSERT INTO tbl_WAFundTransParamsMaster VALUES (1, 'Email Id'), (2, 'Mobile No'), (3, 'PAN');
INSERT INTO tbl_WAFundTransParams VALUES (1, 1, 'Email Id', 2, 'Mobile No', 'Transfers are processed on working days.', 'ADMIN', NOW(6));
