-- ODIN order-manager database: the manager version and the ODIN user's profile copy
-- that the web admin updates when it saves an ODIN client.

CREATE TABLE tbl_OMManagerVersion (
  sManagerVersion VARCHAR(20) NOT NULL
);

CREATE TABLE tbl_OMUserProfile (
  sUserId VARCHAR(20) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  nStatus INT DEFAULT 1,
  nCategoryId INT,
  nProductAllowed INT DEFAULT 0,
  sFirstName VARCHAR(50),
  sLastName VARCHAR(50),
  sPANNo VARCHAR(10),
  sAddress1 VARCHAR(200),
  sAddress2 VARCHAR(200),
  sAddress3 VARCHAR(200),
  sCity VARCHAR(40),
  sState VARCHAR(40),
  sPincode VARCHAR(10),
  dtUpdatedOn DATETIME DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (sUserId, sGroupId)
);

INSERT INTO tbl_OMManagerVersion VALUES ('10.0.0.1');

DELIMITER $$
CREATE FUNCTION fn_OMXmlText(p_Xml LONGTEXT, p_Path VARCHAR(500)) RETURNS TEXT
BEGIN
  RETURN REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(ExtractValue(p_Xml, p_Path),
    '&lt;', '<'), '&gt;', '>'), '&quot;', '"'), '&apos;', ''''), '&amp;', '&');
END$$

CREATE PROCEDURE stp_GetUserManagerVersion()
BEGIN
  SELECT sManagerVersion FROM tbl_OMManagerVersion LIMIT 1;
END$$

-- Applies the basic and contact sections of one <UserDetails> document to the ODIN user's
-- profile copy (the user is added if the order manager does not have it yet).
CREATE PROCEDURE stp_ODINUpdateUserDetails(IN p_UserXML LONGTEXT)
BEGIN
  DECLARE v_UserId, v_GroupId VARCHAR(20);
  SET v_UserId = fn_OMXmlText(p_UserXML, '/UserDetails/@ClientId');
  SET v_GroupId = fn_OMXmlText(p_UserXML, '/UserDetails/@GroupId');
  INSERT IGNORE INTO tbl_OMUserProfile (sUserId, sGroupId) VALUES (v_UserId, v_GroupId);
  IF ExtractValue(p_UserXML, 'count(/UserDetails/BasicInformation)') > 0 THEN
    UPDATE tbl_OMUserProfile SET
      nCategoryId = IFNULL(NULLIF(fn_OMXmlText(p_UserXML, '/UserDetails/BasicInformation/CategoryId'), ''), nCategoryId),
      nProductAllowed = IFNULL(NULLIF(fn_OMXmlText(p_UserXML, '/UserDetails/BasicInformation/ProductsAllowed'), ''), nProductAllowed)
    WHERE sUserId = v_UserId AND sGroupId = v_GroupId;
  END IF;
  IF ExtractValue(p_UserXML, 'count(/UserDetails/ContactDetails)') > 0 THEN
    UPDATE tbl_OMUserProfile SET
      sFirstName = fn_OMXmlText(p_UserXML, '/UserDetails/ContactDetails/FirstName'),
      sLastName = fn_OMXmlText(p_UserXML, '/UserDetails/ContactDetails/LastName'),
      sPANNo = fn_OMXmlText(p_UserXML, '/UserDetails/ContactDetails/PanNo'),
      sAddress1 = fn_OMXmlText(p_UserXML, '/UserDetails/ContactDetails/Address1'),
      sAddress2 = fn_OMXmlText(p_UserXML, '/UserDetails/ContactDetails/Address2'),
      sAddress3 = fn_OMXmlText(p_UserXML, '/UserDetails/ContactDetails/Address3'),
      sCity = fn_OMXmlText(p_UserXML, '/UserDetails/ContactDetails/City'),
      sState = fn_OMXmlText(p_UserXML, '/UserDetails/ContactDetails/State'),
      sPincode = fn_OMXmlText(p_UserXML, '/UserDetails/ContactDetails/PinCode')
    WHERE sUserId = v_UserId AND sGroupId = v_GroupId;
  END IF;
  UPDATE tbl_OMUserProfile SET nStatus = IFNULL(NULLIF(fn_OMXmlText(p_UserXML, '/UserDetails/@Status'), ''), nStatus),
    dtUpdatedOn = NOW() WHERE sUserId = v_UserId AND sGroupId = v_GroupId;
END$$
DELIMITER ;
