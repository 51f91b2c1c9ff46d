using System;
using System.Data;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using Xunit;
using static UserBL.Tests.TestHost;

namespace UserBL.Tests
{
    /// <summary>
    /// Bulk user upload (retail, extended from the service, admin) and bulk password/PTN reset upload.
    /// </summary>
    public class UserUploadTests
    {
        // The user sheet's columns (User.cs CSVCol*), the DP and bank columns of the extended sheet after them.
        private static readonly string[] USER_COLUMNS = {
            "Client Id", "Group Id", "Products Allowed", "First Name", "Last Name", "DateOfBirth/Incorporation date", "Gender", "PANCardNo",
            "Address 1", "Address 2", "Address 3", "City", "State", "Pincode", "Phone", "Mobile", "Fax", "Email", "Communication Mode",
            "Role", "Sub-Broker Code", "Sub-Broker code for MF", "FatherHusbandName", "Occupation", "TaxStatus", "KYCCompleted", "Form60Submitted",
            "MF2ndAppFirstName", "MF2ndAppLastName", "MF2ndAppPANNo", "MF2ndApplForm60Status", "MF3rdAppFirstName", "MF3rdAppLastName",
            "MF3rdAppPANNo", "MF3rdApplForm60Status", "MFGuardianFirstName", "MFGuardianLastName", "MFGuardianPANNo", "MFGuardianDOB",
            "MFGuardianForm60Status", "MFGuardianAddress", "MFNomineeFirstName", "MFNomineeLastName", "MFNomineeDOB", "MFNomineeRelation",
            "MFNomineeAddress", "MFKarvyPaymentMode", "MFKarvyPaymentCode", "MFOtherRTAsPaymentMode", "ClientType", "MFHoldingMode",
            "PG Product Code", "DP Id", "Client Beneficiary Id", "Holding Type", "Default DP", "Guardian First Name", "Guardian Last Name",
            "Guardian DOB", "Guardian PAN", "Second Holder First Name", "Second Holder Last Name", "Second Holder DOB", "Second Holder PAN",
            "Third Holder First Name", "Third Holder Last Name", "Third Holder DOB", "Third Holder PAN", "Remark", "Bank Id", "Branch Name",
            "Branch City", "Account No", "IFSC", "Customer Id", "Account Type", "Action" };

        public UserUploadTests()
        {
            TestHost.Init();
        }

        private static string[] Person(string strId, string strGroup, params string[] arrMore)
        {
            string[] arrBase = { "Client Id=" + strId, "Group Id=" + strGroup, "First Name=Upload", "Last Name=Tester", "Gender=M",
                "PANCardNo=ABCDE1234F", "DateOfBirth/Incorporation date=01/01/1980", "Address 1=Line 1", "Address 2=Line 2",
                "City=Mumbai", "State=Maharashtra", "Pincode=400001", "Email=" + strId + "@Example.com", "Mobile=9820012345",
                "Communication Mode=1" };
            string[] arrAll = new string[arrBase.Length + arrMore.Length];
            arrBase.CopyTo(arrAll, 0);
            arrMore.CopyTo(arrAll, arrBase.Length);
            return arrAll;
        }

        [Fact]
        public void RetailUpload_CreatesGoodRowsReportsBadRowAndTellsScheduler()
        {
            string strOldFlag = ConfigManager.USER_DATA_IN_REDIS_FLAG;
            ConfigManager.USER_DATA_IN_REDIS_FLAG = "ON";
            try
            {
                DataTable dtSheet = Sheet(USER_COLUMNS, Person("I6R01", "br01", "MF2ndAppFirstName=Second", "MF2ndAppLastName=Holder"),
                    Person("I6R02", "BR01"), Person("I6R03", "BR01", "Email=not-an-email"));
                GenericResponse objResponse = new User().SaveUploadedData("1", dtSheet, new AdminUser("ADMIN", "HO"), null, "32", false, false);

                Assert.Equal("1", objResponse.Messages[0]);
                Assert.Equal(1, objResponse.ResponseDataset.Tables[0].Rows.Count);
                Assert.Contains("Email", ErrorOf(objResponse, "I6R03"));
                User objUser = new User("I6R01", "BR01");
                Assert.Equal("Upload", objUser.FirstName);
                Assert.Equal("i6r01@example.com", GenericMethods.UnCompress(objUser.EMailId));
                Assert.Equal("Second", WebAdmin("SELECT a.sFirstName FROM tbl_WAUserMFApplicants a JOIN tbl_WAUser u ON u.nWAUserId = a.nWAUserId WHERE u.sLoginUserId = 'I6R01' AND a.sApplicantCode = 'MF-2'"));
                Assert.Equal(32, Convert.ToInt32(WebAdmin("SELECT nCategoryId FROM tbl_WAUser WHERE sLoginUserId = 'I6R02'")));
                Assert.Equal(0L, Convert.ToInt64(WebAdmin("SELECT COUNT(*) FROM tbl_WAUser WHERE sLoginUserId = 'I6R03'")));
                Assert.Contains("\"UploadType\":\"User\"", StandIn("scheduler/requests").Replace(" ", ""));
            }
            finally
            {
                ConfigManager.USER_DATA_IN_REDIS_FLAG = strOldFlag;
            }
        }

        [Fact]
        public void ExtendedUploadFromService_CreatesUsersWithDefaultDPAndBank()
        {
            string[] arrDPBank = { "Products Allowed=2", "Address 3=Line 3", "DP Id=12345678", "Client Beneficiary Id=1234567800000001",
                "Holding Type=1", "Bank Id=ICICI", "Branch Name=Fort", "Branch City=Mumbai", "Account No=123456789", "Customer Id=12345", "Account Type=1" };
            DataTable dtSheet = Sheet(USER_COLUMNS, Person("I6E01", "BR01", arrDPBank), Person("I6E02", "BR01", arrDPBank),
                Person("I6E03", "BR01", "Products Allowed=2", "Address 3=Line 3", "DP Id=12345678", "Client Beneficiary Id=1234", "Holding Type=1",
                    "Bank Id=ICICI", "Account No=123", "Account Type=1"));
            GenericResponse objResponse = new User().SaveUploadedData("1", dtSheet, new AdminUser("ADMIN", "HO"), null, "100", false, true);

            Assert.Equal("1", objResponse.Messages[0]);
            Assert.Contains("Client Beneficiary Id", ErrorOf(objResponse, "I6E03"));
            User objUser = new User("I6E02", "BR01");
            Assert.Equal("12345678", objUser.ClientDPList[0].DPId);
            Assert.Equal("ICICI", objUser.BankDetails[0].BankId);
            Assert.Equal(0L, Convert.ToInt64(WebAdmin("SELECT COUNT(*) FROM tbl_WAUser WHERE sLoginUserId = 'I6E03'")));
        }

        [Fact]
        public void AdminUpload_CreatesAdminsAndProcedureRejectsCategoryTheAdminMayNotManage()
        {
            DataTable dtSheet = Sheet(USER_COLUMNS, Person("I6A01", "BR01", "Role=DEALER", "Sub-Broker Code=SB01"), Person("I6A02", "BR01", "Role=DEALER"),
                Person("I6A03", "BR01", "Role=DEALER", "PANCardNo=BAD"));
            GenericResponse objResponse = new User().SaveUploadedData("1", dtSheet, new AdminUser("ADMIN", "HO"), null, "16", false, false);

            Assert.Equal("1", objResponse.Messages[0]);
            Assert.NotNull(ErrorOf(objResponse, "I6A03"));
            Assert.Equal("DEALER|SB01|16", WebAdmin("SELECT CONCAT(sRoleName, '|', sBrokerCode, '|', nCategoryId) FROM tbl_WAUser WHERE sLoginUserId = 'I6A01'"));
            Assert.Equal(1L, Convert.ToInt64(WebAdmin("SELECT COUNT(*) FROM tbl_WAUserBranchMapping m JOIN tbl_WAUser u ON u.nWAUserId = m.nWAUserId WHERE u.sLoginUserId = 'I6A02' AND m.sBranchId = 'BR01'")));
            Assert.Contains(User.GetAllMappedAdminUsers("ADMIN", "HO").ResponseDataset.Tables[0].Select(), dr => Convert.ToString(dr["sLoginUserId"]) == "I6A01");

            // BRADMIN manages retail users only: the procedure rejects the row, and the rejection comes back in the result table.
            GenericResponse objDenied = new User().SaveUploadedData("1", Sheet(USER_COLUMNS, Person("I6A04", "BR01", "Role=DEALER")),
                new AdminUser("BRADMIN", "BR01"), null, "16", false, false);
            Assert.Equal("1", objDenied.Messages[0]);
            Assert.Contains("Not allowed", ErrorOf(objDenied, "I6A04"));
        }

        [Fact]
        public void ResetUpload_QueuesResetsForKnownUsersAndReportsBadRows()
        {
            string[] arrColumns = { "Client Id", "Group Id", "Operation Type", "Sending Mode" };
            DataTable dtSheet = Sheet(arrColumns, new[] { "Client Id=I6P01", "Group Id=br01", "Operation Type=3", "Sending Mode=2" },
                new[] { "Client Id=I6NONE", "Group Id=BR01", "Operation Type=1", "Sending Mode=1" },
                new[] { "Client Id=I6P01", "Group Id=BR01", "Operation Type=1", "Sending Mode=9" });
            GenericResponse objResponse = new User().SaveUploadedPwdPTNData(dtSheet, new AdminUser("ADMIN", "HO"), null);

            Assert.Equal("2", objResponse.Messages[0]);
            DataRow[] arrErrors = objResponse.ResponseDataset.Tables[0].Select("", "ErrorMessage");
            Assert.Equal("Sending Mode can have values between 1 to 7 | ", arrErrors[0]["ErrorMessage"]);
            Assert.Equal("User does not exist | ", arrErrors[1]["ErrorMessage"]);
            Assert.Equal("3|2", WebAdmin("SELECT CONCAT(r.nOperationType, '|', r.nSendingMode) FROM tbl_WAPwdPTNResetRequest r JOIN tbl_WAUser u ON u.nWAUserId = r.nWAUserId WHERE u.sLoginUserId = 'I6P01'"));
        }
    }
}
