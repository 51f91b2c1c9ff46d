/*
 * Tests the cache-first read of a user's login data. With ConfigManager.USER_DATA_IN_REDIS_FLAG
 * set to "ON", CommonMethod goes to the cache service first and falls back to the database,
 * storing what it loaded; with "OFF" the login read uses only the database. Tests that need a cold
 * cache clone the seed user I12U01 through NewCacheUser, read through CommonMethod, then query the
 * cache service directly through CacheRead. The flag is a shared static, so every test that turns
 * it on sets it back to "OFF" in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using LORVETRO.UserBL.Redis;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static UserBL.Tests.TestHost;

namespace UserBL.Tests
{
    /// <summary>
    /// Users' login data read cache-first through the cache service, with the database behind it.
    /// The cache service keeps what it is given for as long as it runs, so the
    /// cold-cache tests copy the seed user I12U01 under a new id first.
    /// </summary>
    public class CacheTests
    {
        /// <summary>
        /// Connection string of the OMDB database, used for template orders and ODIN passwords.
        /// </summary>
        private readonly string strOMConString;

        public CacheTests()
        {
            // xUnit creates a new instance of the class for each test, so Init runs before every
            // test.
            TestHost.Init();
            // Replace swaps every occurrence of "WEBADMIN" for "OMDB"; a connection string without
            // that text comes back unchanged and would point at the WebAdmin database.
            strOMConString = GenericConfigManager.WEBADMIN_CONN_STRING.Replace("WEBADMIN", "OMDB");
        }

        /// <summary>
        /// The web host's template lookup: every template's orders are in OMDB.
        /// </summary>
        private SITemplate GetTemplate(string strTemplateId)
        {
            // Every template id maps to the same OMDB connection, so assertions on OMConString
            // compare against strOMConString whatever the template id.
            return new SITemplate { TemplateId = strTemplateId, OMConString = strOMConString };
        }

        /// <summary>
        /// A copy of I12U01 (2FA, ECipher, MPIN, template, preference, ODIN password) under an id
        /// the cache service has never seen.
        /// </summary>
        private string NewCacheUser()
        {
            // "I12" plus the time of day to the millisecond, e.g. 14:03:07.123 gives I12140307123,
            // so each call made at least a millisecond apart gets an id the cache service has not
            // stored during the run.
            string strUserId = "I12" + DateTime.Now.ToString("HHmmssfff");
            string strWA = GenericConfigManager.WEBADMIN_CONN_STRING;
            // Copies the tbl_WAUser row of I12U01 with only the login id replaced, bound as @p0;
            // nWAUserId is not in the column list, so the new row gets the table's own value,
            // which the child copies below find by login id.
            Scalar(strWA, "INSERT INTO tbl_WAUser (sLoginUserId, sLoginGroupId, sPassword, sPTN, nCategoryId, bODINUser, bLoginThruODIN, sODINGroupId, nProductAllowed, sFirstName, sLastName, sDOB, sPANNo, sEmail, sMobileNo) "
                + "SELECT @p0, sLoginGroupId, sPassword, sPTN, nCategoryId, bODINUser, bLoginThruODIN, sODINGroupId, nProductAllowed, sFirstName, sLastName, sDOB, sPANNo, sEmail, sMobileNo FROM tbl_WAUser WHERE sLoginUserId = 'I12U01'", strUserId);
            // Shared FROM clause for the child tables: t is the source table, o restricts it to
            // I12U01's rows, and n is the new user, so each SELECT writes t's values under
            // n.nWAUserId. string.Format puts the table name in {0}.
            string strPair = " FROM {0} t JOIN tbl_WAUser o ON o.nWAUserId = t.nWAUserId AND o.sLoginUserId = 'I12U01' JOIN tbl_WAUser n ON n.sLoginUserId = @p0";
            Scalar(strWA, "INSERT INTO tbl_WAUserSecondLevelAuth (nWAUserId, sTokenId, nVendorId, nAuthStatus, nLoginAttempts, nTokenState, nLoginLevelStatus, nTransLevelStatus, nRegenCipherCount) SELECT n.nWAUserId, t.sTokenId, t.nVendorId, t.nAuthStatus, t.nLoginAttempts, t.nTokenState, t.nLoginLevelStatus, t.nTransLevelStatus, t.nRegenCipherCount" + string.Format(strPair, "tbl_WAUserSecondLevelAuth"), strUserId);
            // This copy and the next three name no target columns, so their SELECT lists follow
            // each table's column order with nWAUserId first.
            Scalar(strWA, "INSERT INTO tbl_WAUserECipherDetails SELECT n.nWAUserId, t.sCipherCode, t.sChallenge, t.nExpired, t.nTimeValidity, t.dtModifiedDate" + string.Format(strPair, "tbl_WAUserECipherDetails"), strUserId);
            Scalar(strWA, "INSERT INTO tbl_WAVEUserMPINDetails SELECT n.nWAUserId, t.sMPIN, t.sOldMPIN, t.sUDID, t.nMPINInvalidAttempt, t.nMPINSkipped, t.dMPINCreatedTime, t.dMPINUpdatedTime" + string.Format(strPair, "tbl_WAVEUserMPINDetails"), strUserId);
            Scalar(strWA, "INSERT INTO tbl_WAUserTemplateMapping SELECT n.nWAUserId, t.sTemplateId" + string.Format(strPair, "tbl_WAUserTemplateMapping"), strUserId);
            Scalar(strWA, "INSERT INTO tbl_WAVEUserPreference SELECT n.nWAUserId, t.bBannedScripSetting" + string.Format(strPair, "tbl_WAVEUserPreference"), strUserId);
            // The ODIN password row sits in OMDB keyed by login id rather than nWAUserId, so it is
            // copied by sUserId without the join.
            Scalar(strOMConString, "INSERT INTO tbl_ODINUserPassword SELECT @p0, bPasswordInTDS, sODINPassword FROM tbl_ODINUserPassword WHERE sUserId = 'I12U01'", strUserId);
            return strUserId;
        }

        /// <summary>
        /// Asks the cache service directly what it holds, bypassing CommonMethod; strPart picks the
        /// section, "ALL" for the whole entry or "2FA". An id that is not cached answers with code
        /// "e-404".
        /// </summary>
        private static NodeResponse CacheRead(string strUserId, string strPart)
        {
            return RestClientHelper.Get<NodeResponse>(ConfigManager.CACHE_SERVICE_URL + "getUserDetails/" + strUserId + "/" + strPart);
        }

        [Fact]
        public void GetUserRedisDataForLogin_ColdCacheLoadsAndSaves_WarmCacheServes()
        {
            string strUserId = NewCacheUser();
            List<string> lstTemplates = new List<string>();
            // Wraps the template lookup to record each id it is asked for, so the test can count
            // lookups across the cold and warm reads.
            Func<string, SITemplate> funcTemplate = strId => { lstTemplates.Add(strId); return GetTemplate(strId); };
            ConfigManager.USER_DATA_IN_REDIS_FLAG = "ON";
            try
            {
                // The cold read, with false, finds nothing cached for the new id, so it loads from
                // both databases and saves the entry.
                UserRedisData objCold = CommonMethod.GetUserRedisDataForLogin(strUserId, "G1", 1, false, funcTemplate).Result;
                Assert.Equal(strUserId, objCold.WABasicData.UserId);
                // Email is kept as compressed bytes in Base64, so it is decoded and uncompressed
                // before comparing.
                Assert.Equal("i12u01@example.com", GenericMethods.UnCompress(Convert.FromBase64String(objCold.WABasicData.Email)));
                Assert.Equal("Cache Client", objCold.WABasicData.UserName);
                Assert.Equal("MPIN1201", objCold.MPIN.MPIN);
                Assert.Equal("PTN1201", objCold.SecLevAuth.PTN);
                Assert.Equal("ON", objCold.WavePref.BANScrip);
                // Col178 carries the ODIN password copied into OMDB, TDES-encrypted.
                Assert.Equal("Odin@123", GenericMethods.DecryptPasswordFromTDES(objCold.Col178));
                // The cache service itself now has the entry with its TemplateId, which shows the
                // cold read saved it.
                Assert.Equal("T12", (string)JObject.Parse(CacheRead(strUserId, "ALL").data.ToString())["TemplateId"]);

                // The database changes; the warm read gives what the cache holds, with the template looked up again.
                Scalar(GenericConfigManager.WEBADMIN_CONN_STRING, "UPDATE tbl_WAUser SET sFirstName = 'Changed' WHERE sLoginUserId = @p0", strUserId);
                // The warm read, with true, returns the cached entry rather than the row just
                // changed.
                UserRedisData objWarm = CommonMethod.GetUserRedisDataForLogin(strUserId, "G1", 1, true, funcTemplate).Result;
                // Still the cached name: the change of sFirstName to 'Changed' is not seen.
                Assert.Equal("Cache Client", objWarm.WABasicData.UserName);
                Assert.Equal("MPIN1201", objWarm.MPIN.MPIN);
                // TemplateDetails is filled on the warm read too, through funcTemplate.
                Assert.Equal(strOMConString, objWarm.TemplateDetails.OMConString);
                // T12 appears twice: one template lookup on the cold read and one on the warm
                // read.
                Assert.Equal(new[] { "T12", "T12" }, lstTemplates);
            }
            finally
            {
                // Runs even when an assertion throws, so later tests start with the flag off.
                ConfigManager.USER_DATA_IN_REDIS_FLAG = "OFF";
            }
        }

        [Fact]
        public void GetUserRedisDataForLogin_FlagOffReadsDatabaseOnly()
        {
            // With the flag OFF the data comes from the database only: Col178 stays null and the
            // cache service still has no entry for I12U01.
            UserRedisData objData = CommonMethod.GetUserRedisDataForLogin("I12U01", "G1", 1, true, GetTemplate).Result;
            Assert.Equal(1, objData.WABasicData.OdinUser);
            Assert.Equal("T12", objData.TemplateId);
            Assert.Equal("4", objData.SecLevAuth.VendorId);
            Assert.Equal("11-01-2026 18:45:00", objData.MPIN.UpdatedTime);
            Assert.Null(objData.Col178);
            Assert.Equal("e-404", CacheRead("I12U01", "ALL").code);
        }

        [Fact]
        public void CachedUser_MPINAnd2FAReads_PTNUpdateSeenOnNextRead()
        {
            // A 2FA vendor without ECipher: the cache service's 2FA answer carries no WABasicData to look one up by.
            string strUserId = NewCacheUser();
            // Switches the copy from vendor 4, which I12U01 has, to vendor 2.
            Scalar(GenericConfigManager.WEBADMIN_CONN_STRING, "UPDATE tbl_WAUserSecondLevelAuth s JOIN tbl_WAUser u ON u.nWAUserId = s.nWAUserId SET s.nVendorId = 2 WHERE u.sLoginUserId = @p0", strUserId);
            ConfigManager.USER_DATA_IN_REDIS_FLAG = "ON";
            try
            {
                // Not cached yet: both come from the database.
                Assert.Equal("UDID-1201", CommonMethod.GetUserMPINDetails(strUserId, "G1").Result.UDID);
                UserRedisData obj2FA = CommonMethod.GetUser2FADetails(strUserId, "G1");
                Assert.Equal("TOK1201", obj2FA.SecLevAuth.TokenId);
                Assert.Equal(2, obj2FA.SecLevAuth.RegenCipherCount);

                // Stores the whole entry in the cache; the reads after this come from it.
                CommonMethod.GetUserRedisDataForLogin(strUserId, "G1", 1, false, GetTemplate).Wait();
                Scalar(GenericConfigManager.WEBADMIN_CONN_STRING, "UPDATE tbl_WAVEUserMPINDetails m JOIN tbl_WAUser u ON u.nWAUserId = m.nWAUserId SET m.sMPIN = 'DBMPIN' WHERE u.sLoginUserId = @p0", strUserId);
                // The cache still answers MPIN1201 after the database MPIN became DBMPIN, so the
                // MPIN read is served from the cache.
                Assert.Equal("MPIN1201", CommonMethod.GetUserMPINDetails(strUserId, "G1").Result.MPIN);

                // Writes the new PTN through the cache service; both the next 2FA read and the
                // cache's own 2FA section then show it.
                GenericResponse objPTN = CommonMethod.UpdatePTNInRedis(strUserId, "PTN-NEW");
                Assert.True(objPTN.ResponseStatus);
                UserRedisData objNext = CommonMethod.GetUser2FADetails(strUserId, "G1");
                Assert.Equal("PTN-NEW", objNext.SecLevAuth.PTN);
                Assert.Equal("PTN-NEW", JObject.Parse(CacheRead(strUserId, "2FA").data.ToString())["SecLevAuth"]["PTN"].ToString());
            }
            finally
            {
                ConfigManager.USER_DATA_IN_REDIS_FLAG = "OFF";
            }
        }

        [Fact]
        public void GetUser2FADetails_FlagOff_UserWithout2FAGivesNoSecondLevelAuth()
        {
            UserRedisData objData = CommonMethod.GetUser2FADetails("I12U01", "G1");
            Assert.Equal("PTN1201", objData.SecLevAuth.PTN);
            Assert.Equal("CIPHER1201", objData.ECipher.CipherCode);
            Assert.Equal(300, objData.ECipher.TimeValidity);

            // I3U01 has no second-level auth, so its 2FA read still returns WABasicData, but
            // SecLevAuth is null.
            UserRedisData objNone = CommonMethod.GetUser2FADetails("I3U01", "G1");
            Assert.Equal("I3U01", objNone.WABasicData.UserId);
            Assert.Null(objNone.SecLevAuth);
        }

        [Fact]
        public void ODINPassword_FromTDSOrCompressedForm_AndThroughTheCache()
        {
            Assert.Equal("Odin@123", GenericMethods.DecryptPasswordFromTDES(CommonMethod.FetchUserODINTDSPassword("I12U01", strOMConString)));
            // An empty cached password makes DecryptUserODINRedisPassword read I12U02's password
            // from OMDB; the next call passes a non-empty one, which is decrypted instead.
            Assert.Equal("Odin@456", CommonMethod.DecryptUserODINRedisPassword("", "I12U02", strOMConString));
            Assert.Equal("Odin@789", CommonMethod.DecryptUserODINRedisPassword(GenericMethods.EncryptPasswordToTDES("Odin@789"), "I12U02", strOMConString));

            string strUserId = NewCacheUser();
            // With nothing cached, the read falls back to OMDB and returns the password copied
            // from I12U01.
            Assert.Equal("Odin@123", CommonMethod.GetUserPasswordfromRedis(strUserId, strOMConString).Result);
            ConfigManager.USER_DATA_IN_REDIS_FLAG = "ON";
            try
            {
                CommonMethod.GetUserRedisDataForLogin(strUserId, "G1", 1, false, GetTemplate).Wait();
            }
            finally
            {
                // The flag goes OFF before the password reads below, and the last read still
                // returns the cached value, so GetUserPasswordfromRedis reads the cache whatever
                // the flag.
                ConfigManager.USER_DATA_IN_REDIS_FLAG = "OFF";
            }
            // Overwrites only Col178 of the cached entry through "updateUserPasswordData", with a
            // TDES-encrypted new password.
            Assert.True(CommonMethod.RedisUpdateUserData("", new JObject { { "UserId", strUserId }, { "Col178", GenericMethods.EncryptPasswordToTDES("Cached@1") } }, strUserId, "updateUserPasswordData", true).ResponseStatus);
            Assert.Equal("Cached@1", CommonMethod.GetUserPasswordfromRedis(strUserId, strOMConString).Result);
        }

        [Fact]
        public void SaveUserDetails_CachesTheUsersTemplateRegenCountAndODINPassword()
        {
            string strUserId = NewCacheUser();
            // Gives the new user ODIN01's ODIN database row, copied with the same joins
            // NewCacheUser uses.
            WebAdmin("INSERT INTO tbl_WAUserODINDBDetails SELECT n.nWAUserId, d.sDBIP, d.sDBName, d.sDBLoginId, d.sDBPassword, d.sOCProfileDBName FROM tbl_WAUserODINDBDetails d "
                + "JOIN tbl_WAUser o ON o.nWAUserId = d.nWAUserId AND o.sLoginUserId = 'ODIN01' JOIN tbl_WAUser n ON n.sLoginUserId = @p0", strUserId);
            User objUser = new User(strUserId, "G1") { Mode = "M" };
            ConfigManager.USER_DATA_IN_REDIS_FLAG = "ON";
            try
            {
                // With the flag ON, the save also writes the user to the cache, and its first
                // message ends with "User Updated in Redis".
                Assert.EndsWith("User Updated in Redis", objUser.SaveUserDetails(4).Messages[0]);
            }
            finally
            {
                ConfigManager.USER_DATA_IN_REDIS_FLAG = "OFF";
            }
            // Read straight from the cache service after the flag is reset: template, regen count
            // and ODIN password were all stored by the save.
            JObject objCached = JObject.Parse(CacheRead(strUserId, "ALL").data.ToString());
            Assert.Equal("T12", (string)objCached["TemplateId"]);
            Assert.Equal(2, (int)objCached["SecLevAuth"]["RegenCipherCount"]);
            Assert.Equal("Odin@123", GenericMethods.DecryptPasswordFromTDES((string)objCached["Col178"]));
        }

        [Fact]
        public void CacheServicePlumbing_HealthUnknownUserAndUploadRequest()
        {
            Assert.True(CommonMethod.IsCacheServiceUpAndRunning());
            // A PTN update for an id the cache does not hold fails with a single message
            // containing "Failed".
            GenericResponse objUnknown = CommonMethod.UpdatePTNInRedis("I12NOSUCH", "X");
            Assert.False(objUnknown.ResponseStatus);
            Assert.Contains("Failed", objUnknown.Messages.Single());

            // Ticks make the transaction id distinct per run, so the check below matches this
            // request and no earlier one.
            string strTransactionId = "I12TXN" + DateTime.Now.Ticks;
            CommonMethod.RedisUploadTypeAPICall(strTransactionId, "SecondLevelAuth");
            // The scheduler's request list is searched for one whose body carries this transaction
            // id and upload type.
            JArray arrRequests = RestClientHelper.Get<JArray>(ConfigManager.NETNETADMIN_SCHEDULER_API_URL + "/requests");
            Assert.Contains(arrRequests, r => (string)r["Body"]["TransactionId"] == strTransactionId && (string)r["Body"]["UploadType"] == "SecondLevelAuth");
        }

        [Fact]
        public void FillUserData_BuildsCacheEntriesFromUserRows()
        {
            DataTable dtUsers = new DataTable();
            foreach (string strCol in new[] { "nWAUserId", "sLoginUserId", "sLoginGroupId", "sUserName", "sODINGroupId", "nProductAllowed", "nCategoryId", "bLoginThruODIN", "bODINUser", "sPAN", "sDOB",
                "sTokenId", "nVendorId", "nAuthStatus", "nLoginAttempts", "nTokenState", "bLoginLevelStatus", "bTransLevelStatus", "nRegenCipherCount", "sPTN",
                "sMPIN", "nMPINInvalidAttempt", "nMPINSkipped", "sUDID", "sOldMPIN", "nExpDaysRem", "sTemplateId" })
                dtUsers.Columns.Add(strCol, strCol.StartsWith("b") ? typeof(bool) : typeof(string));
            dtUsers.Columns.Add("sMobileNo", typeof(byte[]));
            dtUsers.Columns.Add("sEmail", typeof(byte[]));
            dtUsers.Columns.Add("sODINPassword", typeof(byte[]));
            // A complete row: login id "U1 " has a trailing space, sEmail is DBNull and
            // sODINPassword holds the raw bytes of a TDES-encrypted password.
            dtUsers.Rows.Add("7", "U1 ", "G1", "One", "G1", "15", "32", true, true, "PAN1", "01/01/1990", "TOK", "4", "1", "0", "1", false, true, "2", "PTN",
                "M1", "1", "0", "UD", "M0", "5", "T12", GenericMethods.Compress("9876500000"), DBNull.Value, Convert.FromBase64String(GenericMethods.EncryptPasswordToTDES("Odin@1")));
            // A row with nWAUserId "bad" and most columns empty; the single entry in the result
            // shows it yields none.
            dtUsers.Rows.Add("bad", "U2", "G1");

            // FillUserData returns JSON keyed by login id, deserialized here into UserRedisData
            // values.
            Dictionary<string, UserRedisData> dicUsers = JsonConvert.DeserializeObject<Dictionary<string, UserRedisData>>(CommonMethod.FillUserData(dtUsers, true));
            UserRedisData objUser = dicUsers.Single().Value;
            // The key is "U1" without the trailing space.
            Assert.Equal("U1", dicUsers.Single().Key);
            // The bool true in bLoginThruODIN becomes 1; bTransLevelStatus true gives
            // TransLevelStatus 1 in the same way.
            Assert.Equal(1, objUser.WABasicData.LoginThruOdin);
            // MobileNo keeps the compressed bytes, as Base64.
            Assert.Equal("9876500000", GenericMethods.UnCompress(Convert.FromBase64String(objUser.WABasicData.MobileNo)));
            // The DBNull email becomes an empty string.
            Assert.Equal("", objUser.WABasicData.Email);
            Assert.Equal(1, objUser.SecLevAuth.TransLevelStatus);
            Assert.Equal(5, objUser.MPIN.ExpDaysRem);
            Assert.Equal("Odin@1", CommonMethod.DecryptUserODINRedisPassword(objUser.Col178, "U1", strOMConString));
            // GetHashKey maps "SecondLevelAuth" to "1_UserDetails", and "Bank" to an empty string.
            Assert.Equal("1_UserDetails", CommonMethod.GetHashKey("SecondLevelAuth"));
            Assert.Equal("", CommonMethod.GetHashKey("Bank"));
        }

        [Fact]
        public void SplitTable_GivesBatchesOfTheGivenSize()
        {
            DataTable dtSource = new DataTable();
            dtSource.Columns.Add("nId", typeof(int));
            for (int i = 1; i <= 5; i++)
                dtSource.Rows.Add(i);

            // Five rows in batches of two give Table_1, Table_2 and Table_3 with 2, 2 and 1 rows;
            // the last batch holds row 5.
            List<DataTable> lstBatches = CommonMethod.SplitTable(dtSource, 2).ToList();
            Assert.Equal(new[] { "Table_1", "Table_2", "Table_3" }, lstBatches.Select(dt => dt.TableName));
            Assert.Equal(new[] { 2, 2, 1 }, lstBatches.Select(dt => dt.Rows.Count));
            Assert.Equal(5, lstBatches[2].Rows[0]["nId"]);
            // NewSplitTable(9, dtSource) gives a table with no rows for this source.
            Assert.Empty(CommonMethod.NewSplitTable(9, dtSource).Rows);
        }
    }
}
