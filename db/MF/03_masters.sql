-- MF database: the mutual-fund masters (UserMaster.CreateMasterCache).

CREATE TABLE tbl_MFMasters (
  nCacheItemId INT NOT NULL,
  sCode VARCHAR(20) NOT NULL,
  sDescription VARCHAR(100) NOT NULL,
  PRIMARY KEY (nCacheItemId, sCode)
);

DELIMITER $$
CREATE PROCEDURE stp_MFGetMasters(IN p_CacheItemId INT)
BEGIN
  SELECT sCode, sDescription FROM tbl_MFMasters WHERE nCacheItemId = p_CacheItemId ORDER BY sCode;
END$$
DELIMITER ;

-- 1 = AMCs, 2 = scheme types.
INSERT INTO tbl_MFMasters VALUES
  (1, 'HDFCMF', 'HDFC Mutual Fund'), (1, 'SBIMF', 'SBI Mutual Fund'),
  (2, 'EQ', 'Equity'), (2, 'DEBT', 'Debt');
