-- Dealer–user mappings (User.DealersAndBalances, User.DetailUpload upload): the staging table both paths bulk-copy into,
-- the mapping table, and the procedures that save and read mappings.

-- Staging rows. SaveUserDealerMappings copies by ordinal (source 0..4 → columns 1, 2, 3, 4, 8);
-- the sheet upload (User.DetailUpload UploadUserMappingDetails) copies by name.
CREATE TABLE tbl_WAUserDealerMappingTemp (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  sTransactionId VARCHAR(100),
  sUserId VARCHAR(20),
  sDealerId VARCHAR(20),
  sGroupId VARCHAR(20),
  nDefaultProduct INT DEFAULT 0,
  nAction INT DEFAULT 1,
  nStatus INT DEFAULT 0,
  sEnteredBy VARCHAR(20),
  dtEnteredOn DATETIME DEFAULT CURRENT_TIMESTAMP
);

-- A retail user (nWAUserId) mapped to a dealer (the admin's nWAUserId).
CREATE TABLE tbl_WAUserDealerMapping (
  nWAUserId INT NOT NULL,
  nDealerId INT NOT NULL,
  nDefaultProduct INT NOT NULL DEFAULT 0,
  sEnteredBy VARCHAR(20),
  dtEnteredOn DATETIME DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (nWAUserId, nDealerId)
);

DELIMITER $$
-- Users of category p_CategoryId connected to user p_UserId, from either side of a mapping.
CREATE PROCEDURE stp_WAGetConnectedUsersList(IN p_UserId INT, IN p_CategoryId INT)
BEGIN
  SELECT u.nWAUserId, u.sLoginUserId, u.sLoginGroupId, u.sFirstName, u.sLastName, u.nCategoryId, m.nDefaultProduct
  FROM tbl_WAUserDealerMapping m
  JOIN tbl_WAUser u ON u.nWAUserId = IF(m.nDealerId = p_UserId, m.nWAUserId, m.nDealerId)
  WHERE (m.nDealerId = p_UserId OR m.nWAUserId = p_UserId) AND u.nCategoryId = p_CategoryId
  ORDER BY u.sLoginUserId;
END$$

-- Applies a staged transaction: each dealer in it gets exactly its staged users of category
-- p_CategoryId (earlier mappings of that dealer to users of that category are replaced).
CREATE PROCEDURE stp_WASaveUserDealerMapping(IN p_TransactionId VARCHAR(100), IN p_EnteredBy VARCHAR(20), IN p_CategoryId INT)
BEGIN
  DELETE m FROM tbl_WAUserDealerMapping m
  JOIN tbl_WAUser u ON u.nWAUserId = m.nWAUserId AND u.nCategoryId = p_CategoryId
  JOIN tbl_WAUser d ON d.nWAUserId = m.nDealerId
  WHERE d.sLoginUserId IN (SELECT t.sDealerId FROM tbl_WAUserDealerMappingTemp t WHERE t.sTransactionId = p_TransactionId);
  INSERT IGNORE INTO tbl_WAUserDealerMapping (nWAUserId, nDealerId, nDefaultProduct, sEnteredBy)
  SELECT u.nWAUserId, d.nWAUserId, IFNULL(t.nDefaultProduct, 0), p_EnteredBy
  FROM tbl_WAUserDealerMappingTemp t
  JOIN tbl_WAUser u ON u.sLoginUserId = t.sUserId AND u.sLoginGroupId = t.sGroupId AND u.nCategoryId = p_CategoryId
  JOIN tbl_WAUser d ON d.sLoginUserId = t.sDealerId AND d.nCategoryId <> 32
  WHERE t.sTransactionId = p_TransactionId AND IFNULL(t.nAction, 1) <> 0;
  DELETE FROM tbl_WAUserDealerMappingTemp WHERE sTransactionId = p_TransactionId;
END$$

-- The dealers a user is mapped to.
CREATE PROCEDURE stp_WAGetUserDealerMappings(IN p_UserId INT)
BEGIN
  SELECT d.nWAUserId AS nDealerId, d.sLoginUserId, d.sLoginGroupId, d.sFirstName, d.sLastName, m.nDefaultProduct
  FROM tbl_WAUserDealerMapping m JOIN tbl_WAUser d ON d.nWAUserId = m.nDealerId
  WHERE m.nWAUserId = p_UserId ORDER BY d.sLoginUserId;
END$$

-- The users of a dealer: indicator 'M' (or empty) the mapped users, 'U' the retail users not mapped to it.
CREATE PROCEDURE stp_WAGetDealerUserMappings(IN p_DealerId VARCHAR(20), IN p_Indicator VARCHAR(5))
BEGIN
  IF p_Indicator = 'U' THEN
    SELECT u.nWAUserId, u.sLoginUserId, u.sLoginGroupId, u.sFirstName, u.sLastName, 0 AS nDefaultProduct
    FROM tbl_WAUser u
    WHERE u.nCategoryId = 32 AND NOT EXISTS (SELECT 1 FROM tbl_WAUserDealerMapping m
      WHERE m.nWAUserId = u.nWAUserId AND CAST(m.nDealerId AS CHAR) = p_DealerId)
    ORDER BY u.sLoginUserId;
  ELSE
    SELECT u.nWAUserId, u.sLoginUserId, u.sLoginGroupId, u.sFirstName, u.sLastName, m.nDefaultProduct
    FROM tbl_WAUserDealerMapping m JOIN tbl_WAUser u ON u.nWAUserId = m.nWAUserId
    WHERE CAST(m.nDealerId AS CHAR) = p_DealerId ORDER BY u.sLoginUserId;
  END IF;
END$$
DELIMITER ;
