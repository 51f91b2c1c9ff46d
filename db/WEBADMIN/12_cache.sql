-- Web admin database: what Redis.CommonMethod reads when the cache service does not hold a user:
-- second-level authentication (2FA), ECipher challenges, app MPINs, the user's template and
-- app preferences.

-- The 2FA details are in tbl_WAUserSecondLevelAuth (05_client.sql); the cache also keeps how often
-- the ECipher challenge was regenerated.
ALTER TABLE tbl_WAUserSecondLevelAuth ADD COLUMN nRegenCipherCount INT DEFAULT 0;

CREATE TABLE tbl_WAUserECipherDetails (
  nWAUserId INT PRIMARY KEY,
  sCipherCode VARCHAR(100),
  sChallenge VARCHAR(100),
  nExpired INT DEFAULT 0,
  nTimeValidity BIGINT,
  dtModifiedDate DATETIME
);

CREATE TABLE tbl_WAVEUserMPINDetails (
  nWAUserId INT PRIMARY KEY,
  sMPIN VARCHAR(200),
  sOldMPIN VARCHAR(200),
  sUDID VARCHAR(100),
  nMPINInvalidAttempt INT DEFAULT 0,
  nMPINSkipped INT DEFAULT 0,
  dMPINCreatedTime DATETIME,
  dMPINUpdatedTime DATETIME
);

CREATE TABLE IF NOT EXISTS tbl_WAUserTemplateMapping (
  nWAUserId INT PRIMARY KEY,
  sTemplateId VARCHAR(20)
);

CREATE TABLE tbl_WAVEUserPreference (
  nWAUserId INT PRIMARY KEY,
  bBannedScripSetting BIT DEFAULT 0
);

DELIMITER $$
-- T0 user, T1 template, T2 2FA vendor, T3 banned-scrip setting, T4 MPIN (p_FetchMPIN),
-- T5 PAN, name, DOB and the 2FA details (p_FetchAddnDts).
CREATE PROCEDURE stp_WAGetUserLoginDetails(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20),
  IN p_SecondLevelAuthStatus VARCHAR(10), IN p_ProductCode INT, IN p_FetchMPIN BIT, IN p_FetchBannedScrip BIT,
  IN p_XPLAZAStatus VARCHAR(10), IN p_MPINExpiryDays VARCHAR(10), IN p_FetchAddnDts BIT)
BEGIN
  DECLARE v_WAUserId INT;
  SELECT nWAUserId INTO v_WAUserId FROM tbl_WAUser WHERE sLoginUserId = p_UserId AND sLoginGroupId = p_GroupId;
  SELECT nWAUserId, sLoginUserId, sLoginGroupId, sODINGroupId, nProductAllowed, nCategoryId,
    bLoginThruODIN, bODINUser, sMobileNo, sEmail
  FROM tbl_WAUser WHERE nWAUserId = v_WAUserId;
  SELECT sTemplateId FROM tbl_WAUserTemplateMapping WHERE nWAUserId = v_WAUserId;
  SELECT nVendorId FROM tbl_WAUserSecondLevelAuth WHERE nWAUserId = v_WAUserId;
  SELECT bBannedScripSetting FROM tbl_WAVEUserPreference WHERE nWAUserId = v_WAUserId AND p_FetchBannedScrip = 1;
  SELECT sMPIN, nMPINInvalidAttempt, nMPINSkipped, dMPINCreatedTime, dMPINUpdatedTime
  FROM tbl_WAVEUserMPINDetails WHERE nWAUserId = v_WAUserId AND p_FetchMPIN = 1;
  SELECT u.sPANNo AS sPAN, CONCAT_WS(' ', u.sFirstName, u.sLastName) AS sUserName, u.sDOB,
    s.sTokenId, s.nVendorId, s.nAuthStatus, s.nLoginAttempts, s.nTokenState, s.nLoginLevelStatus AS bLoginLevelStatus,
    s.nTransLevelStatus AS bTransLevelStatus, s.nRegenCipherCount, u.sPTN
  FROM tbl_WAUser u LEFT JOIN tbl_WAUserSecondLevelAuth s ON s.nWAUserId = u.nWAUserId
  WHERE u.nWAUserId = v_WAUserId AND p_FetchAddnDts = 1;
END$$

-- The app MPIN; a null group matches the user id alone. nExpDaysRem: days left of p_MPINExpiryDays.
CREATE PROCEDURE stp_WAVE_GetUserMPINDetails(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20), IN p_MPINExpiryDays VARCHAR(10))
BEGIN
  SELECT m.sMPIN, m.sUDID, m.nMPINInvalidAttempt, m.nMPINSkipped, m.dMPINCreatedTime, m.dMPINUpdatedTime, m.sOldMPIN,
    CAST(IFNULL(CAST(NULLIF(p_MPINExpiryDays, '') AS SIGNED) - DATEDIFF(NOW(), m.dMPINUpdatedTime), 0) AS INT) AS nExpDaysRem
  FROM tbl_WAVEUserMPINDetails m JOIN tbl_WAUser u ON u.nWAUserId = m.nWAUserId
  WHERE u.sLoginUserId = p_UserId AND (p_GroupId IS NULL OR u.sLoginGroupId = p_GroupId);
END$$

-- T0 user with PTN, T1 2FA details, T2 ECipher challenge.
CREATE PROCEDURE stp_WAGetUserLogin2FADetails(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20))
BEGIN
  DECLARE v_WAUserId INT;
  SELECT nWAUserId INTO v_WAUserId FROM tbl_WAUser WHERE sLoginUserId = p_UserId AND sLoginGroupId = p_GroupId;
  SELECT nWAUserId, sLoginUserId, sLoginGroupId, sMobileNo, sEmail, sPANNo AS sPAN, sDOB, sPTN
  FROM tbl_WAUser WHERE nWAUserId = v_WAUserId;
  SELECT sTokenId, nVendorId, nAuthStatus, nLoginAttempts, nTokenState, nLoginLevelStatus AS bLoginLevelStatus,
    nTransLevelStatus AS bTransLevelStatus, nRegenCipherCount
  FROM tbl_WAUserSecondLevelAuth WHERE nWAUserId = v_WAUserId;
  SELECT sCipherCode, sChallenge, nExpired, nTimeValidity, dtModifiedDate
  FROM tbl_WAUserECipherDetails WHERE nWAUserId = v_WAUserId;
END$$

CREATE PROCEDURE stp_WAGetUserLoginECipherDetails(IN p_WAUserId INT)
BEGIN
  SELECT sCipherCode, sChallenge, nExpired, nTimeValidity, dtModifiedDate
  FROM tbl_WAUserECipherDetails WHERE nWAUserId = p_WAUserId;
END$$
DELIMITER ;
