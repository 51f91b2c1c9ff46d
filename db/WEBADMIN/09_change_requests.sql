-- Client change requests and their approval.
-- User.ChangeRequests: a client's pending personal/contact and MF guardian/nominee changes
-- (nRequestStatus 0 pending, 1 accepted, 2 rejected); an accepted change is copied into tbl_WAUser
-- and tbl_WAUserMFApplicants (05_client.sql).
-- UserNCTDetails: change requests by type (tbl_WANCTMaster: 1 holding mode, 2 dividend option,
-- 3 default bank, 4 nomination, 5 contact), one header row per request (nStatus 0 pending,
-- 1 approved, 2 rejected; the page gives the status when saving) and one detail row per request.
-- Approval (request mode 'A') copies the detail into the client's profile; any other mode rejects.
-- Every save/update procedure ends with its INSERT/UPDATE: the callers test the row count.

-- Pending personal/contact change of a client (one per client).
CREATE TABLE tbl_WAUserModifyPersonalDetails (
  nWAUserId INT PRIMARY KEY,
  sOccupation VARCHAR(10),
  sTaxStatus VARCHAR(10),
  sAddress1 VARCHAR(200),
  sAddress2 VARCHAR(200),
  sAddress3 VARCHAR(200),
  sCity VARCHAR(40),
  sState VARCHAR(40),
  sCountry VARCHAR(40),
  sPhone VARBINARY(200),
  sPincode VARCHAR(10),
  sMobileNo VARBINARY(200),
  sEmail VARBINARY(300),
  sFax VARCHAR(20),
  nRequestStatus INT NOT NULL DEFAULT 0,
  sReason VARCHAR(300),
  sEnteredBy VARCHAR(20),
  sModifiedBy VARCHAR(20),
  dtModifiedDate DATETIME(6)
);

-- Pending MF guardian (MF-G) and nominee (MF-N) change of a client.
CREATE TABLE tbl_WAUserModifyMFDetails (
  nWAUserId INT NOT NULL,
  sApplicantCode VARCHAR(10) NOT NULL,
  sFirstName VARCHAR(50),
  sLastName VARCHAR(50),
  sPANNo VARCHAR(10),
  sDOB VARCHAR(20),
  sRelation VARCHAR(50),
  sAddress VARCHAR(300),
  nRequestStatus INT NOT NULL DEFAULT 0,
  sReason VARCHAR(300),
  sEnteredBy VARCHAR(20),
  sModifiedBy VARCHAR(20),
  dtModifiedDate DATETIME(6),
  PRIMARY KEY (nWAUserId, sApplicantCode)
);

-- Clients whose accepted changes are still to be sent on (bSent 0).
CREATE TABLE tbl_WAUserNCTChanges (
  nWAUserId INT PRIMARY KEY,
  nChangeCount INT NOT NULL DEFAULT 1,
  bSent BIT NOT NULL DEFAULT 0,
  sEnteredBy VARCHAR(20),
  dtChangedOn DATETIME(6)
);

CREATE TABLE tbl_WANCTMaster (
  nNCTTypeId INT PRIMARY KEY,
  sNCTTypeName VARCHAR(50)
);

CREATE TABLE tbl_WANCTRequest (
  nNCTId INT AUTO_INCREMENT PRIMARY KEY,
  nNCTTypeId INT NOT NULL,
  nWAUserId INT NOT NULL,
  nStatus INT NOT NULL DEFAULT 0,
  sReason VARCHAR(300),
  sEnteredBy VARCHAR(20),
  dtRequestDate DATETIME(6),
  sModifiedBy VARCHAR(20),
  dtModifiedDate DATETIME(6)
);

CREATE TABLE tbl_WANCTHoldingMode (
  nNCTId INT PRIMARY KEY,
  sHoldingMode VARCHAR(5),
  sSHFirstName VARCHAR(50), sSHLastName VARCHAR(50), sSHPANNo VARCHAR(10), bSHKYC BIT,
  sTHFirstName VARCHAR(50), sTHLastName VARCHAR(50), sTHPANNo VARCHAR(10), bTHKYC BIT
);

CREATE TABLE tbl_WANCTBankDetails (
  nNCTId INT PRIMARY KEY,
  sBankId VARCHAR(20),
  sAccountNo VARCHAR(40),
  bDefault INT,
  sProductType VARCHAR(20)
);

CREATE TABLE tbl_WANCTNomination (
  nNCTId INT PRIMARY KEY,
  sNomFirstName VARCHAR(50), sNomLastName VARCHAR(50), sNomRelation VARCHAR(50), sNomPANNo VARCHAR(10),
  sNomDOB VARCHAR(20), sNomAddress VARCHAR(300), sNomDate VARCHAR(20),
  sGuardFirstName VARCHAR(50), sGuardLastName VARCHAR(50), sGuardPANNo VARCHAR(10), sGuardDOB VARCHAR(20),
  sGuardAddress VARCHAR(300)
);

CREATE TABLE tbl_WANCTContactDetails (
  nNCTId INT PRIMARY KEY,
  sAddress1 VARCHAR(200), sAddress2 VARCHAR(200), sAddress3 VARCHAR(200),
  sCity VARCHAR(40), sState VARCHAR(40),
  sPhone VARBINARY(200), sPincode VARCHAR(10), sMobileNo VARBINARY(200), sEmail VARBINARY(300),
  sFax VARCHAR(20), sTaxStatus VARCHAR(10)
);

CREATE TABLE tbl_WANCTDividend (
  nNCTId INT PRIMARY KEY,
  nModSchemeCode INT,
  nSchemeCode INT,
  nExchCode INT,
  sFolioNo VARCHAR(30)
);

-- MF schemes: one row per option (growth, dividend payout, dividend reinvestment) of an AMC scheme.
CREATE TABLE tbl_WANCTSchemeMaster (
  nSchemeCode INT PRIMARY KEY,
  sSchemeName VARCHAR(100),
  sAMCCode VARCHAR(20),
  sAMCSchemeCode VARCHAR(20),
  sOptionCode VARCHAR(5),
  sOptionDesc VARCHAR(50)
);

-- MF unit holdings of a client.
CREATE TABLE tbl_WANCTUnitHoldings (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  nWAUserId INT NOT NULL,
  nSchemeCode INT NOT NULL,
  nExchCode INT,
  sFolioNo VARCHAR(30),
  nUnits DECIMAL(18,4)
);

DELIMITER $$
-- ---------------------------------------------------------------- User.ChangeRequests
CREATE PROCEDURE stp_WAInsertUpdateModifyPersonalDetails(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20),
  IN p_Occupation VARCHAR(10), IN p_TaxStatus VARCHAR(10), IN p_AddressLine1 VARCHAR(200), IN p_AddressLine2 VARCHAR(200),
  IN p_AddressLine3 VARCHAR(200), IN p_City VARCHAR(40), IN p_State VARCHAR(40), IN p_Country VARCHAR(40),
  IN p_Phone VARBINARY(200), IN p_PINCode VARCHAR(10), IN p_MobileNo VARBINARY(200), IN p_EMailId VARBINARY(300),
  IN p_Fax VARCHAR(20), IN p_Status INT, IN p_Reason VARCHAR(300), IN p_EnteredBy VARCHAR(20))
BEGIN
  -- 0 = saved, 1 = no such client. The request is saved as pending.
  DECLARE v_Result INT DEFAULT 1;
  DECLARE v_WAUserId INT;
  SELECT nWAUserId INTO v_WAUserId FROM tbl_WAUser WHERE sLoginUserId = p_UserId AND sLoginGroupId = p_GroupId;
  IF v_WAUserId IS NOT NULL THEN
    REPLACE INTO tbl_WAUserModifyPersonalDetails (nWAUserId, sOccupation, sTaxStatus, sAddress1, sAddress2, sAddress3, sCity,
      sState, sCountry, sPhone, sPincode, sMobileNo, sEmail, sFax, nRequestStatus, sReason, sEnteredBy, dtModifiedDate)
    VALUES (v_WAUserId, p_Occupation, p_TaxStatus, p_AddressLine1, p_AddressLine2, p_AddressLine3, p_City,
      p_State, p_Country, p_Phone, p_PINCode, p_MobileNo, p_EMailId, p_Fax, 0, p_Reason, p_EnteredBy, NOW(6));
    SET v_Result = 0;
  END IF;
  SELECT v_Result AS nResult;
END$$

CREATE PROCEDURE stp_MFSaveModifiedMFDetails(IN p_Xml TEXT, IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_EnteredBy VARCHAR(20))
BEGIN
  -- p_Xml: <UserDetails><MF><Code/><FName/><LName/><PanNo/><DOB/><Relation/><Address/></MF>…</UserDetails>;
  -- fn_WAXmlText is in 05_client.sql.
  DECLARE v_Count INT;
  DECLARE v_Index INT DEFAULT 1;
  DECLARE v_Path VARCHAR(50);
  SET v_Count = ExtractValue(p_Xml, 'count(/UserDetails/MF)');
  WHILE v_Index <= v_Count DO
    SET v_Path = CONCAT('/UserDetails/MF[', v_Index, ']/');
    REPLACE INTO tbl_WAUserModifyMFDetails (nWAUserId, sApplicantCode, sFirstName, sLastName, sPANNo, sDOB, sRelation, sAddress,
      nRequestStatus, sEnteredBy, dtModifiedDate)
    SELECT nWAUserId, fn_WAXmlText(p_Xml, CONCAT(v_Path, 'Code')), fn_WAXmlText(p_Xml, CONCAT(v_Path, 'FName')),
      fn_WAXmlText(p_Xml, CONCAT(v_Path, 'LName')), fn_WAXmlText(p_Xml, CONCAT(v_Path, 'PanNo')),
      fn_WAXmlText(p_Xml, CONCAT(v_Path, 'DOB')), fn_WAXmlText(p_Xml, CONCAT(v_Path, 'Relation')),
      fn_WAXmlText(p_Xml, CONCAT(v_Path, 'Address')), 0, p_EnteredBy, NOW(6)
    FROM tbl_WAUser WHERE sLoginUserId = p_UserId AND sLoginGroupId = p_GroupId;
    SET v_Index = v_Index + 1;
  END WHILE;
END$$

CREATE PROCEDURE stp_WAGetModifiedMFDetails(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20))
BEGIN
  SELECT p.sAddress1, p.sAddress2, p.sAddress3, p.sCity, p.sState, p.sCity AS sCityDesc, p.sState AS sStateDesc, p.sCountry,
    IFNULL(p.sPhone, x'') AS sPhoneNo, p.sPincode AS sPIN, IFNULL(p.sMobileNo, x'') AS sMobileNo, IFNULL(p.sEmail, x'') AS sEmail, p.sFax,
    p.sOccupation, p.sTaxStatus AS sTaxStatusId, o.sOccupationDesc, t.sTaxStatusDesc,
    CASE p.nRequestStatus WHEN 0 THEN 'Pending' WHEN 1 THEN 'Accepted' ELSE 'Rejected' END AS RequestStatus,
    p.dtModifiedDate, p.sReason
  FROM tbl_WAUserModifyPersonalDetails p JOIN tbl_WAUser u ON u.nWAUserId = p.nWAUserId
  LEFT JOIN tbl_WAOccupationMaster o ON o.sOccupationCode = p.sOccupation
  LEFT JOIN tbl_WATaxStatusMaster t ON t.sTaxStatusId = p.sTaxStatus
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId;
  SELECT m.sApplicantCode, m.sFirstName, m.sLastName, m.sPANNo, m.sDOB, m.sRelation, m.sAddress,
    CASE m.nRequestStatus WHEN 0 THEN 'Pending' WHEN 1 THEN 'Accepted' ELSE 'Rejected' END AS RequestStatus,
    m.sReason, m.dtModifiedDate AS ModifiedDate
  FROM tbl_WAUserModifyMFDetails m JOIN tbl_WAUser u ON u.nWAUserId = m.nWAUserId
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId;
END$$

CREATE PROCEDURE stp_MFGetModifyPendingUserList()
BEGIN
  SELECT u.nWAUserId, u.sLoginUserId AS sUserId, u.sLoginGroupId AS sGroupId, u.sFirstName, u.sLastName,
    'Contact' AS sTabName, p.dtModifiedDate
  FROM tbl_WAUserModifyPersonalDetails p JOIN tbl_WAUser u ON u.nWAUserId = p.nWAUserId
  WHERE p.nRequestStatus = 0
  UNION ALL
  SELECT u.nWAUserId, u.sLoginUserId, u.sLoginGroupId, u.sFirstName, u.sLastName, 'MF', MAX(m.dtModifiedDate)
  FROM tbl_WAUserModifyMFDetails m JOIN tbl_WAUser u ON u.nWAUserId = m.nWAUserId
  WHERE m.nRequestStatus = 0
  GROUP BY u.nWAUserId, u.sLoginUserId, u.sLoginGroupId, u.sFirstName, u.sLastName
  ORDER BY dtModifiedDate;
END$$

-- p_TabName 'MF' rejects the MF guardian/nominee change, any other the personal/contact change.
CREATE PROCEDURE stp_MFRejectModifyPendingUserDetails(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Reason VARCHAR(300),
  IN p_TabName VARCHAR(20), IN p_EnteredBy VARCHAR(20))
BEGIN
  IF p_TabName = 'MF' THEN
    UPDATE tbl_WAUserModifyMFDetails m JOIN tbl_WAUser u ON u.nWAUserId = m.nWAUserId
    SET m.nRequestStatus = 2, m.sReason = p_Reason, m.sModifiedBy = p_EnteredBy, m.dtModifiedDate = NOW(6)
    WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId AND m.nRequestStatus = 0;
  ELSE
    UPDATE tbl_WAUserModifyPersonalDetails p JOIN tbl_WAUser u ON u.nWAUserId = p.nWAUserId
    SET p.nRequestStatus = 2, p.sReason = p_Reason, p.sModifiedBy = p_EnteredBy, p.dtModifiedDate = NOW(6)
    WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId AND p.nRequestStatus = 0;
  END IF;
END$$

CREATE PROCEDURE stp_MFAcceptModifyPendingContactDetails(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Reason VARCHAR(300),
  IN p_EnteredBy VARCHAR(20))
BEGIN
  UPDATE tbl_WAUser u JOIN tbl_WAUserModifyPersonalDetails p ON p.nWAUserId = u.nWAUserId
  SET u.sOccupation = p.sOccupation, u.sTaxStatus = p.sTaxStatus, u.sAddress1 = p.sAddress1, u.sAddress2 = p.sAddress2,
    u.sAddress3 = p.sAddress3, u.sCity = p.sCity, u.sState = p.sState, u.sCountry = p.sCountry, u.sPhone = p.sPhone,
    u.sPincode = p.sPincode, u.sMobileNo = p.sMobileNo, u.sEmail = p.sEmail, u.sFax = p.sFax
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId AND p.nRequestStatus = 0;
  UPDATE tbl_WAUserModifyPersonalDetails p JOIN tbl_WAUser u ON u.nWAUserId = p.nWAUserId
  SET p.nRequestStatus = 1, p.sReason = p_Reason, p.sModifiedBy = p_EnteredBy, p.dtModifiedDate = NOW(6)
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId AND p.nRequestStatus = 0;
END$$

CREATE PROCEDURE stp_MFAcceptModifyPendingMFDetails(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Reason VARCHAR(300),
  IN p_EnteredBy VARCHAR(20))
BEGIN
  INSERT INTO tbl_WAUserMFApplicants (nWAUserId, sApplicantCode, sFirstName, sLastName, sPANNo, sDOB, sRelation, sAddress)
  SELECT m.nWAUserId, m.sApplicantCode, m.sFirstName, m.sLastName, m.sPANNo, m.sDOB, m.sRelation, m.sAddress
  FROM tbl_WAUserModifyMFDetails m JOIN tbl_WAUser u ON u.nWAUserId = m.nWAUserId
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId AND m.nRequestStatus = 0
  ON DUPLICATE KEY UPDATE sFirstName = VALUES(sFirstName), sLastName = VALUES(sLastName), sPANNo = VALUES(sPANNo),
    sDOB = VALUES(sDOB), sRelation = VALUES(sRelation), sAddress = VALUES(sAddress);
  UPDATE tbl_WAUserModifyMFDetails m JOIN tbl_WAUser u ON u.nWAUserId = m.nWAUserId
  SET m.nRequestStatus = 1, m.sReason = p_Reason, m.sModifiedBy = p_EnteredBy, m.dtModifiedDate = NOW(6)
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId AND m.nRequestStatus = 0;
END$$

CREATE PROCEDURE stp_MFInsertUpdateWAUserNCTChanges(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_EnteredBy VARCHAR(20))
BEGIN
  INSERT INTO tbl_WAUserNCTChanges (nWAUserId, nChangeCount, bSent, sEnteredBy, dtChangedOn)
  SELECT nWAUserId, 1, 0, p_EnteredBy, NOW(6) FROM tbl_WAUser WHERE sLoginUserId = p_UserId AND sLoginGroupId = p_GroupId
  ON DUPLICATE KEY UPDATE nChangeCount = nChangeCount + 1, bSent = 0, sEnteredBy = p_EnteredBy, dtChangedOn = NOW(6);
END$$

-- ---------------------------------------------------------------- UserNCTDetails
CREATE PROCEDURE stp_WANCTGetMasterNCTTypes()
BEGIN
  SELECT nNCTTypeId, sNCTTypeName FROM tbl_WANCTMaster ORDER BY nNCTTypeId;
END$$

-- The header row of a save: a new request (p_NCTId 0) or the given one. p_Id is the request's id,
-- NULL when no client was found; the caller's own last statement saves the detail row.
CREATE PROCEDURE stp_WANCTSaveRequest(IN p_NCTId INT, IN p_NCTTypeId INT, IN p_Status INT, IN p_UserId VARCHAR(20),
  IN p_GroupId VARCHAR(20), IN p_ModifiedBy VARCHAR(20), OUT p_Id INT)
BEGIN
  SET p_Id = p_NCTId;
  IF p_NCTId = 0 THEN
    INSERT INTO tbl_WANCTRequest (nNCTTypeId, nWAUserId, nStatus, sEnteredBy, dtRequestDate)
    SELECT p_NCTTypeId, nWAUserId, p_Status, p_ModifiedBy, NOW(6) FROM tbl_WAUser WHERE sLoginUserId = p_UserId AND sLoginGroupId = p_GroupId;
    SET p_Id = IF(ROW_COUNT() > 0, LAST_INSERT_ID(), NULL);
  ELSE
    UPDATE tbl_WANCTRequest SET nStatus = p_Status, sModifiedBy = p_ModifiedBy, dtModifiedDate = NOW(6) WHERE nNCTId = p_NCTId;
  END IF;
END$$

CREATE PROCEDURE stp_WANCTSaveUserHoldingMode(IN p_NCTId INT, IN p_NCTTypeId INT, IN p_Status INT, IN p_UserId VARCHAR(20),
  IN p_GroupId VARCHAR(20), IN p_HoldingMode VARCHAR(5), IN p_ModifiedBy VARCHAR(20), IN p_SHFName VARCHAR(50),
  IN p_SHLName VARCHAR(50), IN p_SHPanNo VARCHAR(10), IN p_SHKYC BIT, IN p_THFName VARCHAR(50), IN p_THLName VARCHAR(50),
  IN p_THPanNo VARCHAR(10), IN p_THKYC BIT)
BEGIN
  DECLARE v_Id INT;
  CALL stp_WANCTSaveRequest(p_NCTId, p_NCTTypeId, p_Status, p_UserId, p_GroupId, p_ModifiedBy, v_Id);
  REPLACE INTO tbl_WANCTHoldingMode (nNCTId, sHoldingMode, sSHFirstName, sSHLastName, sSHPANNo, bSHKYC, sTHFirstName, sTHLastName, sTHPANNo, bTHKYC)
  SELECT v_Id, p_HoldingMode, p_SHFName, p_SHLName, p_SHPanNo, p_SHKYC, p_THFName, p_THLName, p_THPanNo, p_THKYC FROM DUAL WHERE v_Id IS NOT NULL;
END$$

-- Requests of one type of a client (latest first) with their details, then the client's current values.
CREATE PROCEDURE stp_WANCTGetUserHoldingMode(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_NCTTypeId INT)
BEGIN
  SELECT r.nWAUserId AS nNCTUserId, r.nStatus, r.sReason, r.dtRequestDate, r.dtModifiedDate, d.*
  FROM tbl_WANCTRequest r JOIN tbl_WAUser u ON u.nWAUserId = r.nWAUserId JOIN tbl_WANCTHoldingMode d ON d.nNCTId = r.nNCTId
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId AND r.nNCTTypeId = p_NCTTypeId ORDER BY r.nNCTId DESC;
  SELECT u.sMFHoldingMode, a.sApplicantCode, a.sFirstName, a.sLastName, a.sPANNo
  FROM tbl_WAUser u LEFT JOIN tbl_WAUserMFApplicants a ON a.nWAUserId = u.nWAUserId AND a.sApplicantCode IN ('MF-2', 'MF-3')
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId;
END$$

-- Approval sets the holding mode and the second (MF-2) and third (MF-3) holders; a holder with no
-- first name is removed.
CREATE PROCEDURE stp_WANCTUpdatePendingHoldingMode(IN p_NCTId INT, IN p_NCTUserId INT, IN p_Reason VARCHAR(300),
  IN p_ReqMode VARCHAR(5), IN p_ModifiedBy VARCHAR(20))
BEGIN
  IF p_ReqMode = 'A' AND EXISTS (SELECT 1 FROM tbl_WANCTRequest WHERE nNCTId = p_NCTId AND nWAUserId = p_NCTUserId AND nStatus = 0) THEN
    UPDATE tbl_WAUser u JOIN tbl_WANCTHoldingMode d ON d.nNCTId = p_NCTId SET u.sMFHoldingMode = d.sHoldingMode WHERE u.nWAUserId = p_NCTUserId;
    DELETE FROM tbl_WAUserMFApplicants WHERE nWAUserId = p_NCTUserId AND sApplicantCode IN ('MF-2', 'MF-3');
    INSERT INTO tbl_WAUserMFApplicants (nWAUserId, sApplicantCode, sFirstName, sLastName, sPANNo)
    SELECT p_NCTUserId, 'MF-2', sSHFirstName, sSHLastName, sSHPANNo FROM tbl_WANCTHoldingMode WHERE nNCTId = p_NCTId AND IFNULL(sSHFirstName, '') <> ''
    UNION ALL
    SELECT p_NCTUserId, 'MF-3', sTHFirstName, sTHLastName, sTHPANNo FROM tbl_WANCTHoldingMode WHERE nNCTId = p_NCTId AND IFNULL(sTHFirstName, '') <> '';
  END IF;
  UPDATE tbl_WANCTRequest SET nStatus = IF(p_ReqMode = 'A', 1, 2), sReason = p_Reason, sModifiedBy = p_ModifiedBy, dtModifiedDate = NOW(6)
  WHERE nNCTId = p_NCTId AND nWAUserId = p_NCTUserId AND nStatus = 0;
END$$

CREATE PROCEDURE stp_WANCTSaveBankDetails(IN p_NCTId INT, IN p_NCTTypeId INT, IN p_Status INT, IN p_UserId VARCHAR(20),
  IN p_GroupId VARCHAR(20), IN p_ModifiedBy VARCHAR(20), IN p_BankId VARCHAR(20), IN p_AccountNo VARCHAR(40), IN p_Default INT,
  IN p_ProductType VARCHAR(20))
BEGIN
  DECLARE v_Id INT;
  CALL stp_WANCTSaveRequest(p_NCTId, p_NCTTypeId, p_Status, p_UserId, p_GroupId, p_ModifiedBy, v_Id);
  REPLACE INTO tbl_WANCTBankDetails (nNCTId, sBankId, sAccountNo, bDefault, sProductType)
  SELECT v_Id, p_BankId, p_AccountNo, p_Default, p_ProductType FROM DUAL WHERE v_Id IS NOT NULL;
END$$

CREATE PROCEDURE stp_WANCTGetBankDetails(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_NCTTypeId INT)
BEGIN
  SELECT r.nWAUserId AS nNCTUserId, r.nStatus, r.sReason, r.dtRequestDate, r.dtModifiedDate, d.*
  FROM tbl_WANCTRequest r JOIN tbl_WAUser u ON u.nWAUserId = r.nWAUserId JOIN tbl_WANCTBankDetails d ON d.nNCTId = r.nNCTId
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId AND r.nNCTTypeId = p_NCTTypeId ORDER BY r.nNCTId DESC;
  SELECT b.sBankId, b.sBankName, b.sAccountNo, b.sIFSC, b.bDefault, b.sProductType
  FROM tbl_WAUserBankDetails b JOIN tbl_WAUser u ON u.nWAUserId = b.nWAUserId
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId;
END$$

-- Approval makes the account the default (bDefault 1) of its product type, or clears it (0).
CREATE PROCEDURE stp_WANCTUpdatePendingBankDetails(IN p_NCTId INT, IN p_NCTUserId INT, IN p_Reason VARCHAR(300),
  IN p_ReqMode VARCHAR(5), IN p_ModifiedBy VARCHAR(20))
BEGIN
  IF p_ReqMode = 'A' AND EXISTS (SELECT 1 FROM tbl_WANCTRequest WHERE nNCTId = p_NCTId AND nWAUserId = p_NCTUserId AND nStatus = 0) THEN
    UPDATE tbl_WAUserBankDetails b JOIN tbl_WANCTBankDetails d ON d.nNCTId = p_NCTId
    SET b.bDefault = CASE WHEN b.sBankId = d.sBankId AND b.sAccountNo = d.sAccountNo THEN d.bDefault WHEN d.bDefault = 1 THEN 0 ELSE b.bDefault END
    WHERE b.nWAUserId = p_NCTUserId AND IFNULL(b.sProductType, '') = IFNULL(d.sProductType, '');
  END IF;
  UPDATE tbl_WANCTRequest SET nStatus = IF(p_ReqMode = 'A', 1, 2), sReason = p_Reason, sModifiedBy = p_ModifiedBy, dtModifiedDate = NOW(6)
  WHERE nNCTId = p_NCTId AND nWAUserId = p_NCTUserId AND nStatus = 0;
END$$

CREATE PROCEDURE stp_WANCTSaveNominationDetails(IN p_NCTId INT, IN p_NCTTypeId INT, IN p_Status INT, IN p_UserId VARCHAR(20),
  IN p_GroupId VARCHAR(20), IN p_ModifiedBy VARCHAR(20), IN p_NomFName VARCHAR(50), IN p_NomLName VARCHAR(50),
  IN p_NomRelation VARCHAR(50), IN p_NomPAN VARCHAR(10), IN p_NomDOB VARCHAR(20), IN p_NomAdd VARCHAR(300), IN p_NomDate VARCHAR(20),
  IN p_GuardFName VARCHAR(50), IN p_GuardLName VARCHAR(50), IN p_GuardPAN VARCHAR(10), IN p_GuardDOB VARCHAR(20), IN p_GuardAdd VARCHAR(300))
BEGIN
  DECLARE v_Id INT;
  CALL stp_WANCTSaveRequest(p_NCTId, p_NCTTypeId, p_Status, p_UserId, p_GroupId, p_ModifiedBy, v_Id);
  REPLACE INTO tbl_WANCTNomination (nNCTId, sNomFirstName, sNomLastName, sNomRelation, sNomPANNo, sNomDOB, sNomAddress, sNomDate,
    sGuardFirstName, sGuardLastName, sGuardPANNo, sGuardDOB, sGuardAddress)
  SELECT v_Id, p_NomFName, p_NomLName, p_NomRelation, p_NomPAN, p_NomDOB, p_NomAdd, p_NomDate,
    p_GuardFName, p_GuardLName, p_GuardPAN, p_GuardDOB, p_GuardAdd FROM DUAL WHERE v_Id IS NOT NULL;
END$$

CREATE PROCEDURE stp_WANCTGetNominationDetails(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_NCTTypeId INT)
BEGIN
  SELECT r.nWAUserId AS nNCTUserId, r.nStatus, r.sReason, r.dtRequestDate, r.dtModifiedDate, d.*
  FROM tbl_WANCTRequest r JOIN tbl_WAUser u ON u.nWAUserId = r.nWAUserId JOIN tbl_WANCTNomination d ON d.nNCTId = r.nNCTId
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId AND r.nNCTTypeId = p_NCTTypeId ORDER BY r.nNCTId DESC;
  SELECT a.sApplicantCode, a.sFirstName, a.sLastName, a.sPANNo, a.sDOB, a.sRelation, a.sAddress
  FROM tbl_WAUserMFApplicants a JOIN tbl_WAUser u ON u.nWAUserId = a.nWAUserId
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId AND a.sApplicantCode IN ('MF-N', 'MF-G');
END$$

-- Approval sets the nominee (MF-N) and, when named, the guardian (MF-G).
CREATE PROCEDURE stp_WANCTUpdatePendingNomination(IN p_NCTId INT, IN p_NCTUserId INT, IN p_Reason VARCHAR(300),
  IN p_ReqMode VARCHAR(5), IN p_ModifiedBy VARCHAR(20))
BEGIN
  IF p_ReqMode = 'A' AND EXISTS (SELECT 1 FROM tbl_WANCTRequest WHERE nNCTId = p_NCTId AND nWAUserId = p_NCTUserId AND nStatus = 0) THEN
    INSERT INTO tbl_WAUserMFApplicants (nWAUserId, sApplicantCode, sFirstName, sLastName, sPANNo, sDOB, sRelation, sAddress)
    SELECT p_NCTUserId, 'MF-N', sNomFirstName, sNomLastName, sNomPANNo, sNomDOB, sNomRelation, sNomAddress FROM tbl_WANCTNomination WHERE nNCTId = p_NCTId
    UNION ALL
    SELECT p_NCTUserId, 'MF-G', sGuardFirstName, sGuardLastName, sGuardPANNo, sGuardDOB, '', sGuardAddress FROM tbl_WANCTNomination
    WHERE nNCTId = p_NCTId AND IFNULL(sGuardFirstName, '') <> ''
    ON DUPLICATE KEY UPDATE sFirstName = VALUES(sFirstName), sLastName = VALUES(sLastName), sPANNo = VALUES(sPANNo),
      sDOB = VALUES(sDOB), sRelation = VALUES(sRelation), sAddress = VALUES(sAddress);
  END IF;
  UPDATE tbl_WANCTRequest SET nStatus = IF(p_ReqMode = 'A', 1, 2), sReason = p_Reason, sModifiedBy = p_ModifiedBy, dtModifiedDate = NOW(6)
  WHERE nNCTId = p_NCTId AND nWAUserId = p_NCTUserId AND nStatus = 0;
END$$

CREATE PROCEDURE stp_WANCTSaveContactDetails(IN p_NCTId INT, IN p_NCTTypeId INT, IN p_Status INT, IN p_UserId VARCHAR(20),
  IN p_GroupId VARCHAR(20), IN p_ModifiedBy VARCHAR(20), IN p_Add1 VARCHAR(200), IN p_Add2 VARCHAR(200), IN p_Add3 VARCHAR(200),
  IN p_City VARCHAR(40), IN p_State VARCHAR(40), IN p_PhoneNo VARBINARY(200), IN p_PIN VARCHAR(10), IN p_MobileNo VARBINARY(200),
  IN p_Email VARBINARY(300), IN p_FAX VARCHAR(20), IN p_TAXStatusId VARCHAR(10))
BEGIN
  DECLARE v_Id INT;
  CALL stp_WANCTSaveRequest(p_NCTId, p_NCTTypeId, p_Status, p_UserId, p_GroupId, p_ModifiedBy, v_Id);
  REPLACE INTO tbl_WANCTContactDetails (nNCTId, sAddress1, sAddress2, sAddress3, sCity, sState, sPhone, sPincode, sMobileNo, sEmail, sFax, sTaxStatus)
  SELECT v_Id, p_Add1, p_Add2, p_Add3, p_City, p_State, p_PhoneNo, p_PIN, p_MobileNo, p_Email, p_FAX, p_TAXStatusId FROM DUAL WHERE v_Id IS NOT NULL;
END$$

CREATE PROCEDURE stp_WANCTGetContactDetails(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_NCTTypeId INT)
BEGIN
  SELECT r.nWAUserId AS nNCTUserId, r.nStatus, r.sReason, r.dtRequestDate, r.dtModifiedDate, d.*
  FROM tbl_WANCTRequest r JOIN tbl_WAUser u ON u.nWAUserId = r.nWAUserId JOIN tbl_WANCTContactDetails d ON d.nNCTId = r.nNCTId
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId AND r.nNCTTypeId = p_NCTTypeId ORDER BY r.nNCTId DESC;
  SELECT sAddress1, sAddress2, sAddress3, sCity, sState, sPhone, sPincode, sMobileNo, sEmail, sFax, sTaxStatus
  FROM tbl_WAUser WHERE sLoginUserId = p_UserId AND sLoginGroupId = p_GroupId;
END$$

CREATE PROCEDURE stp_WANCTUpdatePendingContactDetail(IN p_NCTId INT, IN p_NCTUserId INT, IN p_Reason VARCHAR(300),
  IN p_ReqMode VARCHAR(5), IN p_ModifiedBy VARCHAR(20))
BEGIN
  IF p_ReqMode = 'A' AND EXISTS (SELECT 1 FROM tbl_WANCTRequest WHERE nNCTId = p_NCTId AND nWAUserId = p_NCTUserId AND nStatus = 0) THEN
    UPDATE tbl_WAUser u JOIN tbl_WANCTContactDetails d ON d.nNCTId = p_NCTId
    SET u.sAddress1 = d.sAddress1, u.sAddress2 = d.sAddress2, u.sAddress3 = d.sAddress3, u.sCity = d.sCity, u.sState = d.sState,
      u.sPhone = d.sPhone, u.sPincode = d.sPincode, u.sMobileNo = d.sMobileNo, u.sEmail = d.sEmail, u.sFax = d.sFax, u.sTaxStatus = d.sTaxStatus
    WHERE u.nWAUserId = p_NCTUserId;
  END IF;
  UPDATE tbl_WANCTRequest SET nStatus = IF(p_ReqMode = 'A', 1, 2), sReason = p_Reason, sModifiedBy = p_ModifiedBy, dtModifiedDate = NOW(6)
  WHERE nNCTId = p_NCTId AND nWAUserId = p_NCTUserId AND nStatus = 0;
END$$

CREATE PROCEDURE stp_WANCTGetUnitHoldings(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20))
BEGIN
  SELECT h.nSchemeCode, s.sSchemeName, s.sAMCCode, s.sAMCSchemeCode, s.sOptionCode, s.sOptionDesc, h.nExchCode, h.sFolioNo, h.nUnits
  FROM tbl_WANCTUnitHoldings h JOIN tbl_WAUser u ON u.nWAUserId = h.nWAUserId JOIN tbl_WANCTSchemeMaster s ON s.nSchemeCode = h.nSchemeCode
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId ORDER BY s.sSchemeName;
END$$

-- One holding, the other options of its AMC scheme it may be switched to, and its requests of the type.
CREATE PROCEDURE stp_WANCTGetUnitHoldingDetail(IN p_NCTTypeId INT, IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_SchemeCode INT,
  IN p_AMCCode VARCHAR(20), IN p_AMCSchemeCode VARCHAR(20), IN p_OptionCode VARCHAR(5))
BEGIN
  SELECT h.nSchemeCode, s.sSchemeName, s.sAMCCode, s.sAMCSchemeCode, s.sOptionCode, s.sOptionDesc, h.nExchCode, h.sFolioNo, h.nUnits
  FROM tbl_WANCTUnitHoldings h JOIN tbl_WAUser u ON u.nWAUserId = h.nWAUserId JOIN tbl_WANCTSchemeMaster s ON s.nSchemeCode = h.nSchemeCode
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId AND h.nSchemeCode = p_SchemeCode AND s.sAMCCode = p_AMCCode
    AND s.sAMCSchemeCode = p_AMCSchemeCode AND s.sOptionCode = p_OptionCode;
  SELECT nSchemeCode AS nModSchemeCode, sSchemeName, sOptionCode, sOptionDesc FROM tbl_WANCTSchemeMaster
  WHERE sAMCCode = p_AMCCode AND sAMCSchemeCode = p_AMCSchemeCode AND sOptionCode <> p_OptionCode ORDER BY nSchemeCode;
  SELECT r.nNCTId, r.nWAUserId AS nNCTUserId, r.nStatus, r.sReason, r.dtRequestDate, d.nModSchemeCode, d.sFolioNo
  FROM tbl_WANCTRequest r JOIN tbl_WAUser u ON u.nWAUserId = r.nWAUserId JOIN tbl_WANCTDividend d ON d.nNCTId = r.nNCTId
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId AND r.nNCTTypeId = p_NCTTypeId AND d.nSchemeCode = p_SchemeCode
  ORDER BY r.nNCTId DESC;
END$$

CREATE PROCEDURE stp_WANCTSaveDividendDetails(IN p_NCTId INT, IN p_NCTTypeId INT, IN p_Status INT, IN p_UserId VARCHAR(20),
  IN p_GroupId VARCHAR(20), IN p_ModifiedBy VARCHAR(20), IN p_ModSchemeCode INT, IN p_SchemeCode INT, IN p_ExchCode INT,
  IN p_FolioNo VARCHAR(30))
BEGIN
  DECLARE v_Id INT;
  CALL stp_WANCTSaveRequest(p_NCTId, p_NCTTypeId, p_Status, p_UserId, p_GroupId, p_ModifiedBy, v_Id);
  REPLACE INTO tbl_WANCTDividend (nNCTId, nModSchemeCode, nSchemeCode, nExchCode, sFolioNo)
  SELECT v_Id, p_ModSchemeCode, p_SchemeCode, p_ExchCode, p_FolioNo FROM DUAL WHERE v_Id IS NOT NULL;
END$$

-- Approval moves the holding of the folio to the chosen option's scheme.
CREATE PROCEDURE stp_WANCTUpdatePendingDividend(IN p_NCTId INT, IN p_NCTUserId INT, IN p_Reason VARCHAR(300),
  IN p_ReqMode VARCHAR(5), IN p_ModifiedBy VARCHAR(20))
BEGIN
  IF p_ReqMode = 'A' AND EXISTS (SELECT 1 FROM tbl_WANCTRequest WHERE nNCTId = p_NCTId AND nWAUserId = p_NCTUserId AND nStatus = 0) THEN
    UPDATE tbl_WANCTUnitHoldings h JOIN tbl_WANCTDividend d ON d.nNCTId = p_NCTId
    SET h.nSchemeCode = d.nModSchemeCode
    WHERE h.nWAUserId = p_NCTUserId AND h.nSchemeCode = d.nSchemeCode AND h.sFolioNo = d.sFolioNo;
  END IF;
  UPDATE tbl_WANCTRequest SET nStatus = IF(p_ReqMode = 'A', 1, 2), sReason = p_Reason, sModifiedBy = p_ModifiedBy, dtModifiedDate = NOW(6)
  WHERE nNCTId = p_NCTId AND nWAUserId = p_NCTUserId AND nStatus = 0;
END$$

-- Requests with status p_Status of type p_NCTTypeId (0 = every type) made from p_FromDate to p_ToDate
-- (dd/MM/yyyy, empty = open). An admin (p_AdminUser 1) sees every client of p_SelGroupId (empty = all
-- groups); a client sees its own.
CREATE PROCEDURE stp_WANCTGetPendingReq(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_NCTTypeId INT, IN p_Status INT,
  IN p_FromDate VARCHAR(20), IN p_ToDate VARCHAR(20), IN p_SelGroupId VARCHAR(20), IN p_AdminUser SMALLINT)
BEGIN
  SELECT r.nNCTId, r.nNCTTypeId, m.sNCTTypeName, r.nWAUserId AS nNCTUserId, u.sLoginUserId AS sUserId, u.sLoginGroupId AS sGroupId,
    u.sFirstName, u.sLastName, r.nStatus, r.sReason, r.sEnteredBy, r.dtRequestDate, r.sModifiedBy, r.dtModifiedDate
  FROM tbl_WANCTRequest r JOIN tbl_WAUser u ON u.nWAUserId = r.nWAUserId JOIN tbl_WANCTMaster m ON m.nNCTTypeId = r.nNCTTypeId
  WHERE (p_NCTTypeId = 0 OR r.nNCTTypeId = p_NCTTypeId) AND r.nStatus = p_Status
    AND (IFNULL(p_FromDate, '') = '' OR r.dtRequestDate >= STR_TO_DATE(p_FromDate, '%d/%m/%Y'))
    AND (IFNULL(p_ToDate, '') = '' OR r.dtRequestDate < STR_TO_DATE(p_ToDate, '%d/%m/%Y') + INTERVAL 1 DAY)
    AND ((p_AdminUser = 1 AND (IFNULL(p_SelGroupId, '') = '' OR u.sLoginGroupId = p_SelGroupId))
      OR (p_AdminUser = 0 AND u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId))
  ORDER BY r.nNCTId;
END$$
DELIMITER ;

-- Seed: the change-request types and MF schemes.
INSERT INTO tbl_WANCTMaster VALUES (1, 'Holding Mode'), (2, 'Dividend Option'), (3, 'Default Bank'), (4, 'Nomination'), (5, 'Contact Details');
INSERT INTO tbl_WANCTSchemeMaster VALUES
  (101, 'Alpha Equity Fund - Growth', 'AMC1', 'AEF', 'G', 'Growth'),
  (102, 'Alpha Equity Fund - Dividend Payout', 'AMC1', 'AEF', 'DP', 'Dividend Payout'),
  (103, 'Alpha Equity Fund - Dividend Reinvestment', 'AMC1', 'AEF', 'DR', 'Dividend Reinvestment'),
  (201, 'Beta Bond Fund - Growth', 'AMC2', 'BBF', 'G', 'Growth');
