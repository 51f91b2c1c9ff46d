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
