/*
 * Runs the AdminUser and static User administration calls against the shared web admin database.
 * It then reads the tables directly through TestHost's Query, Scalar and WebAdmin helpers to
 * confirm what each call stored. xUnit builds a fresh instance for each test, so each test gets
 * its own AdminUser for ADMIN in HO after TestHost.Init has prepared the web host's context and
 * connection strings. Settings in GenericConfigManager and ConfigManager are static and shared by
 * every test, so a test that changes one puts the old value back in a finally block.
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
    /// User administration: lists, export, password requests, status, XML saves,
    /// deletions and templates. Changes touch only the I8… users.
    /// </summary>
    public class UserAdminTests
    {
        /// <summary>
        /// This is the acting administrator passed to the list, export and password calls.
        /// </summary>
        private readonly AdminUser objAdmin;

        public UserAdminTests()
        {
            // Init must run before the first AdminUser is built, so the HttpContext and any
            // DB_PREFIX rewrite of the connection strings are in place before a database call.
            TestHost.Init();
            objAdmin = new AdminUser("ADMIN", "HO");
        }

        /// <summary>
        /// Signs in to group G1 with a new random session id on each call and returns only
        /// AuthMsgCode, so a password change can be checked by the code the sign-in gives back.
        /// </summary>
        private static int Login(string strUserId, string strPassword)
        {
            AdminUser objUser = new AdminUser();
            objUser.AuthenticateUser(strUserId, strPassword, "", "G1", "10.0.0.8", Guid.NewGuid().ToString("N"), true, true, false, "");
            return objUser.AuthMsgCode;
        }

        /// <summary>
        /// Looks up the numeric nWAUserId that the status, SSO, id and email calls take in place of
        /// the login id; Rows[0] throws when the login id has no row.
        /// </summary>
        private static string WAUserId(string strUserId)
        {
            return Query(GenericConfigManager.WEBADMIN_CONN_STRING, "SELECT nWAUserId FROM tbl_WAUser WHERE sLoginUserId = '" + strUserId + "'").Rows[0][0].ToString();
        }

        [Fact]
        public void UserLists_FindUsersWithinTheAdminsBranches()
        {
            // Searching for CLIENT01 as ADMIN in HO must give exactly one row; Assert.Single hands
            // that row back so its sUserId can be read.
            GenericResponse objAll = User.GetUserList(100, objAdmin, "ADMIN", "HO", "CLIENT01", "", "", "", "0", "0", "S", 1, "", "", "", "", "", "", "");
            DataTable dt = (DataTable)objAll.ResponseObject;
            Assert.True(objAll.ResponseStatus);
            Assert.Equal("CLIENT01", ((DataRow)Assert.Single(dt.Rows))["sUserId"]);

            // A branch admin (BR01) does not see I8U03 of branch BR02; the status page finds I8U01.
            DataTable dtBranch = (DataTable)User.GetUserList(100, objAdmin, "BRADMIN", "BR01", "I8U0", "", "", "", "32", "0", "S", 0, "", "", "", "", "", "", "").ResponseObject;
            // Order matters here: I8U01 must come first and I8U02 second, and the count check that
            // follows rules out any extra row.
            Assert.Equal(new[] { "I8U01", "I8U02" }, new[] { dtBranch.Rows[0]["sUserId"], dtBranch.Rows[1]["sUserId"] });
            Assert.Equal(2, dtBranch.Rows.Count);
            // An acting admin the database does not know sees no user.
            Assert.Empty(((DataTable)User.GetUserList(100, objAdmin, "NOSUCH", "HO", "I8U0", "", "", "", "0", "0", "S", 0, "", "", "", "", "", "", "").ResponseObject).Rows);
            // I8U01 is expected to have nStatus 1;
            // SetUserStatus_TellsTheSSOGatewayOnceUnderEachClientId sets it to 3 but ends by
            // setting it back to 1.
            GenericResponse objStatus = User.GetUsersForChangeUserStatus("ADMIN", "HO", "I8U01", "G1", GenericConfigManager.WEBADMIN_CONN_STRING);
            Assert.True(objStatus.ResponseStatus);
            Assert.Equal(1, ((DataTable)objStatus.ResponseObject).Rows[0]["nStatus"]);

            // The guest list comes back as a table named GuestList, and its first row must read
            // Disabled.
            DataTable dtGuests = (DataTable)User.GetGuestList("Eight", "G", "", "").ResponseObject;
            Assert.Equal("GuestList", dtGuests.TableName);
            Assert.Equal("Disabled", dtGuests.Rows[0]["Status"]);

            // The DM list for MFCLIENT is a DataSet of three tables; the second holds DP rows, and
            // the first of them has sDPId IN300001.
            DataSet dsDM = (DataSet)User.GetUserListForDM(objAdmin, "MFCLIENT", "G1").ResponseObject;
            Assert.Equal(3, dsDM.Tables.Count);
            Assert.Equal("IN300001", dsDM.Tables[1].Rows[0]["sDPId"]);

            // GetClientAndGroupId is keyed by nWAUserId, so WAUserId turns the login id into that
            // key first.
            DataTable dtIds = User.GetClientAndGroupId(WAUserId("I8U01")).ResponseDataset.Tables[0];
            Assert.Equal("I8U01", dtIds.Rows[0]["sLoginUserId"]);
            // GetUserEmail takes a comma-separated list of nWAUserIds; two ids must give two rows.
            DataTable dtEmail = User.GetUserEmail(WAUserId("CLIENT01") + "," + WAUserId("I8U01")).Tables[0];
            Assert.Equal(2, dtEmail.Rows.Count);
        }

        [Fact]
        public void Export_EveryFormatForOneCategoryAndSplitByCategory()
        {
            // A null setting is replaced by MUTUAL FUND for this run only; a value that is already
            // set is kept, and either way the old value returns in finally.
            string strOldType = ConfigManager.PRODUCTTYPE_EXTENDEDEXPORT;
            ConfigManager.PRODUCTTYPE_EXTENDEDEXPORT = strOldType ?? "MUTUAL FUND";
            try
            {
                // Each format from 0 to 6 gets the same two checks, so the loop makes fourteen
                // export calls in seven passes.
                for (int iFormat = 0; iFormat <= 6; iFormat++)
                {
                    // With a client id, the result must be one DataTable holding MFCLIENT's single
                    // row.
                    GenericResponse objOne = User.GetUserDetailsForExport(100, objAdmin, "ADMIN", "HO", "MFCLIENT", "G1", "", "", "32", "0", "S", 1, "", iFormat, "-1");
                    DataTable dt = Assert.IsType<DataTable>(objOne.ResponseObject);
                    Assert.Single(dt.Rows);
                    // Formats 2-6 split by category too (the split trimmed columns of formats 0/1 only).
                    DataSet ds = Assert.IsType<DataSet>(User.GetUserDetailsForExport(100, objAdmin, "ADMIN", "HO", "", "G1", "", "", "0", "0", "S", 0, "", iFormat, "-1").ResponseObject);
                    Assert.Equal("RETAILS", ds.Tables[0].TableName);
                }
                // Format 0 is expected to carry a Client Id column and no nCategory column.
                DataTable dtMaster = (DataTable)User.GetUserDetailsForExport(100, objAdmin, "ADMIN", "HO", "MFCLIENT", "G1", "", "", "32", "0", "S", 1, "", 0, "-1").ResponseObject;
                Assert.Equal("MFCLIENT", dtMaster.Rows[0]["Client Id"]);
                Assert.False(dtMaster.Columns.Contains("nCategory"));
                // Format 3 is the one checked for bank data: MFCLIENT's account number must appear
                // under Account No.
                DataTable dtBank = (DataTable)User.GetUserDetailsForExport(100, objAdmin, "ADMIN", "HO", "MFCLIENT", "G1", "", "", "32", "0", "S", 1, "", 3, "-1").ResponseObject;
                Assert.Equal("000111222333", dtBank.Rows[0]["Account No"]);
            }
            finally
            {
                ConfigManager.PRODUCTTYPE_EXTENDEDEXPORT = strOldType;
            }
        }

        [Fact]
        public void PasswordRequests_LandInTheMailerTableWithTheirBatch()
        {
            // A reset unlocks a locked user, who then signs in with the new password.
            WebAdmin("UPDATE tbl_WAUser SET nLoginAttempts = 3 WHERE sLoginUserId = 'I8U01'");
            // The first message must equal the WA296 text as MsgManager resolves it, so the check
            // follows the message table rather than fixed wording.
            GenericResponse objReset = User.ResetUserPassword(objAdmin, "I8U01", "G1", "New@8001");
            Assert.True(objReset.ResponseStatus);
            Assert.Equal(MsgManager.GetMsgCodeValue("WA296"), objReset.Messages[0]);
            // The PM variant takes a send mode, here 2. The sign-in below uses this second
            // password while I8U01 had three failed attempts, so it also shows that a reset
            // unlocks the user.
            Assert.True(User.ResetUserPasswordForPM(objAdmin, "I8U01", "G1", "New@8002", 2).ResponseStatus);
            Assert.Equal(10000, Login("I8U01", "New@8002"));
            // ChangeUserPasswordForPM is keyed by nWAUserId rather than login id, and it queues a
            // row with send mode 3.
            Assert.True(User.ChangeUserPasswordForPM(objAdmin, WAUserId("I8U01"), "New@8003", 3).ResponseStatus);
            // This is one batch of two users; each of the four batch calls below gets the same
            // XML, so each queues two rows.
            string strXml = "<Users BatchId=\"I8BATCH\" EnteredBy=\"ADMIN\"><User><UserId>I8U01</UserId><GroupId>G1</GroupId><Password>Multi@81</Password><SendMode>1</SendMode></User>"
                + "<User><UserId>I8U02</UserId><GroupId>G1</GroupId><Password>Multi@82</Password><SendMode>2</SendMode></User></Users>";
            string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;
            // ResetMultiplePwds answers with the WA292 text, while SendMultiplePwds answers with a
            // fixed English sentence.
            Assert.Equal(MsgManager.GetMsgCodeValue("WA292"), User.ResetMultiplePwds(strConn, strXml, "ADMIN").Messages[0]);
            Assert.True(User.ResetMultiplePwdsForPM(strConn, strXml, "ADMIN").ResponseStatus);
            Assert.Equal("Password send request made", User.SendMultiplePwds(strConn, strXml, "ADMIN").Messages[0]);
            Assert.True(User.SendMultiplePwdsForPM(strConn, strXml, "ADMIN").ResponseStatus);

            // Rows are ordered by nId, so they read in queue order. The three single calls give
            // rows 0 to 2, and four batch calls of two users give rows 3 to 10, 11 in all. This
            // assumes these users had no earlier mailer rows.
            DataTable dt = Query(GenericConfigManager.WEBADMIN_CONN_STRING, "SELECT m.sPassword, m.nUserStatus, m.nSendMode, m.sBatchId FROM tbl_WAMailerServiceRequest m JOIN tbl_WAUser u ON u.nWAUserId = m.nWAUserId WHERE u.sLoginUserId IN ('I8U01','I8U02') ORDER BY m.nId");
            Assert.Equal(11, dt.Rows.Count);
            Assert.Equal("New@8001", dt.Rows[0]["sPassword"]);
            // A single reset gets a batch id starting with the admin's id, while the batch calls
            // carry I8BATCH from the XML.
            Assert.StartsWith("ADMIN", dt.Rows[0]["sBatchId"].ToString());
            Assert.Equal(1, Convert.ToInt32(dt.Rows[0]["nUserStatus"]));
            Assert.Equal(2, Convert.ToInt32(dt.Rows[1]["nSendMode"]));
            Assert.Equal(3, Convert.ToInt32(dt.Rows[2]["nSendMode"]));
            // Row 10 is the last row queued, expected to be I8U02's entry from the final batch
            // call, hence I8BATCH and its SendMode of 2.
            Assert.Equal("I8BATCH", dt.Rows[10]["sBatchId"]);
            Assert.Equal(2, Convert.ToInt32(dt.Rows[10]["nSendMode"]));

            // An unknown user queues nothing and reports WA289.
            GenericResponse objUnknown = User.ResetUserPassword(objAdmin, "NOSUCH", "G1", "x");
            Assert.False(objUnknown.ResponseStatus);
            Assert.Equal(MsgManager.GetMsgCodeValue("WA289"), objUnknown.Messages[0]);
            // GetDefaultPassword returns G1's default in ResponseString, not in Messages.
            Assert.Equal("Welcome@1", User.GetDefaultPassword(strConn, "G1").ResponseString);
        }

        /// <summary>
        /// Counts the ChangeUserStatus calls logged for a user. The log is split at each call
        /// marker, and each piece holding the user's quoted id counts once. For example, a log with
        /// two such calls for I8U01 and one for I8U02 splits into four pieces and gives 2 for
        /// I8U01. The count relies on UserId following Call within each entry.
        /// </summary>
        private static int SSOCalls(string strUserId)
        {
            string strLog = StandIn("sso/requests");
            string strKey = "\"Call\":\"ChangeUserStatus\"";
            int iCount = 0;
            foreach (string strEntry in strLog.Split(new[] { strKey }, StringSplitOptions.None))
                if (strEntry.Contains("\"UserId\":\"" + strUserId + "\"")) iCount++;
            return iCount;
        }

        [Fact]
        public void SetUserStatus_TellsTheSSOGatewayOnceUnderEachClientId()
        {
            string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;
            // Both flags are saved, then turned on for the status changes; the finally block
            // restores them even when an assertion fails.
            bool bOldSSO = GenericConfigManager.IS_SSO_ENABLED, bOldUpdate = GenericConfigManager.IS_SSO_UPDATE_FROM_WEBADMIN;
            GenericConfigManager.IS_SSO_ENABLED = true;
            GenericConfigManager.IS_SSO_UPDATE_FROM_WEBADMIN = true;
            try
            {
                // Counts are taken before the changes so the check works by difference, and
                // entries already in the log do not matter.
                int iU01 = SSOCalls("I8U01"), iU02 = SSOCalls("I8U02");
                Assert.True(User.SetUserStatus("3", WAUserId("I8U01"), strConn, "I8U01", "G1"));
                Assert.True(User.SetUserStatus("3", WAUserId("I8U02"), strConn, "I8U02", "G1"));
                Assert.Equal(iU01 + 1, SSOCalls("I8U01"));
                // A user without an enabled SSO record is told to the gateway under the client id too.
                Assert.Equal(iU02 + 1, SSOCalls("I8U02"));
                // nStatus is compared as a boxed int, so the column must read back as Int32 3.
                Assert.Equal(3, Query(GenericConfigManager.WEBADMIN_CONN_STRING, "SELECT nStatus FROM tbl_WAUser WHERE sLoginUserId = 'I8U02'").Rows[0][0]);
            }
            finally
            {
                GenericConfigManager.IS_SSO_ENABLED = bOldSSO;
                GenericConfigManager.IS_SSO_UPDATE_FROM_WEBADMIN = bOldUpdate;
            }
            // Outside the SSO block, I8U01 is set back to status 1, while I8U02 stays at 3.
            Assert.True(User.SetUserStatus("1", WAUserId("I8U01"), strConn, "I8U01", "G1"));
            // An nWAUserId with no row makes SetUserStatus return false.
            Assert.False(User.SetUserStatus("1", "999999", strConn, "NOSUCH", "G1"));
        }

        [Fact]
        public void SSOStatusAndGroupSynchronization_AreStored()
        {
            // SetUserSSOStatus takes both the target and the acting admin as nWAUserIds;
            // afterwards I8U03's tbl_WASSOUser row must read 1.
            Assert.True(User.SetUserSSOStatus(WAUserId("I8U03"), "1", WAUserId("ADMIN")));
            Assert.Equal(1, Convert.ToInt32(Query(GenericConfigManager.WEBADMIN_CONN_STRING, "SELECT s.bSSOEnabled FROM tbl_WASSOUser s JOIN tbl_WAUser u ON u.nWAUserId = s.nWAUserId WHERE u.sLoginUserId = 'I8U03'").Rows[0][0]));

            GenericResponse objSync = User.SynchronizeGroupId("10.8.8.8", "32", "", "ADMIN");
            Assert.True(objSync.ResponseStatus);
            Assert.Equal("Group Synchronization done successfully for 1 user", objSync.Messages[0]);
            Assert.Equal("G8", Query(GenericConfigManager.WEBADMIN_CONN_STRING, "SELECT sODINGroupId FROM tbl_WAUser WHERE sLoginUserId = 'I8U03'").Rows[0][0]);
            // Repeating the call must find nothing, because the first call has already moved I8U03
            // to group G8.
            Assert.Equal("No User found for Group Synchronization", User.SynchronizeGroupId("10.8.8.8", "32", "", "ADMIN").Messages[0]);
        }

        [Fact]
        public void XmlSaves_WriteUserBankAndDPDetails()
        {
            // The return values of the three XML saves are not checked; each save is verified by
            // reading its table afterwards.
            User.SaveUsersDetailsUpload(objAdmin, "<Users><User><UserId>I8U03</UserId><GroupId>G8</GroupId><City>Nagpur</City></User></Users>");
            User.SaveUsersBankDetails(objAdmin, "<BankDetails><Bank><UserId>I8U03</UserId><GroupId>G8</GroupId><BankId>SBI</BankId><AccountNo>830000000001</AccountNo>"
                + "<IFSC>SBIN0000001</IFSC><AccountType>2</AccountType><DefaultBank>1</DefaultBank><ProductType>0</ProductType></Bank></BankDetails>");
            User.SaveUsersDPDetails(objAdmin, "<DPDetails><DP><UserId>I8U03</UserId><GroupId>G8</GroupId><DPId>IN300083</DPId><ClientBeneficiaryId>83000001</ClientBeneficiaryId>"
                + "<HoldingType>SI</HoldingType><DefaultDP>1</DefaultDP></DP></DPDetails>");

            Assert.Equal("Nagpur", Query(GenericConfigManager.WEBADMIN_CONN_STRING, "SELECT sCity FROM tbl_WAUser WHERE sLoginUserId = 'I8U03'").Rows[0][0]);
            DataTable dtBank = Query(GenericConfigManager.WEBADMIN_CONN_STRING, "SELECT b.sIFSC FROM tbl_WAUserBankDetails b JOIN tbl_WAUser u ON u.nWAUserId = b.nWAUserId WHERE u.sLoginUserId = 'I8U03'");
            // Assert.Single requires that I8U03 ends with exactly one bank row and, below, exactly
            // one DP row.
            Assert.Equal("SBIN0000001", ((DataRow)Assert.Single(dtBank.Rows))[0]);
            DataTable dtDP = Query(GenericConfigManager.WEBADMIN_CONN_STRING, "SELECT d.sDPId FROM tbl_WAUserDPDetails d JOIN tbl_WAUser u ON u.nWAUserId = d.nWAUserId WHERE u.sLoginUserId = 'I8U03'");
            Assert.Equal("IN300083", ((DataRow)Assert.Single(dtDP.Rows))[0]);
        }

        [Fact]
        public void Deletions_RemoveBankAndDPEntriesButKeepTheDefaultBank()
        {
            Assert.True(User.DeleteBankDetails("I8U02", "G1", "ICICI", "800000000002").ResponseStatus);
            // A second delete of the same bank entry finds nothing and must report failure.
            Assert.False(User.DeleteBankDetails("I8U02", "G1", "ICICI", "800000000002").ResponseStatus);
            // HDFC is the entry left, and CheckAndDeleteBankDetails must refuse it; the count then
            // confirms one bank row remains for I8U02.
            Assert.False(User.CheckAndDeleteBankDetails("I8U02", "G1", "HDFC", "0", "800000000001").ResponseStatus);
            Assert.Equal(1L, Query(GenericConfigManager.WEBADMIN_CONN_STRING, "SELECT COUNT(*) FROM tbl_WAUserBankDetails b JOIN tbl_WAUser u ON u.nWAUserId = b.nWAUserId WHERE u.sLoginUserId = 'I8U02'").Rows[0][0]);

            Assert.True(User.DeleteIPODPDetails("I8U02", "G1", "80000001", "IN300008").ResponseStatus);
            // IPO DP entries follow the same pattern: the first delete succeeds and a repeat
            // fails.
            Assert.False(User.DeleteIPODPDetails("I8U02", "G1", "80000001", "IN300008").ResponseStatus);
        }

        [Fact]
        public void GetUserTemplates_SearchesTheODINTemplates()
        {
            // Templates are read through the ODIN connection string passed in; RETAIL with "1"
            // must match two templates.
            GenericResponse objStarts = User.GetUserTemplates("RETAIL", "1", GenericConfigManager.ODIN_CONN_STRING);
            Assert.True(objStarts.ResponseStatus);
            Assert.Equal(2, objStarts.ResponseDataset.Tables[0].Rows.Count);
            // With "0", the first row must be HNI_EQ itself.
            Assert.Equal("HNI_EQ", User.GetUserTemplates("HNI_EQ", "0", GenericConfigManager.ODIN_CONN_STRING).ResponseDataset.Tables[0].Rows[0]["sTemplateName"]);
        }
    }
}
