/*
 * Covers self-registration from CreateUser through activation, the outgoing activation, welcome
 * and OTP messages, OTP storage, the admin's accept and reject, the availability checks and the
 * forgot-password paths. The tests seed tbl_WAUser rows through AddUser, with mobile and email
 * compressed by GenericMethods.Compress. They then call User methods on the WebAdmin connection
 * and check the results by SQL through WebAdmin, or by parsing the JSON request logs that StandIn
 * returns. Config switches such as VTS_ACTIVATION and IS_SSO_ENABLED are changed inside
 * try/finally, so the old value comes back even when an assertion throws.
 */
using System;
using System.Data;
using System.Linq;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using Newtonsoft.Json.Linq;
using Xunit;
using static UserBL.Tests.TestHost;

namespace UserBL.Tests
{
    /// <summary>
    /// New-user registration and activation, VTS messages, OTP, the admin side of registrations
    /// and forgot password.
    /// </summary>
    public class RegistrationTests
    {
        private static string Conn => GenericConfigManager.WEBADMIN_CONN_STRING;

        public RegistrationTests()
        {
            TestHost.Init();
        }

        /// <summary>
        /// A registration row as the user-save job (stp_WASaveUser, another issue) stores it.
        /// </summary>
        private static void AddUser(string strUserId, int iStatus, string strRegsId, string strMobile, string strEmail)
        {
            // Mobile and email are stored compressed, so any lookup by these columns has to
            // compress its input too. A null strRegsId seeds an ordinary user rather than a
            // registration.
            WebAdmin("INSERT INTO tbl_WAUser (sLoginUserId, sLoginGroupId, sPassword, nCategoryId, nStatus, sFirstName, sLastName, sPANNo, sMobileNo, sEmail, sNewUserRegsId) " +
                "VALUES (@p0, 'G1', '/R8AytJ+bgmEyf/h+iO98A==', 32, @p1, 'Ten', 'User', 'ABCDE1010F', @p2, @p3, @p4)",
                strUserId, iStatus, GenericMethods.Compress(strMobile), GenericMethods.Compress(strEmail), strRegsId);
        }

        [Fact]
        public void Registration_FromSignUpToActivation()
        {
            // The registration id has to be free before CreateUser takes it.
            Assert.True(User.CheckNewUserRegsIdAvailability("I10R01").ResponseStatus);
            // The array is positional: index 1 is the login id, 2 the group, 3 the full name, 4
            // the password, 8 the city, 9 the PIN, 10 the mobile and 12 the email. "i10r01 "
            // becomes I10R01, and "Ten Reg" splits at the space into an upper-cased last name REG.
            // Mumbai maps to city MUM and state MH.
            User oUser = User.CreateUser("1", "0", new[] { "", "i10r01 ", "g1", "Ten Reg", "Pass@123", "", "Line 1", "Line 2", "Mumbai", "400001", "9100000001", "", "i10r01@example.com" });
            Assert.Equal("A", oUser.Mode);
            Assert.Equal(2, oUser.Status);
            Assert.Equal("I10R01", oUser.NewUserRegistrationId);
            Assert.Equal("REG", oUser.LastName);
            Assert.Equal("MUM", oUser.City);
            Assert.Equal("MH", oUser.State);
            // EMailId holds the compressed form; UnCompress gives back the typed address.
            Assert.Equal("i10r01@example.com", GenericMethods.UnCompress(oUser.EMailId));

            // The login id is the configured prefix plus the trimmed registration id, as the
            // availability test shows.
            string strLoginId = User.GetNewUserRegsLoginUserId(oUser.NewUserRegistrationId);
            // Seeds the row with the user's status and registration id, so the calls below have a
            // record to act on.
            AddUser(strLoginId, oUser.Status, oUser.NewUserRegistrationId, "9100000001", "i10r01@example.com");
            string strGuid = oUser.ActivationGUID;
            // The first call returns 1 and the repeat returns -1, so the same GUID and email
            // cannot be added twice.
            Assert.Equal(1, User.verifyAndAddUserDetails(strLoginId, strGuid, oUser.EMailId, 1));
            Assert.Equal(-1, User.verifyAndAddUserDetails(strLoginId, strGuid, oUser.EMailId, 1));
            // GetGUID finds the stored GUID from the login id and the compressed email.
            Assert.Equal(strGuid, User.GetGUID(strLoginId, oUser.EMailId).ResponseString);
            // OdinUserDetails must set the bODINUser column to 1, as the query after it checks.
            Assert.True(oUser.OdinUserDetails().ResponseStatus);
            Assert.Equal(1, Convert.ToInt32(WebAdmin("SELECT bODINUser FROM tbl_WAUser WHERE sLoginUserId = @p0", strLoginId)));

            GenericResponse objStatus = User.GetActivationGuidStatus(strGuid, Conn);
            Assert.True(objStatus.ResponseStatus);
            // Before activation the GUID status code is 1 and the VTS details still return the
            // user.
            Assert.Equal(1, objStatus.ResponseCode);
            Assert.Equal(strLoginId, User.GetVTSUserDetails(strGuid, 1, Conn).ResponseDataset.Tables[0].Rows[0]["sLoginUserId"]);

            // Activation moves nStatus from 2 to 1, and afterwards the GUID no longer yields VTS
            // user details.
            GenericResponse objActivate = User.ActivateUserRegistration(strGuid, Conn);
            Assert.True(objActivate.ResponseStatus);
            Assert.Equal(MsgManager.GetMsgCodeValue("WAVTS15"), objActivate.Messages.Single());
            Assert.Equal(1, Convert.ToInt32(WebAdmin("SELECT nStatus FROM tbl_WAUser WHERE sLoginUserId = @p0", strLoginId)));
            Assert.Equal(0, User.GetVTSUserDetails(strGuid, 1, Conn).ResponseDataset.Tables[0].Rows.Count);

            // An activated or unknown GUID does not activate again.
            objStatus = User.GetActivationGuidStatus(strGuid, Conn);
            // A used GUID gives -2 with the WAVTS17 text, and an unknown GUID gives -1.
            Assert.Equal(-2, objStatus.ResponseCode);
            Assert.Equal(MsgManager.GetMsgCodeValue("WAVTS17"), objStatus.Messages.Single());
            Assert.Equal(-1, User.GetActivationGuidStatus(Guid.NewGuid().ToString(), Conn).ResponseCode);
            Assert.False(User.ActivateUserRegistration(strGuid, Conn).ResponseStatus);
        }

        [Fact]
        public void Messages_ReachTheGatewayAndPartner()
        {
            // A random 8-character mark is put into the email, mobile and first name, so filtering
            // the logs finds only this run's entries.
            string strMark = Guid.NewGuid().ToString("N").Substring(0, 8);
            string strEmail = "i10r02." + strMark + "@example.com";
            // A city of Other maps to OTH and leaves the state empty.
            User oUser = User.CreateUser("1", "0", new[] { "", "I10R02", "G1", "Mail User", "Pass@123", "", "A", "B", "Other", "1", "9100000002", "", strEmail });
            Assert.Equal("OTH", oUser.City);
            Assert.Equal("", oUser.State);
            string strOld = ConfigManager.VTS_ACTIVATION;
            try
            {
                // The activation mail is sent only while VTS_ACTIVATION is ON; finally restores
                // the old value.
                ConfigManager.VTS_ACTIVATION = "ON";
                User.SendMailToUser(oUser, true);
            }
            finally
            {
                ConfigManager.VTS_ACTIVATION = strOld;
            }
            // Called again with the default argument, it sends the welcome mail holding the user
            // id and password.
            User.SendMailToUser(oUser);
            // The SMS text is the prefix, a space and the code, so it reads "Your OTP is 4321" to
            // the marked number.
            User.SendOTPForVTS("91" + strMark, "4321", "Your OTP is", "OTP");

            // Mails for this address are kept in the order they were logged, so the activation
            // mail is first and the welcome mail second; both use channel "2", while the SMS uses
            // "1".
            JObject[] arrMails = JArray.Parse(StandIn("ebuzz/messages")).Select(j => (JObject)j["Body"]).Where(b => (string)b["Email"] == strEmail).ToArray();
            Assert.Equal(2, arrMails.Length);
            Assert.All(arrMails, b => Assert.Equal("2", (string)b["Channel"]));
            Assert.Equal("Activate your account", (string)arrMails[0]["Subject"]);
            // The activation text must end with the registration page address, carrying the GUID
            // as its Id parameter.
            Assert.EndsWith("http://127.0.0.1/webadmin/EndUser/frmNewUserRegistration.aspx?mode=act&Id=" + oUser.ActivationGUID, (string)arrMails[0]["Text"]);
            Assert.Equal("Welcome. Your user id is I10R02 and your password is Pass@123", (string)arrMails[1]["Text"]);
            JObject objSms = JArray.Parse(StandIn("ebuzz/messages")).Select(j => (JObject)j["Body"]).Single(b => (string)b["Mobile"] == "91" + strMark);
            Assert.Equal("1", (string)objSms["Channel"]);
            Assert.Equal("Your OTP is 4321", (string)objSms["Text"]);

            // The partner gets the details with the country name of the code, on every call.
            oUser.Country = "IN";
            // Each call posts to the partner, so three calls leave three entries that differ only
            // in FirstName. The returned URL starts with the configured address and UserId first
            // in the query.
            for (int i = 0; i < 3; i++)
            {
                oUser.FirstName = strMark + i;
                Assert.StartsWith(ConfigManager.VTS_USER_DETAILS_URL + "?UserId=I10R02&", User.PostURLWithUserDetails(oUser));
            }
            // Single on the last FirstName picks the third post; its Country shows that the code
            // IN was sent as India.
            JObject objFields = (JObject)JArray.Parse(StandIn("vts/requests")).Select(j => j["Fields"]).Single(f => (string)f["FirstName"] == strMark + 2);
            Assert.Equal("I10R02", (string)objFields["UserId"]);
            Assert.Equal(strEmail, (string)objFields["EmailId"]);
            Assert.Equal("9100000002", (string)objFields["MobileNo"]);
            Assert.Equal("India", (string)objFields["Country"]);
            Assert.Equal("OTH", (string)objFields["City"]);
        }

        [Fact]
        public void CreateUser_ForAnExistingClient_IsAnActiveModification()
        {
            // A first argument of "2" treats the id as an existing client: mode M, status 1, an
            // upper-cased UserId and no registration id.
            User oUser = User.CreateUser("2", "0", new[] { "", "i10r03", "G1", "Old Client", "Pass@123", "", "A", "B", "Pune", "1", "9100000003", "", "i10r03@example.com" });
            Assert.Equal("M", oUser.Mode);
            Assert.Equal(1, oUser.Status);
            Assert.Equal("I10R03", oUser.UserId);
            Assert.Equal("", oUser.NewUserRegistrationId);
        }

        [Fact]
        public void CreateUser_WithAOneWordName_IsFilledToTheEnd()
        {
            // With a one-word name the whole name becomes the upper-cased first name and the last
            // name is empty. PIN and password pass through unchanged, and a GUID is still made.
            User oUser = User.CreateUser("1", "0", new[] { "", "i10r04", "G1", "Ramesh", "Pass@123", "", "A", "B", "Pune", "411001", "9100000004", "", "i10r04@example.com" });
            Assert.Equal("RAMESH", oUser.FirstName);
            Assert.Equal("", oUser.LastName);
            Assert.Equal("411001", oUser.PINCode);
            Assert.Equal("Pass@123", oUser.Password);
            Assert.False(string.IsNullOrEmpty(oUser.ActivationGUID));
        }

        [Fact]
        public void SaveCheckAndDeleteOTP_ChecksRightAndWrong()
        {
            // The third argument picks the action: 1 saves the OTP, 2 checks it and 3 deletes it.
            // A wrong code is refused with ResponseCode -1.
            Assert.True(User.SaveCheckAndDeleteOTP("9110000001", "123456", 1).ResponseStatus);
            Assert.True(User.SaveCheckAndDeleteOTP("9110000001", "123456", 2).ResponseStatus);
            GenericResponse objWrong = User.SaveCheckAndDeleteOTP("9110000001", "654321", 2);
            Assert.False(objWrong.ResponseStatus);
            Assert.Equal(-1, objWrong.ResponseCode);
            Assert.True(User.SaveCheckAndDeleteOTP("9110000001", "", 3).ResponseStatus);
            // After the delete no row is left for the number, so the last check fails.
            Assert.Equal(0, Convert.ToInt32(WebAdmin("SELECT COUNT(*) FROM tbl_WAVTSOTP WHERE sPhoneNumber = @p0", "9110000001")));
            Assert.False(User.SaveCheckAndDeleteOTP("9110000001", "123456", 2).ResponseStatus);
        }

        [Fact]
        public void NewUserRegistrations_AdminListsAcceptsAndRejects()
        {
            // Two registrations are seeded as pending, with status 2.
            AddUser("I10R04A", 2, "I10R04A", "9100000041", "a@example.com");
            AddUser("I10R04B", 2, "I10R04B", "9100000042", "b@example.com");
            // Dates are sent as dd/MM/yyyy. Today's window picks up the rows just seeded, and the
            // LIKE filter ignores rows that other tests left.
            string strToday = DateTime.Now.ToString("dd/MM/yyyy");
            Assert.Equal(2, User.GetNewUserRegistrationsList(strToday, strToday, 2).ResponseDataset.Tables[0].Select("sNewUserRegsId LIKE 'I10R04*'").Length);
            Assert.Equal(2, User.GetNewUserRegistrationDetails(strToday, strToday, 2).ResponseDataset.Tables[0].Select("sNewUserRegsId LIKE 'I10R04*'").Length);

            // Status 1 accepts; status 3 rejects and stores the reason in sRegsReason.
            GenericResponse objAccept = User.AcceptRejectNewUserRegistration("I10R04A", 1, "", "ADMIN");
            Assert.True(objAccept.ResponseStatus);
            Assert.Equal("Client accepted successfully", objAccept.Messages.Single());
            GenericResponse objReject = User.AcceptRejectNewUserRegistration("I10R04B", 3, "Incomplete details", "ADMIN");
            Assert.Equal("Client rejected successfully", objReject.Messages.Single());
            Assert.Equal(1, Convert.ToInt32(WebAdmin("SELECT nStatus FROM tbl_WAUser WHERE sLoginUserId = 'I10R04A'")));
            Assert.Equal("Incomplete details", WebAdmin("SELECT sRegsReason FROM tbl_WAUser WHERE sLoginUserId = 'I10R04B' AND nStatus = 3"));

            // A registration already decided is not pending any more.
            GenericResponse objAgain = User.AcceptRejectNewUserRegistration("I10R04A", 1, "", "ADMIN");
            // The row now has status 1, so a second decision fails with the WA5 text.
            Assert.False(objAgain.ResponseStatus);
            Assert.Equal(MsgManager.GetMsgCodeValue("WA5"), objAgain.Messages.Single());
        }

        [Fact]
        public void Availability_OfUserIdRegistrationIdAndMobile()
        {
            AddUser("I10R05", 2, "I10R05", "9100000005", "r05@example.com");
            // A taken user id gives WAVTS2 and a free one WAVTS1; a taken registration id makes
            // its own check fail.
            Assert.Equal(MsgManager.GetMsgCodeValue("WAVTS2"), User.CheckUserIdAvailability("I10R05").Messages.Single());
            Assert.Equal(MsgManager.GetMsgCodeValue("WAVTS1"), User.CheckUserIdAvailability("I10FREE").Messages.Single());
            Assert.False(User.CheckNewUserRegsIdAvailability("I10R05").ResponseStatus);
            // The mobile is passed compressed, matching how AddUser stores it. A taken number
            // fails with WAVTS5, and a free one gives WAVTS4.
            GenericResponse objTaken = User.CheckNewUserMobileNoAvailability(GenericMethods.Compress("9100000005"));
            Assert.False(objTaken.ResponseStatus);
            Assert.Equal(MsgManager.GetMsgCodeValue("WAVTS5"), objTaken.Messages.Single());
            Assert.Equal(MsgManager.GetMsgCodeValue("WAVTS4"), User.CheckNewUserMobileNoAvailability(GenericMethods.Compress("9199999999")).Messages.Single());
            // GetUserIDForVTS takes the plain mobile number, not the compressed one.
            Assert.Equal("I10R05", User.GetUserIDForVTS("9100000005").ResponseDataset.Tables[0].Rows[0]["sLoginUserId"]);
            // The registration id is trimmed before the prefix is added, so " 42 " becomes the
            // prefix followed by "42".
            Assert.Equal(GenericConfigManager.EBUZZ_WA_USER_PREFIX_NEW_USER_REGS + "42", User.GetNewUserRegsLoginUserId(" 42 "));
        }

        [Fact]
        public void PasswordSettings_SaveReadValidateAndReset()
        {
            AddUser("I10F01", 1, null, "9100000011", "f01@example.com");
            // Returns the positive nWAUserId for a known login, and -1 for an unknown one.
            int iId = User.ValidateClientId("I10F01", "G1");
            Assert.True(iId > 0);
            Assert.Equal(-1, User.ValidateClientId("I10NONE", "G1"));
            Assert.Equal(3, ((DataTable)User.GetSecretQuestions(Conn).ResponseObject).Rows.Count);

            // The user id goes in as a string. An id with no user, 999999, gets the message
            // "Invalid Password".
            Assert.True(User.SavePasswordSettings(iId.ToString(), "2", "Blue School", Conn).ResponseStatus);
            Assert.Equal("Invalid Password", User.SavePasswordSettings("999999", "2", "x", Conn).Messages.Single());
            // nResult is 1 when the password matches and 0 when it does not; nQuestionCode gives
            // back the question saved above.
            DataRow drSettings = User.GetPasswordSettings(iId.ToString(), "Client@123", Conn, "Y").ResponseDataset.Tables[0].Rows[0];
            Assert.Equal(1, Convert.ToInt32(drSettings["nResult"]));
            Assert.Equal(2, Convert.ToInt32(drSettings["nQuestionCode"]));
            Assert.Equal(0, Convert.ToInt32(User.GetPasswordSettings(iId.ToString(), "Wrong@123", Conn, "Y").ResponseDataset.Tables[0].Rows[0]["nResult"]));

            // The caller passes the password already encrypted, and the column must hold exactly
            // that value.
            Assert.True(User.UpdatePasswordInWebAdmin("I10F01", "G1", GenericMethods.EncryptPassword("New@1234"), Conn).ResponseStatus);
            Assert.Equal(GenericMethods.EncryptPassword("New@1234"), WebAdmin("SELECT sPassword FROM tbl_WAUser WHERE sLoginUserId = 'I10F01'"));
        }

        [Fact]
        public void ForgotPassword_BySecretAnswer_RightAndWrong()
        {
            AddUser("I10F02", 1, null, "9100000012", "f02@example.com");
            int iId = User.ValidateClientId("I10F02", "G1");
            User.SavePasswordSettings(iId.ToString(), "1", "Rao", Conn);

            // The right question and answer succeed, while a wrong answer gets the generic text.
            // Only the successful request adds a row, so one row is counted.
            GenericResponse objRight = User.SendForgotPwdRequest("I10F02", "G1", "1", "Rao", Conn);
            Assert.True(objRight.ResponseStatus);
            Assert.Equal("Forgot password request sent", objRight.Messages.Single());
            Assert.Equal("Invalid details provided", User.SendForgotPwdRequest("I10F02", "G1", "1", "Rai", Conn).Messages.Single());
            Assert.Equal(1, Convert.ToInt32(WebAdmin("SELECT COUNT(*) FROM tbl_WAForgotPwdRequest WHERE nWAUserId = @p0", iId)));
        }

        [Fact]
        public void ForgotPassword_ByDetails_EachOptionAndWrongDetails()
        {
            AddUser("I10F03", 1, null, "9100000013", "f03@example.com");
            int iId = User.ValidateClientId("I10F03", "G1");
            User.SavePasswordSettings(iId.ToString(), "3", "Pune", Conn);
            // Each pair is an option value and the message it must produce: 0 and 9 give the texts
            // of codes 11007 and 11008, 1 and 2 give the PTN texts, and 999 gives the 2FA text.
            var arrOptions = new[] { (0, MsgManager.GetMsgCodeValue("11007")), (1, "Forgot PTN request sent"), (2, "Forgot Password and PTN request sent"),
                (9, MsgManager.GetMsgCodeValue("11008")), (999, "2FA Q/A request sent") };
            foreach (var (iOption, strMsg) in arrOptions)
            {
                // Here the email alone identifies the user, and each of the five calls adds a
                // request row marked with MAC1.
                GenericResponse objResp = User.SendForgotPwdRequest("I10F03", "G1", "f03@example.com", "", "", 0, "", "", iOption, "10.0.0.1", "MAC1");
                Assert.True(objResp.ResponseStatus, strMsg);
                Assert.Equal(strMsg, objResp.Messages.Single());
            }
            // The mobile with question 3 and answer Pune also succeeds, which brings the MAC1 rows
            // to six.
            Assert.True(User.SendForgotPwdRequest("I10F03", "G1", "", "9100000013", "", 1, "3", "Pune", 0, "10.0.0.1", "MAC1").ResponseStatus);
            Assert.Equal(6, Convert.ToInt32(WebAdmin("SELECT COUNT(*) FROM tbl_WAForgotPwdRequest WHERE nWAUserId = @p0 AND sClientMAC = 'MAC1'", iId)));

            // A PAN that does not match fails with the generic text. A wrong secret answer fails
            // even with the right email, and an unknown user gives the text of code 11010.
            Assert.Equal("Invalid details provided", User.SendForgotPwdRequest("I10F03", "G1", "", "", "ZZZZZ9999Z", 0, "", "", 0, "", "").Messages.Single());
            Assert.False(User.SendForgotPwdRequest("I10F03", "G1", "f03@example.com", "", "", 1, "3", "Mumbai", 0, "", "").ResponseStatus);
            Assert.Equal(MsgManager.GetMsgCodeValue("11010"), User.SendForgotPwdRequest("I10NONE", "G1", "f03@example.com", "", "", 0, "", "", 0, "", "").Messages.Single());
        }

        [Fact]
        public void ForgotPassword_WithSSO_IsValidatedByTheGateway()
        {
            AddUser("I10F04", 1, null, "9100000014", "f04@example.com");
            int iId = User.ValidateClientId("I10F04", "G1");
            // Enables SSO for this user with app APP1 and instance INST1.
            WebAdmin("INSERT INTO tbl_WASSOUser (nWAUserId, bSSOEnabled, sAPPId, sInstanceId) VALUES (@p0, 1, 'APP1', 'INST1')", iId);
            bool bOld = GenericConfigManager.IS_SSO_ENABLED;
            try
            {
                // With SSO on, a request with no details is refused. One with an email is passed
                // to the gateway and succeeds even though the email differs from the stored one.
                GenericConfigManager.IS_SSO_ENABLED = true;
                GenericResponse objRefused = User.SendForgotPwdRequest("I10F04", "G1", "", "", "", 0, "", "", 0, "", "");
                Assert.False(objRefused.ResponseStatus);
                Assert.Equal("Invalid details provided", objRefused.Messages.Single());
                Assert.True(User.SendForgotPwdRequest("I10F04", "G1", "other@example.com", "", "", 0, "", "", 0, "", "").ResponseStatus);
            }
            finally
            {
                GenericConfigManager.IS_SSO_ENABLED = bOld;
            }
            // The saved request row records nSSOFlag as 0.
            Assert.Equal(0, Convert.ToInt32(WebAdmin("SELECT nSSOFlag FROM tbl_WAForgotPwdRequest WHERE nWAUserId = @p0", iId)));
            // The gateway log must hold a ValidateForgotPassword call that carries the user id,
            // the app id and the email that was sent.
            Assert.Contains(JArray.Parse(StandIn("sso/requests")), j => (string)j["Call"] == "ValidateForgotPassword" && (string)j["Body"]["UserId"] == "I10F04"
                && (string)j["Body"]["APPId"] == "APP1" && (string)j["Body"]["Email"] == "other@example.com");
        }
    }
}
