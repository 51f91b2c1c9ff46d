-- Admin sign-in, sessions and the admin's scope (AdminUser): sessions, connection log,
-- ODIN categories, recommendation tags, and the procedures of the login, logout, session checks
-- and scope lookups.
-- Login codes (stp_WAAuthenticateUser, texts in Messages.xml): 10000 success, 10001 wrong password,
-- 10002 unknown (or deleted) user, 10003 locked (3 wrong passwords), 10004 success with the password
-- expiring within 7 days, 10005 password expired (90 days), 10006 password changed, 10007 an open
-- session elsewhere (login again with force logout), 10008 inactive user, 10019 success but the
-- password must be changed, 10020 success after the open session was logged out, 11000 success of
-- a user who logs in through ODIN. With SSO on for the user the gateway checks the password: past the
-- lock, status and open-session checks the answer is 10000 and the gateway's code decides.

-- Set when an administrator resets a password: the user must change it at the next login.
ALTER TABLE tbl_WAUser ADD COLUMN IF NOT EXISTS bChangePwdOnLogin BIT NOT NULL DEFAULT 0;

-- The one open session of a user.
CREATE TABLE tbl_WAUserSession (
  nWAUserId INT PRIMARY KEY,
  sSessionId VARCHAR(100) NOT NULL,
  sIPAddress VARCHAR(50),
  sTransactionId VARCHAR(100),
  dtLoginTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Every login, closed at logout.
CREATE TABLE tbl_WAConnectionLog (
  nLogId INT AUTO_INCREMENT PRIMARY KEY,
  nWAUserId INT NOT NULL,
  sLoginUserId VARCHAR(20) NOT NULL,
  sLoginGroupId VARCHAR(20) NOT NULL,
  sSessionId VARCHAR(100),
  sIPAddress VARCHAR(50),
  bAdminLogin BIT NOT NULL DEFAULT 0,
  nCode INT,
  dtLoginTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  dtLogoutTime DATETIME NULL,
  sLogoutIP VARCHAR(50)
);

CREATE TABLE tbl_WAODINCategoryMaster (
  nODINCategory INT PRIMARY KEY,
  sCategoryDesc VARCHAR(50) NOT NULL
);

CREATE TABLE tbl_WARecommendationTag (
  nTagId INT AUTO_INCREMENT PRIMARY KEY,
  sTagName VARCHAR(50) NOT NULL,
  bPremium BIT NOT NULL DEFAULT 0,
  nStatus INT NOT NULL DEFAULT 1
);

DELIMITER $$
CREATE PROCEDURE stp_WAAuthenticateUser(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Password VARCHAR(200), IN p_NewPassword VARCHAR(200),
  IN p_IPAddress VARCHAR(50), IN p_SessionId VARCHAR(100), IN p_ForceLogout TINYINT, IN p_AdminFlag TINYINT, IN p_SSOEnabled TINYINT)
BEGIN
  DECLARE v_Id INT;
  DECLARE v_Password VARCHAR(200);
  DECLARE v_Status INT;
  DECLARE v_Attempts INT;
  DECLARE v_DaysLeft INT;
  DECLARE v_ODIN INT;
  DECLARE v_ChangePwd INT;
  DECLARE v_LastLogin DATETIME;
  DECLARE v_OpenSession VARCHAR(100);
  DECLARE v_Code INT DEFAULT 10000;

  SET v_Id = (SELECT nWAUserId FROM tbl_WAUser WHERE sLoginUserId = p_UserId AND sLoginGroupId = p_GroupId);
  IF v_Id IS NULL THEN
    SET v_Code = 10002;
  ELSE
    SELECT sPassword, nStatus, nLoginAttempts, 90 - DATEDIFF(NOW(), IFNULL(dtPasswordChanged, NOW())), bODINUser AND bLoginThruODIN, bChangePwdOnLogin, dtLastLogin
      INTO v_Password, v_Status, v_Attempts, v_DaysLeft, v_ODIN, v_ChangePwd, v_LastLogin
      FROM tbl_WAUser WHERE nWAUserId = v_Id;
    SET v_OpenSession = (SELECT sSessionId FROM tbl_WAUserSession WHERE nWAUserId = v_Id AND sSessionId <> IFNULL(p_SessionId, ''));
    IF v_Status = 3 THEN
      SET v_Code = 10002;
    ELSEIF v_Status <> 1 THEN
      SET v_Code = 10008;
    ELSEIF v_Attempts >= 3 THEN
      SET v_Code = 10003;
    ELSEIF IFNULL(p_SSOEnabled, 0) = 0 AND IFNULL(v_Password, '') <> IFNULL(p_Password, '') THEN
      UPDATE tbl_WAUser SET nLoginAttempts = nLoginAttempts + 1 WHERE nWAUserId = v_Id;
      SET v_Code = 10001;
    ELSEIF v_OpenSession IS NOT NULL AND p_ForceLogout = 0 THEN
      SET v_Code = 10007;
    ELSEIF p_SSOEnabled = 1 THEN
      SET v_Code = 10000;
    ELSEIF IFNULL(p_NewPassword, '') <> '' THEN
      UPDATE tbl_WAUser SET sPassword = p_NewPassword, dtPasswordChanged = NOW(), bChangePwdOnLogin = 0 WHERE nWAUserId = v_Id;
      SET v_DaysLeft = 90;
      SET v_Code = 10006;
    ELSEIF v_DaysLeft <= 0 THEN
      SET v_Code = 10005;
    ELSEIF v_OpenSession IS NOT NULL THEN
      SET v_Code = 10020;
    ELSEIF v_ODIN = 1 THEN
      SET v_Code = 11000;
    ELSEIF v_ChangePwd = 1 THEN
      SET v_Code = 10019;
    ELSEIF v_DaysLeft <= 7 THEN
      SET v_Code = 10004;
    END IF;

    IF v_Code IN (10000, 10004, 10006, 10019, 10020, 11000) THEN
      -- A login replaces the user's open session (forced logout): its log row is closed.
      UPDATE tbl_WAConnectionLog SET dtLogoutTime = NOW(), sLogoutIP = p_IPAddress WHERE nWAUserId = v_Id AND dtLogoutTime IS NULL;
      REPLACE INTO tbl_WAUserSession (nWAUserId, sSessionId, sIPAddress, sTransactionId, dtLoginTime)
        VALUES (v_Id, p_SessionId, p_IPAddress, p_SessionId, NOW());
      INSERT INTO tbl_WAConnectionLog (nWAUserId, sLoginUserId, sLoginGroupId, sSessionId, sIPAddress, bAdminLogin, nCode)
        SELECT nWAUserId, sLoginUserId, sLoginGroupId, p_SessionId, p_IPAddress, IFNULL(p_AdminFlag, 0), v_Code FROM tbl_WAUser WHERE nWAUserId = v_Id;
      UPDATE tbl_WAUser SET nLoginAttempts = 0, dtLastLogin = NOW() WHERE nWAUserId = v_Id;
    END IF;
  END IF;

  SELECT v_Code AS Code, IFNULL(v_Id, 0) AS WAUserId, IFNULL(u.bODINUser, 0) AS OdinUser, IFNULL(u.nProductAllowed, 0) AS ProductAllowed,
         IFNULL(DATE_FORMAT(v_LastLogin, '%d/%m/%Y %H:%i:%s'), '') AS UserLastLogonTime, IFNULL(u.nCategoryId, 0) AS Category,
         IFNULL(v_DaysLeft, 0) AS NoOfDaysForPwdExpiry, IFNULL(u.sLoginGroupId, p_GroupId) AS GroupId, IFNULL(u.sACL, '') AS ACL
  FROM (SELECT 1 AS n) d LEFT JOIN tbl_WAUser u ON u.nWAUserId = v_Id;
END$$

-- Logout: closes the user's connection-log row, deletes the session and the SSO token. p_OCToken is the
-- OneClick token of the session; it goes with the session row.
CREATE PROCEDURE stp_WADeleteSession(IN p_WAUserId INT, IN p_IPAddress VARCHAR(50), IN p_OCToken VARCHAR(100))
BEGIN
  UPDATE tbl_WAConnectionLog SET dtLogoutTime = NOW(), sLogoutIP = p_IPAddress WHERE nWAUserId = p_WAUserId AND dtLogoutTime IS NULL;
  DELETE FROM tbl_WAUserSession WHERE nWAUserId = p_WAUserId;
  UPDATE tbl_WASSOUser SET sSSOTokenId = NULL WHERE nWAUserId = p_WAUserId;
END$$

-- The SSO gateway's token of the user's login (read by SSOUser, sent at an admin's logout of the user).
CREATE PROCEDURE stp_WASaveSSOToken(IN p_WAUserId INT, IN p_SSOTokenId VARCHAR(100))
BEGIN
  UPDATE tbl_WASSOUser SET sSSOTokenId = p_SSOTokenId WHERE nWAUserId = p_WAUserId;
END$$

-- 1 when the session is the user's open session, else 0.
CREATE PROCEDURE stp_WACheckSession(IN p_WAUserId INT, IN p_SessionId VARCHAR(100))
BEGIN
  DECLARE v_Valid INT DEFAULT 0;
  SELECT COUNT(*) INTO v_Valid FROM tbl_WAUserSession WHERE nWAUserId = p_WAUserId AND sSessionId = p_SessionId;
  SELECT v_Valid AS nValid;
END$$

-- As stp_WACheckSession, then the transaction id of the user's open session.
CREATE PROCEDURE stp_WACheckSessionForSSO(IN p_WAUserId INT, IN p_SessionId VARCHAR(100))
BEGIN
  DECLARE v_Valid INT DEFAULT 0;
  SELECT COUNT(*) INTO v_Valid FROM tbl_WAUserSession WHERE nWAUserId = p_WAUserId AND sSessionId = p_SessionId;
  SELECT v_Valid AS nValid;
  SELECT sTransactionId FROM tbl_WAUserSession WHERE nWAUserId = p_WAUserId;
END$$

-- Dealers and sub-brokers (category 16) of a branch.
CREATE PROCEDURE stp_WAGetAllMappedDealerSubBrokers(IN p_BranchId VARCHAR(20))
BEGIN
  SELECT u.nWAUserId, u.sLoginUserId, u.sLoginGroupId, u.sFirstName, u.sLastName, u.nCategoryId, u.sBranchId, u.nStatus
  FROM tbl_WAUser u
  WHERE u.nCategoryId = 16 AND u.nStatus <> 3
    AND (u.sBranchId = p_BranchId OR EXISTS (SELECT 1 FROM tbl_WAUserBranchMapping m WHERE m.nWAUserId = u.nWAUserId AND m.sBranchId = p_BranchId))
  ORDER BY u.sLoginUserId;
END$$

-- Retail users (category 32) of the admin's branches (the user's branch or group is a mapped
-- branch) and those mapped to the admin as dealer; p_AllStatuses 0 leaves deleted users out.
CREATE PROCEDURE stp_WAGetMappedRetailUsers(IN p_AdminId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_AllStatuses INT)
BEGIN
  SELECT DISTINCT r.nWAUserId, r.sLoginUserId, r.sLoginGroupId, r.bODINUser, r.sManagerIP, r.nProductAllowed, r.nStatus, r.sFirstName, r.sLastName, r.sBranchId
  FROM tbl_WAUser a LEFT JOIN tbl_WAUserBranchMapping m ON m.nWAUserId = a.nWAUserId
  JOIN tbl_WAUser r ON r.sBranchId = m.sBranchId OR r.sLoginGroupId = m.sBranchId
    OR EXISTS (SELECT 1 FROM tbl_WAUserDealerMapping d WHERE d.nDealerId = a.nWAUserId AND d.nWAUserId = r.nWAUserId)
  WHERE a.sLoginUserId = p_AdminId AND a.sLoginGroupId = p_GroupId AND r.nCategoryId = 32 AND (p_AllStatuses = 1 OR r.nStatus <> 3)
  ORDER BY r.sLoginUserId;
END$$

-- The admin's retail users without the deleted ones. p_Mode is not used.
CREATE PROCEDURE stp_WAGetAllMappedRetailUsers(IN p_AdminId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Mode INT)
BEGIN
  CALL stp_WAGetMappedRetailUsers(p_AdminId, p_GroupId, 0);
END$$

-- The admin's retail users of every status. p_Mode is not used.
CREATE PROCEDURE stp_WAGetAllMappedRetailUsersWithStatus(IN p_AdminId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_Mode INT)
BEGIN
  CALL stp_WAGetMappedRetailUsers(p_AdminId, p_GroupId, 1);
END$$

-- One ODIN category, or all of them when p_CategoryId is empty or 0.
CREATE PROCEDURE stp_WAGetODINCategory(IN p_CategoryId VARCHAR(10))
BEGIN
  SELECT nODINCategory, sCategoryDesc FROM tbl_WAODINCategoryMaster
  WHERE IFNULL(p_CategoryId, '') IN ('', '0') OR nODINCategory = p_CategoryId
  ORDER BY nODINCategory;
END$$

CREATE PROCEDURE stp_GetRecommendationTags()
BEGIN
  SELECT nTagId, sTagName, bPremium FROM tbl_WARecommendationTag WHERE nStatus = 1 ORDER BY nTagId;
END$$

-- Logins between two dates (dd/MM/yyyy, empty = open). An admin (p_IsAdmin 1/Y/TRUE) sees every
-- user's logins, narrowed by p_UserId/p_GroupId when given; others see only their own.
CREATE PROCEDURE stp_WAGetConnectionLogInfo(IN p_LoginUserId VARCHAR(20), IN p_LoginGroupId VARCHAR(20), IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20),
  IN p_FromDate VARCHAR(20), IN p_ToDate VARCHAR(20), IN p_IsAdmin VARCHAR(10))
BEGIN
  SELECT l.nLogId, l.sLoginUserId, l.sLoginGroupId, l.sIPAddress, l.sSessionId, l.nCode, l.dtLoginTime, l.dtLogoutTime, l.sLogoutIP
  FROM tbl_WAConnectionLog l
  WHERE (IFNULL(p_UserId, '') = '' OR l.sLoginUserId = p_UserId)
    AND (IFNULL(p_GroupId, '') = '' OR l.sLoginGroupId = p_GroupId)
    AND (UPPER(IFNULL(p_IsAdmin, '')) IN ('1', 'Y', 'TRUE') OR (l.sLoginUserId = p_LoginUserId AND l.sLoginGroupId = p_LoginGroupId))
    AND (IFNULL(p_FromDate, '') = '' OR l.dtLoginTime >= STR_TO_DATE(p_FromDate, '%d/%m/%Y'))
    AND (IFNULL(p_ToDate, '') = '' OR l.dtLoginTime < STR_TO_DATE(p_ToDate, '%d/%m/%Y') + INTERVAL 1 DAY)
  ORDER BY l.nLogId DESC;
END$$
DELIMITER ;

INSERT INTO tbl_WAODINCategoryMaster VALUES (1, 'Normal'), (2, 'HNI'), (3, 'Dealer Client'), (4, 'NRI');
INSERT INTO tbl_WARecommendationTag (sTagName, bPremium) VALUES ('Intraday', 0), ('Positional', 0), ('Long Term', 0), ('Premium Picks', 1);
