-- Rows only the tests use, loaded by scripts/test.sh after db/WEBADMIN. Passwords are Client@123
-- for clients, Admin@123 / Branch@123 for admins (GenericMethods.EncryptPassword with the test
-- settings' key); contact fields hold the bytes GenericMethods.Compress gives under Mono.

-- An ODIN client, a non-ODIN client and a client with MF details (category 32).
INSERT INTO tbl_WAUser (sLoginUserId, sLoginGroupId, sPassword, nCategoryId, bODINUser, bLoginThruODIN, sODINGroupId, nProductAllowed, sFirstName, sLastName,
  sDOB, sGender, sPANNo, sAddress1, sAddress2, sCity, sState, sCountry, sPincode, sBranchId, nKYCCompleted, sOccupation, sTaxStatus) VALUES
  ('ODIN01', 'G1', '/R8AytJ+bgmEyf/h+iO98A==', 32, 1, 1, 'G1', 15, 'Odin', 'Client', '01/01/1980', 'M', 'ABCDE1234F', 'Line 1', 'Line 2', 'Mumbai', 'Maharashtra', 'India', '400001', 'BR01', 1, '01', '01'),
  ('CLIENT01', 'G1', '/R8AytJ+bgmEyf/h+iO98A==', 32, 0, 0, NULL, 2, 'Plain', 'Client', '02/02/1985', 'F', 'BCDEF2345G', 'Line 1', 'Line 2', 'Pune', 'Maharashtra', 'India', '411001', 'BR01', 1, '01', '01'),
  ('MFCLIENT', 'G1', '/R8AytJ+bgmEyf/h+iO98A==', 32, 0, 0, NULL, 6, 'Fund', 'Client', '03/03/1975', 'M', 'CDEFG3456H', 'Line 1', 'Line 2', 'Delhi', 'Delhi', 'India', '110001', 'BR01', 1, '01', '01');
INSERT INTO tbl_WAUserODINDBDetails (nWAUserId, sDBIP, sDBName, sDBLoginId, sDBPassword, sOCProfileDBName)
  SELECT nWAUserId, '127.0.0.1,14330', 'OMDB', 'sa', 'VUHEPfmVPXYTvFRfGZAKtQ==', 'OMDB' FROM tbl_WAUser WHERE sLoginUserId = 'ODIN01';
INSERT INTO tbl_WAUserBankDetails (nWAUserId, sBankId, sBankName, sBankBranchName, sBankBranchCity, sAccountNo, sIFSC, nAccountTypeId, bDefault)
  SELECT nWAUserId, 'HDFC', 'HDFC Bank', 'Fort', 'Mumbai', '000111222333', 'HDFC0000001', 1, 1 FROM tbl_WAUser WHERE sLoginUserId IN ('ODIN01', 'CLIENT01', 'MFCLIENT');
INSERT INTO tbl_WAUserDPDetails (nWAUserId, sDPId, sClientBeneficiaryId, sHoldingType, bDefaultDP, sFirstHolderFirstName, sFirstHolderLastName)
  SELECT nWAUserId, 'IN300001', '10000001', 'SI', 1, sFirstName, sLastName FROM tbl_WAUser WHERE sLoginUserId IN ('ODIN01', 'MFCLIENT');

-- A client for the offline fund-transfer check: email i3u01@example.com and mobile 9876500301,
-- stored as GenericMethods.Compress gives them.
INSERT INTO tbl_WAUser (sLoginUserId, sLoginGroupId, sPassword, nCategoryId, sFirstName, sLastName, sPANNo, sEmail, sMobileNo) VALUES
  ('I3U01', 'G1', '/R8AytJ+bgmEyf/h+iO98A==', 32, 'Offline', 'Transfer', 'DEFGH4567J',
   0x1F8B0800000000000003CB342E35307448AD48CC2DC849D54BCECF0500E38F90AA11000000,
   0x1F8B0800000000000003B3B4303733353030363004007BD2360B0A000000);

-- Sign-in users (AdminUserTests): super admins for the login,
-- session and log tests, a locked, an expired, an expiring, an ODIN and a reset one, an SSO user, a branch admin of BR02 with a
-- dealer and two retail users of BR02 (one by group, one deleted).
INSERT INTO tbl_WAUser (sLoginUserId, sLoginGroupId, sPassword, nCategoryId, nProductAllowed, sFirstName, sLastName) VALUES
  ('I4ADM', 'HO', 'MA9OpEUPM4S1kSgEh7xJaw==', 1, 0, 'Login', 'Admin'),
  ('I4SES', 'HO', 'MA9OpEUPM4S1kSgEh7xJaw==', 1, 0, 'Login', 'Session'),
  ('I4FRC', 'HO', 'MA9OpEUPM4S1kSgEh7xJaw==', 1, 0, 'Login', 'Force'),
  ('I4WRG', 'HO', 'MA9OpEUPM4S1kSgEh7xJaw==', 1, 0, 'Login', 'Wrong'),
  ('I4PWD', 'HO', 'MA9OpEUPM4S1kSgEh7xJaw==', 1, 0, 'Login', 'Password'),
  ('I4SSO', 'HO', 'MA9OpEUPM4S1kSgEh7xJaw==', 1, 0, 'Login', 'SSO'),
  ('I4LOG', 'HO', 'MA9OpEUPM4S1kSgEh7xJaw==', 1, 0, 'Login', 'Log');
INSERT INTO tbl_WAUser (sLoginUserId, sLoginGroupId, sPassword, nCategoryId, nLoginAttempts, dtPasswordChanged, sFirstName, sLastName) VALUES
  ('I4LOCK', 'HO', 'MA9OpEUPM4S1kSgEh7xJaw==', 1, 3, NOW(), 'Login', 'Locked'),
  ('I4EXP', 'HO', 'MA9OpEUPM4S1kSgEh7xJaw==', 1, 0, NOW() - INTERVAL 200 DAY, 'Login', 'Expired'),
  ('I4SOON', 'HO', 'MA9OpEUPM4S1kSgEh7xJaw==', 1, 0, NOW() - INTERVAL 85 DAY, 'Login', 'Expiring');
INSERT INTO tbl_WAUser (sLoginUserId, sLoginGroupId, sPassword, nCategoryId, bODINUser, bLoginThruODIN, bChangePwdOnLogin, sFirstName, sLastName) VALUES
  ('I4ODN', 'HO', 'MA9OpEUPM4S1kSgEh7xJaw==', 1, 1, 1, 0, 'Login', 'ODIN'),
  ('I4CHG', 'HO', 'MA9OpEUPM4S1kSgEh7xJaw==', 1, 0, 0, 1, 'Login', 'Reset');
INSERT INTO tbl_WAUser (sLoginUserId, sLoginGroupId, sPassword, nCategoryId, nStatus, nProductAllowed, sFirstName, sLastName, sBranchId) VALUES
  ('I4BR', 'BR02', 'NROgs10fcirNNsmMzypCgg==', 4, 1, 0, 'Login', 'Branch', 'BR02'),
  ('I4DLR', 'BR02', 'NROgs10fcirNNsmMzypCgg==', 16, 1, 0, 'Login', 'Dealer', 'BR02'),
  ('I4C01', 'BR02', '/R8AytJ+bgmEyf/h+iO98A==', 32, 1, 2, 'Login', 'Client', NULL),
  ('I4C02', 'G4', '/R8AytJ+bgmEyf/h+iO98A==', 32, 3, 2, 'Login', 'Deleted', 'BR02');
UPDATE tbl_WAUser u JOIN tbl_WAUser a ON a.sLoginUserId = 'ADMIN' SET u.sACL = a.sACL WHERE u.sLoginUserId LIKE 'I4%' AND u.nCategoryId = 1;
UPDATE tbl_WAUser u JOIN tbl_WAUser a ON a.sLoginUserId = 'BRADMIN' SET u.sACL = a.sACL WHERE u.sLoginUserId = 'I4BR';
INSERT INTO tbl_WAUserCategoryMapping SELECT u.nWAUserId, c.nCategoryId FROM tbl_WAUser u, tbl_WACategoryMaster c WHERE u.sLoginUserId LIKE 'I4%' AND u.nCategoryId = 1;
INSERT INTO tbl_WAUserBranchMapping SELECT u.nWAUserId, b.sBranchId FROM tbl_WAUser u, tbl_WABranchMaster b WHERE u.sLoginUserId LIKE 'I4%' AND u.nCategoryId = 1;
INSERT INTO tbl_WAUserCategoryMapping SELECT nWAUserId, 32 FROM tbl_WAUser WHERE sLoginUserId = 'I4BR';
INSERT INTO tbl_WAUserBranchMapping SELECT nWAUserId, 'BR02' FROM tbl_WAUser WHERE sLoginUserId = 'I4BR';
INSERT INTO tbl_WASSOUser (nWAUserId, bSSOEnabled, sAPPId, sInstanceId) SELECT nWAUserId, 1, 'WEBADMIN', 'ADMIN' FROM tbl_WAUser WHERE sLoginUserId = 'I4SSO';

-- Contact details, 2FA for ODIN01, MF details for MFCLIENT.
UPDATE tbl_WAUser SET sMobileNo = 0x1F8B0800000000000003B3B4303200034300CFC68D720A000000,
  sEmail = 0x1F8B0800000000000003CB4FC9CC33307448AD48CC2DC849D54BCECF0500C03512A112000000,
  sManagerIP = '127.0.0.1', nODINCategoryId = 1 WHERE sLoginUserId = 'ODIN01';
UPDATE tbl_WAUser SET sMobileNo = 0x1F8B0800000000000003B3B4303200032300759784EB0A000000,
  sEmail = 0x1F8B08000000000000034BCEC94CCD2B31307448AD48CC2DC849D54BCECF0500663B7A9514000000 WHERE sLoginUserId = 'CLIENT01';
UPDATE tbl_WAUser SET sMobileNo = 0x1F8B0800000000000003B3B4303200036300E3A7839C0A000000,
  sEmail = 0x1F8B0800000000000003CB4D4BCEC94CCD2B7148AD48CC2DC849D54BCECF0500502AF6CE14000000,
  nMFExchangeAllowed = 7, sPAYMEC = 'DC', sPAYMECCode = 'DC', sCAMSPAYMEC = 'DC', sMFHoldingMode = 'SI', sClientTypeCode = 'IND'
  WHERE sLoginUserId = 'MFCLIENT';

INSERT INTO tbl_WAUserSecondLevelAuth (nWAUserId, sTokenId, nVendorId, nAuthStatus, nTokenState, nLoginLevelStatus, nTransLevelStatus)
  SELECT nWAUserId, 'TOKEN01', 1, 1, 1, 1, 0 FROM tbl_WAUser WHERE sLoginUserId = 'ODIN01';

INSERT INTO tbl_WAUserMFApplicants (nWAUserId, sApplicantCode, sFirstName, sLastName, sPANNo, sDOB, bForm60, sRelation, sAddress)
  SELECT nWAUserId, 'MF-2', 'Second', 'Holder', 'DEFGH4567J', '', 0, '', '' FROM tbl_WAUser WHERE sLoginUserId = 'MFCLIENT'
  UNION ALL SELECT nWAUserId, 'MF-N', 'Nominee', 'Person', '', '04/04/2000', 0, 'Son', 'Line 1 Delhi' FROM tbl_WAUser WHERE sLoginUserId = 'MFCLIENT';
INSERT INTO tbl_WAUserMFExchangeDetails (nWAUserId, sBSEUCC, nBSETransactionMode, nBSEUCCMode, sNSEUCC, sNSEUCCSecondHolder, sNSEUCCThirdHolder)
  SELECT nWAUserId, 'BSE0001', 1, 1, 'NSE0001', '', '' FROM tbl_WAUser WHERE sLoginUserId = 'MFCLIENT';
INSERT INTO tbl_WAUserMFAdditionalDetails (nWAUserId, sPlaceBirth1, sCountryBirth1, sTaxRes1, sTaxResID1, sFormType, sSCFlag,
  sFinStatus1, sNetWorth1, dtNetDateJ1, sPEP1, sForexMCS, sGameGable, sLSMLPA)
  SELECT nWAUserId, 'Delhi', 'India', 'India', 'CDEFG3456H', 'N', 'Y', '01', '100000', '01/04/2023', 'N', 'N', 'N', 'N' FROM tbl_WAUser WHERE sLoginUserId = 'MFCLIENT';
INSERT INTO tbl_WAUserAlternateAddress (nWAUserId, sAlternateAddress1, sAlternateCity, sAlternateState, sAlternateCountry, sAlternatePincode)
  SELECT nWAUserId, 'Alt Line 1', 'Delhi', 'Delhi', 'India', '110002' FROM tbl_WAUser WHERE sLoginUserId = 'MFCLIENT';
UPDATE tbl_WAUser SET sPhone = 0x1F8B08000000000000033330020203103004000934BB280B000000 WHERE sLoginUserId IN ('ODIN01', 'CLIENT01', 'MFCLIENT');
UPDATE tbl_WAUserDPDetails SET sDPType = 'NSDL';
UPDATE tbl_WAUserBankDetails b JOIN tbl_WAUser u ON u.nWAUserId = b.nWAUserId SET b.sProductType = '0' WHERE u.sLoginUserId = 'MFCLIENT';

-- A retail client whose password/PTN the reset upload test resets.
INSERT INTO tbl_WAUser (sLoginUserId, sLoginGroupId, sPassword, nCategoryId, nProductAllowed, sFirstName, sLastName, sBranchId)
  VALUES ('I6P01', 'BR01', '/R8AytJ+bgmEyf/h+iO98A==', 32, 0, 'Reset', 'Client', 'BR01');

-- Two retail clients and a dealer the detail upload tests change; a bank account to delete.
INSERT INTO tbl_WAUser (sLoginUserId, sLoginGroupId, sPassword, nCategoryId, nProductAllowed, sFirstName, sLastName, sBranchId) VALUES
  ('I7C01', 'BR01', '/R8AytJ+bgmEyf/h+iO98A==', 32, 2, 'Detail', 'One', 'BR01'),
  ('I7C02', 'BR01', '/R8AytJ+bgmEyf/h+iO98A==', 32, 2, 'Detail', 'Two', 'BR01'),
  ('I7D01', 'BR01', 'NROgs10fcirNNsmMzypCgg==', 16, 6, 'Detail', 'Dealer', 'BR01');
INSERT INTO tbl_WAUserBankDetails (nWAUserId, sBankId, sBankName, sAccountNo, nAccountTypeId, bDefault)
  SELECT nWAUserId, 'HDFC', 'HDFC Bank', '999000111', 1, 1 FROM tbl_WAUser WHERE sLoginUserId = 'I7C02';

-- Users the user-administration tests change and delete, a guest and group G1's default password.
INSERT INTO tbl_WAUser (sLoginUserId, sLoginGroupId, sPassword, nCategoryId, nProductAllowed, sFirstName, sLastName, sBranchId, sManagerIP) VALUES
  ('I8U01', 'G1', '/R8AytJ+bgmEyf/h+iO98A==', 32, 2, 'Status', 'Client', 'BR01', NULL),
  ('I8U02', 'G1', '/R8AytJ+bgmEyf/h+iO98A==', 32, 2, 'Bank', 'Client', 'BR01', NULL),
  ('I8U03', 'G8', '/R8AytJ+bgmEyf/h+iO98A==', 32, 6, 'Sync', 'Client', NULL, '10.8.8.8'),
  ('I8DLR', 'HO', 'MA9OpEUPM4S1kSgEh7xJaw==', 8, 0, 'Eight', 'Dealer', NULL, NULL);
INSERT INTO tbl_WASSOUser (nWAUserId, bSSOEnabled, sAPPId, sInstanceId) SELECT nWAUserId, 1, 'WA', 'I8' FROM tbl_WAUser WHERE sLoginUserId = 'I8U01';
INSERT INTO tbl_WAUserBankDetails (nWAUserId, sBankId, sBankName, sAccountNo, nAccountTypeId, bDefault, sProductType)
  SELECT nWAUserId, 'HDFC', 'HDFC Bank', '800000000001', 1, 1, '0' FROM tbl_WAUser WHERE sLoginUserId = 'I8U02';
INSERT INTO tbl_WAUserBankDetails (nWAUserId, sBankId, sBankName, sAccountNo, nAccountTypeId, bDefault, sProductType)
  SELECT nWAUserId, 'ICICI', 'ICICI Bank', '800000000002', 2, 0, '0' FROM tbl_WAUser WHERE sLoginUserId = 'I8U02';
INSERT INTO tbl_WAUserDPDetails (nWAUserId, sDPId, sClientBeneficiaryId, sHoldingType, bDefaultDP)
  SELECT nWAUserId, 'IN300008', '80000001', 'SI', 1 FROM tbl_WAUser WHERE sLoginUserId = 'I8U02';
INSERT INTO tbl_PHOENIXGuestUser (sUserId, sName, sMobile, sEmail, sUserType, bStatus) VALUES
  ('GUEST81', 'Eight Guest', '9800000081', 'guest81@example.com', 'G', 0);
INSERT INTO tbl_WAGroupDefaultPassword VALUES ('G1', 'Welcome@1');

-- Clients of the change-request tests (I9C01 … I9C08), I9C04 with two bank accounts, I9C07 with
-- unit holdings; none has a phone, mobile or e-mail on file.
INSERT INTO tbl_WAUser (sLoginUserId, sLoginGroupId, sPassword, nCategoryId, nProductAllowed, sFirstName, sLastName, sDOB, sGender, sPANNo,
  sAddress1, sAddress2, sCity, sState, sCountry, sPincode, sBranchId, nKYCCompleted, sOccupation, sTaxStatus, sMFHoldingMode) VALUES
  ('I9C01', 'G1', '/R8AytJ+bgmEyf/h+iO98A==', 32, 6, 'Nine', 'One', '01/01/1980', 'M', 'IJKLM1111A', 'Old Line 1', 'Old Line 2', 'Pune', 'Maharashtra', 'India', '411001', 'BR01', 1, '01', '01', 'SI'),
  ('I9C02', 'G1', '/R8AytJ+bgmEyf/h+iO98A==', 32, 6, 'Nine', 'Two', '01/01/1980', 'M', 'IJKLM2222A', 'Old Line 1', 'Old Line 2', 'Pune', 'Maharashtra', 'India', '411001', 'BR01', 1, '01', '01', 'SI'),
  ('I9C03', 'G1', '/R8AytJ+bgmEyf/h+iO98A==', 32, 6, 'Nine', 'Three', '01/01/1980', 'M', 'IJKLM3333A', 'Old Line 1', 'Old Line 2', 'Pune', 'Maharashtra', 'India', '411001', 'BR01', 1, '01', '01', 'SI'),
  ('I9C04', 'G1', '/R8AytJ+bgmEyf/h+iO98A==', 32, 6, 'Nine', 'Four', '01/01/1980', 'M', 'IJKLM4444A', 'Old Line 1', 'Old Line 2', 'Pune', 'Maharashtra', 'India', '411001', 'BR01', 1, '01', '01', 'SI'),
  ('I9C05', 'G1', '/R8AytJ+bgmEyf/h+iO98A==', 32, 6, 'Nine', 'Five', '01/01/1980', 'M', 'IJKLM5555A', 'Old Line 1', 'Old Line 2', 'Pune', 'Maharashtra', 'India', '411001', 'BR01', 1, '01', '01', 'SI'),
  ('I9C06', 'G1', '/R8AytJ+bgmEyf/h+iO98A==', 32, 6, 'Nine', 'Six', '01/01/1980', 'M', 'IJKLM6666A', 'Old Line 1', 'Old Line 2', 'Pune', 'Maharashtra', 'India', '411001', 'BR01', 1, '01', '01', 'SI'),
  ('I9C07', 'G1', '/R8AytJ+bgmEyf/h+iO98A==', 32, 6, 'Nine', 'Seven', '01/01/1980', 'M', 'IJKLM7777A', 'Old Line 1', 'Old Line 2', 'Pune', 'Maharashtra', 'India', '411001', 'BR01', 1, '01', '01', 'SI'),
  ('I9C08', 'G1', '/R8AytJ+bgmEyf/h+iO98A==', 32, 6, 'Nine', 'Eight', '01/01/1980', 'M', 'IJKLM8888A', 'Old Line 1', 'Old Line 2', 'Pune', 'Maharashtra', 'India', '411001', 'BR01', 1, '01', '01', 'SI');
INSERT INTO tbl_WAUserBankDetails (nWAUserId, sBankId, sBankName, sBankBranchName, sBankBranchCity, sAccountNo, sIFSC, nAccountTypeId, bDefault, sProductType)
  SELECT nWAUserId, 'HDFC', 'HDFC Bank', 'Fort', 'Mumbai', '900000000041', 'HDFC0000001', 1, 1, '0' FROM tbl_WAUser WHERE sLoginUserId = 'I9C04'
  UNION ALL SELECT nWAUserId, 'ICIC', 'ICICI Bank', 'Camp', 'Pune', '900000000042', 'ICIC0000002', 1, 0, '0' FROM tbl_WAUser WHERE sLoginUserId = 'I9C04';
INSERT INTO tbl_WAUserMFApplicants (nWAUserId, sApplicantCode, sFirstName, sLastName, sPANNo, sDOB, bForm60, sRelation, sAddress)
  SELECT nWAUserId, 'MF-N', 'Old', 'Nominee', '', '04/04/2000', 0, 'Son', 'Old Line 1 Pune' FROM tbl_WAUser WHERE sLoginUserId IN ('I9C02', 'I9C05');
INSERT INTO tbl_WANCTUnitHoldings (nWAUserId, nSchemeCode, nExchCode, sFolioNo, nUnits)
  SELECT nWAUserId, 102, 1, 'F9070001', 125.5 FROM tbl_WAUser WHERE sLoginUserId = 'I9C07'
  UNION ALL SELECT nWAUserId, 201, 1, 'F9070002', 40 FROM tbl_WAUser WHERE sLoginUserId = 'I9C07';

-- Managers and clients of the funds tests.
INSERT INTO tbl_WAManagerDetails VALUES ('10.11.0.1', 'GW11', '0'), ('10.11.0.2', 'GW12', '1');
INSERT INTO tbl_WAUser (sLoginUserId, sLoginGroupId, sPassword, nCategoryId, bODINUser, bLoginThruODIN, sODINGroupId, nProductAllowed, sFirstName, sLastName, sBranchId) VALUES
  ('I11OD1', 'I11G', '/R8AytJ+bgmEyf/h+iO98A==', 32, 1, 1, 'I11G', 15, 'Funds', 'Odin', 'BR01'),
  ('I11OD2', 'I11G', '/R8AytJ+bgmEyf/h+iO98A==', 32, 1, 1, 'I11G', 15, 'Funds', 'Odin Two', 'BR01'),
  ('I11NO1', 'I11G', '/R8AytJ+bgmEyf/h+iO98A==', 32, 0, 0, NULL, 6, 'Funds', 'Plain', 'BR01');

-- I12U01: an ODIN client with template T12, 2FA by vendor 4 (ECipher), an MPIN and a PTN; its
-- ODIN password (Odin@123) is in OMDB. Email i12u01@example.com, mobile 9876501201 (compressed).
INSERT INTO tbl_WAUser (sLoginUserId, sLoginGroupId, sPassword, sPTN, nCategoryId, bODINUser, bLoginThruODIN, sODINGroupId,
  nProductAllowed, sFirstName, sLastName, sDOB, sPANNo, sEmail, sMobileNo) VALUES
  ('I12U01', 'G1', '/R8AytJ+bgmEyf/h+iO98A==', 'PTN1201', 32, 1, 1, 'G1', 15, 'Cache', 'Client', '12/12/1990', 'EFGHI5678K',
   0x1F8B0800000000000003CB34342A35307448AD48CC2DC849D54BCECF05002843C31912000000,
   0x1F8B0800000000000003B3B43037333530343230040029DF48B20A000000);
INSERT INTO tbl_WAUserSecondLevelAuth (nWAUserId, sTokenId, nVendorId, nAuthStatus, nLoginAttempts, nTokenState, nLoginLevelStatus, nTransLevelStatus, nRegenCipherCount)
  SELECT nWAUserId, 'TOK1201', 4, 1, 0, 1, 1, 0, 2 FROM tbl_WAUser WHERE sLoginUserId = 'I12U01';
INSERT INTO tbl_WAUserECipherDetails (nWAUserId, sCipherCode, sChallenge, nExpired, nTimeValidity, dtModifiedDate)
  SELECT nWAUserId, 'CIPHER1201', 'A1B2C3', 0, 300, '2026-01-15 10:00:00' FROM tbl_WAUser WHERE sLoginUserId = 'I12U01';
INSERT INTO tbl_WAVEUserMPINDetails (nWAUserId, sMPIN, sOldMPIN, sUDID, nMPINInvalidAttempt, nMPINSkipped, dMPINCreatedTime, dMPINUpdatedTime)
  SELECT nWAUserId, 'MPIN1201', '', 'UDID-1201', 1, 0, '2026-01-10 09:30:00', '2026-01-11 18:45:00' FROM tbl_WAUser WHERE sLoginUserId = 'I12U01';
INSERT INTO tbl_WAUserTemplateMapping (nWAUserId, sTemplateId) SELECT nWAUserId, 'T12' FROM tbl_WAUser WHERE sLoginUserId = 'I12U01';
INSERT INTO tbl_WAVEUserPreference (nWAUserId, bBannedScripSetting) SELECT nWAUserId, 1 FROM tbl_WAUser WHERE sLoginUserId = 'I12U01';

-- Retail users of branch BR01 (their group is the branch) for the mapped-user checks; I8M02 is deleted.
INSERT INTO tbl_WAUser (sLoginUserId, sLoginGroupId, sPassword, nCategoryId, nStatus, bODINUser, nProductAllowed, sFirstName, sLastName, sBranchId) VALUES
  ('I8M01', 'BR01', '/R8AytJ+bgmEyf/h+iO98A==', 32, 1, 1, 2, 'Mapped', 'Client', 'BR01'),
  ('I8M02', 'BR01', '/R8AytJ+bgmEyf/h+iO98A==', 32, 3, 0, 2, 'Deleted', 'Client', 'BR01');
UPDATE tbl_WAUser SET sManagerIP = '10.8.8.1' WHERE sLoginUserId = 'I8M01';

