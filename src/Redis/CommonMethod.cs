/*
 * Builds per-user cache records from database rows and keeps them in step with a cache service
 * reached over REST at ConfigManager.CACHE_SERVICE_URL. FillUserData turns a user DataTable into a
 * JSON dictionary keyed by login user id, using the three row-mapping helpers, and SplitTable with
 * NewSplitTable cuts large tables into numbered batches. The login-time readers
 * (GetUserRedisDataForLogin, GetUserMPINDetails, GetUser2FADetails, GetUserPasswordfromRedis) ask
 * the cache service first. When the cache misses, they fall back to stored procedures on the
 * WebAdmin or OMS database. After an "e-404" miss, they write the rebuilt data back to the cache.
 * RedisUpdateUserData is the shared POST helper behind most of those write-backs and the PTN and
 * MPIN updates.
 */
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace LORVETRO.UserBL.Redis
{
    /// <summary>
    /// Every member is static, so the class holds no state of its own. Behaviour depends on
    /// ConfigManager and GenericConfigManager settings read at call time.
    /// </summary>
    public class CommonMethod
    {
        /// <summary>
        /// To fill user data from Datatable in the form of JSON data
        /// </summary>
        /// <param name="dtUserData">Datatable containing User Data</param>
        /// <param name="bFillMPIN">User Data with MPIN Fetching Status</param>
        /// <returns>Serialized JSON string containing Wabasic, MPIN & SecLevAuth</returns>
        public static string FillUserData(DataTable dtUserData, bool bFillMPIN = false)
        {
            // Starts empty so that a failure anywhere returns "" rather than null or a partial
            // JSON string.
            string strContent = string.Empty;
            try
            {
                // Keyed by the trimmed login user id. When several rows share an id, the first row
                // added wins and later ones are dropped by the ContainsKey test below.
                Dictionary<string, UserRedisData> dicUserData = new Dictionary<string, UserRedisData>();
                foreach (DataRow dr in dtUserData.Rows)
                {
                    // Each helper catches its own exceptions and returns null. A null WABasicData
                    // makes the row skipped below, but a null SecLevAuth or MPIN is stored as is.
                    WABasicData objWABasicData = FillWADataFromDataRow(dr);

                    SecondLevelAuth obj2FAInfo = Fill2FAFromDataRow(dr);

                    UserRedisData objUserData = new UserRedisData();
                    objUserData.WABasicData = objWABasicData;
                    objUserData.SecLevAuth = obj2FAInfo;

                    // MPIN is only filled when the caller asks for it. Otherwise the property
                    // keeps whatever default UserRedisData gives it.
                    if (bFillMPIN)
                    {
                        objUserData.MPIN = FillMPINFromDataRow(dr);
                    }
                    // These two column reads sit outside the helpers' own try blocks. A missing
                    // column or a non-byte[] sODINPassword throws to the outer catch, which
                    // discards every row and returns "".
                    objUserData.TemplateId = dr["sTemplateId"] != DBNull.Value ? Convert.ToString(dr["sTemplateId"]) : string.Empty;
                    objUserData.Col178 = dr["sODINPassword"] != DBNull.Value ? GenericMethods.ConvertODINPwdToBase64((byte[])dr["sODINPassword"]) : string.Empty;

                    // DBNull, empty or whitespace ids become "", which the next test rejects. A
                    // real id is trimmed, so " U1 " and "U1" map to the same key.
                    string strUserId = !(dr["sLoginUserId"] == DBNull.Value || string.IsNullOrWhiteSpace(dr["sLoginUserId"].ToString())) ? dr["sLoginUserId"].ToString().Trim() : string.Empty;

                    // A row is kept only if its basic data mapped, its id is non-blank and its id
                    // is not already present. For example, rows "U1", "U1", "U2" give two entries,
                    // and the first "U1" row wins.
                    if (objWABasicData != null && !string.IsNullOrWhiteSpace(strUserId) && !dicUserData.ContainsKey(strUserId))
                        dicUserData.Add(strUserId, objUserData);
                }

                // The result is a JSON object whose property names are user ids, such as
                // {"U1":{...},"U2":{...}}. An empty table gives "{}".
                strContent = JsonConvert.SerializeObject(dicUserData);
            }
            catch (Exception ex)
            {
                // Any exception drops the whole batch, not just the bad row, and the failure is
                // only visible in the log.
                strContent = string.Empty;
                ErrorLog.WriteLog("CommonMethod.cs", "FillUserData", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                return strContent; // Returning empty
            }
            return strContent;
        }

        /// <summary>
        /// To get WA User details
        /// </summary>
        /// <param name="dr">DataRow</param>
        /// <returns></returns>
        public static WABasicData FillWADataFromDataRow(DataRow dr)
        {
            // Created before the try, so a null row returns an empty object with default values.
            // Only an exception during mapping turns the result into null.
            WABasicData objWABasicInfo = new WABasicData();
            try
            {
                if (dr != null)
                {
                    // Goes through ToString, so a DBNull id becomes "" and Convert.ToInt32("")
                    // throws a FormatException. The result is then null and the row is skipped by
                    // FillUserData.
                    objWABasicInfo.WAUserId = Convert.ToInt32(dr["nWAUserId"].ToString());
                    objWABasicInfo.UserId = !(dr["sLoginUserId"] == DBNull.Value) ? dr["sLoginUserId"].ToString().Trim() : string.Empty;
                    objWABasicInfo.GroupId = !(dr["sLoginGroupId"] == DBNull.Value) ? dr["sLoginGroupId"].ToString().Trim() : string.Empty;
                    objWABasicInfo.UserName = !(dr["sUserName"] == DBNull.Value) ? dr["sUserName"].ToString().Trim() : string.Empty;
                    objWABasicInfo.ODINGroupId = !(dr["sODINGroupId"] == DBNull.Value) ? dr["sODINGroupId"].ToString().Trim() : string.Empty;
                    objWABasicInfo.ProductAllowed = Convert.ToInt32(dr["nProductAllowed"].ToString());
                    // These four numeric and flag columns have no DBNull guard. Convert.ToInt32 on
                    // DBNull throws, which nulls the result. A boolean column value maps to 1 or
                    // 0.
                    objWABasicInfo.Category = Convert.ToInt32(dr["nCategoryId"]);
                    objWABasicInfo.LoginThruOdin = Convert.ToInt32(dr["bLoginThruODIN"]);
                    objWABasicInfo.OdinUser = Convert.ToInt32(dr["bODINUser"]);
                    // Mobile and email are stored as byte arrays and passed to
                    // GenericMethods.Base64MobileEmail. A non-byte[] value fails the cast and
                    // nulls the whole result.
                    objWABasicInfo.MobileNo = !(dr["sMobileNo"] == DBNull.Value) ? GenericMethods.Base64MobileEmail((byte[])dr["sMobileNo"]) : string.Empty;
                    objWABasicInfo.Email = !(dr["sEmail"] == DBNull.Value) ? GenericMethods.Base64MobileEmail((byte[])dr["sEmail"]) : string.Empty;
                    // ToString on DBNull yields "", so a missing PAN or DOB becomes an empty
                    // string rather than null.
                    objWABasicInfo.PAN = dr["sPAN"].ToString();
                    objWABasicInfo.DOB = dr["sDOB"].ToString();
                }
            }
            catch (Exception ex)
            {
                objWABasicInfo = null;
                ErrorLog.WriteLog("CommonMethod.cs", "FillWADataFromDataRow", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objWABasicInfo;
        }
        /// <summary>
        /// To get 2FA Details for User
        /// </summary>
        /// <param name="dr">DataRow</param>
        /// <returns></returns>
        public static SecondLevelAuth Fill2FAFromDataRow(DataRow dr)
        {
            // Same contract as FillWADataFromDataRow: a null row gives a default object, and only
            // an exception gives null.
            SecondLevelAuth objSecLevelAuth = new SecondLevelAuth();
            try
            {
                if (dr != null)
                {
                    // Every field is DBNull-guarded, with empty string for text and 0 for numbers.
                    // Only a missing column or a failed conversion reaches the catch.
                    objSecLevelAuth.TokenId = dr["sTokenId"] == DBNull.Value ? string.Empty : Convert.ToString(dr["sTokenId"]);
                    // The numeric vendor id is kept as a string. GetUser2FADetails compares it
                    // with the literal "4".
                    objSecLevelAuth.VendorId = dr["nVendorId"] == DBNull.Value ? string.Empty : Convert.ToString(dr["nVendorId"]);
                    objSecLevelAuth.AuthStatus = dr["nAuthStatus"] == DBNull.Value ? 0 : Convert.ToInt32(dr["nAuthStatus"]);
                    objSecLevelAuth.LoginAttempts = dr["nLoginAttempts"] == DBNull.Value ? 0 : Convert.ToInt32(dr["nLoginAttempts"]);
                    objSecLevelAuth.TokenState = dr["nTokenState"] == DBNull.Value ? 0 : Convert.ToInt32(dr["nTokenState"]);
                    objSecLevelAuth.LoginLevelStatus = dr["bLoginLevelStatus"] == DBNull.Value ? 0 : Convert.ToInt32(dr["bLoginLevelStatus"]);
                    objSecLevelAuth.TransLevelStatus = dr["bTransLevelStatus"] == DBNull.Value ? 0 : Convert.ToInt32(dr["bTransLevelStatus"]);
                    objSecLevelAuth.RegenCipherCount = dr["nRegenCipherCount"] == DBNull.Value ? 0 : Convert.ToInt32(dr["nRegenCipherCount"]);
                    objSecLevelAuth.PTN = dr["sPTN"] == DBNull.Value ? string.Empty : Convert.ToString(dr["sPTN"]);
                }
            }
            catch (Exception ex)
            {
                objSecLevelAuth = null;
                ErrorLog.WriteLog("CommonMethod.cs", "Fill2FAFromDataRow", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objSecLevelAuth;
        }
        /// <summary>
        /// To Fill MPIN Data
        /// </summary>
        /// <param name="dr">DataRow</param>
        /// <returns></returns>
        public static MPINData FillMPINFromDataRow(DataRow dr)
        {
            // Same null contract as the other row mappers. FillUserData calls this only when
            // bFillMPIN is true.
            MPINData obj2FAMPINData = new MPINData();
            try
            {
                if (dr != null)
                {
                    obj2FAMPINData.MPIN = dr["sMPIN"] == DBNull.Value ? string.Empty : dr["sMPIN"].ToString();
                    obj2FAMPINData.MPINInvalidAttempt = dr["nMPINInvalidAttempt"] == DBNull.Value ? 0 : Convert.ToInt32(dr["nMPINInvalidAttempt"]);
                    obj2FAMPINData.MPINSkipped = dr["nMPINSkipped"] == DBNull.Value ? 0 : Convert.ToInt32(dr["nMPINSkipped"]);
                    obj2FAMPINData.UDID = dr["sUDID"] == DBNull.Value ? string.Empty : dr["sUDID"].ToString();
                    obj2FAMPINData.OldMPIN = dr["sOldMPIN"] == DBNull.Value ? string.Empty : dr["sOldMPIN"].ToString();
                    // Read through ToString before conversion, so the column value must be text
                    // that parses as a whole number.
                    obj2FAMPINData.ExpDaysRem = dr["nExpDaysRem"] == DBNull.Value ? 0 : Convert.ToInt32(dr["nExpDaysRem"].ToString());
                }
            }
            catch (Exception ex)
            {
                obj2FAMPINData = null;
                ErrorLog.WriteLog("CommonMethod.cs", "FillMPINFromDataRow", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return obj2FAMPINData;
        }
        /// <summary>
        /// To split the Source Table with Batch Size
        /// </summary>
        /// <param name="SourceTable"></param>
        /// <param name="BatchSize"></param>
        /// <returns>Source Datatable split with batch records</returns>
        public static IEnumerable<DataTable> SplitTable(DataTable SourceTable, int BatchSize)
        {
            // tableCount numbers the batches for their table names. rowCount counts rows in the
            // batch being filled and resets to 0 after each yield.
            int tableCount = 0;
            int rowCount = 0;

            // Null means no batch is open. A new one is created only when another row arrives, so
            // an exact multiple of BatchSize never produces an empty trailing table.
            DataTable resultTable = null;

            // This is an iterator, so nothing runs until the caller enumerates. Each MoveNext
            // copies rows until the next batch fills.
            foreach (DataRow row in SourceTable.Rows)
            {
                if (resultTable == null)
                    resultTable = NewSplitTable(++tableCount, SourceTable);

                DataRow newRow = resultTable.NewRow();
                // Copies the values into a row of the cloned schema. The source row stays in
                // SourceTable.
                newRow.ItemArray = row.ItemArray;
                resultTable.Rows.Add(newRow);

                // With BatchSize 3 and 7 rows, the method yields Table_1 with 3 rows, Table_2 with
                // 3 rows, then Table_3 with 1 row at the end. With BatchSize 0 or negative, the
                // pre-incremented count never matches, so every row lands in a single table.
                if (++rowCount == BatchSize)
                {
                    // Setting resultTable to null afterwards makes each batch a separate DataTable
                    // instance, so the caller may keep earlier batches while enumerating.
                    yield return resultTable;
                    rowCount = 0;
                    resultTable = null;
                }
            }

            // Emits the final partial batch. An empty source table yields no tables at all.
            if (resultTable != null && resultTable.Rows.Count > 0)
            {
                yield return resultTable;
            }
        }
        /// <summary>
        /// To Create Cloned Datatable for batch data
        /// </summary>
        /// <param name="tableCount">Current number of Table is been created</param>
        /// <param name="SourceTable">Source datatable to clone</param>
        /// <returns>New Table for batch data</returns>
        public static DataTable NewSplitTable(int tableCount, DataTable SourceTable)
        {
            // We use default table name if name is not specified
            String newTableNameStart = "Table";

            // Clone copies the columns and constraints of SourceTable but none of its rows. The
            // batch therefore accepts rows built from the source's ItemArray.
            DataTable newTable = SourceTable.Clone();

            // Setting name
            newTable.TableName = (!string.IsNullOrEmpty(newTableNameStart)) ? $"{newTableNameStart}_{tableCount}" : string.Empty;

            // We removing all rows, because it's Clone of source table.
            newTable.Clear();

            // For tableCount 2, the returned table is named "Table_2".
            return newTable;
        }
        /// <summary>
        /// For User Join Contact UploadType Tenant_UserDetails is KEY
        /// </summary>
        /// <param name="sUploadType">Upload Type</param>
        /// <returns>KEY SET in REDIS</returns>
        public static string GetHashKey(string sUploadType)
        {
            // Any upload type not listed returns "". The comparison is exact and case-sensitive,
            // so "user" does not match.
            string strKey = string.Empty;

            // All six upload types share one hash key built from the tenant id. For example,
            // tenant "T1" gives "T1_UserDetails", which GetUserRedisDataForLogin also uses when it
            // saves a user.
            if (sUploadType == "UserMigration" || sUploadType == "UserTemplateMapping" || sUploadType == "User"
                || sUploadType == "ProductAllowed" || sUploadType == "Contact" || sUploadType == "SecondLevelAuth")
                strKey = ConfigManager.TENANTID + "_UserDetails";
            return strKey;
        }
        /// <summary>
        /// Calling side utility API to Redis Upload Type
        /// </summary>
        /// <param name="sTransactionId">Transaction Id</param>
        /// <param name="sUploadType">Upload Type</param>
        public static void RedisUploadTypeAPICall(string sTransactionId, string sUploadType)
        {
            // Failures are logged and never reach the caller, so the caller cannot tell whether
            // the scheduler accepted the request.
            try
            {
                JObject objData = new JObject();
                objData.Add("TransactionId", sTransactionId);
                objData.Add("UploadType", sUploadType);
                // Posts {"TransactionId": ..., "UploadType": ...} to the scheduler API's
                // RedisUploadTypeData endpoint.
                string strURL = ConfigManager.NETNETADMIN_SCHEDULER_API_URL + "/API/UserData/RedisUploadTypeData";
                NetNetSL.RestGenericResponse apiRes = RestClientHelper.Post<NetNetSL.RestGenericResponse>(strURL, objData);
                // A null response is treated as the failure case and logged with both identifiers.
                if (apiRes == null)
                {
                    ErrorLog.WriteLog("CommonMethods.cs", "RedisUploadTypeAPI", "Redis Upload Failed for Type: " + sUploadType + "and TransactionId: " + sTransactionId);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("CommonMethods.cs", "RedisUploadTypeAPI", ex.Message.ToString());
            }
        }
        /// <summary>
        /// Get User Login Details and User2FA for Redis
        /// </summary>
        /// <param name="strUserId">UserId</param>
        /// <param name="strGroupId">GroupId</param>
        /// <param name="intProductCode">ProductCode</param>
        /// <param name="bFetchMPINDetails">MPIN Fetching Status</param>
        /// <param name="funcGetSITemplateObject">Template Object Manager Function</param>
        /// <returns>UserRedisData Details</returns>
        public static async Task<UserRedisData> GetUserRedisDataForLogin(string strUserId, string strGroupId, int intProductCode, bool bFetchMPINDetails, Func<string, SITemplate> funcGetSITemplateObject)
        {
            // Returned with default contents when neither the cache nor the database yields a
            // user. bRedisFetchStatus marks a cache hit. bRespStatus404Found marks a reachable
            // cache that lacks the user, which triggers a fuller database read and a write-back.
            UserRedisData objUserRedisData = new UserRedisData();
            bool bFetchWaveBannedScripDts = false;
            bool bRedisFetchStatus = false;
            bool bRespStatus404Found = false;
            NodeResponse response = new NodeResponse();
            bool bFetchAddnDtsForRedis = false;

            try
            {
                string strURL = string.Empty;

                // The cache is consulted only when the flag is exactly "ON". Otherwise control
                // goes straight to the database path with the caller's bFetchMPINDetails.
                if (ConfigManager.USER_DATA_IN_REDIS_FLAG == "ON")
                {
                    // The "/ALL" segment asks for the whole user record. The other readers ask for
                    // "/MPIN", "/2FA" or "/Col178".
                    strURL = ConfigManager.CACHE_SERVICE_URL + "getUserDetails/" + strUserId + "/ALL";
                    response = await RestClientHelper.CacheServiceGetAsync(strURL);
                    if (response != null && response.isSuccess)
                    {
                        objUserRedisData = JsonConvert.DeserializeObject<UserRedisData>(response.data.ToString());
                        // The template is resolved through the caller-supplied function. An empty
                        // TemplateId gives a blank SITemplate instead of a lookup.
                        objUserRedisData.TemplateDetails = string.IsNullOrEmpty(objUserRedisData.TemplateId) ? new SITemplate() : funcGetSITemplateObject(objUserRedisData.TemplateId);
                        // A cached record may lack MPIN. It is then loaded from the database with
                        // bRedisSync true, which skips a second cache read and pushes the database
                        // value back to the cache.
                        if (bFetchMPINDetails && objUserRedisData.MPIN == null)
                            objUserRedisData.MPIN = await GetUserMPINDetails(strUserId, strGroupId, true);

                        bRedisFetchStatus = true;
                    }
                    else
                        bRespStatus404Found = response?.code == "e-404" ? true : false;
                }

                if (!bRedisFetchStatus)
                {
                    // Before a write-back, the database read is widened to include MPIN, the extra
                    // user and 2FA details, and the banned-scrip setting, so the saved record is
                    // complete.
                    if (bRespStatus404Found)
                    {
                        bFetchMPINDetails = true;
                        bFetchAddnDtsForRedis = true; // To Fetch ODIN TDS Password
                        bFetchWaveBannedScripDts = true;
                    }

                    Database dbWebAdmin = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);

                    // Arguments are positional and must follow the stored procedure's parameter
                    // order. The code below reads table 0 for basics, 1 for template, 2 for
                    // vendor, 3 for banned-scrip setting, 4 for MPIN and 5 for extra details.
                    // Tables 3 to 5 are touched only under their flags.
                    DataSet dsLoginDetails = dbWebAdmin.ExecuteDataSet("stp_WAGetUserLoginDetails"
                        , new object[] { strUserId
                        , strGroupId
                        , ConfigManager.CONST_SECONDLEVEL_AUTH_STATUS
                        , intProductCode
                        , bFetchMPINDetails
                        , bFetchWaveBannedScripDts
                        , ConfigManager.XPLAZA_ACTIVE_STATUS
                        , ConfigManager.APP_MPIN_EXPIRY_DAYS
                        , bFetchAddnDtsForRedis
                        });
                    if (dsLoginDetails != null)
                    {
                        // Set even when table 0 is empty, so the caller receives a non-null
                        // WABasicData whose WAUserId stays at its default.
                        objUserRedisData.WABasicData = new WABasicData();
                        if (dsLoginDetails.Tables[0].Rows.Count > 0)
                        {
                            // A DBNull user id converts to "" and ends the method early. The
                            // returned object then has no template, SecLevAuth or MPIN filled in.
                            if (Convert.ToString(dsLoginDetails.Tables[0].Rows[0]["nWAUserId"]) == "")
                                return objUserRedisData;

                            objUserRedisData.WABasicData.WAUserId = Convert.ToInt32(dsLoginDetails.Tables[0].Rows[0]["nWAUserId"].ToString());
                            objUserRedisData.WABasicData.UserId = dsLoginDetails.Tables[0].Rows[0]["sLoginUserId"].ToString().Trim();
                            objUserRedisData.WABasicData.GroupId = dsLoginDetails.Tables[0].Rows[0]["sLoginGroupId"].ToString().Trim();
                            objUserRedisData.WABasicData.ODINGroupId = dsLoginDetails.Tables[0].Rows[0]["sODINGroupId"].ToString().Trim();
                            objUserRedisData.WABasicData.ProductAllowed = Convert.ToInt32(dsLoginDetails.Tables[0].Rows[0]["nProductAllowed"].ToString().Trim());
                            objUserRedisData.WABasicData.Category = Convert.ToInt32(dsLoginDetails.Tables[0].Rows[0]["nCategoryId"].ToString().Trim());
                            // Flag columns are read as text, so "True" and "False" go through
                            // Convert.ToBoolean and are stored as 1 or 0.
                            objUserRedisData.WABasicData.LoginThruOdin = Convert.ToBoolean(dsLoginDetails.Tables[0].Rows[0]["bLoginThruODIN"].ToString().Trim()) ? 1 : 0;
                            objUserRedisData.WABasicData.OdinUser = Convert.ToBoolean(dsLoginDetails.Tables[0].Rows[0]["bODINUser"].ToString().Trim()) ? 1 : 0;

                            // A DBNull mobile or email leaves the property at its default instead
                            // of failing the byte[] cast.
                            if (dsLoginDetails.Tables[0].Rows[0]["sMobileNo"] != DBNull.Value)
                            {
                                objUserRedisData.WABasicData.MobileNo = GenericMethods.Base64MobileEmail((byte[])dsLoginDetails.Tables[0].Rows[0]["sMobileNo"]);
                            }
                            if (dsLoginDetails.Tables[0].Rows[0]["sEmail"] != DBNull.Value)
                            {
                                objUserRedisData.WABasicData.Email = GenericMethods.Base64MobileEmail((byte[])dsLoginDetails.Tables[0].Rows[0]["sEmail"]);
                            }
                        }
                        if (dsLoginDetails.Tables[1].Rows.Count > 0)
                        {
                            objUserRedisData.TemplateId = dsLoginDetails.Tables[1].Rows[0]["sTemplateId"].ToString();
                        }

                        // Kept in a local because it is needed twice: its OMConString feeds the
                        // password lookup, and the template is attached to the result at the end.
                        SITemplate objTemplate = new SITemplate();
                        if (!string.IsNullOrEmpty(objUserRedisData.TemplateId))
                        {
                            objTemplate = funcGetSITemplateObject(objUserRedisData.TemplateId);
                        }

                        // On this path SecLevAuth carries only VendorId. It is replaced wholesale
                        // below when the extra details are fetched.
                        objUserRedisData.SecLevAuth = new SecondLevelAuth();
                        if (dsLoginDetails.Tables[2].Rows.Count > 0)
                        {
                            objUserRedisData.SecLevAuth.VendorId = dsLoginDetails.Tables[2].Rows[0]["nVendorId"].ToString();
                        }
                        // MPIN is always non-null on the database path. It stays empty when MPIN
                        // was not requested or table 4 has no row.
                        objUserRedisData.MPIN = new MPINData();
                        if (bFetchMPINDetails && dsLoginDetails.Tables[4].Rows.Count > 0)
                        {
                            objUserRedisData.MPIN.MPIN = dsLoginDetails.Tables[4].Rows[0]["sMPIN"].ToString().Trim();
                            objUserRedisData.MPIN.MPINInvalidAttempt = Convert.ToInt32(dsLoginDetails.Tables[4].Rows[0]["nMPINInvalidAttempt"].ToString());
                            objUserRedisData.MPIN.MPINSkipped = Convert.ToInt32(dsLoginDetails.Tables[4].Rows[0]["nMPINSkipped"].ToString());
                            // Dates are parsed with the current culture and rewritten as
                            // day-month-year with a 24-hour clock, for example "05-03-2024
                            // 14:07:09".
                            objUserRedisData.MPIN.CreatedTime = DateTime.Parse(dsLoginDetails.Tables[4].Rows[0]["dMPINCreatedTime"].ToString().Trim()).ToString("dd-MM-yyyy HH:mm:ss");
                            objUserRedisData.MPIN.UpdatedTime = DateTime.Parse(dsLoginDetails.Tables[4].Rows[0]["dMPINUpdatedTime"].ToString().Trim()).ToString("dd-MM-yyyy HH:mm:ss");
                        }
                        if (bFetchAddnDtsForRedis)
                        {
                            // Col178 receives the encrypted ODIN password from
                            // FetchUserODINTDSPassword. That method returns "" if its lookup
                            // fails.
                            objUserRedisData.Col178 = FetchUserODINTDSPassword(strUserId, objTemplate.OMConString);
                            if (dsLoginDetails.Tables[5].Rows.Count > 0)
                            {
                                objUserRedisData.WABasicData.PAN = Convert.ToString(dsLoginDetails.Tables[5].Rows[0]["sPAN"]).Trim();
                                objUserRedisData.WABasicData.UserName = dsLoginDetails.Tables[5].Rows[0]["sUserName"].ToString().Trim();
                                objUserRedisData.WABasicData.DOB = Convert.ToString(dsLoginDetails.Tables[5].Rows[0]["sDOB"]).Trim();
                                objUserRedisData.SecLevAuth = new SecondLevelAuth();
                                var dr = dsLoginDetails.Tables[5].Rows[0];
                                objUserRedisData.SecLevAuth.TokenId = Convert.ToString(dr["sTokenId"]);
                                objUserRedisData.SecLevAuth.VendorId = Convert.ToString(dr["nVendorId"]);
                                // The blank-string test maps DBNull, whose ToString is "", to 0
                                // instead of letting Convert.ToInt32 throw.
                                objUserRedisData.SecLevAuth.AuthStatus = (Convert.ToString(dr["nAuthStatus"]).Trim() != string.Empty) ? Convert.ToInt32(dr["nAuthStatus"]) : 0;
                                objUserRedisData.SecLevAuth.LoginAttempts = (Convert.ToString(dr["nLoginAttempts"]).Trim() != string.Empty) ? Convert.ToInt32(dr["nLoginAttempts"]) : 0;
                                objUserRedisData.SecLevAuth.TokenState = (Convert.ToString(dr["nTokenState"]).Trim() != string.Empty) ? Convert.ToInt32(dr["nTokenState"]) : 0;
                                objUserRedisData.SecLevAuth.LoginLevelStatus = (Convert.ToString(dr["bLoginLevelStatus"]).Trim() != string.Empty) ? Convert.ToInt32(dr["bLoginLevelStatus"]) : 0;
                                objUserRedisData.SecLevAuth.TransLevelStatus = (Convert.ToString(dr["bTransLevelStatus"]).Trim() != string.Empty) ? Convert.ToInt32(dr["bTransLevelStatus"]) : 0;
                                objUserRedisData.SecLevAuth.RegenCipherCount = (Convert.ToString(dr["nRegenCipherCount"]).Trim() != string.Empty) ? Convert.ToInt32(dr["nRegenCipherCount"]) : 0;
                                objUserRedisData.SecLevAuth.PTN = Convert.ToString(dr["sPTN"]).Trim();
                            }
                            // The preference is created only when extra details are fetched.
                            // Without a table 3 row, it falls back to the configured popup value.
                            objUserRedisData.WavePref = new Preference();
                            if (dsLoginDetails.Tables[3].Rows.Count > 0)
                            {
                                // The stored flag becomes the strings "ON" or "OFF".
                                objUserRedisData.WavePref.BANScrip = Convert.ToBoolean(dsLoginDetails.Tables[3].Rows[0]["bBannedScripSetting"].ToString()) ? "ON" : "OFF";
                            }
                            else
                            {
                                objUserRedisData.WavePref.BANScrip = ConfigManager.BANNED_SCRIP_POPUP;
                            }
                        }

                        // The write-back runs only after a cache 404 and only for a real user id.
                        // It sends a one-entry dictionary in the same shape FillUserData produces,
                        // under the key GetHashKey("User") returns.
                        if (bRespStatus404Found && objUserRedisData.WABasicData.WAUserId > 0)
                        {
                            //Redis Update
                            strURL = ConfigManager.CACHE_SERVICE_URL + "saveUserData";
                            Dictionary<string, UserRedisData> dicUserData = new Dictionary<string, UserRedisData>();
                            dicUserData.Add(strUserId, objUserRedisData);
                            string sJsondata = JsonConvert.SerializeObject(dicUserData);
                            string sHashKey = GetHashKey("User");
                            JObject objUserJData = new JObject();
                            objUserJData.Add("key", sHashKey);
                            objUserJData.Add("value", sJsondata);
                            response = await RestClientHelper.PostAsync<NodeResponse>(strURL, objUserJData, true);

                            // A failed save is logged only when REST logging is "ON". The login
                            // still proceeds with the database data.
                            if (response != null && !response.isSuccess && ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON")
                                ErrorLog.WriteLog("DataFetcher.cs", "GetUserRedisDataForLogin", string.Format("Cache Service User: {0}  Update Failed:{1} {2}", strUserId, response?.code, response?.message));
                        }
                        // Assigned after serialization, so the template object is not part of the
                        // payload saved to the cache.
                        objUserRedisData.TemplateDetails = objTemplate;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs only the message, then rethrows so the caller sees the original exception.
                ErrorLog.WriteLog("CommonMethods.cs", "GetUserRedisDataForLogin", ex.Message.ToString());
                throw;
            }

            return objUserRedisData;
        }

        /// <summary>
        /// bRedisSync true skips the cache read and forces the database value to be pushed back to
        /// the cache. GetUserRedisDataForLogin uses it when a cached record lacks MPIN.
        /// </summary>
        public static async Task<MPINData> GetUserMPINDetails(string sUserId, string sGroupId = null, bool bRedisSync = false)
        {
            MPINData userMPIN = new MPINData();
            try
            {
                bool bRedisFetchStatus = false;
                bool bSyncMPINData = false;
                // The cache is read only when it is enabled and no sync was forced.
                if (ConfigManager.USER_DATA_IN_REDIS_FLAG == "ON" && !bRedisSync)
                {
                    string strURL = ConfigManager.CACHE_SERVICE_URL + "getUserDetails/" + sUserId + "/MPIN";
                    NodeResponse response = await RestClientHelper.CacheServiceGetAsync(strURL);
                    if (response != null && response.isSuccess)
                    {
                        UserRedisData objUserRedisData = JsonConvert.DeserializeObject<UserRedisData>(response.data.ToString());

                        // A cached record without MPIN counts as a miss that must be repaired, so
                        // the database value is loaded and then pushed to the cache.
                        if (objUserRedisData.MPIN == null)
                        {
                            bSyncMPINData = true;
                        }
                        else
                        {
                            userMPIN = objUserRedisData.MPIN;
                            bRedisFetchStatus = true;
                        }
                    }
                    else if (response?.code == "e-404")
                    {
                        // A 404 also triggers the resync. Other failures still use the database
                        // but do not write back.
                        bSyncMPINData = true;
                    }
                }
                if (!bRedisFetchStatus)
                {
                    Database dbWebAdmin = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                    DataSet dsMPINDetails = dbWebAdmin.ExecuteDataSet("stp_WAVE_GetUserMPINDetails", new object[] { sUserId, sGroupId, ConfigManager.APP_MPIN_EXPIRY_DAYS });
                    // With no row, the method returns an empty MPINData rather than null.
                    if (dsMPINDetails != null && dsMPINDetails.Tables.Count > 0 && dsMPINDetails.Tables[0].Rows.Count > 0)
                    {
                        userMPIN.MPIN = dsMPINDetails.Tables[0].Rows[0]["sMPIN"].ToString();
                        userMPIN.UDID = dsMPINDetails.Tables[0].Rows[0]["sUDID"].ToString();
                        userMPIN.MPINInvalidAttempt = Convert.ToInt32(dsMPINDetails.Tables[0].Rows[0]["nMPINInvalidAttempt"]);
                        userMPIN.MPINSkipped = Convert.ToInt32(dsMPINDetails.Tables[0].Rows[0]["nMPINSkipped"]);
                        userMPIN.CreatedTime = DateTime.Parse(dsMPINDetails.Tables[0].Rows[0]["dMPINCreatedTime"].ToString().Trim()).ToString("dd-MM-yyyy HH:mm:ss");
                        userMPIN.UpdatedTime = DateTime.Parse(dsMPINDetails.Tables[0].Rows[0]["dMPINUpdatedTime"].ToString().Trim()).ToString("dd-MM-yyyy HH:mm:ss");

                        // Pushes the database values to the cache when the cache lacked them or
                        // the caller forced a sync.
                        if (bSyncMPINData || bRedisSync)
                        {
                            // The payload is the MPINData fields plus "flag":"MPINRegistration"
                            // and "UserID".
                            JObject jmpin = JObject.FromObject(userMPIN);
                            jmpin.Add("flag", "MPINRegistration");
                            jmpin.Add("UserID", sUserId);
                            // An empty type makes the URL end in "setMPINDetails/". The returned
                            // status is ignored, so a failed push does not affect the result.
                            RedisUpdateUserData("", jmpin, sUserId, "setMPINDetails", true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("User.cs", "GetUserMPINDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                // Rethrows after logging, unlike the password helpers, which swallow their errors.
                throw;
            }
            return userMPIN;
        }

        /// <summary>
        /// Function to get login 2FA details of  the user passed
        /// </summary>
        /// <param name="strUserId"></param>
        /// <param name="strGroupId"></param>
        /// <returns></returns>
        public static UserRedisData GetUser2FADetails(string strUserId, string strGroupId)
        {
            // Synchronous counterpart of the login reader, limited to basic data, SecLevAuth and
            // ECipher. It uses the blocking Get rather than CacheServiceGetAsync.
            UserRedisData objUserRedisData = new UserRedisData();
            bool bRedisFetchStatus = false;
            try
            {
                bool bSync2FADataToRedis = false;
                // The cache is read only when the flag is exactly "ON". When it is off,
                // bSync2FADataToRedis stays false and the cipher top-up branch below can still
                // run.
                if (ConfigManager.USER_DATA_IN_REDIS_FLAG == "ON")
                {
                    string sURL = ConfigManager.CACHE_SERVICE_URL + "getUserDetails/" + strUserId + "/2FA";
                    NodeResponse response = RestClientHelper.Get<NodeResponse>(sURL);
                    if (response != null && response.isSuccess)
                    {
                        objUserRedisData = JsonConvert.DeserializeObject<UserRedisData>(response.data.ToString());
                        // A cached record without SecLevAuth is treated as a miss that needs a
                        // resync from the database.
                        if (objUserRedisData.SecLevAuth != null)
                            bRedisFetchStatus = true;
                        else
                            bSync2FADataToRedis = true;
                    }
                    else
                        bSync2FADataToRedis = response?.code == "e-404" ? true : false;
                }

                if (!bRedisFetchStatus)
                {
                    Database dbWebAdmin = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                    DataSet dsLoginDetails = dbWebAdmin.ExecuteDataSet("stp_WAGetUserLogin2FADetails", new object[] { strUserId, strGroupId });
                    if (dsLoginDetails != null)
                    {
                        objUserRedisData.WABasicData = new WABasicData();
                        if (dsLoginDetails.Tables[0].Rows.Count > 0)
                        {
                            // A DBNull user id returns early with an empty WABasicData and no 2FA
                            // data.
                            if (Convert.ToString(dsLoginDetails.Tables[0].Rows[0]["nWAUserId"]) == "")
                                return objUserRedisData;

                            // Converted directly rather than through ToString, so this column must
                            // hold a value Convert.ToInt32 accepts.
                            objUserRedisData.WABasicData.WAUserId = Convert.ToInt32(dsLoginDetails.Tables[0].Rows[0]["nWAUserId"]);
                            objUserRedisData.WABasicData.UserId = Convert.ToString(dsLoginDetails.Tables[0].Rows[0]["sLoginUserId"]).Trim();
                            objUserRedisData.WABasicData.GroupId = Convert.ToString(dsLoginDetails.Tables[0].Rows[0]["sLoginGroupId"]).Trim();
                            if (dsLoginDetails.Tables[0].Rows[0]["sMobileNo"] != DBNull.Value)
                            {
                                objUserRedisData.WABasicData.MobileNo = GenericMethods.Base64MobileEmail((byte[])dsLoginDetails.Tables[0].Rows[0]["sMobileNo"]);
                            }
                            if (dsLoginDetails.Tables[0].Rows[0]["sEmail"] != DBNull.Value)
                            {
                                objUserRedisData.WABasicData.Email = GenericMethods.Base64MobileEmail((byte[])dsLoginDetails.Tables[0].Rows[0]["sEmail"]);
                            }
                            objUserRedisData.WABasicData.PAN = Convert.ToString(dsLoginDetails.Tables[0].Rows[0]["sPAN"]);
                            objUserRedisData.WABasicData.DOB = Convert.ToString(dsLoginDetails.Tables[0].Rows[0]["sDOB"]);
                        }

                        // SecLevAuth stays null when table 1 has no row. That also suppresses the
                        // write-back below.
                        if (dsLoginDetails.Tables[1].Rows.Count > 0)
                        {
                            objUserRedisData.SecLevAuth = new SecondLevelAuth();
                            var dr = dsLoginDetails.Tables[1].Rows[0];
                            objUserRedisData.SecLevAuth.TokenId = Convert.ToString(dr["sTokenId"]);
                            objUserRedisData.SecLevAuth.VendorId = Convert.ToString(dr["nVendorId"]);
                            // The blank-string test turns DBNull into 0 instead of throwing.
                            objUserRedisData.SecLevAuth.AuthStatus = (Convert.ToString(dr["nAuthStatus"]).Trim() != string.Empty) ? Convert.ToInt32(dr["nAuthStatus"]) : 0;
                            objUserRedisData.SecLevAuth.LoginAttempts = (Convert.ToString(dr["nLoginAttempts"]).Trim() != string.Empty) ? Convert.ToInt32(dr["nLoginAttempts"]) : 0;
                            objUserRedisData.SecLevAuth.TokenState = (Convert.ToString(dr["nTokenState"]).Trim() != string.Empty) ? Convert.ToInt32(dr["nTokenState"]) : 0;
                            objUserRedisData.SecLevAuth.LoginLevelStatus = (Convert.ToString(dr["bLoginLevelStatus"]).Trim() != string.Empty) ? Convert.ToInt32(dr["bLoginLevelStatus"]) : 0;
                            objUserRedisData.SecLevAuth.TransLevelStatus = (Convert.ToString(dr["bTransLevelStatus"]).Trim() != string.Empty) ? Convert.ToInt32(dr["bTransLevelStatus"]) : 0;
                            objUserRedisData.SecLevAuth.RegenCipherCount = (Convert.ToString(dr["nRegenCipherCount"]).Trim() != string.Empty) ? Convert.ToInt32(dr["nRegenCipherCount"]) : 0;
                            objUserRedisData.SecLevAuth.PTN = Convert.ToString(dsLoginDetails.Tables[0].Rows[0]["sPTN"]).Trim();
                        }

                        // Only vendor "4" carries an ECipher record, taken from table 2 of the
                        // same result.
                        if (objUserRedisData.SecLevAuth?.VendorId == "4"
                            && dsLoginDetails.Tables[2].Rows.Count > 0)
                        {
                            objUserRedisData.ECipher = new ECipherData();
                            objUserRedisData.ECipher.CipherCode = Convert.ToString(dsLoginDetails.Tables[2].Rows[0]["sCipherCode"]).Trim();
                            objUserRedisData.ECipher.Challenge = Convert.ToString(dsLoginDetails.Tables[2].Rows[0]["sChallenge"]).Trim();
                            objUserRedisData.ECipher.Expired = Convert.ToInt32(dsLoginDetails.Tables[2].Rows[0]["nExpired"]);
                            objUserRedisData.ECipher.TimeValidity = Convert.ToInt64(dsLoginDetails.Tables[2].Rows[0]["nTimeValidity"]);
                            objUserRedisData.ECipher.ModifiedDate = Convert.ToString(dsLoginDetails.Tables[2].Rows[0]["dtModifiedDate"]).Trim();
                        }
                    }
                }

                // After a cache miss, the rebuilt SecLevAuth, and ECipher when present, is posted
                // under type "2FA".
                if (bSync2FADataToRedis)
                {
                    if (objUserRedisData.SecLevAuth != null)
                    {
                        JObject objData = new JObject();
                        objData.Add("UserId", strUserId);
                        objData.Add("SecLevAuth", JToken.FromObject(objUserRedisData.SecLevAuth));

                        if (objUserRedisData.ECipher != null)
                            objData.Add("ECipher", JToken.FromObject(objUserRedisData.ECipher));

                        GenericResponse redisRes = RedisUpdateUserData("2FA", objData, strUserId, "setUser2FADetails", true);
                    }
                }
                else
                {
                    // Runs on a cache hit and also whenever no resync is pending. For vendor "4"
                    // with no cipher loaded, the cipher is fetched separately by WAUserId and only
                    // the ECipher part is pushed to the cache.
                    if (objUserRedisData.SecLevAuth?.VendorId == "4" && objUserRedisData.WABasicData.WAUserId > 0 && objUserRedisData.ECipher == null)
                    {
                        Database dbWebAdmin = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                        DataSet dsECipher = dbWebAdmin.ExecuteDataSet("stp_WAGetUserLoginECipherDetails", new object[] { objUserRedisData.WABasicData.WAUserId });
                        if (dsECipher != null && dsECipher.Tables[0].Rows.Count > 0)
                        {
                            objUserRedisData.ECipher = new ECipherData();
                            objUserRedisData.ECipher.CipherCode = Convert.ToString(dsECipher.Tables[0].Rows[0]["sCipherCode"]).Trim();
                            objUserRedisData.ECipher.Challenge = Convert.ToString(dsECipher.Tables[0].Rows[0]["sChallenge"]).Trim();
                            objUserRedisData.ECipher.Expired = Convert.ToInt32(dsECipher.Tables[0].Rows[0]["nExpired"]);
                            objUserRedisData.ECipher.TimeValidity = Convert.ToInt64(dsECipher.Tables[0].Rows[0]["nTimeValidity"]);
                            objUserRedisData.ECipher.ModifiedDate = Convert.ToString(dsECipher.Tables[0].Rows[0]["dtModifiedDate"]).Trim();

                            JObject objData = new JObject();
                            objData.Add("UserId", strUserId);

                            // Always true here because the cipher was assigned just above, so the
                            // payload is UserId plus ECipher.
                            if (objUserRedisData.ECipher != null)
                                objData.Add("ECipher", JToken.FromObject(objUserRedisData.ECipher));

                            GenericResponse redisRes = RedisUpdateUserData("2FA", objData, strUserId, "setUser2FADetails", true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("CommonMethods.cs", "GetUser2FADetails", ex.Message.ToString());
                // Rethrows after logging the message.
                throw;
            }
            return objUserRedisData;
        }

        /// <summary>
        /// Reads the user's ODIN password from the OMS database named by strOMConString. It returns
        /// "" when there is no row or anything fails.
        /// </summary>
        public static string FetchUserODINTDSPassword(string strUserId, string strOMConString)
        {
            string sODINTDSPassword = string.Empty;
            try
            {
                Database dbOMSConn = DatabaseFactory.CreateDatabase(strOMConString, true);
                var dsResult = dbOMSConn.ExecuteDataSet("stp_ODINGetUserODINPassword", new object[] { strUserId });

                if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                {
                    // Both branches produce the encrypted string form that callers later pass to
                    // GenericMethods.DecryptPasswordFromTDES. Stored bytes already in that form
                    // are only Base64-converted, while other bytes are decompressed and then
                    // TDES-encrypted.
                    bool bPasswordInTDS = Convert.ToBoolean(dsResult.Tables[0].Rows[0]["bPasswordInTDS"]);
                    // A DBNull password fails this cast and ends in the catch, leaving "".
                    var byODINPassword = (byte[])dsResult.Tables[0].Rows[0]["sODINPassword"];
                    if (bPasswordInTDS)
                        sODINTDSPassword = GenericMethods.ConvertODINPwdToBase64(byODINPassword);
                    else
                    {
                        sODINTDSPassword = Crypto.FTCrypto.UnCompressDataXceedZip(byODINPassword);
                        // An empty decompression result is returned as "" without encryption.
                        if (!string.IsNullOrEmpty(sODINTDSPassword))
                            sODINTDSPassword = GenericMethods.EncryptPasswordToTDES(sODINTDSPassword);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("CommonMethod.cs", "FetchUserODINTDSPassword", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return sODINTDSPassword;
        }

        /// <summary>
        /// Col178 is the cached encrypted password. It is tried first, and the database is used
        /// only when it is empty or decrypts to empty.
        /// </summary>
        public static string DecryptUserODINRedisPassword(string Col178, string strUserId, string strOMConString)
        {
            string strODINTDSPassword = string.Empty;
            try
            {
                string encODINTDSPassword = string.Empty;

                if (!string.IsNullOrEmpty(Col178))
                    strODINTDSPassword = GenericMethods.DecryptPasswordFromTDES(Col178);

                // Also covers a Col178 that decrypted to an empty string, not just a missing one.
                if (string.IsNullOrEmpty(strODINTDSPassword))
                {
                    encODINTDSPassword = FetchUserODINTDSPassword(strUserId, strOMConString);
                    strODINTDSPassword = GenericMethods.DecryptPasswordFromTDES(encODINTDSPassword);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and the caller gets whatever value was decrypted before the
                // failure, or "".
                ErrorLog.WriteLog("CommonMethod.cs", "DecryptUserODINRedisPassword", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return strODINTDSPassword;
        }

        /// <summary>
        /// Update PTN value in Redis
        /// </summary>
        /// <param name="sUserId">User Id</param>
        /// <param name="sPTN">PTN</param>
        public static GenericResponse UpdatePTNInRedis(string sUserId, string sPTN)
        {
            // Returned unchanged, with default status, if building the payload throws before the
            // POST.
            GenericResponse redisRes = new GenericResponse();
            try
            {
                JObject objData = new JObject();
                objData.Add("UserId", sUserId);
                objData.Add("PTN", sPTN);
                // Posts {"UserId", "PTN"} to ".../updateUserSecLevAuthData/PTN".
                redisRes = RedisUpdateUserData("PTN", objData, sUserId, "updateUserSecLevAuthData", true);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("CommonMethods.cs", "UpdatePTNInRedis", ex.Message.ToString());
            }
            return redisRes;
        }

        /// <summary>
        /// To Call Redis Upadte API
        /// </summary>
        /// <param name="sType">Update Type</param>
        /// <param name="objJData">JData for API</param>
        /// <param name="sUserId">User Id</param>
        /// <param name="sMethodName">Redis Upadte APIS</param>
        /// <returns></returns>
        public static GenericResponse RedisUpdateUserData(string sType, JObject objJData, string sUserId, string sMethodName, bool bWriteFailedRequestInDB)
        {
            // Callers inspect ResponseStatus. This helper does not throw, because failures are
            // folded into the response and the log.
            GenericResponse redisRes = new GenericResponse();
            try
            {
                // Logs the call itself, not just failures, when REST logging is "ON".
                if (ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON")
                    ErrorLog.WriteLog("CommonMethods.cs", "RedisUpdateUserData", string.Format("Method: {0} Type: {1} User: {2} \n", sMethodName, sType, sUserId));

                // The URL is the base, then the method, then "/" and the type. For example,
                // "setUser2FADetails" with "2FA" gives ".../setUser2FADetails/2FA".
                string sRedisURL = ConfigManager.CACHE_SERVICE_URL + sMethodName + "/" + sType;
                // bWriteFailedRequestInDB is forwarded unchanged to RestClientHelper.Post. Every
                // caller in this class passes true.
                NodeResponse objNodeResponse = RestClientHelper.Post<NodeResponse>(sRedisURL, objJData, bWriteFailedRequestInDB);
                // Success requires a non-null response with isSuccess set. Everything else is
                // reported as a failure with the response code and message logged.
                if (objNodeResponse != null && objNodeResponse.isSuccess)
                {
                    redisRes.ResponseStatus = true;
                    redisRes.Messages.Add(string.Format("User Data Updated in Redis for  User: {0} Method: {1} Type: {2}", sUserId, sMethodName, sType));
                }
                else
                {
                    redisRes.ResponseStatus = false;
                    redisRes.Messages.Add(string.Format("User Data Updatation in Redis Failed for User: {0} Type: {1} Method: {2}", sUserId, sType, sMethodName));
                    ErrorLog.WriteLog("CommonMethods.cs", "RedisUpdateUserData", string.Format("Cache Service User: {0} Type: {1} Method:{2} Update Failed:{3} {4}", sUserId, sType, sMethodName, objNodeResponse?.code, objNodeResponse?.message));
                }
            }
            catch (Exception ex)
            {
                // On an exception no message is added, only the status and the log entry.
                redisRes.ResponseStatus = false;
                ErrorLog.WriteLog("CommonMethods.cs", "RedisUpdateUserData", string.Format("User: {0} Type {1} Method {2} update Failed with Exception: {3}", sUserId, sType, sMethodName, ex.Message.ToString()));
            }
            return redisRes;
        }

        /// <summary>
        /// Check User Cache Service Status
        /// </summary>
        /// <returns>True/False</returns>
        public static bool IsCacheServiceUpAndRunning()
        {
            // No try/catch here, so an exception from RestClientHelper.Get propagates to the
            // caller.
            string sRedisURL = ConfigManager.CACHE_SERVICE_URL + "redisHealthCheck";
            NodeResponse objNodeResponse = RestClientHelper.Get<NodeResponse>(sRedisURL);
            bool bCacheUp = false;
            // Only a non-null success response counts as up. The failure log records the code and
            // message, or blanks when the response is null.
            if (objNodeResponse != null && objNodeResponse.isSuccess)
            {
                bCacheUp = true;
            }
            else
            {
                ErrorLog.WriteLog("RedisFailedDataUpdater.cs", "IsCacheServiceUpAndRunning", "Cache Service Response " + objNodeResponse?.code + " cache service message " + objNodeResponse?.message);
            }
            return bCacheUp;
        }

        /// <summary>
        /// Reads the cache without checking USER_DATA_IN_REDIS_FLAG. It returns the decrypted
        /// password, or "" on any failure.
        /// </summary>
        public static async Task<string> GetUserPasswordfromRedis(string sUserId, string sOMSConnString)
        {
            string sPassword = string.Empty;
            try
            {
                string strURL = ConfigManager.CACHE_SERVICE_URL + "getUserDetails/" + sUserId + "/Col178";
                NodeResponse response = await RestClientHelper.CacheServiceGetAsync(strURL);
                // A cache hit returns the stored Col178. Any miss or error falls back to the OMS
                // database lookup.
                if (response != null && response.isSuccess)
                {
                    UserRedisData objUserRedisData = JsonConvert.DeserializeObject<UserRedisData>(response.data.ToString());
                    sPassword = objUserRedisData.Col178;
                }
                else
                    sPassword = FetchUserODINTDSPassword(sUserId, sOMSConnString);

                // On a 404 the database lookup runs again, and its encrypted result is pushed to
                // the cache as Col178. Other failures use the database value without writing back.
                if (response?.code == "e-404")
                {
                    sPassword = FetchUserODINTDSPassword(sUserId, sOMSConnString);
                    string sRedisURL = ConfigManager.CACHE_SERVICE_URL + "updateUserPasswordData";
                    JObject objUserJData = new JObject();
                    objUserJData.Add("UserId", sUserId);
                    objUserJData.Add("Col178", sPassword);
                    NodeResponse objNodeResponse = await RestClientHelper.PostAsync<NodeResponse>(sRedisURL, objUserJData, true);

                    // A failed cache update is logged, but the password from the database is still
                    // returned.
                    if (objNodeResponse == null || !objNodeResponse.isSuccess)
                        ErrorLog.WriteLog("User.cs", "GetUserPasswordfromRedis", string.Format("Cache Service User {0} Password Update Failed:{1} {2}", sUserId, objNodeResponse?.code, objNodeResponse?.message));
                }

                // Only a non-blank encrypted value is decrypted, so a missing password stays "".
                if (!string.IsNullOrWhiteSpace(sPassword))
                    sPassword = GenericMethods.DecryptPasswordFromTDES(sPassword);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("User.cs", "GetUserPasswordfromRedis", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                // Any exception, including one from decryption, yields "" rather than a partly
                // processed value.
                sPassword = String.Empty;
            }
            return sPassword;
        }
    }
}
