-- Web admin database: admin categories, branches and their mappings, special PANs, and the
-- procedures that load an admin (AdminUser) which every admin job starts from.
-- An ACL is "page=id$id|page=…" encrypted as GenericMethods.Encrypt does; page 1 holds the
-- admin's own category.

CREATE TABLE tbl_WACategoryMaster (
  nCategoryId INT PRIMARY KEY,
  sCategoryName VARCHAR(50) NOT NULL
);

CREATE TABLE tbl_WABranchMaster (
  sBranchId VARCHAR(20) PRIMARY KEY,
  sBranchName VARCHAR(100) NOT NULL,
  sAddress VARCHAR(200),
  sCity VARCHAR(50),
  sState VARCHAR(50),
  nStatus INT NOT NULL DEFAULT 1
);

-- The categories an admin may manage.
CREATE TABLE tbl_WAUserCategoryMapping (
  nWAUserId INT NOT NULL,
  nCategoryId INT NOT NULL,
  PRIMARY KEY (nWAUserId, nCategoryId)
);

-- The branches an admin may manage.
CREATE TABLE tbl_WAUserBranchMapping (
  nWAUserId INT NOT NULL,
  sBranchId VARCHAR(20) NOT NULL,
  PRIMARY KEY (nWAUserId, sBranchId)
);

CREATE TABLE tbl_WASpecialPAN (
  sPANId VARCHAR(10) PRIMARY KEY
);

DELIMITER $$
CREATE PROCEDURE stp_WAGetUserDetailsForTWS(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20))
BEGIN
  SELECT nWAUserId AS WAUserId, bODINUser AS ODINUser, nProductAllowed AS ProductAllowed, nCategoryId AS Category,
         sLoginGroupId AS GroupId, IFNULL(sACL, '') AS ACL
  FROM tbl_WAUser WHERE sLoginUserId = p_UserId AND sLoginGroupId = p_GroupId;
END$$

CREATE PROCEDURE stp_WAGetMappedUserDetails(IN p_UserId VARCHAR(20), IN p_GroupId VARCHAR(20))
BEGIN
  SELECT c.nCategoryId, c.sCategoryName
  FROM tbl_WAUserCategoryMapping m JOIN tbl_WACategoryMaster c ON c.nCategoryId = m.nCategoryId
  JOIN tbl_WAUser u ON u.nWAUserId = m.nWAUserId
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId ORDER BY c.nCategoryId;
  SELECT b.sBranchId, b.sBranchName
  FROM tbl_WAUserBranchMapping m JOIN tbl_WABranchMaster b ON b.sBranchId = m.sBranchId
  JOIN tbl_WAUser u ON u.nWAUserId = m.nWAUserId
  WHERE u.sLoginUserId = p_UserId AND u.sLoginGroupId = p_GroupId ORDER BY b.sBranchId;
END$$

CREATE PROCEDURE stp_GetSpecialPANs()
BEGIN
  SELECT sPANId FROM tbl_WASpecialPAN;
END$$
DELIMITER ;

INSERT INTO tbl_WACategoryMaster VALUES (1, 'Super Admin'), (2, 'Broker'), (4, 'Branch Admin'), (8, 'RIA Branch'), (16, 'Broker Trader'), (32, 'Retail'), (100, 'Extended User');
INSERT INTO tbl_WABranchMaster (sBranchId, sBranchName, sCity, sState) VALUES ('BR01', 'Fort Branch', 'Mumbai', 'Maharashtra'), ('BR02', 'Pune Branch', 'Pune', 'Maharashtra');
UPDATE tbl_WAUser SET sACL = '3SpxF3GxSrwt/6XwD8rWH++9B1bzaOFwQ7zzq9q0o5E=' WHERE sLoginUserId = 'ADMIN';
UPDATE tbl_WAUser SET sACL = 'bOynBuPJzHyEEtQItq+mmkhdj7whyIrXH/JuzBum8hA=' WHERE sLoginUserId = 'BRADMIN';
INSERT INTO tbl_WAUserCategoryMapping SELECT u.nWAUserId, c.nCategoryId FROM tbl_WAUser u, tbl_WACategoryMaster c WHERE u.sLoginUserId = 'ADMIN';
INSERT INTO tbl_WAUserCategoryMapping SELECT u.nWAUserId, 32 FROM tbl_WAUser u WHERE u.sLoginUserId = 'BRADMIN';
INSERT INTO tbl_WAUserBranchMapping SELECT u.nWAUserId, b.sBranchId FROM tbl_WAUser u, tbl_WABranchMaster b WHERE u.sLoginUserId = 'ADMIN';
INSERT INTO tbl_WAUserBranchMapping SELECT u.nWAUserId, 'BR01' FROM tbl_WAUser u WHERE u.sLoginUserId = 'BRADMIN';
INSERT INTO tbl_WASpecialPAN VALUES ('AAAAA0000A');
