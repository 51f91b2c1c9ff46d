-- User administration (User.StatusMappingValidation, ListsAndPasswords, MFUploadAndPasswords,
-- ChangeRequests, DealersAndBalances, OTPAndSSO): user lists and export, password requests queued
-- for the mailer, status, XML saves and deletions of bank / DP entries.

ALTER TABLE tbl_WAUser ADD COLUMN IF NOT EXISTS sManagerIP VARCHAR(50);

-- Password requests waiting for the mailer service, one row per user and batch.
CREATE TABLE tbl_WAMailerServiceRequest (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  nWAUserId INT NOT NULL,
  nRequestType INT NOT NULL DEFAULT 1,
  sPassword VARCHAR(200),
  nLoginAttempts INT,
  nUserStatus INT,
  nSendMode INT NOT NULL DEFAULT 0,
  sBatchId VARCHAR(60),
  nStatus INT NOT NULL DEFAULT 0,
  sEnteredBy VARCHAR(20),
  dtEnteredOn DATETIME DEFAULT CURRENT_TIMESTAMP
);

-- Default password handed to new users of a group.
CREATE TABLE tbl_WAGroupDefaultPassword (
  sGroupId VARCHAR(20) PRIMARY KEY,
  sDefaultPassword VARCHAR(50) NOT NULL
);

-- Guests of the PHOENIX front end.
CREATE TABLE tbl_PHOENIXGuestUser (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  sUserId VARCHAR(50) NOT NULL,
  sName VARCHAR(100),
  sMobile VARCHAR(20),
  sEmail VARCHAR(100),
  sUserType VARCHAR(10),
  bStatus BIT NOT NULL DEFAULT 1,
  dtEnteredOn DATETIME DEFAULT CURRENT_TIMESTAMP
);

-- The user columns of stp_WAGetUserList's formats 0 and 1 (format 1 adds the DP and bank columns).
CREATE VIEW v_WAUserListColumns AS
  SELECT u.nWAUserId, u.nStatus, u.bODINUser, u.nCategoryId AS nCategory, u.sLoginUserId AS sUserId, u.sLoginGroupId AS sGroupId,
    u.sRoleName, u.sFirstName, u.sLastName, u.sDOB, u.sGender, u.sPANNo AS sPANCardNo, u.sAddress1, u.sAddress2, u.sAddress3,
    u.sCity, u.sState, u.sPincode, u.sPhone, u.sMobileNo AS sMobile, u.sFax, u.sEmail, u.nCommunicationMode, u.nProductAllowed,
    u.sFatherHusbandName, u.sOccupation, u.sTaxStatus, u.nKYCCompleted, u.nForm60Submitted,
    NULL AS sMF2ndAppFirstName, NULL AS sMF2ndAppLastName, NULL AS sMF2ndAppPANNo, NULL AS nMF2ndApplForm60Status,
    NULL AS sMF3rdAppFirstName, NULL AS sMF3rdAppLastName, NULL AS sMF3rdAppPANNo, NULL AS nMF3rdApplForm60Status,
    NULL AS sMFGuardianFirstName, NULL AS sMFGuardianLastName, NULL AS sMFGuardianPANNo, NULL AS sMFGuardianDOB,
    NULL AS nMFGuardianForm60Status, NULL AS sMFGuardianAddress, NULL AS sMFNomineeFirstName, NULL AS sMFNomineeLastName,
    NULL AS sMFNomineeDOB, NULL AS sMFNomineeRelation, NULL AS sMFNomineeAddress, NULL AS sMFKarvyPaymentMode,
    NULL AS sMFKarvyPaymentCode, NULL AS sMFCAMSPaymentMode, u.sClientTypeCode, NULL AS sMFHoldingMode, u.sBrokerCode, u.sSubBrokerCodeMF
  FROM tbl_WAUser u;

DELIMITER $$
-- The user search. Callers: GetUserList (format 0), GetUserDetailsForExport (formats 0-6) and
-- GetUsersForChangeUserStatus. p_LoginId/p_GroupId are the acting admin (a non-super admin sees
-- its mapped branches only, an unknown one no user); p_ClientId/p_BranchId the searched user and
-- group (exact with p_Criteria 1, else prefix); category and status "0" or empty = all; p_UserIdXml
-- <Users><UserId>..</UserId>..</Users> limits to those ids (anything not XML is no filter);
-- p_ODINCategory -1/empty = all, 0 non-ODIN, 1 ODIN users; dates dd/MM/yyyy on dtEnteredOn.
CREATE PROCEDURE stp_WAGetUserList(IN p_MaxRecords INT, IN p_LoginId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_ClientId VARCHAR(20),
  IN p_BranchId VARCHAR(20), IN p_FirstName VARCHAR(50), IN p_LastName VARCHAR(50), IN p_Category VARCHAR(10), IN p_Status VARCHAR(10),
  IN p_Mode VARCHAR(5), IN p_Criteria INT, IN p_UserIdXml TEXT, IN p_MobileNo VARCHAR(20), IN p_EmailId VARCHAR(100), IN p_ManagerIp VARCHAR(50),
  IN p_FromDate VARCHAR(20), IN p_ToDate VARCHAR(20), IN p_FormatType INT, IN p_ODINCategory VARCHAR(10), IN p_ProductId VARCHAR(10),
  IN p_Notification TINYINT)
BEGIN
  DECLARE v_AdminCategory INT DEFAULT 0;
  DECLARE v_AdminId INT DEFAULT 0;
  SELECT nCategoryId, nWAUserId INTO v_AdminCategory, v_AdminId FROM tbl_WAUser
    WHERE sLoginUserId = p_LoginId AND sLoginGroupId = p_GroupId LIMIT 1;
  DROP TEMPORARY TABLE IF EXISTS tmp_WAUserList;
  CREATE TEMPORARY TABLE tmp_WAUserList AS
  SELECT u.nWAUserId FROM tbl_WAUser u
  WHERE (v_AdminCategory = 1 OR u.sLoginGroupId IN (SELECT sBranchId FROM tbl_WAUserBranchMapping WHERE nWAUserId = v_AdminId)
         OR u.sBranchId IN (SELECT sBranchId FROM tbl_WAUserBranchMapping WHERE nWAUserId = v_AdminId))
    AND (IFNULL(p_ClientId, '') = '' OR (p_Criteria = 1 AND u.sLoginUserId = p_ClientId) OR (p_Criteria <> 1 AND u.sLoginUserId LIKE CONCAT(p_ClientId, '%')))
    AND (IFNULL(p_BranchId, '') = '' OR u.sLoginGroupId = p_BranchId)
    AND (IFNULL(p_FirstName, '') = '' OR u.sFirstName LIKE CONCAT(p_FirstName, '%'))
    AND (IFNULL(p_LastName, '') = '' OR u.sLastName LIKE CONCAT(p_LastName, '%'))
    AND (IFNULL(p_Category, '') IN ('', '0') OR u.nCategoryId = p_Category)
    AND (IFNULL(p_Status, '') IN ('', '0') OR u.nStatus = p_Status)
    AND (IFNULL(p_ManagerIp, '') = '' OR u.sManagerIP = p_ManagerIp)
    AND (IFNULL(p_UserIdXml, '') NOT LIKE '<%' OR FIND_IN_SET(u.sLoginUserId, REPLACE(ExtractValue(p_UserIdXml, '//UserId'), ' ', ',')) > 0)
    AND (IFNULL(p_ODINCategory, '') IN ('', '-1') OR u.bODINUser = p_ODINCategory)
    AND (IFNULL(p_FromDate, '') = '' OR u.dtEnteredOn >= STR_TO_DATE(p_FromDate, '%d/%m/%Y'))
    AND (IFNULL(p_ToDate, '') = '' OR u.dtEnteredOn < STR_TO_DATE(p_ToDate, '%d/%m/%Y') + INTERVAL 1 DAY)
  ORDER BY u.sLoginUserId LIMIT p_MaxRecords;

  IF IFNULL(p_FormatType, 0) = 0 THEN
    SELECT v.* FROM tmp_WAUserList t JOIN v_WAUserListColumns v ON v.nWAUserId = t.nWAUserId ORDER BY v.sUserId;
  ELSEIF p_FormatType = 1 THEN
    SELECT v.*, d.sDPId, d.sClientBeneficiaryId, d.sHoldingType, d.bDefaultDP, d.sRemark, d.sGuardianFirstName, d.sGuardianLastName,
      d.sGuardianDOB, d.sGuardianPANNo, d.sSecondHolderFirstName, d.sSecondHolderLastName, d.sSecondHolderDOB, d.sSecondHolderPANNo,
      d.sThirdHolderFirstName, d.sThirdHolderLastName, d.sThirdHolderDOB, d.sThirdHolderPANNo,
      b.sBankId, b.sBankBranchName, b.sBankBranchCity, b.sAccountNo, b.sIFSC, b.sCustomerId, b.nAccountTypeId, b.bDefault, b.sProductType
    FROM tmp_WAUserList t JOIN v_WAUserListColumns v ON v.nWAUserId = t.nWAUserId
    LEFT JOIN tbl_WAUserDPDetails d ON d.nWAUserId = v.nWAUserId
    LEFT JOIN tbl_WAUserBankDetails b ON b.nWAUserId = v.nWAUserId
    ORDER BY v.sUserId;
  ELSEIF p_FormatType = 2 THEN
    SELECT u.nCategoryId AS nCategory, u.sLoginUserId AS sUserId, u.sLoginGroupId AS sGroupId, d.bDefaultDP, d.sDPId, d.sClientBeneficiaryId,
      d.sHoldingType, d.sGuardianFirstName, d.sGuardianLastName, d.sGuardianDOB, d.sGuardianPANNo, d.sSecondHolderFirstName,
      d.sSecondHolderLastName, d.sSecondHolderDOB, d.sSecondHolderPANNo, d.sThirdHolderFirstName, d.sThirdHolderLastName,
      d.sThirdHolderDOB, d.sThirdHolderPANNo, d.sRemark
    FROM tmp_WAUserList t JOIN tbl_WAUser u ON u.nWAUserId = t.nWAUserId JOIN tbl_WAUserDPDetails d ON d.nWAUserId = u.nWAUserId
    ORDER BY u.sLoginUserId;
  ELSEIF p_FormatType = 3 THEN
    SELECT u.nCategoryId AS nCategory, u.sLoginUserId AS sUserId, u.sLoginGroupId AS sGroupId, b.bDefault, b.sBankId, b.sBankBranchName,
      b.sBankBranchCity, b.sAccountNo, b.sIFSC, b.sCustomerId, b.nAccountTypeId, b.sProductType
    FROM tmp_WAUserList t JOIN tbl_WAUser u ON u.nWAUserId = t.nWAUserId JOIN tbl_WAUserBankDetails b ON b.nWAUserId = u.nWAUserId
    ORDER BY u.sLoginUserId;
  ELSEIF p_FormatType = 4 THEN
    SELECT u.nCategoryId AS nCategory, u.sLoginUserId AS sUserId, u.sLoginGroupId AS sGroupId,
      NULL AS sAlternateAddress1, NULL AS sAlternateAddress2, NULL AS sAlternateAddress3, NULL AS sAlternateCity, NULL AS sAlternateState,
      NULL AS sAlternateCountry, NULL AS sAlternatePincode, NULL AS sReserved1, NULL AS sReserved2, NULL AS sReserved3, NULL AS sReserved4,
      NULL AS sReserved5, NULL AS sPlaceBirth1, NULL AS sCountryBirth1, NULL AS sTaxRes1, NULL AS sTaxResID1, NULL AS sPlaceBirth2,
      NULL AS sCountryBirth2, NULL AS sTaxRes2, NULL AS sTaxResID2, NULL AS sPlaceBirth3, NULL AS sCountryBirth3, NULL AS sTaxRes3,
      NULL AS sTaxResID3, NULL AS sFormType, NULL AS sCHA4STA, NULL AS sSCFlag, NULL AS sNIGOFlag, NULL AS sFinStatus1, NULL AS sNetWorth1,
      NULL AS dtNetDateJ1, NULL AS sPEP1, NULL AS sFinStatus2, NULL AS sNetWorth2, NULL AS dtNetDateJ2, NULL AS sPEP2, NULL AS sOCCCOD2,
      NULL AS sFinStatus3, NULL AS sNetWorth3, NULL AS dtNetDateJ3, NULL AS sPEP3, NULL AS sOCCCOD3, NULL AS sFinStatusG, NULL AS sNetWorthG,
      NULL AS dtNetDateG, NULL AS sPEPg, NULL AS sOCCCODG, NULL AS sForexMCS, NULL AS sGameGable, NULL AS sLSMLPA, NULL AS sFHExemptCat,
      NULL AS sFHKRAExemptNo, NULL AS sJH1ExemptCat, NULL AS sJH1KRAExemptNo, NULL AS sJH2ExemptCat, NULL AS sJH2KRAExemptNo,
      NULL AS sGExemptCat, NULL AS sGKRAExemptNo, NULL AS nFHCKYCRefNo, NULL AS nJH1CKYCRefNo, NULL AS nJH2CKYCRefNo, NULL AS nGCKYCRefNo,
      NULL AS dtJH1DOB, NULL AS dtJH2DOB
    FROM tmp_WAUserList t JOIN tbl_WAUser u ON u.nWAUserId = t.nWAUserId ORDER BY u.sLoginUserId;
  ELSEIF p_FormatType = 5 THEN
    SELECT u.nCategoryId AS nCategory, u.sLoginUserId AS sUserId, u.sLoginGroupId AS sGroupId, u.sFirstName, NULL AS sBSEUCC,
      NULL AS nBSETransactionMode, NULL AS sNSEUCC, NULL AS sNSEUCCSecondHolder, NULL AS sNSEUCCThirdHolder, u.nMFExchangeAllowed AS nExchangeAllowed
    FROM tmp_WAUserList t JOIN tbl_WAUser u ON u.nWAUserId = t.nWAUserId ORDER BY u.sLoginUserId;
  ELSE
    SELECT u.nCategoryId AS nCategory, u.sLoginUserId AS sUserId, u.sLoginGroupId AS sGroupId, NULL AS nScore, NULL AS sRiskProfile, NULL AS dtDateTime
    FROM tmp_WAUserList t JOIN tbl_WAUser u ON u.nWAUserId = t.nWAUserId ORDER BY u.sLoginUserId;
  END IF;
END$$

CREATE PROCEDURE stp_PHOENIXGetGuestList(IN p_Name VARCHAR(100), IN p_UserType VARCHAR(10), IN p_FromDate VARCHAR(20), IN p_ToDate VARCHAR(20))
BEGIN
  SELECT sUserId AS `User Id`, sName AS `Name`, sMobile AS `Mobile`, sEmail AS `Email`, sUserType AS `User Type`,
    IF(bStatus = 1, 'TRUE', 'FALSE') AS `Status`
  FROM tbl_PHOENIXGuestUser
  WHERE (IFNULL(p_Name, '') = '' OR sName LIKE CONCAT('%', p_Name, '%'))
    AND (IFNULL(p_UserType, '') = '' OR sUserType = p_UserType)
    AND (IFNULL(p_FromDate, '') = '' OR dtEnteredOn >= STR_TO_DATE(p_FromDate, '%d/%m/%Y'))
    AND (IFNULL(p_ToDate, '') = '' OR dtEnteredOn < STR_TO_DATE(p_ToDate, '%d/%m/%Y') + INTERVAL 1 DAY)
  ORDER BY sUserId;
END$$

-- A user's details, DP accounts and bank accounts.
CREATE PROCEDURE stp_WAGetUserListForDM(IN p_ClientId VARCHAR(20), IN p_GroupId VARCHAR(20))
BEGIN
  SELECT nWAUserId, sLoginUserId, sLoginGroupId, sFirstName, sLastName, nCategoryId, nStatus, nProductAllowed
    FROM tbl_WAUser WHERE sLoginUserId = p_ClientId AND sLoginGroupId = p_GroupId;
  SELECT d.* FROM tbl_WAUserDPDetails d JOIN tbl_WAUser u ON u.nWAUserId = d.nWAUserId
    WHERE u.sLoginUserId = p_ClientId AND u.sLoginGroupId = p_GroupId;
  SELECT b.* FROM tbl_WAUserBankDetails b JOIN tbl_WAUser u ON u.nWAUserId = b.nWAUserId
    WHERE u.sLoginUserId = p_ClientId AND u.sLoginGroupId = p_GroupId;
END$$

CREATE PROCEDURE stp_WAGetClientAndGroupId(IN p_WAUserId INT)
BEGIN
  SELECT sLoginUserId, sLoginGroupId FROM tbl_WAUser WHERE nWAUserId = p_WAUserId;
END$$

-- p_Users: comma-separated web admin user ids.
CREATE PROCEDURE stp_WAGetUserEmail(IN p_Users TEXT)
BEGIN
  SELECT nWAUserId, sLoginUserId, sLoginGroupId, sEmail FROM tbl_WAUser
  WHERE FIND_IN_SET(nWAUserId, REPLACE(p_Users, ' ', '')) > 0 ORDER BY nWAUserId;
END$$

-- A password reset by an admin: the user gets the new password, login attempts and status, and
-- the trigger below queues the mail. MariaDB does not count a trigger's insert in the CALL's
-- affected rows, so one reset reports 1 and an unknown user 0, as the caller wants.
CREATE PROCEDURE stp_WAResetPwdAndUpdateStatus(IN p_ClientId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Password VARCHAR(200),
  IN p_EnteredBy VARCHAR(20), IN p_LoginAttempts INT, IN p_Status INT, IN p_BatchId VARCHAR(60))
BEGIN
  CALL stp_WAResetPwdAndUpdateStatusForPM(p_ClientId, p_GroupId, p_Password, p_EnteredBy, p_LoginAttempts, p_Status, p_BatchId, 0);
END$$

CREATE PROCEDURE stp_WAResetPwdAndUpdateStatusForPM(IN p_ClientId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Password VARCHAR(200),
  IN p_EnteredBy VARCHAR(20), IN p_LoginAttempts INT, IN p_Status INT, IN p_BatchId VARCHAR(60), IN p_SendMode INT)
BEGIN
  SET @WAResetBatchId = p_BatchId, @WAResetEnteredBy = p_EnteredBy, @WAResetSendMode = p_SendMode;
  UPDATE tbl_WAUser SET sPassword = p_Password, nLoginAttempts = p_LoginAttempts, nStatus = p_Status, dtPasswordChanged = NOW()
  WHERE sLoginUserId = p_ClientId AND sLoginGroupId = p_GroupId;
  SET @WAResetBatchId = NULL;
END$$

CREATE TRIGGER trg_WAUserPasswordReset AFTER UPDATE ON tbl_WAUser FOR EACH ROW
IF @WAResetBatchId IS NOT NULL THEN
  INSERT INTO tbl_WAMailerServiceRequest (nWAUserId, nRequestType, sPassword, nLoginAttempts, nUserStatus, nSendMode, sBatchId, sEnteredBy)
  VALUES (NEW.nWAUserId, 1, NEW.sPassword, NEW.nLoginAttempts, NEW.nStatus, @WAResetSendMode, @WAResetBatchId, @WAResetEnteredBy);
END IF$$

CREATE PROCEDURE stp_WAInsertSingleMailerServiceReqForPM(IN p_WAUserId INT, IN p_RequestType INT, IN p_EnteredBy VARCHAR(20),
  IN p_Reserved1 INT, IN p_Status INT, IN p_BatchId VARCHAR(60), IN p_SendMode INT, IN p_Password VARCHAR(200))
BEGIN
  INSERT INTO tbl_WAMailerServiceRequest (nWAUserId, nRequestType, sPassword, nSendMode, sBatchId, nStatus, sEnteredBy)
  SELECT nWAUserId, p_RequestType, p_Password, p_SendMode, p_BatchId, p_Status, p_EnteredBy FROM tbl_WAUser WHERE nWAUserId = p_WAUserId;
END$$

-- p_Xml: <Users BatchId=".." EnteredBy=".."><User><UserId/><GroupId/><Password/>[<SendMode/>]</User>…</Users>.
CREATE PROCEDURE stp_WAInsertMailerServiceRequest(IN p_Xml TEXT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmp_WAMailerRequest;
  CREATE TEMPORARY TABLE tmp_WAMailerRequest (sUserId VARCHAR(20), sGroupId VARCHAR(20), sPassword VARCHAR(200), nSendMode INT);
  SET @i = 1;
  WHILE @i <= ExtractValue(p_Xml, 'count(//User)') DO
    INSERT INTO tmp_WAMailerRequest VALUES (ExtractValue(p_Xml, '//User[$@i]/UserId'), ExtractValue(p_Xml, '//User[$@i]/GroupId'),
      ExtractValue(p_Xml, '//User[$@i]/Password'), 0);
    SET @i = @i + 1;
  END WHILE;
  INSERT INTO tbl_WAMailerServiceRequest (nWAUserId, nRequestType, sPassword, nSendMode, sBatchId, sEnteredBy)
  SELECT u.nWAUserId, 1, t.sPassword, t.nSendMode, ExtractValue(p_Xml, '/Users/@BatchId'), ExtractValue(p_Xml, '/Users/@EnteredBy')
  FROM tmp_WAMailerRequest t JOIN tbl_WAUser u ON u.sLoginUserId = t.sUserId AND u.sLoginGroupId = t.sGroupId;
END$$

CREATE PROCEDURE stp_WAInsertMailerServiceRequestForPM(IN p_Xml TEXT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmp_WAMailerRequest;
  CREATE TEMPORARY TABLE tmp_WAMailerRequest (sUserId VARCHAR(20), sGroupId VARCHAR(20), sPassword VARCHAR(200), nSendMode INT);
  SET @i = 1;
  WHILE @i <= ExtractValue(p_Xml, 'count(//User)') DO
    INSERT INTO tmp_WAMailerRequest VALUES (ExtractValue(p_Xml, '//User[$@i]/UserId'), ExtractValue(p_Xml, '//User[$@i]/GroupId'),
      ExtractValue(p_Xml, '//User[$@i]/Password'), ExtractValue(p_Xml, '//User[$@i]/SendMode') + 0);
    SET @i = @i + 1;
  END WHILE;
  INSERT INTO tbl_WAMailerServiceRequest (nWAUserId, nRequestType, sPassword, nSendMode, sBatchId, sEnteredBy)
  SELECT u.nWAUserId, 1, t.sPassword, t.nSendMode, ExtractValue(p_Xml, '/Users/@BatchId'), ExtractValue(p_Xml, '/Users/@EnteredBy')
  FROM tmp_WAMailerRequest t JOIN tbl_WAUser u ON u.sLoginUserId = t.sUserId AND u.sLoginGroupId = t.sGroupId;
END$$

CREATE PROCEDURE stp_WAGetDefaultPassword(IN p_GroupId VARCHAR(20))
BEGIN
  SELECT sDefaultPassword FROM tbl_WAGroupDefaultPassword WHERE sGroupId = p_GroupId;
END$$

CREATE PROCEDURE stp_WAUpdateStatus(IN p_WAUserId INT, IN p_Status INT)
BEGIN
  UPDATE tbl_WAUser SET nStatus = p_Status WHERE nWAUserId = p_WAUserId;
END$$

CREATE PROCEDURE stp_WAUpdateUserSSOStatus(IN p_WAUserId INT, IN p_Status INT, IN p_ModifiedBy VARCHAR(20))
BEGIN
  INSERT INTO tbl_WASSOUser (nWAUserId, bSSOEnabled) SELECT nWAUserId, p_Status FROM tbl_WAUser WHERE nWAUserId = p_WAUserId
  ON DUPLICATE KEY UPDATE bSSOEnabled = p_Status;
END$$

-- Copies the web admin group into the ODIN group of the users behind the given managers
-- (comma-separated IPs), of a category ("0" = all) and optionally one user; returns the count.
CREATE PROCEDURE stp_WASynchronizeGroupId(IN p_ManagerIpList TEXT, IN p_Category VARCHAR(10), IN p_UserId VARCHAR(20), IN p_EnteredBy VARCHAR(20))
BEGIN
  DECLARE v_Count INT DEFAULT 0;
  UPDATE tbl_WAUser SET sODINGroupId = sLoginGroupId
  WHERE FIND_IN_SET(sManagerIP, REPLACE(p_ManagerIpList, ' ', '')) > 0
    AND (IFNULL(p_Category, '') IN ('', '0') OR nCategoryId = p_Category)
    AND (IFNULL(p_UserId, '') = '' OR sLoginUserId = p_UserId)
    AND IFNULL(sODINGroupId, '') <> sLoginGroupId;
  SET v_Count = ROW_COUNT();
  SELECT v_Count AS nResult;
END$$

-- p_Xml: <Users><User><UserId/><GroupId/><FirstName/><LastName/><Address1/><City/><State/><Pincode/></User>…</Users>
-- (an empty element leaves the column as it is).
CREATE PROCEDURE stp_WASaveUsersDetails(IN p_Xml TEXT)
BEGIN
  SET @i = 1;
  WHILE @i <= ExtractValue(p_Xml, 'count(//User)') DO
    UPDATE tbl_WAUser SET sFirstName = IFNULL(NULLIF(ExtractValue(p_Xml, '//User[$@i]/FirstName'), ''), sFirstName),
      sLastName = IFNULL(NULLIF(ExtractValue(p_Xml, '//User[$@i]/LastName'), ''), sLastName),
      sAddress1 = IFNULL(NULLIF(ExtractValue(p_Xml, '//User[$@i]/Address1'), ''), sAddress1),
      sCity = IFNULL(NULLIF(ExtractValue(p_Xml, '//User[$@i]/City'), ''), sCity),
      sState = IFNULL(NULLIF(ExtractValue(p_Xml, '//User[$@i]/State'), ''), sState),
      sPincode = IFNULL(NULLIF(ExtractValue(p_Xml, '//User[$@i]/Pincode'), ''), sPincode)
    WHERE sLoginUserId = ExtractValue(p_Xml, '//User[$@i]/UserId') AND sLoginGroupId = ExtractValue(p_Xml, '//User[$@i]/GroupId');
    SET @i = @i + 1;
  END WHILE;
END$$

-- p_Xml: <BankDetails><Bank><UserId/><GroupId/><BankId/><BranchName/><BranchCity/><AccountNo/><IFSC/><CustomerId/>
-- <AccountType/><DefaultBank/><ProductType/></Bank>…</BankDetails>; an existing account (user, bank, account no) is updated.
CREATE PROCEDURE stp_WASaveUsersBankDetails(IN p_Xml TEXT)
BEGIN
  DECLARE v_UserId INT;
  SET @i = 1;
  WHILE @i <= ExtractValue(p_Xml, 'count(//Bank)') DO
    SET v_UserId = (SELECT nWAUserId FROM tbl_WAUser WHERE sLoginUserId = ExtractValue(p_Xml, '//Bank[$@i]/UserId')
                    AND sLoginGroupId = ExtractValue(p_Xml, '//Bank[$@i]/GroupId'));
    DELETE FROM tbl_WAUserBankDetails WHERE nWAUserId = v_UserId AND sBankId = ExtractValue(p_Xml, '//Bank[$@i]/BankId')
      AND sAccountNo = ExtractValue(p_Xml, '//Bank[$@i]/AccountNo');
    INSERT INTO tbl_WAUserBankDetails (nWAUserId, sBankId, sBankName, sBankBranchName, sBankBranchCity, sAccountNo, sIFSC, sCustomerId, nAccountTypeId, bDefault, sProductType)
    SELECT v_UserId, ExtractValue(p_Xml, '//Bank[$@i]/BankId'),
      (SELECT sBankName FROM tbl_WABankMaster WHERE sBankId = ExtractValue(p_Xml, '//Bank[$@i]/BankId')), ExtractValue(p_Xml, '//Bank[$@i]/BranchName'),
      ExtractValue(p_Xml, '//Bank[$@i]/BranchCity'), ExtractValue(p_Xml, '//Bank[$@i]/AccountNo'), ExtractValue(p_Xml, '//Bank[$@i]/IFSC'),
      ExtractValue(p_Xml, '//Bank[$@i]/CustomerId'), ExtractValue(p_Xml, '//Bank[$@i]/AccountType') + 0,
      ExtractValue(p_Xml, '//Bank[$@i]/DefaultBank') = '1', ExtractValue(p_Xml, '//Bank[$@i]/ProductType')
    FROM DUAL WHERE v_UserId IS NOT NULL;
    SET @i = @i + 1;
  END WHILE;
END$$

-- p_Xml: <DPDetails><DP><UserId/><GroupId/><DPId/><ClientBeneficiaryId/><HoldingType/><DefaultDP/><Remark/></DP>…</DPDetails>.
CREATE PROCEDURE stp_WASaveUsersDPDetails(IN p_Xml TEXT)
BEGIN
  DECLARE v_UserId INT;
  SET @i = 1;
  WHILE @i <= ExtractValue(p_Xml, 'count(//DP)') DO
    SET v_UserId = (SELECT nWAUserId FROM tbl_WAUser WHERE sLoginUserId = ExtractValue(p_Xml, '//DP[$@i]/UserId')
                    AND sLoginGroupId = ExtractValue(p_Xml, '//DP[$@i]/GroupId'));
    DELETE FROM tbl_WAUserDPDetails WHERE nWAUserId = v_UserId AND sDPId = ExtractValue(p_Xml, '//DP[$@i]/DPId')
      AND sClientBeneficiaryId = ExtractValue(p_Xml, '//DP[$@i]/ClientBeneficiaryId');
    INSERT INTO tbl_WAUserDPDetails (nWAUserId, sDPId, sClientBeneficiaryId, sHoldingType, bDefaultDP, sRemark)
    SELECT v_UserId, ExtractValue(p_Xml, '//DP[$@i]/DPId'), ExtractValue(p_Xml, '//DP[$@i]/ClientBeneficiaryId'),
      ExtractValue(p_Xml, '//DP[$@i]/HoldingType'), ExtractValue(p_Xml, '//DP[$@i]/DefaultDP') = '1', ExtractValue(p_Xml, '//DP[$@i]/Remark')
    FROM DUAL WHERE v_UserId IS NOT NULL;
    SET @i = @i + 1;
  END WHILE;
END$$

CREATE PROCEDURE stp_WADeleteUserBankDetails(IN p_ClientId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_BankId VARCHAR(20), IN p_AccountNo VARCHAR(40))
BEGIN
  DELETE b FROM tbl_WAUserBankDetails b JOIN tbl_WAUser u ON u.nWAUserId = b.nWAUserId
  WHERE u.sLoginUserId = p_ClientId AND u.sLoginGroupId = p_GroupId AND b.sBankId = p_BankId AND b.sAccountNo = p_AccountNo;
END$$

-- Mode 0 deletes the one DP account; mode 1 every DP account of the user.
CREATE PROCEDURE stp_WADeleteIPODPDetails(IN p_ClientId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_ClientBeneficiaryId VARCHAR(20),
  IN p_DPId VARCHAR(20), IN p_DeleteMode INT)
BEGIN
  DELETE d FROM tbl_WAUserDPDetails d JOIN tbl_WAUser u ON u.nWAUserId = d.nWAUserId
  WHERE u.sLoginUserId = p_ClientId AND u.sLoginGroupId = p_GroupId
    AND (p_DeleteMode = 1 OR (d.sClientBeneficiaryId = p_ClientBeneficiaryId AND d.sDPId = p_DPId));
END$$

-- Returns 1 (kept) when the account is the user's default bank, else deletes it and returns 0.
CREATE PROCEDURE stp_MFCheckAndDeleteBankDetails(IN p_ClientId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_BankId VARCHAR(20),
  IN p_AccountNo VARCHAR(40), IN p_ProductType VARCHAR(20))
BEGIN
  DECLARE v_Result INT DEFAULT 0;
  IF EXISTS (SELECT 1 FROM tbl_WAUserBankDetails b JOIN tbl_WAUser u ON u.nWAUserId = b.nWAUserId
             WHERE u.sLoginUserId = p_ClientId AND u.sLoginGroupId = p_GroupId AND b.sBankId = p_BankId
               AND b.sAccountNo = p_AccountNo AND b.bDefault = 1) THEN
    SET v_Result = 1;
  ELSE
    DELETE b FROM tbl_WAUserBankDetails b JOIN tbl_WAUser u ON u.nWAUserId = b.nWAUserId
    WHERE u.sLoginUserId = p_ClientId AND u.sLoginGroupId = p_GroupId AND b.sBankId = p_BankId AND b.sAccountNo = p_AccountNo
      AND (IFNULL(p_ProductType, '') IN ('', '0') OR IFNULL(b.sProductType, '0') = p_ProductType);
  END IF;
  SELECT v_Result AS nResult;
END$$
DELIMITER ;
