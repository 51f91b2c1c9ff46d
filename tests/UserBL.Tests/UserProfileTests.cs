/*
 * Loads and saves client profiles through class User against the shared databases, then checks the
 * results by reloading a User or by reading tables with Query and Scalar. New clients are made by
 * loading a seeded client, changing UserId and setting Mode to "A", and saving. The new client
 * therefore keeps the seeded client's other details. Tests that change static ConfigManager flags
 * restore them in finally blocks, but the constructor leaves VALIDATE_IPO_MF_ORDERS set for all
 * later tests. Some cases are set up by writing rows straight into tables with WebAdmin.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using Xunit;
using static UserBL.Tests.TestHost;

namespace UserBL.Tests
{
    /// <summary>
    /// The client profile (class User): load, save, bank lookup, product masks, form and MF checks.
    /// </summary>
    public class UserProfileTests
    {
        /// <summary>
        /// This connection string is used only to read back what an ODIN client's save wrote to the
        /// order manager's tbl_OMUserProfile.
        /// </summary>
        private const string OMDB_CONN_STRING = "Data Source=127.0.0.1,14330;Initial Catalog=OMDB;User ID=sa;Password=standin;";

        public UserProfileTests()
        {
            TestHost.Init();
            // The host's config has no VALIDATE_IPO_MF_ORDERS; the web admin's names a validation key.
            if (GenericConfigManager.VALIDATE_IPO_MF_ORDERS == null)
                GenericConfigManager.VALIDATE_IPO_MF_ORDERS = "DEALER";
        }

        [Fact]
        public void Load_ReadsProfileDPBankODINAndMFTables()
        {
            // ODIN01's MobileNo and EMailId come back compressed, so they are read through
            // GenericMethods.UnCompress.
            User objOdin = new User("ODIN01", "G1");
            Assert.True(objOdin.OdinUser);
            Assert.Equal("10.0.0.1", objOdin.ManagerVersion);
            Assert.Contains("DataBase=OMDB", objOdin.OdinDBConnection);
            Assert.Equal("9820000001", GenericMethods.UnCompress(objOdin.MobileNo));
            Assert.Equal("odin01@example.com", GenericMethods.UnCompress(objOdin.EMailId));
            Assert.Equal("HDFC", objOdin.BankDetails[0].BankId);
            Assert.Equal("IN300001", objOdin.ClientDPList[0].DPId);
            Assert.Equal("Odin", objOdin.ClientDPList[0].ApplicantDetails[0].ApplicantFirstName);
            Assert.Equal("TOKEN01", objOdin.TokenId);
            Assert.True(objOdin.LoginLevelStatus);
            // GetUserAuthDetails reads the token from the database again, and it must agree with
            // the TokenId the constructor loaded.
            Assert.Equal("TOKEN01", objOdin.GetUserAuthDetails("ODIN01", "G1").Tables[0].Rows[0]["sTokenId"]);

            // MFCLIENT is the seeded client whose MF data is checked: second applicant, nominee,
            // exchange mask 7, BSE code, tax status and KYC flag.
            User objMF = new User("MFCLIENT", "G1");
            Assert.Equal("Second", objMF.MFSecondApplicant.ApplicantFirstName);
            Assert.Equal("Son", objMF.MFNominee.ApplicantRelation);
            Assert.Equal(7, objMF.MFExchangeAllowed);
            Assert.Equal("BSE0001", objMF.BSEUCC);
            Assert.Equal("I", objMF.TaxStatusType);
            Assert.True(objMF.IsKYCCompleted);
        }

        [Fact]
        public void SaveUserDetails_AddsThenModifiesAClientAndSendsItToTheCache()
        {
            User objUser = new User("CLIENT01", "G1");
            // CLIENT01's loaded profile is reused under the new id I5U01 with Mode "A", so the
            // save is an add that keeps CLIENT01's other details; the mobile number must be stored
            // compressed.
            objUser.UserId = "I5U01";
            objUser.Mode = "A";
            objUser.EnteredBy = "ADMIN";
            objUser.Country = "India";
            objUser.MobileNo = GenericMethods.Compress("9820005001");
            objUser.BankDetails[0].BankId = "SBI";
            // The mask 2|4|8|16 = 30 has four bits set; the assertion joins Messages with ";" so a
            // failed save shows its reasons.
            GenericResponse objAdd = objUser.SaveUserDetails(2 | 4 | 8 | 16);
            Assert.True(objAdd.ResponseStatus, string.Join(";", objAdd.Messages));
            Assert.Equal("User Details added successfully", objAdd.Messages[0]);

            string strFlag = ConfigManager.USER_DATA_IN_REDIS_FLAG;
            try
            {
                // With the flag ON, the Mode "M" save below is expected to report the cache update
                // as a suffix after "|"; the old flag value returns in finally.
                ConfigManager.USER_DATA_IN_REDIS_FLAG = "ON";
                User objLoaded = new User("I5U01", "G1");
                Assert.Equal("9820005001", GenericMethods.UnCompress(objLoaded.MobileNo));
                Assert.Equal("India", objLoaded.Country);
                // The account number is carried over from CLIENT01, while the reload must give
                // BankName for the bank id SBI.
                Assert.Equal("000111222333", objLoaded.BankDetails[0].AccountNo);
                Assert.Equal("State Bank of India", objLoaded.BankDetails[0].BankName);
                objLoaded.Mode = "M";
                objLoaded.City = "Nashik";
                GenericResponse objModify = objLoaded.SaveUserDetails(4);
                Assert.True(objModify.ResponseStatus);
                Assert.Equal("User Details updated successfully| User Updated in Redis", objModify.Messages[0]);
            }
            finally
            {
                ConfigManager.USER_DATA_IN_REDIS_FLAG = strFlag;
            }
            // A fresh load after the flag is restored must show the new city, and the cache dump
            // read through StandIn must mention I5U01.
            Assert.Equal("Nashik", new User("I5U01", "G1").City);
            Assert.Contains("I5U01", StandIn("cache/dump"));
        }

        [Fact]
        public void SaveUserDetails_OfAnExistingClientInAddMode_ReportsTheError()
        {
            User objUser = new User("CLIENT01", "G1");
            objUser.Mode = "A";
            // CLIENT01 is saved in Mode "A" under its own id, so the add meets an existing client,
            // and the message names both user and group.
            GenericResponse objResp = objUser.SaveUserDetails(4);
            Assert.False(objResp.ResponseStatus);
            Assert.Equal("User CLIENT01 already exists in group G1", objResp.Messages[0]);
        }

        [Fact]
        public void SaveUserDetails_OfAnODINClient_UpdatesTheOrderManagerDatabase()
        {
            User objUser = new User("ODIN01", "G1");
            objUser.UserId = "I5U02";
            objUser.Mode = "A";
            // The add uses the mask 2|4 = 6 and copies ODIN01's profile to I5U02.
            Assert.True(objUser.SaveUserDetails(2 | 4).ResponseStatus);
            // ODIN01's ODIN database row is copied to I5U02 before the reload, so the reloaded
            // User carries the order manager details that the modify save must reach.
            WebAdmin("INSERT INTO tbl_WAUserODINDBDetails (nWAUserId, sDBIP, sDBName, sDBLoginId, sDBPassword) SELECT n.nWAUserId, d.sDBIP, d.sDBName, d.sDBLoginId, d.sDBPassword " +
                "FROM tbl_WAUserODINDBDetails d JOIN tbl_WAUser o ON o.nWAUserId = d.nWAUserId AND o.sLoginUserId = 'ODIN01' JOIN tbl_WAUser n ON n.sLoginUserId = 'I5U02'");

            User objOdin = new User("I5U02", "G1");
            objOdin.Mode = "M";
            objOdin.City = "Thane";
            Assert.True(objOdin.SaveUserDetails(2 | 4).ResponseStatus);
            // Scalar reads the city straight from the order manager database to show that the Mode
            // "M" save reached it.
            Assert.Equal("Thane", Scalar(OMDB_CONN_STRING, "SELECT sCity FROM tbl_OMUserProfile WHERE sUserId = 'I5U02'"));
        }

        [Fact]
        public void SaveMultipleUserDetails_GivesABatchFragmentThatTheStaticSaveApplies()
        {
            User objUser = new User("CLIENT01", "G1");
            objUser.UserId = "I5U03";
            // IncrementalId "7" must appear both as the ID attribute and inside PtnDetails, and
            // PwdSendMode 2 travels in PtnDetails.
            objUser.IncrementalId = "7";
            objUser.Mode = "A";
            objUser.PwdSendMode = 2;
            string strXml = objUser.SaveMultipleUserDetails(2 | 4 | 32);
            Assert.StartsWith("<UserDetails ID=\"7\" ClientId=\"I5U03\"", strXml);
            Assert.Contains("<PtnDetails><ID>7</ID><PwdSendMode>2</PwdSendMode></PtnDetails>", strXml);

            // The static overload applies the fragment as ADMIN; ErrorRecords must read "0", and
            // the reload must show PwdSendMode 2.
            GenericResponse objResp = User.SaveUserDetails(strXml, "ADMIN");
            Assert.Equal("0", objResp.ResponseDataset.Tables[0].Rows[0]["ErrorRecords"].ToString());
            Assert.Equal(2, new User("I5U03", "G1").PwdSendMode);
        }

        [Fact]
        public void GetUserProductBankDetails_FiltersByProductAndBank()
        {
            // Product type "0" with bank name "HDFC Bank" must match one row; product type "8"
            // must match none.
            DataTable dtBanks = new User().GetUserProductBankDetails("MFCLIENT", "0", "HDFC Bank", "").ResponseDataset.Tables[0];
            Assert.Equal(1, dtBanks.Rows.Count);
            Assert.Equal("000111222333", dtBanks.Rows[0]["sAccountNo"]);
            Assert.Equal(0, new User().GetUserProductBankDetails("MFCLIENT", "8", "", "").ResponseDataset.Tables[0].Rows.Count);
        }

        [Fact]
        public void ProductMasks_DeliveryFuturesAndMFForODINLogins()
        {
            // The mask 1|4 = 5 has two bits set and gives two codes.
            Assert.Equal(new List<string> { "1", "4" }, User.GetProductsAllowed(1 | 4));
            // With a zero mask and both flags true, the list is still not empty: the flags alone
            // give code "6".
            Assert.Equal(new List<string> { "6" }, User.GetConfiguredProductsAllowed(0, true, true));
        }

        [Fact]
        public void FormChecks_PassGoodDetailsAndReportEachBadField()
        {
            User objUser = new User("CLIENT01", "G1");
            // The seeded CLIENT01 must pass all four checks with an empty Messages list.
            Assert.Empty(objUser.ValidateUserBasicInformations("").Messages);
            Assert.Empty(objUser.ValidateUserContactDetails().Messages);
            Assert.Empty(objUser.ValidateUserContactMFDetails().Messages);
            Assert.Empty(objUser.ValidateUserBankDetails().Messages);

            // Two bad values, an unknown gender and a nine-character PAN, must still give a single
            // generic message from each contact check.
            objUser.Gender = "X";
            objUser.PANNo = "BCDEF2345";
            GenericResponse objContact = objUser.ValidateUserContactDetails();
            GenericResponse objMF = objUser.ValidateUserContactMFDetails();
            Assert.False(objContact.ResponseStatus);
            Assert.Equal(new List<string> { "Please provide valid details" }, objContact.Messages);
            Assert.False(objMF.ResponseStatus);
            Assert.Equal(new List<string> { "Please provide valid details" }, objMF.Messages);
        }

        [Fact]
        public void MFChecks_PassForAnMFClientAndFindItsDPBankAnd2FA()
        {
            User objMF = new User("MFCLIENT", "G1");
            // MFCLIENT's own HDFC account 000111222333 must pass the MF check; the joined messages
            // show any failure.
            GenericResponse objResp = objMF.ValidateUserMFDetails(1, "000111222333", "HDFC", "P", "", "FRANKLIN", "P", 1, false, "ADMIN");
            Assert.True(objResp.ResponseStatus, string.Join(";", objResp.Messages));
            Assert.True(objMF.ValidateMFMandateDetails(1, "CA", objMF, "HDFC", "000111222333").ResponseStatus);
            // GetIPODPDetails with "10000001" must give DP IN300001, and MFCLIENT must have a
            // default DP.
            Assert.Equal("IN300001", objMF.GetIPODPDetails("10000001").DPId);
            Assert.True(objMF.GetDefaultDPDetails().IsDefaultDP);
            // GetDefaultBankDetails with "8" must still give HDFC as the default bank.
            Assert.Equal("HDFC", objMF.GetDefaultBankDetails("8").BankId);

            string strAuth = ConfigManager.CONST_SECONDLEVEL_AUTH_STATUS;
            try
            {
                // With the setting ON, ODIN01 must get "Y" and MFCLIENT "N"; the old value returns
                // in finally.
                ConfigManager.CONST_SECONDLEVEL_AUTH_STATUS = "ON";
                Assert.Equal("Y", new User("ODIN01", "G1").Derive2FAAllowedForSSO());
                Assert.Equal("N", objMF.Derive2FAAllowedForSSO());
            }
            finally
            {
                ConfigManager.CONST_SECONDLEVEL_AUTH_STATUS = strAuth;
            }
        }

        [Fact]
        public void MFChecks_ReportADealerOrderForANonKYCClientAndMissingFranklinDetails()
        {
            // I5U04 is inserted directly with nKYCCompleted 0. Checked as ADMIN, with
            // VALIDATE_IPO_MF_ORDERS already set by the constructor, it must give exactly one
            // message, about dealer orders.
            WebAdmin("INSERT INTO tbl_WAUser (sLoginUserId, sLoginGroupId, nProductAllowed, sFirstName, sLastName, sDOB, sGender, sPANNo, sAddress1, sCity, sPincode, sTaxStatus, sMFHoldingMode, nMFExchangeAllowed, nKYCCompleted) " +
                "VALUES ('I5U04', 'G1', 2, 'No', 'Kyc', '01/01/1990', 'M', 'EFGHI5678K', 'Line 1', 'Pune', '411001', '01', 'SI', 1, 0)");
            User objNoKYC = new User("I5U04", "G1");
            Assert.Equal(new List<string> { "Orders by a dealer are not allowed for this client" }, objNoKYC.ValidateUserMFDetails(1, "", "", "P", "", "", "P", 1, false, "ADMIN").Messages);

            // The KYC flag, a default bank row and MF additional details are added next. The check
            // with FRANKLIN must then fail, and its last message must name FORM_TYPE.
            WebAdmin("UPDATE tbl_WAUser SET nKYCCompleted = 1 WHERE sLoginUserId = 'I5U04'");
            WebAdmin("INSERT INTO tbl_WAUserBankDetails (nWAUserId, sBankId, sAccountNo, bDefault, sProductType) SELECT nWAUserId, 'HDFC', '5001', 1, '0' FROM tbl_WAUser WHERE sLoginUserId = 'I5U04'");
            WebAdmin("INSERT INTO tbl_WAUserMFAdditionalDetails (nWAUserId, sPlaceBirth1, sCountryBirth1, sTaxRes1, sTaxResID1, sSCFlag, sFinStatus1, sNetWorth1, sPEP1) " +
                "SELECT nWAUserId, 'Pune', 'India', 'India', 'EFGHI5678K', 'Y', '01', '1000', 'N' FROM tbl_WAUser WHERE sLoginUserId = 'I5U04'");
            GenericResponse objResp = new User("I5U04", "G1").ValidateUserMFDetails(1, "", "", "P", "", "FRANKLIN", "P", 1, false, "ADMIN");
            Assert.False(objResp.ResponseStatus);
            Assert.Contains("FORM_TYPE", objResp.Messages[objResp.Messages.Count - 1]);
        }
    }
}
