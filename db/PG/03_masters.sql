-- PG database: the product master (AdminMaster.CreateProductMasterCache).

CREATE TABLE tbl_PGProductMaster (
  sProductId VARCHAR(10) PRIMARY KEY,
  sProductName VARCHAR(50) NOT NULL,
  nStatus INT NOT NULL DEFAULT 1
);

DELIMITER $$
-- An empty product id gives every product.
CREATE PROCEDURE stp_GetProducts(IN p_ProductId VARCHAR(10))
BEGIN
  SELECT sProductId, sProductName, nStatus FROM tbl_PGProductMaster
  WHERE p_ProductId IS NULL OR p_ProductId = '' OR sProductId = p_ProductId
  ORDER BY CAST(sProductId AS UNSIGNED);
END$$
DELIMITER ;

INSERT INTO tbl_PGProductMaster (sProductId, sProductName) VALUES
  ('1', 'EQUITY'), ('2', 'DERIVATIVES'), ('3', 'CURRENCY'), ('4', 'COMMODITY'), ('7', 'IPO'), ('8', 'MUTUAL FUND');
