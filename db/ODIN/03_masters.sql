-- ODIN database: scrips accepted as collateral (AdminMaster.CreateEQScripsMasterCache).

CREATE TABLE tbl_ODINCollateralScripMaster (
  nToken INT PRIMARY KEY,
  nMarketSegmentId INT NOT NULL,
  sSymbol VARCHAR(20) NOT NULL,
  sSeries VARCHAR(5) NOT NULL,
  sScripName VARCHAR(100),
  nHaircut DECIMAL(5,2)
);

DELIMITER $$
-- Null or empty values leave that filter out.
CREATE PROCEDURE stp_ODINGetScripMasterForCollatral(IN p_MarketSegmentId INT, IN p_Symbol VARCHAR(20), IN p_Series VARCHAR(5))
BEGIN
  SELECT nToken, nMarketSegmentId, sSymbol, sSeries, sScripName, nHaircut FROM tbl_ODINCollateralScripMaster
  WHERE (p_MarketSegmentId IS NULL OR nMarketSegmentId = p_MarketSegmentId)
    AND (p_Symbol IS NULL OR p_Symbol = '' OR sSymbol = p_Symbol)
    AND (p_Series IS NULL OR p_Series = '' OR sSeries = p_Series)
  ORDER BY sSymbol;
END$$
DELIMITER ;

INSERT INTO tbl_ODINCollateralScripMaster VALUES
  (2885, 1, 'RELIANCE', 'EQ', 'Reliance Industries', 12.50),
  (11536, 1, 'TCS', 'EQ', 'Tata Consultancy Services', 10.00),
  (1333, 1, 'HDFCBANK', 'EQ', 'HDFC Bank', 10.00);
