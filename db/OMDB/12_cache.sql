-- OMDB (an ODIN user's order-manager database): the user's ODIN password, either already in TDS
-- form (bPasswordInTDS = 1: the Triple DES bytes) or compressed (bPasswordInTDS = 0).

CREATE TABLE tbl_ODINUserPassword (
  sUserId VARCHAR(20) PRIMARY KEY,
  bPasswordInTDS BIT NOT NULL DEFAULT 0,
  sODINPassword VARBINARY(200)
);

DELIMITER $$
CREATE PROCEDURE stp_ODINGetUserODINPassword(IN p_UserId VARCHAR(20))
BEGIN
  SELECT bPasswordInTDS, sODINPassword FROM tbl_ODINUserPassword WHERE sUserId = p_UserId;
END$$
DELIMITER ;

-- I12U01: Odin@123 in TDS form; I12U02: Odin@456 compressed.
INSERT INTO tbl_ODINUserPassword VALUES
  ('I12U01', 1, 0xF67B1F395AE9AD757133F3AE1227F12F),
  ('I12U02', 0, 0x1F8B0800000000000003F34FC9CC7330313503003EB2623608000000);
