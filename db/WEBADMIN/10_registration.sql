-- New-user registration, activation GUID, OTP, secret questions, password settings and forgot
-- password. A registration is a tbl_WAUser row with sNewUserRegsId set (column from
-- 05_client.sql) and nStatus 2 (pending) until it is activated (GUID link) or accepted (1) or
-- rejected by an admin. Mobile and e-mail are GenericMethods.Compress(text) bytes, compared as
-- bytes. Dates from the pages are dd/MM/yyyy.

-- The admin's decision on a registration.
ALTER TABLE tbl_WAUser
  ADD COLUMN sRegsReason VARCHAR(200),
  ADD COLUMN sRegsActionBy VARCHAR(20),
  ADD COLUMN dtRegsActionOn DATETIME NULL;

-- Activation GUID of a registration (nStatus 0 pending, 1 activated).
CREATE TABLE tbl_WAVTSUserGUID (
  sUserId VARCHAR(50) PRIMARY KEY,
  sEmail VARBINARY(300),
  sActivationGUID VARCHAR(50) NOT NULL,
  nStatus INT NOT NULL DEFAULT 0,
  dtEnteredOn DATETIME DEFAULT CURRENT_TIMESTAMP,
  dtActivatedOn DATETIME NULL
);

-- OTPs sent by SMS, one per phone number.
CREATE TABLE tbl_WAVTSOTP (
  sPhoneNumber VARCHAR(20) PRIMARY KEY,
  sOTP VARCHAR(20) NOT NULL,
  dtEnteredOn DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE tbl_WASecretQuestionMaster (
  nQuestionCode INT PRIMARY KEY,
  sQuestion VARCHAR(200) NOT NULL
);

-- A user's secret question and encrypted answer.
CREATE TABLE tbl_WAUserPasswordSettings (
  nWAUserId INT PRIMARY KEY,
  nQuestionCode INT NOT NULL,
  sAnswer VARCHAR(200) NOT NULL,
  dtModifiedOn DATETIME DEFAULT CURRENT_TIMESTAMP
);

-- Forgot-password requests that passed the checks (a DB-side mailer sends the new password).
CREATE TABLE tbl_WAForgotPwdRequest (
  nRequestId INT AUTO_INCREMENT PRIMARY KEY,
  nWAUserId INT NOT NULL,
  nOptionFlag INT NOT NULL DEFAULT 0,
  sClientIp VARCHAR(50),
  sClientMAC VARCHAR(50),
  nSSOFlag INT NOT NULL DEFAULT 1,
  dtRequestedOn DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE tbl_WACountryMaster (
  sCountryCode VARCHAR(10) PRIMARY KEY,
  sCountryName VARCHAR(50) NOT NULL
);

INSERT INTO tbl_WASecretQuestionMaster (nQuestionCode, sQuestion) VALUES
  (1, 'What is your mother''s maiden name?'),
  (2, 'What was the name of your first school?'),
  (3, 'In which city were you born?');

INSERT INTO tbl_WACountryMaster (sCountryCode, sCountryName) VALUES ('IN', 'India'), ('US', 'United States'), ('GB', 'United Kingdom');

-- Templates: activation link (NUR) and welcome mail without activation (NURNOACT).
INSERT INTO tbl_WATemplateMaster (sTemplateCode, sSubject, sText) VALUES
  ('NUR', 'Activate your account', 'Welcome. Activate your account here: %%=LINK=%%'),
  ('NURNOACT', 'Welcome', 'Welcome. Your user id is %%=UID=%% and your password is %%=PASS=%%');

DELIMITER $$
-- Registrations entered between two dates with a status.
CREATE PROCEDURE stp_WAGetNewUserRegistrations(IN p_FromDate VARCHAR(20), IN p_ToDate VARCHAR(20), IN p_Status INT)
BEGIN
  SELECT nWAUserId, sNewUserRegsId, sLoginUserId, sLoginGroupId, sFirstName, sLastName, sMobileNo, sEmail,
    sCity, sState, sCountry, nStatus, dtEnteredOn, sRegsReason, sRegsActionBy, dtRegsActionOn
  FROM tbl_WAUser
  WHERE sNewUserRegsId IS NOT NULL AND nStatus = p_Status
    AND DATE(dtEnteredOn) BETWEEN STR_TO_DATE(p_FromDate, '%d/%m/%Y') AND STR_TO_DATE(p_ToDate, '%d/%m/%Y')
  ORDER BY dtEnteredOn;
END$$

-- The same registrations with their activation GUID state.
CREATE PROCEDURE stp_WAGetUserRegistrationDetails(IN p_FromDate VARCHAR(20), IN p_ToDate VARCHAR(20), IN p_Status INT)
BEGIN
  SELECT u.nWAUserId, u.sNewUserRegsId, u.sLoginUserId, u.sLoginGroupId, u.sFirstName, u.sLastName, u.sMobileNo, u.sEmail,
    u.sCity, u.sState, u.sCountry, u.sPincode, u.nStatus, u.dtEnteredOn, u.sRegsReason,
    g.sActivationGUID, g.nStatus AS nGUIDStatus, g.dtActivatedOn
  FROM tbl_WAUser u LEFT JOIN tbl_WAVTSUserGUID g ON g.sUserId = u.sLoginUserId
  WHERE u.sNewUserRegsId IS NOT NULL AND u.nStatus = p_Status
    AND DATE(u.dtEnteredOn) BETWEEN STR_TO_DATE(p_FromDate, '%d/%m/%Y') AND STR_TO_DATE(p_ToDate, '%d/%m/%Y')
  ORDER BY u.dtEnteredOn;
END$$

-- Accept (status 1) or reject a pending registration; the caller checks the updated row count.
CREATE PROCEDURE stp_WAAcceptRejectNewUserRegistration(IN p_ClientId VARCHAR(20), IN p_Status INT, IN p_Reason VARCHAR(200), IN p_EnteredBy VARCHAR(20))
BEGIN
  UPDATE tbl_WAUser SET nStatus = p_Status, sRegsReason = p_Reason, sRegsActionBy = p_EnteredBy, dtRegsActionOn = NOW()
  WHERE sLoginUserId = p_ClientId AND sNewUserRegsId IS NOT NULL AND nStatus = 2;
END$$

-- 1 when no user has this login id, else 0.
CREATE PROCEDURE stp_WACheckUserIdAvailability(IN p_UserId VARCHAR(20))
BEGIN
  DECLARE v INT DEFAULT 1;
  IF EXISTS (SELECT 1 FROM tbl_WAUser WHERE sLoginUserId = p_UserId) THEN SET v = 0; END IF;
  SELECT v AS nResult;
END$$

-- 1 when no registration has this id, else 0.
CREATE PROCEDURE stp_WACheckNewUserRegsIdAvailability(IN p_RegsId VARCHAR(50))
BEGIN
  DECLARE v INT DEFAULT 1;
  IF EXISTS (SELECT 1 FROM tbl_WAUser WHERE sNewUserRegsId = p_RegsId) THEN SET v = 0; END IF;
  SELECT v AS nResult;
END$$

-- 1 when no user has this (compressed) mobile number, else 0.
CREATE PROCEDURE stp_WACheckNewUserMobileNoAvailability(IN p_MobileNo VARBINARY(200))
BEGIN
  DECLARE v INT DEFAULT 1;
  IF EXISTS (SELECT 1 FROM tbl_WAUser WHERE sMobileNo = p_MobileNo) THEN SET v = 0; END IF;
  SELECT v AS nResult;
END$$

-- The activation GUID of a registration: mode 1 adds it (-1 when the user already has one),
-- mode 2 replaces it (0 when the user has none); 1 when done.
CREATE PROCEDURE stp_WAVTSGUIDInsertUpdate(IN p_UserId VARCHAR(50), IN p_Email VARBINARY(300), IN p_GUID VARCHAR(50), IN p_Mode INT)
BEGIN
  DECLARE v INT DEFAULT 0;
  IF p_Mode = 1 THEN
    IF EXISTS (SELECT 1 FROM tbl_WAVTSUserGUID WHERE sUserId = p_UserId) THEN
      SET v = -1;
    ELSE
      INSERT INTO tbl_WAVTSUserGUID (sUserId, sEmail, sActivationGUID) VALUES (p_UserId, p_Email, p_GUID);
      SET v = 1;
    END IF;
  ELSEIF p_Mode = 2 THEN
    UPDATE tbl_WAVTSUserGUID SET sEmail = p_Email, sActivationGUID = p_GUID, nStatus = 0, dtActivatedOn = NULL WHERE sUserId = p_UserId;
    IF ROW_COUNT() > 0 THEN SET v = 1; END IF;
  END IF;
  SELECT v AS nResult;
END$$

-- The GUID of a user id and e-mail ('' when none).
CREATE PROCEDURE stp_WAVTSGetGUID(IN p_UserId VARCHAR(50), IN p_Email VARBINARY(300))
BEGIN
  SELECT IFNULL((SELECT sActivationGUID FROM tbl_WAVTSUserGUID WHERE sUserId = p_UserId AND sEmail = p_Email), '') AS sActivationGUID;
END$$

-- -1 unknown GUID, -2 already activated, 1 pending.
CREATE PROCEDURE stp_WAGetActivationGuidStatus(IN p_GUID VARCHAR(50))
BEGIN
  DECLARE v INT DEFAULT -1;
  SET v = IFNULL((SELECT IF(nStatus = 0, 1, -2) FROM tbl_WAVTSUserGUID WHERE sActivationGUID = p_GUID), -1);
  SELECT v AS nResult;
END$$

-- Activates the pending registration of a GUID: the GUID row and the user row are updated, so
-- the affected-row count is 2 on success.
CREATE PROCEDURE stp_WAActivateUserRegistration(IN p_GUID VARCHAR(50))
BEGIN
  UPDATE tbl_WAVTSUserGUID g JOIN tbl_WAUser u ON u.sLoginUserId = g.sUserId
  SET g.nStatus = 1, g.dtActivatedOn = NOW(), u.nStatus = 1
  WHERE g.sActivationGUID = p_GUID AND g.nStatus = 0 AND u.nStatus = 2;
END$$

-- The registration behind a GUID; flag 1: only while the GUID is pending.
CREATE PROCEDURE stp_WAVTSGetGUIDUserDetails(IN p_GUID VARCHAR(50), IN p_Flag INT)
BEGIN
  SELECT u.nWAUserId, u.sLoginUserId, u.sLoginGroupId, u.sNewUserRegsId, u.sFirstName, u.sLastName, u.sMobileNo, u.sEmail,
    u.nStatus, g.sActivationGUID, g.nStatus AS nGUIDStatus
  FROM tbl_WAVTSUserGUID g JOIN tbl_WAUser u ON u.sLoginUserId = g.sUserId
  WHERE g.sActivationGUID = p_GUID AND (p_Flag <> 1 OR g.nStatus = 0);
END$$

-- p_RequestType 1 saves the OTP of a phone, 2 checks it, 3 deletes it: 1 when done, -1 when not.
CREATE PROCEDURE stp_WASaveCheckAndDeleteVTSOTP(IN p_PhoneNumber VARCHAR(20), IN p_OTP VARCHAR(20), IN p_RequestType INT)
BEGIN
  DECLARE v INT DEFAULT -1;
  IF p_RequestType = 1 THEN
    REPLACE INTO tbl_WAVTSOTP (sPhoneNumber, sOTP) VALUES (p_PhoneNumber, p_OTP);
    SET v = 1;
  ELSEIF p_RequestType = 2 THEN
    IF EXISTS (SELECT 1 FROM tbl_WAVTSOTP WHERE sPhoneNumber = p_PhoneNumber AND sOTP = p_OTP) THEN SET v = 1; END IF;
  ELSEIF p_RequestType = 3 THEN
    DELETE FROM tbl_WAVTSOTP WHERE sPhoneNumber = p_PhoneNumber;
    IF ROW_COUNT() > 0 THEN SET v = 1; END IF;
  END IF;
  SELECT v AS nResult;
END$$

-- Users with a (compressed) mobile number.
CREATE PROCEDURE stp_WAGetUserIDForVTS(IN p_MobileNo VARBINARY(200))
BEGIN
  SELECT sLoginUserId, sLoginGroupId, sNewUserRegsId, nStatus FROM tbl_WAUser WHERE sMobileNo = p_MobileNo;
END$$

CREATE PROCEDURE stp_WAGetCountryFromCode(IN p_CountryCode VARCHAR(10))
BEGIN
  SELECT sCountryName FROM tbl_WACountryMaster WHERE sCountryCode = p_CountryCode;
END$$

-- Marks a registration as an ODIN user on the VTS manager.
CREATE PROCEDURE stp_WASaveUserODINDetailsForVTS(IN p_RegsId VARCHAR(50), IN p_GroupId VARCHAR(20), IN p_ManagerIP VARCHAR(50), IN p_Source VARCHAR(20))
BEGIN
  DECLARE v INT DEFAULT 0;
  UPDATE tbl_WAUser SET bODINUser = 1, bLoginThruODIN = 1, sODINGroupId = p_GroupId, sManagerIP = p_ManagerIP, sEnteredBy = IFNULL(sEnteredBy, p_Source)
  WHERE sNewUserRegsId = p_RegsId AND sLoginGroupId = p_GroupId;
  SET v = ROW_COUNT();
  SELECT v AS nResult;
END$$

CREATE PROCEDURE stp_WAGetSecretQuestions()
BEGIN
  SELECT nQuestionCode, sQuestion FROM tbl_WASecretQuestionMaster ORDER BY nQuestionCode;
END$$

-- Saves a user's secret question and encrypted answer: 1 when saved, 0 for an unknown user.
CREATE PROCEDURE stp_WASavePasswordSettings(IN p_WAUserId INT, IN p_QuestionCode INT, IN p_Answer VARCHAR(200))
BEGIN
  DECLARE v INT DEFAULT 0;
  IF EXISTS (SELECT 1 FROM tbl_WAUser WHERE nWAUserId = p_WAUserId) THEN
    REPLACE INTO tbl_WAUserPasswordSettings (nWAUserId, nQuestionCode, sAnswer, dtModifiedOn) VALUES (p_WAUserId, p_QuestionCode, p_Answer, NOW());
    SET v = 1;
  END IF;
  SELECT v AS nResult;
END$$

-- A user's secret question; with p_ValidatePwdInWA 'Y' only when the (encrypted) password matches.
-- nResult 1 with the question, 0 for a wrong password.
CREATE PROCEDURE stp_WAAuthenticatePasswordSettings(IN p_WAUserId INT, IN p_Password VARCHAR(200), IN p_ValidatePwdInWA VARCHAR(5))
BEGIN
  DECLARE v INT DEFAULT 0;
  IF EXISTS (SELECT 1 FROM tbl_WAUser WHERE nWAUserId = p_WAUserId AND (p_ValidatePwdInWA <> 'Y' OR sPassword = p_Password)) THEN SET v = 1; END IF;
  SELECT v AS nResult, s.nQuestionCode, q.sQuestion
  FROM (SELECT 1 AS x) d
  LEFT JOIN tbl_WAUserPasswordSettings s ON v = 1 AND s.nWAUserId = p_WAUserId
  LEFT JOIN tbl_WASecretQuestionMaster q ON q.nQuestionCode = s.nQuestionCode;
END$$

-- Forgot password by secret Q&A: 1 and a request row when the saved answer matches, else 0;
-- with p_ExecuteOdin 0 (SSO already validated) only the user is looked up.
CREATE PROCEDURE stp_WAValidateAnsAndSendPwd(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_QuestionCode INT, IN p_Answer VARCHAR(200),
  IN p_RequestMode INT, IN p_Email VARBINARY(300), IN p_OptionFlag INT, IN p_ClientIp VARCHAR(50), IN p_ClientMAC VARCHAR(50), IN p_ExecuteOdin INT)
BEGIN
  DECLARE v INT DEFAULT 0;
  DECLARE nId INT DEFAULT NULL;
  SET nId = (SELECT u.nWAUserId FROM tbl_WAUser u LEFT JOIN tbl_WAUserPasswordSettings s ON s.nWAUserId = u.nWAUserId
    WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId
      AND (p_ExecuteOdin = 0 OR (s.nQuestionCode = p_QuestionCode AND s.sAnswer = p_Answer)));
  IF nId IS NOT NULL THEN
    INSERT INTO tbl_WAForgotPwdRequest (nWAUserId, nOptionFlag, sClientIp, sClientMAC, nSSOFlag) VALUES (nId, p_OptionFlag, p_ClientIp, p_ClientMAC, p_ExecuteOdin);
    SET v = 1;
  END IF;
  SELECT v AS nResult;
END$$

-- Forgot password by e-mail, mobile or PAN (one must match) and, with p_SecretQAFlag 1, the secret
-- answer; with p_SSOFlag 0 (SSO already validated) only the user is looked up.
-- 1 and a request row when valid, -1 for an unknown or inactive user, 0 when the details differ.
CREATE PROCEDURE stp_WAValidateDataAndSendForgotPwdReq(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Email VARBINARY(300), IN p_MobileNo VARBINARY(200),
  IN p_PAN VARCHAR(10), IN p_SecretQAFlag INT, IN p_QuestionCode INT, IN p_Answer VARCHAR(200), IN p_OptionFlag INT, IN p_ClientIp VARCHAR(50),
  IN p_ClientMAC VARCHAR(50), IN p_SSOFlag INT)
BEGIN
  DECLARE v INT DEFAULT -1;
  DECLARE nId INT DEFAULT NULL;
  SET nId = (SELECT nWAUserId FROM tbl_WAUser WHERE sLoginUserId = p_UserId AND sLoginGroupId = p_GroupId AND nStatus = 1);
  IF nId IS NOT NULL THEN
    SET v = 0;
    IF p_SSOFlag = 0 OR EXISTS (SELECT 1 FROM tbl_WAUser u LEFT JOIN tbl_WAUserPasswordSettings s ON s.nWAUserId = u.nWAUserId
        WHERE u.nWAUserId = nId AND (u.sEmail = p_Email OR u.sMobileNo = p_MobileNo OR (p_PAN <> '' AND u.sPANNo = p_PAN))
          AND (p_SecretQAFlag <> 1 OR (s.nQuestionCode = p_QuestionCode AND s.sAnswer = p_Answer))) THEN
      INSERT INTO tbl_WAForgotPwdRequest (nWAUserId, nOptionFlag, sClientIp, sClientMAC, nSSOFlag) VALUES (nId, p_OptionFlag, p_ClientIp, p_ClientMAC, p_SSOFlag);
      SET v = 1;
    END IF;
  END IF;
  SELECT v AS nResult;
END$$

-- The web admin id of an active client, -1 when there is none.
CREATE PROCEDURE stp_WAValidateClientID(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20))
BEGIN
  DECLARE v INT DEFAULT -1;
  SET v = IFNULL((SELECT nWAUserId FROM tbl_WAUser WHERE sLoginUserId = p_UserId AND sLoginGroupId = p_GroupId AND nCategoryId = 32 AND nStatus = 1), -1);
  SELECT v AS nResult;
END$$

-- Sets a user's (encrypted) password.
CREATE PROCEDURE stp_WAResetPassword(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Password VARCHAR(200), IN p_ModifiedBy VARCHAR(20))
BEGIN
  UPDATE tbl_WAUser SET sPassword = p_Password, dtPasswordChanged = NOW(), nLoginAttempts = 0
  WHERE sLoginUserId = p_UserId AND sLoginGroupId = p_GroupId;
END$$
DELIMITER ;
