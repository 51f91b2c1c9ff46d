/*
 * Runs User.SaveUploadedData end to end. Each test builds a sheet of "Column=value" cells through
 * Sheet, uploads it under one numeric upload id with a shared head-office admin, then checks the
 * reply and the WebAdmin tables through USER_OF queries. In every test, Messages[0] matches the
 * number of rejected rows, and ErrorOf gives the reject text for one client. In most uploads the
 * I7C01 or branch I7B01 rows are valid and stored. Other rows carry one deliberate fault each, so
 * the database checks read back only the accepted rows.
 */
using System;
using System.Data;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using Xunit;
using static UserBL.Tests.TestHost;

namespace UserBL.Tests
{
    /// <summary>
    /// Bulk uploads of client details through User.SaveUploadedData, one sheet per upload identifier.
    /// </summary>
    public class DetailUploadTests
    {
        /// <summary>
        /// Shared by every test instance. xUnit builds a new class instance per test, and the null
        /// check in the constructor lets only the first one create the admin.
        /// </summary>
        private static AdminUser objAdmin;

        /// <summary>
        /// Runs before each test. TestHost.Init is called every time, but the admin is built only
        /// once.
        /// </summary>
        public DetailUploadTests()
        {
            TestHost.Init();
            if (objAdmin == null)
                objAdmin = new AdminUser("ADMIN", "HO");
        }

        /// <summary>
        /// Sends one sheet under upload id strId. Rows list only the columns they fill, as
        /// "Column=value" cells. The last three arguments are the same for every upload here.
        /// </summary>
        private static GenericResponse Upload(string strId, string[] arrColumns, params string[][] arrRows)
        {
            return new User().SaveUploadedData(strId, Sheet(arrColumns, arrRows), objAdmin, null, "", false);
        }

        /// <summary>
        /// SQL tail that joins alias t to tbl_WAUser and filters by login id. The caller appends
        /// the quoted id, so each query must name its table t and that table must have nWAUserId.
        /// </summary>
        private const string USER_OF = " JOIN tbl_WAUser u ON u.nWAUserId = t.nWAUserId WHERE u.sLoginUserId = ";

        [Fact]
        public void BankUpload_AddsDeletesAndCountsEachRejectOnce()
        {
            string[] arrColumns = { "User Id", "NonTrading Group Id", "Bank Id", "Branch Name", "Branch City", "Account No", "IFSC", "Customer Id",
                "Account Type", "Default", "PG Product Code", "Allow Fund Withdrawal", "Action" };
            // I7C01 adds an SBI account, sent as lower-case i7c01, and I7C02 deletes with
            // Action=2. I7NONE is not a user, and the last I7C02 row lacks Bank Id. The two
            // rejects give Messages[0] = "2".
            GenericResponse objResponse = Upload("2", arrColumns,
                new[] { "User Id=i7c01", "NonTrading Group Id=BR01", "Bank Id=SBI", "Branch Name=Fort", "Branch City=Mumbai", "Account No=555000111",
                    "Customer Id=123", "Account Type=1", "Default=1", "PG Product Code=equity", "Action=1" },
                new[] { "User Id=I7C02", "NonTrading Group Id=BR01", "Bank Id=HDFC", "Account No=999000111", "Account Type=1", "Default=0", "Action=2" },
                new[] { "User Id=I7NONE", "NonTrading Group Id=BR01", "Bank Id=SBI", "Account No=1", "Account Type=1", "Default=1" },
                new[] { "User Id=I7C02", "NonTrading Group Id=BR01", "Account No=2", "Account Type=1", "Default=1", "Action=1" });

            Assert.Equal("2", objResponse.Messages[0]);
            Assert.Contains("Bank Id is not provided", ErrorOf(objResponse, "I7C02"));
            // The text ends in " | ", the separator after each message, so exact equality also
            // shows no second message was joined for I7NONE.
            Assert.Equal("User does not exist | ", ErrorOf(objResponse, "I7NONE"));
            DataRow drSummary = objResponse.ResponseDataset.Tables[1].Rows[0];
            // One insert and one delete succeed. TotalInsertModifyRecords is 3 because it counts
            // the rows not marked Action=2 (rows one, three and four), rejects included.
            // TotalDeletedRecords is 1 for the single Action=2 row.
            Assert.Equal("1|1|3|1", drSummary["InsertedRecords"] + "|" + drSummary["DeletedRecords"] + "|" + drSummary["TotalInsertModifyRecords"] + "|" + drSummary["TotalDeletedRecords"]);
            // bDefault + 0 turns the bit into a number, and ToUpper makes the check blind to
            // stored case. The sheet value "equity" must come back as EQUITY, with product type 1
            // and default 1.
            Assert.Equal("1|EQUITY|1", WebAdmin("SELECT CONCAT(t.bDefault + 0, '|', t.sProductTypeDesc, '|', t.sProductType) FROM tbl_WAUserBankDetails t" + USER_OF + "'I7C01' AND t.sBankId = 'SBI'").ToString().ToUpper());
            // The bank name is not in the sheet, so it is resolved from Bank Id SBI when read back
            // through BankDetails.
            Assert.Equal("State Bank of India", new User("I7C01", "BR01").BankDetails.Find(b => b.BankId == "SBI").BankName);
            // The Action=2 row left I7C02 with no bank rows, and the rejected I7C02 row added
            // none.
            Assert.Equal(0L, Convert.ToInt64(WebAdmin("SELECT COUNT(*) FROM tbl_WAUserBankDetails t" + USER_OF + "'I7C02'")));

            // Nothing staged: the synthesized summary must not count the local reject a second time.
            GenericResponse objAllBad = Upload("2", arrColumns, new[] { "User Id=I7C01", "NonTrading Group Id=BR01", "Account No=3", "Account Type=1", "Default=1" });
            // The only row fails for the missing Bank Id, so the count must be 1, not 2.
            Assert.Equal("1", objAllBad.Messages[0]);
        }

        [Fact]
        public void DPUpload_AddsDefaultDPAndReportsBadRow()
        {
            string[] arrColumns = { "Client Id", "Group Id", "Default DP", "DateOfBirth/Incorporation date", "Gender", "Products Allowed", "DP Id",
                "Client Beneficiary Id", "Holding Type", "Guardian First Name", "Guardian Last Name", "Guardian DOB", "Guardian PAN",
                "Second Holder First Name", "Second Holder Last Name", "Second Holder DOB", "Second Holder PAN", "Third Holder First Name",
                "Third Holder Last Name", "Third Holder DOB", "Third Holder PAN", "Remark" };
            // Holding Type sits at index 8, which the bad copy below overwrites.
            string[] arrGood = { "Client Id=I7C01", "Group Id=BR01", "Default DP=Y", "DateOfBirth/Incorporation date=01/01/1980", "Gender=M",
                "Products Allowed=2", "DP Id=12345678", "Client Beneficiary Id=1234567800000009", "Holding Type=1" };
            // Clone gives a separate array, so the changes below leave arrGood as sent. The copy
            // differs only in client id and a Holding Type of 7.
            string[] arrBad = (string[])arrGood.Clone();
            arrBad[0] = "Client Id=I7C02";
            arrBad[8] = "Holding Type=7";
            GenericResponse objResponse = Upload("3", arrColumns, arrGood, arrBad);

            // Only the Holding Type 7 row is rejected.
            Assert.Equal("1", objResponse.Messages[0]);
            Assert.Contains("Invalid Holding Type", ErrorOf(objResponse, "I7C02"));
            // Default DP=Y is kept as bit 1, read through + 0, beside holding type 1.
            Assert.Equal("1|1", WebAdmin("SELECT CONCAT(t.sHoldingType, '|', t.bDefaultDP + 0) FROM tbl_WAUserDPDetails t" + USER_OF + "'I7C01' AND t.sClientBeneficiaryId = '1234567800000009'"));
        }

        [Fact]
        public void ContactProductsAnd2FAUploads_UpdateClientAndTellScheduler()
        {
            // The flag is global and this test needs it ON, so the old value is kept and restored
            // in finally even when an assert fails.
            string strOldFlag = ConfigManager.USER_DATA_IN_REDIS_FLAG;
            ConfigManager.USER_DATA_IN_REDIS_FLAG = "ON";
            try
            {
                // Upload id 5 sets e-mail and mobile. The I7C02 row fails on the e-mail format.
                GenericResponse objContacts = Upload("5", new[] { "User Id", "Group Id", "Email Id", "Mobile No" },
                    new[] { "User Id=I7C01", "Group Id=BR01", "Email Id=New.Mail@Example.com", "Mobile No=9820099999" },
                    new[] { "User Id=I7C02", "Group Id=BR01", "Email Id=not-a-mail", "Mobile No=9820099999" });
                // Upload id 6 sets product flags and accepts lower-case y for IPO. The I7C02 row
                // fails because Bond is Y while IPO is N.
                GenericResponse objProducts = Upload("6", new[] { "User Id", "Group Id", "MF Allowed", "IPO Allowed", "Bond Allowed" },
                    new[] { "User Id=I7C01", "Group Id=BR01", "MF Allowed=Y", "IPO Allowed=y", "Bond Allowed=Y" },
                    new[] { "User Id=I7C02", "Group Id=BR01", "MF Allowed=Y", "IPO Allowed=N", "Bond Allowed=Y" });
                // Upload id 14 sets second-level auth. I7C02 is rejected for Vendor 9.
                GenericResponse obj2FA = Upload("14", new[] { "User Id", "Group Id", "Token", "Vendor", "ApplicationAllowed", "LoginLevel", "TransactionLevel" },
                    new[] { "User Id=I7C01", "Group Id=BR01", "Token=TKN7", "Vendor=1", "ApplicationAllowed=3", "LoginLevel=1", "TransactionLevel=0" },
                    new[] { "User Id=I7C02", "Group Id=BR01", "Token=TKN8", "Vendor=9", "ApplicationAllowed=3", "LoginLevel=1", "TransactionLevel=0" });

                Assert.Contains("Invalid Email id", ErrorOf(objContacts, "I7C02"));
                Assert.Contains("Bond is allowed only if IPO is allowed", ErrorOf(objProducts, "I7C02"));
                Assert.Contains("Invalid Vendor", ErrorOf(obj2FA, "I7C02"));
                // Each of the three uploads rejects exactly its I7C02 row.
                Assert.Equal("1|1|1", objContacts.Messages[0] + "|" + objProducts.Messages[0] + "|" + obj2FA.Messages[0]);
                User objUser = new User("I7C01", "BR01");
                Assert.Equal("new.mail@example.com", GenericMethods.UnCompress(objUser.EMailId));
                Assert.Equal("9820099999", GenericMethods.UnCompress(objUser.MobileNo));
                // IPO Allowed=y is stored upper-cased, giving YYY.
                Assert.Equal("YYY", WebAdmin("SELECT CONCAT(t.cMFAllowed, t.cIPOAllowed, t.cBondAllowed) FROM tbl_WAUserProductsAllowed t" + USER_OF + "'I7C01'"));
                // ApplicationAllowed=3 is stored as nAuthStatus 3, next to token TKN7 and vendor
                // 1.
                Assert.Equal("TKN7|1|3", WebAdmin("SELECT CONCAT(t.sTokenId, '|', t.nVendorId, '|', t.nAuthStatus) FROM tbl_WAUserSecondLevelAuth t" + USER_OF + "'I7C01'"));
                // Spaces are stripped so the JSON checks below hold however the requests are
                // spaced. Each of the three upload kinds must appear as its own UploadType.
                string strRequests = StandIn("scheduler/requests").Replace(" ", "");
                foreach (string strType in new[] { "Contact", "ProductAllowed", "SecondLevelAuth" })
                    Assert.Contains("\"UploadType\":\"" + strType + "\"", strRequests);
            }
            finally
            {
                ConfigManager.USER_DATA_IN_REDIS_FLAG = strOldFlag;
            }
        }

        [Fact]
        public void MCTAndStatusUploads_MapChannelAndChangeStatus()
        {
            // Upload id 16 maps a template to a channel and accepts channel name onlinep and
            // lower-case user id i7c01. I7C02 fails on Status 5.
            GenericResponse objMCT = Upload("16", new[] { "User Id", "Group Id", "Message Category Template Name", "Channel Name", "Status", "Action" },
                new[] { "User Id=i7c01", "Group Id=BR01", "Message Category Template Name=TPL_1", "Channel Name=onlinep", "Status=1", "Action=1" },
                new[] { "User Id=I7C02", "Group Id=BR01", "Message Category Template Name=TPL_1", "Channel Name=SMS", "Status=5", "Action=1" });
            // Upload id 13 changes client status. The lower-case ids in the I7C02 row are still
            // matched, and Status 7 for I7C01 is rejected.
            GenericResponse objStatus = Upload("13", new[] { "Client Id", "Group Id", "Status" },
                new[] { "Client Id=i7c02", "Group Id=br01", "Status=2" }, new[] { "Client Id=I7C01", "Group Id=BR01", "Status=7" });

            Assert.Equal("Status is Invalid | ", ErrorOf(objMCT, "I7C02"));
            Assert.Equal("Status should be 1 or 2", ErrorOf(objStatus, "I7C01"));
            // The sheet value onlinep is stored as channel ONLINE with online option 3.
            Assert.Equal("TPL_1|ONLINE|3", WebAdmin("SELECT CONCAT(t.sMsgCatTemplateName, '|', t.sChannelName, '|', t.sOnlineOption) FROM tbl_WAUserMCTChannelMapping t" + USER_OF + "'I7C01'"));
            // A cross join of two tbl_WAUser rows reads both statuses at once. I7C02 moved to 2,
            // while the rejected I7C01 kept 1.
            Assert.Equal("2|1", WebAdmin("SELECT CONCAT(c2.nStatus, '|', c1.nStatus) FROM tbl_WAUser c2, tbl_WAUser c1 WHERE c2.sLoginUserId = 'I7C02' AND c1.sLoginUserId = 'I7C01'"));
        }

        [Fact]
        public void MFAdditionalUpload_SavesAlternateAddressAndChecksOccupation()
        {
            string[] arrColumns = { "User Id", "Group Id", "Alternate address 1", "Alternate address 2", "Alternate address 3", "city", "State", "Country",
                "Pincode", "Reserved1", "Reserved2", "Reserved3", "Reserved4", "Reserved5", "PLACE_BIRTH1", "COUNTRY_BIRTH1", "TAX_RES1", "TAX_RESID1",
                "PLACE_BIRTH2", "COUNTRY_BIRTH2", "TAX_RES2", "TAX_RESID2", "PLACE_BIRTH3", "COUNTRY_BIRTH3", "TAX_RES3", "TAX_RESID3", "FORM_TYPE",
                "CHA_4_STA", "SC_FLAG", "NIGO_FLAG", "Fin_status1", "Net_worth1", "NETDATE_J1", "PEP1", "Fin_status2", "Net_worth2", "NETDATE_J2",
                "PEP2", "OCC_COD2", "Fin_status3", "Net_worth3", "NETDATE_J3", "PEP3", "OCC_COD3", "Fin_statusG", "Net_worthG", "NETDATE_G", "PEPg",
                "OCC_CODG", "Forex_MCS", "GAME_GABLE", "LS_ML_PA", "FHExemptCat", "FHKRAExemptNo", "JH1ExemptCat", "JH1KRAExemptNo", "JH2ExemptCat",
                "JH2KRAExemptNo", "GExemptCat", "GKRAExemptNo", "FHCKYCRefNo", "JH1CKYCRefNo", "JH2CKYCRefNo", "GCKYCRefNo", "JH1DOB", "JH2DOB" };
            // Index 10 holds OCC_COD2, which the bad copy replaces with 99.
            string[] arrGood = { "User Id=I7C01", "Group Id=BR01", "Alternate address 1=Alt 1", "Alternate address 2=Alt 2", "Alternate address 3=Alt 3",
                "city=Pune", "State=Maharashtra", "Country=India", "Pincode=411001", "PLACE_BIRTH1=Pune", "OCC_COD2=02", "SC_FLAG=Y" };
            string[] arrBad = (string[])arrGood.Clone();
            arrBad[0] = "User Id=I7C02";
            arrBad[10] = "OCC_COD2=99";
            GenericResponse objResponse = Upload("17", arrColumns, arrGood, arrBad);

            Assert.Equal("1", objResponse.Messages[0]);
            Assert.Contains("OCC_COD2 is not valid", ErrorOf(objResponse, "I7C02"));
            // One sheet row fills two tables. The address fields go to tbl_WAUserAlternateAddress
            // and the MF fields to tbl_WAUserMFAdditionalDetails.
            Assert.Equal("Alt 1|Pune|411001", WebAdmin("SELECT CONCAT(t.sAlternateAddress1, '|', t.sAlternateCity, '|', t.sAlternatePincode) FROM tbl_WAUserAlternateAddress t" + USER_OF + "'I7C01'"));
            Assert.Equal("Pune|02|Y", WebAdmin("SELECT CONCAT(t.sPlaceBirth1, '|', t.sOCCCOD2, '|', t.sSCFlag) FROM tbl_WAUserMFAdditionalDetails t" + USER_OF + "'I7C01'"));
        }

        [Fact]
        public void UserMappingUpload_MapsDealerAndReportsUnknownDealer()
        {
            // Upload id 12 maps retail users to dealers, and I7C01 to I7D01 succeeds. Both I7C02
            // rows fail, one for an unknown dealer and one for MF default X.
            GenericResponse objResponse = Upload("12", new[] { "RetailUser Id", "Dealer Id", "Group Id", "MF default", "IPO default", "Action" },
                new[] { "RetailUser Id=I7C01", "Dealer Id=I7D01", "Group Id=BR01", "MF default=Y", "IPO default=N" },
                new[] { "RetailUser Id=I7C02", "Dealer Id=I7NODEAL", "Group Id=BR01", "MF default=N", "IPO default=N" },
                new[] { "RetailUser Id=I7C02", "Dealer Id=I7D01", "Group Id=BR01", "MF default=X", "IPO default=N" });

            Assert.Equal("2", objResponse.Messages[0]);
            // This upload names its summary table UserUploadMappingRes and reports inserted,
            // modified and deleted counts of 1, 0 and 0.
            Assert.Equal("UserUploadMappingRes", objResponse.ResponseDataset.Tables[1].TableName);
            DataRow drSummary = objResponse.ResponseDataset.Tables[1].Rows[0];
            Assert.Equal("1|0|0", drSummary["InsertedRecords"] + "|" + drSummary["ModifiedRecords"] + "|" + drSummary["DeletedRecords"]);
            // Sorting by ErrorMessage puts the Dealer text before the MF Default text, which fixes
            // the indexes below.
            DataRow[] arrErrors = objResponse.ResponseDataset.Tables[0].Select("ClientId = 'I7C02'", "ErrorMessage");
            Assert.Equal("Dealer does not exist | ", arrErrors[0]["ErrorMessage"]);
            Assert.Contains("MF Default should be either 'Y' or 'N'", Convert.ToString(arrErrors[1]["ErrorMessage"]));
            // MF default Y with IPO default N is stored as nDefaultProduct 2. The join finds the
            // dealer by login id I7D01.
            Assert.Equal(2, Convert.ToInt32(WebAdmin("SELECT t.nDefaultProduct FROM tbl_WAUserDealerMapping t JOIN tbl_WAUser d ON d.nWAUserId = t.nDealerId AND d.sLoginUserId = 'I7D01'" + USER_OF + "'I7C01'")));
        }

        [Fact]
        public void TPAUpload_MapsVendorCodeOnceAndReportsProcedureErrors()
        {
            string[] arrColumns = { "SegmentName", "SegmentId", "Name", "Code", "VendorName", "VendorCode", "Status" };
            // Upload id 21 maps vendor codes to scrips, and REL1 goes to reliance. The NSE TCS row
            // reuses REL1 and is refused. The BSE row with SegmentId 1 is rejected as an invalid
            // combination.
            GenericResponse objResponse = Upload("21", arrColumns,
                new[] { "SegmentName=NSE", "SegmentId=1", "Name=reliance", "Code=2885", "VendorName=i7vend", "VendorCode=REL1", "Status=1" },
                new[] { "SegmentName=NSE", "SegmentId=1", "Name=TCS", "Code=11536", "VendorName=I7VEND", "VendorCode=REL1", "Status=1" },
                new[] { "SegmentName=BSE", "SegmentId=1", "Name=TCS", "Code=11536", "VendorName=I7VEND", "VendorCode=TCS1", "Status=1" });

            Assert.Equal("2", objResponse.Messages[0]);
            DataTable dtResult = objResponse.ResponseDataset.Tables[0];
            Assert.Contains("Invalid combination", Convert.ToString(dtResult.Select("SegmentName = 'BSE'")[0]["ErrorMessage"]));
            Assert.Equal("Vendor Code already mapped to another scrip | ", dtResult.Select("Name = 'TCS' AND SegmentName = 'NSE'")[0]["ErrorMessage"]);
            // The mapping is read from the ODIN database, and the symbol sent as reliance is
            // stored as RELIANCE.
            Assert.Equal("RELIANCE|REL1", Scalar(GenericConfigManager.ODIN_CONN_STRING,
                "SELECT CONCAT(sSymbol, '|', sVendorCode) FROM tbl_MUTPACodeMapping WHERE sVendorName = 'I7VEND'"));
        }

        [Fact]
        public void BranchUpload_AddsBranchAndChecksStatus()
        {
            string[] arrColumns = { "Branch Id", "Branch Name", "Group Admin Id", "Status", "Address", "Longitude", "Latitude", "City", "Pincode",
                "Location", "Mobile", "Sub Broker Id", "Category" };
            // Upload id 26 adds branches, and I7B01 is valid. I7B02 has a non-numeric status and
            // I7B03 a status outside 0 and 1.
            GenericResponse objResponse = Upload("26", arrColumns,
                new[] { "Branch Id=I7B01", "Branch Name=Upload Branch", "Status=1", "Category=1" },
                new[] { "Branch Id=I7B02", "Branch Name=Bad Status", "Status=X", "Category=1" },
                new[] { "Branch Id=I7B03", "Branch Name=Out Of Range", "Status=5", "Category=1" });

            Assert.Equal("2", objResponse.Messages[0]);
            DataTable dtResult = objResponse.ResponseDataset.Tables[0];
            Assert.Contains("Status Should Be Numeric", Convert.ToString(dtResult.Select("BranchCode = 'I7B02'")[0]["ErrorMessage"]));
            // Branch rejects are keyed by BranchCode, not ClientId.
            Assert.Equal("Status should be 1 or 0 | ", dtResult.Select("BranchCode = 'I7B03'")[0]["ErrorMessage"]);
            Assert.Equal("Upload Branch|1", WebAdmin("SELECT CONCAT(sBranchName, '|', nStatus) FROM tbl_WABranchMaster WHERE sBranchId = 'I7B01'"));
        }
    }
}
