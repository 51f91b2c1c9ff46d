-- ODIN user templates (User.ChangeRequests GetUserTemplates).
CREATE TABLE tbl_ODINUserTemplate (
  nTemplateId INT AUTO_INCREMENT PRIMARY KEY,
  sTemplateName VARCHAR(50) NOT NULL,
  sTemplateDesc VARCHAR(200),
  nCategoryId INT NOT NULL DEFAULT 32
);

DELIMITER $$
-- Criteria "1": names starting with the text; "2": names containing it; else the exact name.
CREATE PROCEDURE stp_GetUserTemplate(IN p_SearchText VARCHAR(50), IN p_Criteria VARCHAR(5))
BEGIN
  SELECT nTemplateId, sTemplateName, sTemplateDesc, nCategoryId FROM tbl_ODINUserTemplate
  WHERE (p_Criteria = '1' AND sTemplateName LIKE CONCAT(p_SearchText, '%'))
     OR (p_Criteria = '2' AND sTemplateName LIKE CONCAT('%', p_SearchText, '%'))
     OR (p_Criteria NOT IN ('1', '2') AND sTemplateName = p_SearchText)
  ORDER BY sTemplateName;
END$$
DELIMITER ;

INSERT INTO tbl_ODINUserTemplate (sTemplateName, sTemplateDesc) VALUES ('RETAIL_EQ', 'Retail equity'), ('RETAIL_FO', 'Retail F&O'), ('HNI_EQ', 'HNI equity');
