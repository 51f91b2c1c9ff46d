/*
 * Runs the admin side of the back office against seeded users whose ids start with I4, checking
 * authentication result codes, sessions, single sign-on through a recorded gateway, logouts, the
 * connection log and the branch, category and client lookups of an admin's scope. Most tests log
 * in through Login, give every attempt a fresh session id from NewSession, and then check state
 * through the AdminUser object, through WebAdmin queries on the tbl_WA tables, or through the
 * gateway calls returned by SSORequests. The SSO tests switch the GenericConfigManager flags on
 * and turn them back off in finally, so later tests run with SSO disabled.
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
    /// Admin sign-in, sessions and the admin's scope (AdminUser), with their own users I4*.
    /// </summary>
    public class AdminUserTests
    {
        private const string ADMIN_PWD = "MA9OpEUPM4S1kSgEh7xJaw==";

        public AdminUserTests()
        {
            TestHost.Init();
        }

        private static AdminUser Login(string strUserId, string strPassword, string strSessionId, bool bForceLogout = false, string strNewPassword = "")
        {
            AdminUser objAdmin = new AdminUser();
            objAdmin.AuthenticateUser(strUserId, strPassword, strNewPassword, "HO", "10.0.0.4", strSessionId, bForceLogout, true, false, "");
            return objAdmin;
        }

        /// <summary>
        /// Filters the JSON array that StandIn gives for "sso/requests" to the entries whose Call
        /// and Body.UserId both match. Callers take Last() to get the newest request, so they
        /// depend on the array keeping the order in which requests were recorded.
        /// </summary>
        private static JArray SSORequests(string strCall, string strUserId)
        {
            return new JArray(JArray.Parse(StandIn("sso/requests"))
                .Where(r => (string)r["Call"] == strCall && (string)r["Body"]["UserId"] == strUserId));
        }

        /// <summary>
        /// Gives 32 hex digits without hyphens ("N" format). A new value on each call keeps one
        /// login's session apart from every other login, including the ones made earlier in the
        /// same test.
        /// </summary>
        private static string NewSession()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Code 10000 is a plain successful login. The last assertion reads the session row stored
        /// for this admin's id and expects the very session id that was passed in.
        /// </summary>
        [Fact]
        public void AuthenticateUser_WithPassword_LoadsTheAdminAndRecordsTheSession()
        {
            string strSession = NewSession();
            AdminUser objAdmin = new AdminUser();
            GenericResponse objResp = objAdmin.AuthenticateUser("I4ADM", ADMIN_PWD, "", "HO", "10.0.0.4", strSession, false, true, false, "");

            Assert.True(objResp.ResponseStatus);
            Assert.Equal("Login successful", objResp.Messages[0]);
            Assert.Equal(10000, objAdmin.AuthMsgCode);
            Assert.True(objAdmin.LoggedIn);
            Assert.Equal(1, objAdmin.Category);
            Assert.Equal("90", objAdmin.PasswordExpiry);
            Assert.NotNull(objAdmin.UserInfo);
            Assert.NotEmpty(objAdmin.AllowedACL);
            Assert.True(objAdmin.MappedCategories.ContainsKey("32"));
            Assert.Equal(new[] { "BR01", "BR02" }, objAdmin.MappedBranches.Keys.ToArray());
            Assert.Contains("AAAAA0000A", objAdmin.AllowedSpecialPANs);
            Assert.Equal("", objAdmin.XPlazaGroupId);
            Assert.Equal(strSession, WebAdmin("SELECT sSessionId FROM tbl_WAUserSession WHERE nWAUserId = " + objAdmin.UserUniqueId));
        }

        [Fact]
        public void AuthenticateUser_RefusesWrongPasswordUnknownLockedAndExpiredUsers()
        {
            // A wrong password must raise nLoginAttempts to exactly 1, so the test relies on I4WRG
            // having 0 attempts before it runs. It also expects no session row to be written.
            AdminUser objWrong = Login("I4WRG", "/R8AytJ+bgmEyf/h+iO98A==", NewSession());
            Assert.False(objWrong.LoggedIn);
            Assert.Equal(10001, objWrong.AuthMsgCode);
            Assert.Equal(1, Convert.ToInt32(WebAdmin("SELECT nLoginAttempts FROM tbl_WAUser WHERE sLoginUserId = 'I4WRG'")));
            Assert.Equal(0, Convert.ToInt32(WebAdmin("SELECT COUNT(*) FROM tbl_WAUserSession s JOIN tbl_WAUser u ON u.nWAUserId = s.nWAUserId WHERE u.sLoginUserId = 'I4WRG'")));

            // 10002 is returned for an unknown user, 10003 for a locked user and 10005 for an
            // expired one; the expired user is also left logged out.
            Assert.Equal(10002, Login("I4NONE", ADMIN_PWD, NewSession()).AuthMsgCode);
            Assert.Equal(10003, Login("I4LOCK", ADMIN_PWD, NewSession()).AuthMsgCode);
            AdminUser objExpired = Login("I4EXP", ADMIN_PWD, NewSession());
            Assert.Equal(10005, objExpired.AuthMsgCode);
            Assert.False(objExpired.LoggedIn);
        }

        [Fact]
        public void AuthenticateUser_GivesTheSuccessCodesOfODINExpiringAndResetPasswords()
        {
            // These codes still mean success: 11000 for an ODIN user, 10004 for a password about
            // to expire, with PasswordExpiry giving the days left ("5"), and 10019 for a password
            // that has to be reset. The last assertion checks that all three are LoggedIn.
            AdminUser objODIN = Login("I4ODN", ADMIN_PWD, NewSession());
            Assert.Equal(11000, objODIN.AuthMsgCode);
            Assert.True(objODIN.OdinUser);
            AdminUser objSoon = Login("I4SOON", ADMIN_PWD, NewSession());
            Assert.Equal(10004, objSoon.AuthMsgCode);
            Assert.Equal("5", objSoon.PasswordExpiry);
            AdminUser objReset = Login("I4CHG", ADMIN_PWD, NewSession());
            Assert.Equal(10019, objReset.AuthMsgCode);
            Assert.True(objODIN.LoggedIn && objSoon.LoggedIn && objReset.LoggedIn);
        }

        [Fact]
        public void AuthenticateUser_WithAnOpenSession_NeedsForceLogout()
        {
            string strFirst = NewSession(), strSecond = NewSession();
            AdminUser objFirst = Login("I4FRC", ADMIN_PWD, strFirst);
            Assert.Equal(10000, objFirst.AuthMsgCode);

            // While the first session is open, a second login without force logout gives 10007 and
            // does not log in.
            AdminUser objRefused = Login("I4FRC", ADMIN_PWD, strSecond);
            Assert.Equal(10007, objRefused.AuthMsgCode);
            Assert.False(objRefused.LoggedIn);

            // With force logout the same login gives 10020 instead of 10000, and it invalidates
            // the first session while the new one validates.
            AdminUser objForced = Login("I4FRC", ADMIN_PWD, strSecond, true);
            Assert.Equal(10020, objForced.AuthMsgCode);
            Assert.True(objForced.LoggedIn);
            Assert.False(objFirst.ValidateSession(objFirst.UserUniqueId, strFirst));
            Assert.True(objForced.ValidateSession(objForced.UserUniqueId, strSecond));
        }

        [Fact]
        public void AuthenticateUser_WithNewPassword_StoresItAndResetsItAtTheGateway()
        {
            string strNewPassword = GenericMethods.EncryptPassword("I4New@123");
            // Both flags are set before the login and cleared in finally even if an assertion
            // fails. The checks on the database and the gateway come after finally because they
            // only read what the login already wrote.
            GenericConfigManager.IS_SSO_ENABLED = true;
            GenericConfigManager.IS_SSO_UPDATE_FROM_WEBADMIN = true;
            try
            {
                AdminUser objAdmin = Login("I4PWD", ADMIN_PWD, NewSession(), false, strNewPassword);
                Assert.Equal(10006, objAdmin.AuthMsgCode);
                Assert.True(objAdmin.LoggedIn);
                Assert.Equal(strNewPassword, objAdmin.Password);
            }
            finally
            {
                GenericConfigManager.IS_SSO_ENABLED = false;
                GenericConfigManager.IS_SSO_UPDATE_FROM_WEBADMIN = false;
            }
            // The table stores the encrypted value that was passed in, while the gateway's
            // ResetPassword request carries the plain "I4New@123" under the instance id "ADMIN".
            Assert.Equal(strNewPassword, WebAdmin("SELECT sPassword FROM tbl_WAUser WHERE sLoginUserId = 'I4PWD'"));
            JToken objReset = SSORequests("ResetPassword", "I4PWD").Last()["Body"];
            Assert.Equal("I4New@123", (string)objReset["NewPassword"]);
            Assert.Equal("ADMIN", (string)objReset["InstanceId"]);
        }

        [Fact]
        public void AuthenticateUser_WithSSO_TheGatewayDecidesPasswordAndTokenLogins()
        {
            GenericConfigManager.IS_SSO_ENABLED = true;
            try
            {
                // The password login forces logout, so any session left by another test for I4SSO
                // does not block it. It yields the token that the next login reuses.
                AdminUser objAdmin = Login("I4SSO", ADMIN_PWD, NewSession(), true);
                Assert.True(objAdmin.LoggedIn);
                Assert.Equal("ADMIN", objAdmin.SSOInstanceId);
                Assert.False(string.IsNullOrEmpty(objAdmin.SSOTokenId));
                Assert.Equal("Admin@123", (string)SSORequests("AuthenticateUser", "I4SSO").Last()["Body"]["Password"]);

                AdminUser objToken = new AdminUser();
                string strTokenSession = NewSession();
                // With the ninth argument true and the earlier token, the login succeeds with an
                // empty password and gives 10000.
                objToken.AuthenticateUser("I4SSO", "", "", "HO", "10.0.0.4", strTokenSession, true, true, true, objAdmin.SSOTokenId);
                Assert.True(objToken.LoggedIn);
                Assert.Equal(10000, objToken.AuthMsgCode);

                // Without force logout the open session stays, whatever the token.
                AdminUser objBadToken = new AdminUser();
                objBadToken.AuthenticateUser("I4SSO", "", "", "HO", "10.0.0.4", NewSession(), false, true, true, "no-such-token");
                Assert.False(objBadToken.LoggedIn);
                Assert.Equal(10007, objBadToken.AuthMsgCode);
                Assert.True(objToken.ValidateSession(objToken.UserUniqueId, strTokenSession));

                AdminUser objNoSSO = new AdminUser();
                // I4ADM's token login is refused, and the message equals the text that MsgManager
                // holds for code 10903.
                GenericResponse objResp = objNoSSO.AuthenticateUser("I4ADM", "", "", "HO", "10.0.0.4", NewSession(), false, true, true, "any-token");
                Assert.False(objResp.ResponseStatus);
                Assert.False(objNoSSO.LoggedIn);
                Assert.Equal(MsgManager.GetMsgCodeValue("10903"), objResp.Messages[0]);
            }
            finally
            {
                GenericConfigManager.IS_SSO_ENABLED = false;
            }
        }

        [Fact]
        public void LogoutUser_DeletesTheSessionAndClosesTheLog()
        {
            string strSession = NewSession();
            AdminUser objAdmin = Login("I4SES", ADMIN_PWD, strSession);
            Assert.True(objAdmin.ValidateSession(objAdmin.UserUniqueId, strSession));

            // The single-argument overload ends the admin's own session and writes the given IP as
            // sLogoutIP in the connection log row for that session.
            GenericResponse objResp = objAdmin.LogoutUser("10.0.0.9");
            Assert.True(objResp.ResponseStatus);
            Assert.Equal("Logout Successful", objResp.Messages.Last());
            Assert.False(objAdmin.ValidateSession(objAdmin.UserUniqueId, strSession));
            Assert.Equal("10.0.0.9", WebAdmin("SELECT sLogoutIP FROM tbl_WAConnectionLog WHERE sSessionId = '" + strSession + "'"));

            // An admin ends another user's session by its id.
            string strAgain = NewSession();
            AdminUser objAgain = Login("I4SES", ADMIN_PWD, strAgain);
            Assert.Equal(10000, objAgain.AuthMsgCode);
            // The overload that takes a user id ends that user's session, here a second login of
            // the same user, and leaves objAgain's session invalid.
            Assert.True(objAdmin.LogoutUser(objAgain.UserUniqueId, "10.0.0.9", "I4SES", "HO").ResponseStatus);
            Assert.False(objAgain.ValidateSession(objAgain.UserUniqueId, strAgain));
        }

        [Fact]
        public void LogoutUser_OfAnSSOUserByAnAdmin_EndsTheGatewaySession()
        {
            GenericConfigManager.IS_SSO_ENABLED = true;
            try
            {
                string strSession = NewSession();
                AdminUser objUser = Login("I4SSO", ADMIN_PWD, strSession, true);
                // The admin object is built from an id and a branch without a password. Logging
                // out the SSO user has to send LogoutInstance with that user's token, after which
                // ValidateSSOSession fails with code 112.
                Assert.True(new AdminUser("I4ADM", "HO").LogoutUser(objUser.UserUniqueId, "10.0.0.9", "I4SSO", "HO").ResponseStatus);
                Assert.Contains(SSORequests("LogoutInstance", "I4SSO"), r => (string)r["Body"]["TokenId"] == objUser.SSOTokenId);
                int iCode;
                Assert.False(objUser.ValidateSSOSession(objUser.UserUniqueId, strSession, "", out iCode));
                Assert.Equal(112, iCode);
            }
            finally
            {
                GenericConfigManager.IS_SSO_ENABLED = false;
            }
        }

        [Fact]
        public void ValidateSSOSession_FollowsTheGatewayAndLogsOutWhenItEnded()
        {
            GenericConfigManager.IS_SSO_ENABLED = true;
            try
            {
                string strSession = NewSession();
                AdminUser objAdmin = Login("I4SSO", ADMIN_PWD, strSession, true);
                int iCode;
                // The third argument decides the result: the same value as the session passes, and
                // a different value fails with 112.
                Assert.True(objAdmin.ValidateSSOSession(objAdmin.UserUniqueId, strSession, strSession, out iCode));
                Assert.False(objAdmin.ValidateSSOSession(objAdmin.UserUniqueId, strSession, "other-transaction", out iCode));
                Assert.Equal(112, iCode);

                // After LogoutSSOSession the gateway holds a LogoutInstance request for the token,
                // and the next ValidateSSOSession fails.
                objAdmin.LogoutSSOSession();
                Assert.Contains(SSORequests("LogoutInstance", "I4SSO"), r => (string)r["Body"]["TokenId"] == objAdmin.SSOTokenId);
                Assert.False(objAdmin.ValidateSSOSession(objAdmin.UserUniqueId, strSession, "", out iCode));
                // The gateway's session ended, so the back office's session was deleted too.
                Assert.False(objAdmin.ValidateSession(objAdmin.UserUniqueId, strSession));
            }
            finally
            {
                GenericConfigManager.IS_SSO_ENABLED = false;
            }
        }

        [Fact]
        public void GetConnectionLogInfo_ShowsTheLogin()
        {
            string strSession = NewSession();
            Assert.True(Login("I4LOG", ADMIN_PWD, strSession).LoggedIn);
            // The log query takes its date range as dd/MM/yyyy text, and both ends are set to
            // today.
            string strToday = DateTime.Now.ToString("dd/MM/yyyy");

            // "Y" lets the ADMIN caller read I4LOG's rows. With "N" the caller I4ADM gets no rows
            // for I4LOG.
            GenericResponse objResp = AdminUser.GetConnectionLogInfo("ADMIN", "HO", "I4LOG", "HO", strToday, strToday, GenericConfigManager.WEBADMIN_CONN_STRING, "Y");
            Assert.True(objResp.ResponseStatus);
            DataRow objRow = objResp.ResponseDataset.Tables[0].Rows[0];
            Assert.Equal(strSession, objRow["sSessionId"]);
            Assert.Equal("10.0.0.4", objRow["sIPAddress"]);

            // A user who is not an admin sees only their own logins.
            Assert.Equal(0, AdminUser.GetConnectionLogInfo("I4ADM", "HO", "I4LOG", "HO", strToday, strToday, GenericConfigManager.WEBADMIN_CONN_STRING, "N").ResponseDataset.Tables[0].Rows.Count);
        }

        [Fact]
        public void NewAdminUser_LoadsABranchAdminWithoutPassword()
        {
            // The (user, branch) constructor loads the user without a password. I4BR is category
            // 4, is mapped only to BR02 and starts with BR02 as its XPlaza group.
            AdminUser objAdmin = new AdminUser("I4BR", "BR02");
            Assert.True(objAdmin.LoggedIn);
            Assert.Equal(4, objAdmin.Category);
            Assert.NotNull(objAdmin.UserInfo);
            Assert.Equal(new[] { "BR02" }, objAdmin.MappedBranches.Keys.ToArray());
            Assert.Equal("BR02", objAdmin.XPlazaGroupId);

            // SetXPLAZAGroupId replaces the group id. The test does not check the second argument.
            objAdmin.SetXPLAZAGroupId("G4", 32);
            Assert.Equal("G4", objAdmin.XPlazaGroupId);
        }

        [Fact]
        public void ScopeLookups_GiveBranchesCategoriesDealersODINCategoriesAndTags()
        {
            // The expected values come from the seeded data: BR02 is named "Pune Branch", I4BR's
            // only category is 32, and I4DLR is among BR02's dealers.
            Assert.Equal("Pune Branch", AdminUser.GetMappedBranchesDetails("I4BR", "BR02")["BR02"]);
            DataTable dtCategories = AdminUser.GetUserCategoriesDetails("I4BR", "BR02");
            Assert.Equal("32", dtCategories.Rows.Cast<DataRow>().Single()["nCategoryId"].ToString());

            GenericResponse objDealers = AdminUser.GetAllMappedDealerSubBrokers("BR02");
            Assert.True(objDealers.ResponseStatus);
            Assert.Contains("I4DLR", objDealers.ResponseDataset.Tables[0].Rows.Cast<DataRow>().Select(r => r["sLoginUserId"].ToString()));

            // An empty argument gives all 4 ODIN categories, and "2" gives the single category
            // HNI.
            Assert.Equal(4, AdminUser.GetODINCategories("").Count);
            Assert.Equal("HNI", AdminUser.GetODINCategories("2").Single().Value);

            // Premium tags are left out (PREMIUM_RECO_ALLOWED is not ON).
            string[] arrTags = AdminUser.GetUserTagDetails().Rows.Cast<DataRow>().Select(r => r["sTagName"].ToString()).ToArray();
            Assert.Equal(new[] { "Intraday", "Positional", "Long Term" }, arrTags);
        }

        [Fact]
        public void GetAllMappedRetailUsers_GivesTheClientsOfTheAdminsBranches()
        {
            // Only I4C01 is among the active mapped clients, while the list with status also holds
            // I4C02. IsValidMappedUser then accepts I4C01 for BR02.
            DataTable dtActive = AdminUser.GetAllMappedRetailUsers("I4BR", "BR02");
            Assert.Equal(new[] { "I4C01" }, dtActive.Rows.Cast<DataRow>().Select(r => r["sLoginUserId"].ToString()).ToArray());
            Assert.True(User.IsValidMappedUser(new AdminUser("I4BR", "BR02"), dtActive, "I4C01", "BR02", "0", ""));

            DataTable dtAll = AdminUser.GetAllMappedRetailUsersWithStatus("I4BR", "BR02");
            Assert.Equal(new[] { "I4C01", "I4C02" }, dtAll.Rows.Cast<DataRow>().Select(r => r["sLoginUserId"].ToString()).ToArray());
            // The result is "0" for I4C01 on BR02 and "-3" for I4C02 with the group "G4".
            Assert.Equal("0", User.ValidateClientIdAndProductAllowed("I4C01", "BR02", 2, dtAll));
            Assert.Equal("-3", User.ValidateClientIdAndProductAllowed("I4C02", "G4", 2, dtAll));
        }
    }
}
