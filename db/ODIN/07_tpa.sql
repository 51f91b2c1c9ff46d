-- ODIN database: third-party (vendor) codes of scrips (TPA code mapping upload, User.OTPAndSSO
-- UploadTPACodeMapping): the scrips stp_IsValidScrip checks, the staging table, the mapping table
-- and the upload procedure. nMarketSegmentId is the mapped segment (Common.ConvertToMappedSegmentId).

CREATE TABLE tbl_MUScripMaster (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  PRIMARY KEY (nMarketSegmentId, nToken)
);

-- Staged rows of an upload, keyed by the uploading admin (sEnteredBy).
CREATE TABLE tbl_MUBulkTPACodeMapping (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  sSegmentName VARCHAR(20), nMarketSegmentId INT, sSymbol VARCHAR(50), nInternalCode INT,
  sVendorName VARCHAR(10), sVendorCode VARCHAR(20), nStatus INT, sEnteredBy VARCHAR(20),
  nError INT NOT NULL DEFAULT 0
);

-- A vendor's code for a scrip; nStatus 1 active, 0 inactive.
CREATE TABLE tbl_MUTPACodeMapping (
  nMarketSegmentId INT NOT NULL,
  nInternalCode INT NOT NULL,
  sVendorName VARCHAR(10) NOT NULL,
  sSymbol VARCHAR(50),
  sVendorCode VARCHAR(20) NOT NULL,
  nStatus INT NOT NULL DEFAULT 1,
  sEnteredBy VARCHAR(20),
  dtEnteredOn DATETIME DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (nMarketSegmentId, nInternalCode, sVendorName)
);

-- Errors of the last upload of an admin (rows as the upload's result table).
CREATE TABLE tbl_MUTPAUploadErrorLog (
  nId INT AUTO_INCREMENT PRIMARY KEY,
  sEnteredBy VARCHAR(20), sSegmentName VARCHAR(20), nMarketSegmentId INT, sSymbol VARCHAR(50), nInternalCode INT,
  sVendorName VARCHAR(10), sVendorCode VARCHAR(20), nStatus INT, sErrorMessage VARCHAR(500)
);

DELIMITER $$
-- 1 when the scrip (mapped segment, token, symbol) exists, else 0.
CREATE PROCEDURE stp_IsValidScrip(IN p_SegmentId VARCHAR(20), IN p_Code VARCHAR(20), IN p_Symbol VARCHAR(50))
BEGIN
  DECLARE v_Valid INT DEFAULT 0;
  IF EXISTS (SELECT 1 FROM tbl_MUScripMaster WHERE CAST(nMarketSegmentId AS CHAR) = p_SegmentId AND CAST(nToken AS CHAR) = p_Code AND sSymbol = p_Symbol) THEN
    SET v_Valid = 1;
  END IF;
  SELECT v_Valid AS nResult;
END$$

-- Applies the admin's staged rows: a row whose scrip is unknown, or whose vendor code another scrip
-- of the vendor already has, fails; the others add or update the mapping. Returns the summary
-- (ErrorRecords) and the failed rows.
CREATE PROCEDURE stp_MUUploadTPACodeMapping(IN p_UserId VARCHAR(20))
BEGIN
  DECLARE v_Errors INT DEFAULT 0;
  DELETE FROM tbl_MUTPAUploadErrorLog WHERE sEnteredBy = p_UserId;
  UPDATE tbl_MUBulkTPACodeMapping b SET b.nError = 1 WHERE b.sEnteredBy = p_UserId AND NOT EXISTS (SELECT 1 FROM tbl_MUScripMaster s
    WHERE s.nMarketSegmentId = b.nMarketSegmentId AND s.nToken = b.nInternalCode AND s.sSymbol = b.sSymbol);
  -- A vendor code already mapped, or staged earlier in the batch, for another scrip of the vendor.
  UPDATE tbl_MUBulkTPACodeMapping b SET b.nError = 2 WHERE b.sEnteredBy = p_UserId AND b.nError = 0
    AND (EXISTS (SELECT 1 FROM tbl_MUTPACodeMapping m WHERE m.sVendorName = b.sVendorName AND m.sVendorCode = b.sVendorCode
           AND NOT (m.nMarketSegmentId = b.nMarketSegmentId AND m.nInternalCode = b.nInternalCode))
      OR EXISTS (SELECT 1 FROM tbl_MUBulkTPACodeMapping o WHERE o.sEnteredBy = p_UserId AND o.nId < b.nId AND o.sVendorName = b.sVendorName
           AND o.sVendorCode = b.sVendorCode AND NOT (o.nMarketSegmentId = b.nMarketSegmentId AND o.nInternalCode = b.nInternalCode)));
  INSERT INTO tbl_MUTPAUploadErrorLog (sEnteredBy, sSegmentName, nMarketSegmentId, sSymbol, nInternalCode, sVendorName, sVendorCode, nStatus, sErrorMessage)
  SELECT sEnteredBy, sSegmentName, nMarketSegmentId, sSymbol, nInternalCode, sVendorName, sVendorCode, nStatus,
    IF(nError = 1, 'Scrip does not exist | ', 'Vendor Code already mapped to another scrip | ')
  FROM tbl_MUBulkTPACodeMapping WHERE sEnteredBy = p_UserId AND nError > 0 ORDER BY nId;
  INSERT INTO tbl_MUTPACodeMapping (nMarketSegmentId, nInternalCode, sVendorName, sSymbol, sVendorCode, nStatus, sEnteredBy)
  SELECT nMarketSegmentId, nInternalCode, sVendorName, sSymbol, sVendorCode, nStatus, sEnteredBy
  FROM tbl_MUBulkTPACodeMapping WHERE sEnteredBy = p_UserId AND nError = 0
  ON DUPLICATE KEY UPDATE sVendorCode = VALUES(sVendorCode), nStatus = VALUES(nStatus), sEnteredBy = VALUES(sEnteredBy);
  DELETE FROM tbl_MUBulkTPACodeMapping WHERE sEnteredBy = p_UserId;
  SELECT COUNT(*) INTO v_Errors FROM tbl_MUTPAUploadErrorLog WHERE sEnteredBy = p_UserId;
  SELECT v_Errors AS ErrorRecords;
  SELECT sSegmentName AS SegmentName, CAST(nMarketSegmentId AS CHAR) AS SegmentId, sSymbol AS Name, CAST(nInternalCode AS CHAR) AS Code,
    sVendorName AS VendorName, sVendorCode AS VendorCode, CAST(nStatus AS CHAR) AS Status, sErrorMessage AS ErrorMessage
  FROM tbl_MUTPAUploadErrorLog WHERE sEnteredBy = p_UserId ORDER BY nId;
END$$
DELIMITER ;

INSERT INTO tbl_MUScripMaster VALUES (1, 2885, 'RELIANCE'), (1, 11536, 'TCS'), (8, 500325, 'RELIANCE');
