/*
 * Authenticates admin users against the WEBADMIN database and, when configured, an SSO gateway,
 * then keeps the resulting session state on the instance: ids, category, ACL list, mapped
 * categories and branches, special PANs and SSO token. AuthenticateUser and the two-argument
 * constructor fill the object in the same order: special PANs, then the user row, with Category
 * set before the ACL list, then UserInfo, the mapped details, and last the XPLAZA group id, which
 * reads the mapped branches. The instance logout and session-check methods open their database
 * through UserInfo.WEBADMINConString, so one of those two paths must have run first. The static
 * members are independent lookups. They return mapped users, branches and categories, and funds
 * and margin views read from a caller-supplied connection string. Others build RMS requests as
 * binary messages on a queue; the general request then polls the database for the reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Collections;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;
using MSMQHandler;

namespace LORVETRO.UserBL
{
    /// <summary>
    /// UserId, GroupId, Password, Category, ProductsAllowed, UserUniqueId and XPlazaGroupId are
    /// assigned here without a local declaration, so they come from BaseUser; this class fills them
    /// from the user row during login or the constructor load.
    /// </summary>
    public class AdminUser : BaseUser
    {
        /// <summary>
        /// A user's status (nStatus).
        /// </summary>
        public enum USER_STATUS
        {
            ACTIVE = 1,
            INACTIVE = 2,
            DELETE = 3
        }

        /// <summary>
        /// Stays null until GetMappedUserDetails finds at least one category row; it is replaced,
        /// not merged, on each load that finds rows.
        /// </summary>
        private Dictionary<string, string> dcMappedCategories = null;
        /// <summary>
        /// Stays null until GetMappedUserDetails finds branch rows; SetXPLAZAGroupId tests it for
        /// null before reading it.
        /// </summary>
        private Dictionary<string, string> dcMappedBranches = null;
        private string strLastLoginTime = string.Empty;
        private string strPasswordExpiry = string.Empty;
        private bool bLoggedIn = false;
        private string strLoginMessage = string.Empty;

        private UserInfo objUserInfo = null;
        /// <summary>
        /// Built by SetACLList from the decrypted ACL column; it is null until that runs, and it is
        /// left empty when the category check in SetACLList fails.
        /// </summary>
        private List<int> lstAllowedACL = null;
        /// <summary>
        /// Holds -1 until AuthenticateUser stores the final response code, which is the gateway's
        /// code when the SSO path replaced the database's.
        /// </summary>
        private int iAuthMsgCode = -1;

        private string strUserCode = null;
        /// <summary>
        /// Has only a getter here and is passed as is to stp_WADeleteSession by every logout
        /// overload.
        /// </summary>
        private string strOCToken = null;
        private string strGroupCode = null;

        /// <summary>
        /// Rebuilt as a new list by each SetSpecialPANs call, so callers holding the old list
        /// reference keep the old contents.
        /// </summary>
        private List<string> lstSpecialPans = null;

        private bool bLoginThroughOdin = false;
        private string _MFExchangeId = string.Empty;
        private string strClientIPAddress = string.Empty;

        #region Properties
        public string LastLoginTime
        {
            get { return strLastLoginTime; }
            set { strLastLoginTime = value; }
        }
        public string PasswordExpiry
        {
            get { return strPasswordExpiry; }
            set { strPasswordExpiry = value; }
        }
        public bool LoggedIn
        {
            get { return bLoggedIn; }
            set { bLoggedIn = value; }
        }
        public string LoginMessage
        {
            get
            {
                return strLoginMessage;
            }
            set
            {
                strLoginMessage = value;
            }
        }
        public UserInfo UserInfo
        {
            get
            {
                return objUserInfo;
            }
            set
            {
                objUserInfo = value;
            }
        }
        /// <summary>
        /// Set at the end of AuthenticateUser to the same code the login switch tests, so callers
        /// can tell which case decided LoggedIn.
        /// </summary>
        public int AuthMsgCode
        {
            set
            {
                iAuthMsgCode = value;
            }
            get
            {
                return iAuthMsgCode;
            }
        }
        public Dictionary<string, string> MappedCategories
        {
            get
            {
                return dcMappedCategories;
            }
            set
            {
                dcMappedCategories = value;
            }
        }
        public Dictionary<string, string> MappedBranches
        {
            get
            {
                return dcMappedBranches;
            }
            set
            {
                dcMappedBranches = value;
            }
        }
        public List<int> AllowedACL
        {
            get
            {
                return lstAllowedACL;
            }
            set
            {
                lstAllowedACL = value;
            }
        }
        public List<string> AllowedSpecialPANs
        {
            get
            {
                return lstSpecialPans;
            }
            set
            {
                lstSpecialPans = value;
            }
        }
        /// <summary>
        /// Read-only from outside; the logout overloads read the backing field directly.
        /// </summary>
        public string OCToken
        {
            //FOR OneClick
            get
            {
                return strOCToken;
            }
        }
        public string UserCode
        {
            get
            {
                return strUserCode;
            }
            set
            {
                strUserCode = value;
            }
        }
        public string GroupCode
        {
            get
            {
                return strGroupCode;
            }
            set
            {
                strGroupCode = value;
            }
        }

        public bool LoginThroughOdin
        {
            get
            {
                return bLoginThroughOdin;
            }
            set
            {
                bLoginThroughOdin = value;
            }
        }
        public string UserMFExchangeId
        {
            set { _MFExchangeId = value; }
            get { return _MFExchangeId; }
        }
        public string ClientIPAddress
        {
            get
            {
                return strClientIPAddress;
            }

            set
            {
                strClientIPAddress = value;
            }
        }
        //for SSO
        public bool SSOEnabled { get; set; }
        /// <summary>
        /// Filled from the SSOUser record in AuthenticateUser only when SSO is enabled in
        /// configuration; logout and session checks send it to the gateway as is.
        /// </summary>
        public string SSOAPPId { get; set; }
        /// <summary>
        /// AuthenticateUser sets this to "NTA" for ODIN users and "ADMIN" otherwise, and only on
        /// the SSO branches; until then it keeps its default.
        /// </summary>
        public string SSOInstanceId { get; set; }
        public string SSOTokenId { get; set; }
        /// <summary>
        /// Set at the start of AuthenticateUser from the caller's flag; it decides whether the
        /// plain password is decrypted and sent to the gateway.
        /// </summary>
        public bool IsLoginUserBySSOToken { get; set; }
        public int SessionExpiryCode { get; set; }
        /// <summary>
        /// AuthenticateUser copies the session id here and passes it to the gateway login as the
        /// transaction id.
        /// </summary>
        public string OCTransactionId { get; set; }
        /// <summary>
        /// get Or set boolean value which return the current user is blongs to Odin Or forntoffice
        /// if true - odin user boolean enable.
        /// </summary>
        public bool OdinUser { get; set; }
        #endregion

        /// <summary>
        /// Leaves every field at its default, including a null UserInfo, so AuthenticateUser must
        /// succeed before any method that opens a database through UserInfo.
        /// </summary>
        public AdminUser()
        {

        }

        /// <summary>
        /// The database decides the first response code, and when SSO applies the gateway's code
        /// replaces it before the switch at the end decides LoggedIn. ResponseStatus is true
        /// whenever the procedure returns a DataSet, even for a rejected login; callers must read
        /// LoggedIn or AuthMsgCode for the outcome. Passwords arrive in encrypted form and are
        /// decrypted only for the gateway. strNewPassword must not be null, because it is trimmed
        /// later; pass "" when no change is wanted.
        /// </summary>
        public GenericResponse AuthenticateUser(string strClientId, string strPassword, string strNewPassword, string strGroupId, string strIpAddress, string strSessionId, bool bForceLogout,bool bAdminFlag, bool bLoginUserBySSOToken, string strSSOToken)
        {
            GenericResponse objResponse = new GenericResponse();
            // Uses the configured WEBADMIN connection because UserInfo, which carries the per-user
            // connection string, does not exist yet at this point.
            Database obAD = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            IsLoginUserBySSOToken = bLoginUserBySSOToken;
            DataSet dsUserDetails = null;
            // The session id doubles as the SSO transaction id sent to the gateway below.
            OCTransactionId = strSessionId;

            // get the sso endabled flag
            if (GenericConfigManager.IS_SSO_ENABLED)
            {
                // SSOEnabled and SSOAPPId are only refreshed here; with SSO switched off in
                // configuration they keep whatever this instance already held, false and null on a
                // fresh object.
                SSOUser objSSOUser = new SSOUser(strClientId, strGroupId);
                SSOEnabled = objSSOUser.SSOEnabled;
                SSOAPPId = objSSOUser.APPId;
            }

            // A token login needs SSO enabled for this user; otherwise it returns at once with
            // message 10903 and no database call, leaving ResponseObject unset.
            if (bLoginUserBySSOToken)
            {
                //validate the sso token from gateway
                SSOTokenId = strSSOToken;
                if (!SSOEnabled)
                {
                    objResponse.ResponseStatus = false;
                    LoggedIn = false;
                    objResponse.Messages.Add(MsgManager.GetMsgCodeValue("10903"));
                    return objResponse;
                }             
            }


            // Both branches call the same procedure with the same arguments; only the seventh one
            // differs, and it always equals bForceLogout.
            if (!bForceLogout)
            {
                dsUserDetails = obAD.ExecuteDataSet("stp_WAAuthenticateUser",
                                                            strClientId,
                                                            strGroupId,
                                                            strPassword,
                                                            strNewPassword,
                                                            strIpAddress,
                                                            strSessionId,
                                                            false, 
                                                            bAdminFlag,
                                                            SSOEnabled);
            }
            else
            {
                dsUserDetails = obAD.ExecuteDataSet("stp_WAAuthenticateUser",
                                                            strClientId,
                                                            strGroupId,
                                                            strPassword,
                                                            strNewPassword,
                                                            strIpAddress,
                                                            strSessionId,
                                                            true,
                                                            bAdminFlag,
                                                            SSOEnabled);
            }


            // A null DataSet is the only case reported as an unknown error; an empty first table
            // is not checked, and reading Rows[0] then throws out of this method.
            if (dsUserDetails != null)
            {
                // Loaded before the user row is read; a failure here is logged and rethrown by
                // SetSpecialPANs, so the login fails with an exception rather than a response.
                SetSpecialPANs();

                DataTable dt = dsUserDetails.Tables[0];
                DataRow row = dt.Rows[0];
                objResponse.ResponseStatus = true;
                objResponse.ResponseObject = row; //for getting the response code based on backoffice basis while using sso 

                // The Code column must hold an integer string; the message text is looked up from
                // the same code before SSO may replace both.
                int iCode = Convert.ToInt32(row["Code"].ToString());
                UserUniqueId = row["WAUserId"].ToString();
                string strMessage = MsgManager.GetMsgCodeValue(row["Code"].ToString());
                // OdinUser picks the SSO instance name below, so it must be read before the SSO
                // block.
                OdinUser = Convert.ToBoolean(row["OdinUser"]);


                //call SSO Authentication if sso is enable
                if (GenericConfigManager.IS_SSO_ENABLED)
                {
                    // Decrypted once here because both the gateway login and the password reset
                    // below need the plain new password; an empty value stays "".
                    string strnewPass = strNewPassword != "" ? GenericMethods.DecryptPassword(strNewPassword) : "";
                    // The gateway is consulted only when the database accepted the login with code
                    // 10000. For example, the database returns 10000, SSO is on, and the gateway
                    // answers with a failed status and its own code. That code then replaces
                    // 10000, so LoggedIn becomes true only if the gateway code is one of the codes
                    // listed in the switch below.
                    if (SSOEnabled && iCode == 10000)
                    {
                        SSOInstanceId = OdinUser ? "NTA" : "ADMIN";

                        // For a token login the password argument is "" because the token in
                        // strSSOToken authenticates instead.
                        SSOResponse AuthUserSSOResponse = SSO.AuthenticateUser(SSOAPPId, SSOInstanceId, strClientId, strGroupId,
                                                                           !bLoginUserBySSOToken ? GenericMethods.DecryptPassword(strPassword) : "",
                                                                           strnewPass,
                                                                           false,
                                                                           bForceLogout,
                                                                           GenericConfigManager.SSO_HOST_IP_ADDRESS,
                                                                           UserUniqueId,
                                                                           strSessionId,
                                                                           strIpAddress,
                                                                           bLoginUserBySSOToken, strSSOToken, OCTransactionId);
                        // From here the gateway's code and message drive everything: the message
                        // added to the response, AuthMsgCode and the LoggedIn switch.
                        iCode = AuthUserSSOResponse.NetNetResponseCode;
                        strMessage = AuthUserSSOResponse.ResponseMessage;
                        LoginMessage = strMessage;
                        // The token is kept only on gateway success, also in the user's SSO record
                        // for an admin's logout of the user. Logout and session calls send whatever
                        // SSOTokenId holds.
                        if (AuthUserSSOResponse.ResponseStatus)
                        {
                            SSOTokenId = AuthUserSSOResponse.TokenId;
                            obAD.ExecuteNonQuery("stp_WASaveSSOToken", UserUniqueId, SSOTokenId);
                        }
                    }
                    //refresh the BO system for the change in password status
                    if (!SSOEnabled && iCode == 10006 && GenericConfigManager.IS_SSO_UPDATE_FROM_WEBADMIN)
                    {
                        // Runs when SSO is off for this user but the database reported code 10006
                        // and configuration asks WEBADMIN to push password changes; the gateway is
                        // told the new plain password. The result of the reset is not checked.
                        SSOInstanceId = OdinUser ? "NTA" : "ADMIN";
                        SSO.ResetPassword(SSOAPPId, SSOInstanceId, strClientId, strnewPass,
                            GenericConfigManager.SSO_HOST_IP_ADDRESS, false);
                    }

                }



                // Exactly one message is added on this path: either the database's looked-up text
                // or the gateway's text.
                objResponse.Messages.Add(strMessage);
                AuthMsgCode = iCode;

                // These fields are filled for every code, including rejected ones, so a failed
                // login still leaves user details on the instance.
                UserId = strClientId;
                GroupId = strGroupId;
                // Password keeps the value the caller passed (encrypted form), or the new password
                // when one was given.
                Password = strPassword;
                if (strNewPassword.Trim() != "")
                {
                    Password = strNewPassword;
                }
                // ProductAllowed and Category must be integer strings; a bad value throws out of
                // the method after the earlier fields were already set.
                ProductsAllowed = Convert.ToInt32(row["ProductAllowed"].ToString());
                LastLoginTime = row["UserLastLogonTime"].ToString();
                Category = Convert.ToInt32(row["Category"].ToString());
                PasswordExpiry = row["NoOfDaysForPwdExpiry"].ToString();


                // Overwrites the GroupId assigned from the argument a few lines up, so the
                // database's stored value wins. The ACL list below needs Category set first,
                // because SetACLList compares its category entry against it.
                GroupId = row["GroupId"].ToString();

                //Set the ACL List
                SetACLList(row["ACL"].ToString());

                // Only the six listed codes count as a successful login; every other code,
                // including the -1 default and any unlisted gateway code, leaves LoggedIn false.
                switch (iCode)
                {
                    case 10000:
                    case 10004:
                    case 10006:
                    case 10019:
                    case 10020:
                    case 11000:
                        LoggedIn = true;

                        // UserInfo must exist before the logout and session methods run, since
                        // they take their connection string from it.
                        UserInfo = new UserInfo(UserId, GroupId, "OFF");
                        GetMappedUserDetails(UserId, GroupId);

                        // Must follow GetMappedUserDetails, because for category 4 the group id
                        // comes from the mapped branches it loads.
                        SetXPLAZAGroupId(GroupId, Category);
                        break;

                    default:
                        LoggedIn = false;
                        break;
                }
            }
            else
            {
                // Reached only when the procedure returns no DataSet; the instance's user fields
                // are not touched in this case.
                objResponse.ResponseStatus = false;
                objResponse.ResponseObject = null;
                LoggedIn = false;
                objResponse.Messages.Add("Unknown Error occurred");
            }
            return objResponse;
        }

        /// <summary>
        /// Logs the current user out of the gateway when SSO is enabled for them, then deletes the
        /// session row keyed by UserUniqueId. A gateway failure adds its message, but the response
        /// is then decided by the database step.
        /// </summary>
        public GenericResponse LogoutUser(string strClientManagerIP)
        {
            GenericResponse objResponse = new GenericResponse();

            objResponse.Messages = new List<string>();

            // Throws a NullReferenceException before any work if login never created UserInfo.
            Database obAD = DatabaseFactory.CreateDatabase(this.UserInfo.WEBADMINConString, true);
            //logout session from sso gateway if enabled
            if (SSOEnabled)
            {
                // Uses the SSO fields stored on this instance by AuthenticateUser, so it only
                // reaches the session that this object opened.
                SSOResponse objLogoutResponse = SSO.LogoutInstance(UserId,
                                                                    SSOTokenId,
                                                                    SSOAPPId,
                                                                    SSOInstanceId,
                                                                    GenericConfigManager.SSO_HOST_IP_ADDRESS);
                if (!objLogoutResponse.ResponseStatus)
                {
                    objResponse.ResponseStatus = false;
                    objResponse.Messages.Add(objLogoutResponse.ResponseMessage);
                }
            }

            try
            {
                // The session row is deleted whether or not the gateway logout worked; a database
                // exception is turned into a failed response instead of propagating.
                obAD.ExecuteNonQuery("stp_WADeleteSession",
                                                        UserUniqueId,
                                                        strClientManagerIP,
                                                        strOCToken);
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add("Logout Successful");
            }
            catch (Exception exLogOut)
            {
                objResponse.Messages.Add(exLogOut.Message);
                objResponse.ResponseStatus = false;
            }
            return objResponse;
        }

        /// <summary>
        /// Asks the database whether the given user id and session id form a live session. Any
        /// exception, including a non-numeric user id or a null scalar that cannot be cast to int,
        /// yields false and is logged. UserInfo must be set, because the database is created
        /// outside the try block.
        /// </summary>
        public bool ValidateSession(string strUniqueUserId, string strSessionId)
        {
            bool bValid = false;
            Database obAD = DatabaseFactory.CreateDatabase(this.UserInfo.WEBADMINConString, true);
            try
            {
                int iValid = (int)obAD.ExecuteScalar("stp_WACheckSession",
                                                        Convert.ToInt32(strUniqueUserId),
                                                        strSessionId);
                // Any nonzero integer counts as valid; for example, 1 gives true and 0 gives
                // false.
                bValid = Convert.ToBoolean(iValid);
            }
            catch (Exception exSession)
            {
                bValid = false;
                ErrorLog.WriteLog("AdminUser.cs", "ValidateSession", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, exSession);
            }
            return bValid;
        }
        /// <summary>
        /// Combines the database's session check with the gateway's view when SSO is configured,
        /// and reports an expiry code through the out parameter. The code starts at 112. Without
        /// SSO in configuration the result is the database check alone, and the code stays 112 even
        /// for a valid session.
        /// </summary>
        public bool ValidateSSOSession(string strUniqueUserId, string strSessionId,string strTransactionId,out int intSessionExpireCode)
        {
            bool bValid = false;
            intSessionExpireCode = 112;
            string sTransactionId = string.Empty;
            Database obAD = DatabaseFactory.CreateDatabase(this.UserInfo.WEBADMINConString, true);
            try
            {
                // The procedure is expected to return a validity flag in the first table and the
                // stored transaction id in the second. A DataSet with only one table throws at the
                // second lookup, and the catch then returns false.
                DataSet ds = obAD.ExecuteDataSet("stp_WACheckSessionForSSO",
                                                        Convert.ToInt32(strUniqueUserId),
                                                        strSessionId);

                if (ds != null && ds.Tables.Count >0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {

                        // Only the value 1 counts as valid here, unlike ValidateSession, which
                        // accepts any nonzero value.
                        bValid = Convert.ToInt32(ds.Tables[0].Rows[0][0]) == 1 ? true : false;
                    }
                    if (ds.Tables[1].Rows.Count > 0)
                    {
                        sTransactionId = Convert.ToString(ds.Tables[1].Rows[0]["sTransactionId"]);
                    }
                }

                if (GenericConfigManager.IS_SSO_ENABLED)
                {
                    bool blnBoValid = bValid;
                    bool blnSSOValid = false;
                    // The database result is passed to the gateway, and the gateway's status and
                    // code then replace both local results.
                    SSOResponse objRes = SSO.ValidateSession(
                                                            strSessionId,
                                                            SSOAPPId,
                                                            SSOInstanceId,
                                                            blnBoValid,
                                                            true);

                    bValid = blnSSOValid = objRes.ResponseStatus;
                    intSessionExpireCode = objRes.NetNetResponseCode;

                    // The database still holds the session but the gateway does not, so the local
                    // session row is removed while skipping a second gateway logout.
                    if (blnBoValid && !blnSSOValid)
                    {
                        // this case happen when user idle for some times with sso and without using again during expired time.
                        LogoutUser(strUniqueUserId, ClientIPAddress, true);
                    }

                    // The gateway holds a session the database no longer has; the call is forced
                    // invalid with code 109 and logged out on both sides, including the gateway.
                    if (!blnBoValid & blnSSOValid)
                    {
                        bValid = false;
                        intSessionExpireCode = 109;
                        LogoutUser(strUniqueUserId, ClientIPAddress, false);
                    }

                    // When both sides agree the session is live, a caller-supplied transaction id
                    // must match the stored one. An empty caller id skips this check.
                    if (blnBoValid & blnSSOValid)
                    {
                        // For example, a stored id "A1" with a caller id "A2" gives false with
                        // code 112, while a caller id of "" keeps the session valid.
                        if (strTransactionId != "" && strTransactionId != sTransactionId)
                        {
                            bValid = false;
                            intSessionExpireCode = 112;
                        }
                    }
                    
                }
            }
            catch (Exception exSession)
            {
                bValid = false;
                ErrorLog.WriteLog("AdminUser.cs", "ValidateSession", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, exSession);
            }
            return bValid;
        }

        /// <summary>
        /// Loads the categories from the first table and the branches from the second table that
        /// stp_WAGetMappedUserDetails returns. Keys are trimmed, and for duplicate keys the first
        /// row wins. For example, rows ("5 ", "A") and ("5", "B") give {"5": "A"}.
        /// </summary>
        private void GetMappedUserDetails(string strClientId, string strGroupId)
        {
            Database obAD = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            DataSet dsMappedUserDetails = obAD.ExecuteDataSet("stp_WAGetMappedUserDetails",
                                                                            strClientId,
                                                                            strGroupId);

            // When a table is missing or empty, the matching field keeps its earlier value, which
            // is null on a fresh object.
            if (dsMappedUserDetails != null && dsMappedUserDetails.Tables.Count > 0)
            {
                if (dsMappedUserDetails.Tables[0].Rows.Count > 0)
                {
                    dcMappedCategories = new Dictionary<string, string>();
                    foreach (DataRow row in dsMappedUserDetails.Tables[0].Rows)
                    {
                        // ContainsKey guards Add, which would otherwise throw on a repeated id
                        // after trimming.
                        if (!dcMappedCategories.ContainsKey(row["nCategoryId"].ToString().Trim()))
                            dcMappedCategories.Add(row["nCategoryId"].ToString().Trim(), row["sCategoryName"].ToString());
                    }
                }
                // The branch table is optional; users whose result has only one table end with
                // dcMappedBranches unchanged.
                if (dsMappedUserDetails.Tables.Count > 1)
                {
                    if (dsMappedUserDetails.Tables[1].Rows.Count > 0)
                    {
                        dcMappedBranches = new Dictionary<string, string>();
                        foreach (DataRow row in dsMappedUserDetails.Tables[1].Rows)
                        {
                            if (!dcMappedBranches.ContainsKey(row["sBranchId"].ToString().Trim()))
                                dcMappedBranches.Add(row["sBranchId"].ToString().Trim(), row["sBranchName"].ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the raw DataSet for a branch. The status is true whenever at least one table
        /// came back, even if it has no rows.
        /// </summary>
        public static GenericResponse GetAllMappedDealerSubBrokers(string strBranchId)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            Database obAD = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            objResponse.ResponseDataset = obAD.ExecuteDataSet("stp_WAGetAllMappedDealerSubBrokers", strBranchId);
            if (objResponse.ResponseDataset != null && objResponse.ResponseDataset.Tables.Count > 0)
                objResponse.ResponseStatus = true;
            else
            {
                objResponse.ResponseStatus = false;
            }
            return objResponse;
        }

        /// <summary>
        /// Never returns null: a failure or an empty DataSet yields a new empty DataTable, and
        /// exceptions are logged rather than thrown.
        /// </summary>
        public static DataTable GetAllMappedRetailUsers(string strAdminId ,string strGroupId)
        {
            DataTable dtMappedRetailUsers = new DataTable();
            try
            {
                Database obAD = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                DataSet dsMappedRetailUsers = obAD.ExecuteDataSet("stp_WAGetAllMappedRetailUsers",
                                                                            strAdminId,
                                                                            strGroupId,
                                                                            0);
                if (dsMappedRetailUsers != null && dsMappedRetailUsers.Tables.Count > 0)
                {
                    dtMappedRetailUsers = dsMappedRetailUsers.Tables[0];                   
                }               
            }
            catch (Exception exMapped)
            {
                ErrorLog.WriteLog("UserManager.cs", "GetAllMappedRetailUsers", exMapped.ToString());
            }
            return dtMappedRetailUsers;
        }
        /// <summary>
        /// Same contract as GetAllMappedRetailUsers, but it calls the status-returning procedure;
        /// errors are logged under the same method name.
        /// </summary>
        public static DataTable GetAllMappedRetailUsersWithStatus(string strAdminId, string strGroupId)
        {
            DataTable dtMappedRetailUsers = new DataTable();
            try
            {
                Database obAD = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                DataSet dsMappedRetailUsers = obAD.ExecuteDataSet("stp_WAGetAllMappedRetailUsersWithStatus",
                                                                            strAdminId,
                                                                            strGroupId,
                                                                            0);
                if (dsMappedRetailUsers != null && dsMappedRetailUsers.Tables.Count > 0)
                {
                    dtMappedRetailUsers = dsMappedRetailUsers.Tables[0];
                }
            }
            catch (Exception exMapped)
            {
                ErrorLog.WriteLog("UserManager.cs", "GetAllMappedRetailUsers", exMapped.ToString());
            }
            return dtMappedRetailUsers;
        }

        /// <summary>
        /// The decrypted string holds '|'-separated entries of the form page=value. For the
        /// user-category page, the value must equal this user's Category, or the whole list is
        /// cleared and parsing stops. For every other page, the value is a '$'-separated list of
        /// integer object ids. For example, "5=12$13|7=4" adds 12, 13 and 4 when neither 5 nor 7 is
        /// the category page.
        /// </summary>
        private void SetACLList(string strAllowedACL)
        {
            lstAllowedACL = new List<int>();
            // A blank column gives an empty list, not null, so callers can test membership without
            // a null check.
            if (strAllowedACL.Trim().Length != 0)
            {
                strAllowedACL = GenericMethods.Decrypt(strAllowedACL);
                // An entry with no '=' makes the index-1 read below throw, and the exception
                // leaves this method; a non-integer id throws the same way at Convert.ToInt32.
                string[] sPage_Objs = strAllowedACL.Split("|".ToCharArray());
                string[] sACLObjects = null;
                string page = string.Empty;
                string acl = string.Empty;

                foreach (string sPage in sPage_Objs)
                {
                    sACLObjects = sPage.Split("=".ToCharArray());

                    page = sACLObjects[0];
                    acl = sACLObjects[1];

                    // Category must already be set on the instance, because this comparison reads
                    // it; both login paths assign it before calling here.
                    if (page == ((int)enPageId.UserCategory).ToString())
                    {
                        if (acl != this.Category.ToString())
                        {
                            // Ids added from entries before the category entry are discarded too,
                            // so a mismatch always leaves an empty list.
                            lstAllowedACL.Clear();
                            ErrorLog.WriteLog("AdminUser.cs", "SetACLList", "User assigned role does not match with user category.");
                            break;
                        }
                    }
                    else
                    {
                        foreach (String objid in acl.Split("$".ToCharArray()))
                        {
                            // Empty pieces, such as those from "12$$13" or a trailing '$', are
                            // skipped instead of failing the conversion.
                            if (objid.Length != 0)
                                lstAllowedACL.Add(Convert.ToInt32(objid));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the group id used for XPLAZA from the user's category when the feature is "ON".
        /// Categories 1 and 2 get "", category 4 gets a mapped branch id, and any other category
        /// gets the passed group id. When the feature is off, the result is "".
        /// </summary>
        public void SetXPLAZAGroupId(string strGroupId, int intUserCategory)
        {
            string strLocalXPLAZAGroupId = string.Empty;
            if (ConfigManager.XPLAZA_ACTIVE_STATUS == "ON")
            {
                if (intUserCategory == 1 || intUserCategory == 2)
                {
                    strLocalXPLAZAGroupId = string.Empty;
                }
                else if (intUserCategory == 4)
                {
                    // Reads the branches loaded by GetMappedUserDetails, so that method must run
                    // first; with no branches loaded the fallback below applies.
                    if (dcMappedBranches != null)
                    {
                        // The loop keeps overwriting, so the result is the key enumerated last.
                        // For example, branches enumerated as "B1" then "B2" give "B2".
                        foreach (KeyValuePair<string, string> kvp in dcMappedBranches)
                        {
                            strLocalXPLAZAGroupId = kvp.Key;
                        }
                    }

                    // A category-4 user with no mapped branches gets this fixed placeholder
                    // instead of an empty id.
                    if (strLocalXPLAZAGroupId.Length == 0)
                        strLocalXPLAZAGroupId = "@@@@@";

                }
                else
                    strLocalXPLAZAGroupId = strGroupId;
            }
            else
                strLocalXPLAZAGroupId = string.Empty;

            // Written on every call, so a call with the feature off clears any earlier value.
            XPlazaGroupId = strLocalXPLAZAGroupId;
        }

        /// <summary>
        /// The list is rebuilt on each call. A failure is logged and rethrown to the caller.
        /// </summary>
        public void SetSpecialPANs()
        {
            try
            {
                // The list is created before the query, so a failed query leaves an empty list on
                // the instance before the exception is rethrown.
                lstSpecialPans = new List<string>();
                Database dbConn = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                DataSet ds = dbConn.ExecuteDataSet("stp_GetSpecialPANs");
                // A null DataSet makes this check throw, which is logged and rethrown like any
                // other failure.
                if (ds.Tables.Count > 0)
                {
                    DataRowCollection Rows = ds.Tables[0].Rows;
                    foreach (DataRow Row in Rows)
                    {
                        // AllowedSpecialPANs returns the list created above, so each sPANId value
                        // is added to that new list, in row order.
                        AllowedSpecialPANs.Add(Row["sPANId"].ToString());
                    }
                }
            }
            catch (Exception exPANs)
            {
                ErrorLog.WriteLog("AdminUser.cs", "SetSpecialPANs", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, exPANs);
                throw;
            }
        }
        /// <summary>
        /// Logs out any user by explicit ids, typically not the one this object holds. The SSO
        /// token, app and instance come from that user's stored SSOUser record instead of this
        /// instance's fields. The gateway's answer is ignored, so the response reflects only the
        /// session deletion.
        /// </summary>
        public GenericResponse LogoutUser(string strWAUserId, string strClientManagerIP, string strUserId, string strGroupId)
        {
            GenericResponse objResponse = new GenericResponse();

            objResponse.Messages = new List<string>();

            Database obAD = DatabaseFactory.CreateDatabase(this.UserInfo.WEBADMINConString, true);
            // The gateway call happens only when SSO is configured and also enabled for the target
            // user.
            if (GenericConfigManager.IS_SSO_ENABLED)
            {
                SSOUser objSSOUser = new SSOUser(strUserId, strGroupId);
                if (objSSOUser.SSOEnabled)
                {
                    SSOResponse objLogoutResponse = SSO.LogoutInstance(strUserId,
                                                                    objSSOUser.SSOTokenId,
                                                                    objSSOUser.APPId,
                                                                    objSSOUser.InstanceId,
                                                                    GenericConfigManager.SSO_HOST_IP_ADDRESS);
                }
            }

            try
            {
                // The session is deleted by the passed WAUserId while strOCToken still comes from
                // this instance; a database exception becomes a failed response.
                obAD.ExecuteNonQuery("stp_WADeleteSession",
                                                        strWAUserId,
                                                        strClientManagerIP,
                                                        strOCToken);
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add("Logout Successful");
            }
            catch (Exception exLogOut)
            {
                objResponse.Messages.Add(exLogOut.Message);
                objResponse.ResponseStatus = false;
            }
            return objResponse;
        }

        /// <summary>
        /// Static form of the branch half of GetMappedUserDetails. It returns a new dictionary that
        /// is empty, not null, when no second table or no branch rows come back.
        /// </summary>
        public static Dictionary<string, string> GetMappedBranchesDetails(string strClientId, string strGroupId)
        {
            Database obAD = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            DataSet dsMappedUserDetails = obAD.ExecuteDataSet("stp_WAGetMappedUserDetails",
                                                                            strClientId,
                                                                            strGroupId);
            Dictionary<string, string> dcMappedBranches = new Dictionary<string, string>();
            if (dsMappedUserDetails != null && dsMappedUserDetails.Tables.Count > 0)
            {
                if (dsMappedUserDetails.Tables.Count > 1)
                {
                    if (dsMappedUserDetails.Tables[1].Rows.Count > 0)
                    {

                        foreach (DataRow row in dsMappedUserDetails.Tables[1].Rows)
                        {
                            if (!dcMappedBranches.ContainsKey(row["sBranchId"].ToString().Trim()))
                                dcMappedBranches.Add(row["sBranchId"].ToString().Trim(), row["sBranchName"].ToString());
                        }
                    }
                }
            }
            return dcMappedBranches;
        }

        /// <summary>
        /// Returns the first table of the mapped-user procedure, or null when the DataSet is null
        /// or has no tables.
        /// </summary>
        public static DataTable GetUserCategoriesDetails(string strClientId, string strGroupId)
        {
            DataTable dtMappedCategories = null;
            Database obAD = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            DataSet dsMappedUserDetails = obAD.ExecuteDataSet("stp_WAGetMappedUserDetails",
                                                                            strClientId,
                                                                            strGroupId);


            if (dsMappedUserDetails != null && dsMappedUserDetails.Tables.Count > 0)
            {
                dtMappedCategories = dsMappedUserDetails.Tables[0];
            }
            return dtMappedCategories;
        }

        /// <summary>
        /// The DataSet goes through BlockPremiumReco before a table is picked, and the null and
        /// table-count check applies to what that call returns.
        /// </summary>
        public static DataTable GetUserTagDetails()
        {
            DataTable dtTagDetails = null;
            Database obAD = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            DataSet dsTagDetails = obAD.ExecuteDataSet("stp_GetRecommendationTags");
            dsTagDetails = GenericMethods.BlockPremiumReco(dsTagDetails);
            if (dsTagDetails != null && dsTagDetails.Tables.Count > 0)
            {
                dtTagDetails = dsTagDetails.Tables[0];
            }
            return dtTagDetails;
        }

        /// <summary>
        /// Returns the first table of stp_GetClientLimits from the given ODIN connection. Failures
        /// are logged and rethrown, so this method either returns a table or throws.
        /// </summary>
        public static DataTable GetPeriodicites(string strODINConnection, string strUserId, string strGroupId)
        {
            DataTable dtPeriodicities = null;

            try
            {

                Database dbConn = DatabaseFactory.CreateDatabase(strODINConnection, true);

                // Indexing Tables[0] directly means an empty DataSet throws here and goes through
                // the logging and rethrow path.
                dtPeriodicities = dbConn.ExecuteDataSet("stp_GetClientLimits",
                                                          strUserId,
                                                          'T',
                                                          1,
                                                          0,
                                                          0,
                                                          strGroupId).Tables[0];

            }
            catch (Exception exPeriodicities)
            {
                ErrorLog.WriteLog("Reports.cs",
                                    "GetPeriodicites",
                                    GenericConfigManager.EXCEPTION_STACKTRACE_STATUS,
                                    exPeriodicities);
                throw;
            }
            return dtPeriodicities;
        }

        /// <summary>
        /// Sends an RMS request to the queue and waits for the database to record it. The result is
        /// "Y" when the reply is seen within the poll budget. It is "N" when the queue write
        /// succeeded but no reply was seen or the check errored. It is "" when the dealer or group
        /// code is blank, the queue write failed, or an exception was caught.
        /// </summary>
        public static string GenerateRMSQSRequest(string strODINConnection,
                                                  string strUserId,
                                                  string strGroupId,
                                                  string strDealerCode,
                                                  string strGroupCode,
                                                  int intRMSRequestType,
                                                  string strRMSQSPath,
                                                  string strManagerVersion)
        {
            string strRetVal = string.Empty;
            try
            {
                // RMS_MESSAGE_CODE must fit in a short; a non-numeric or out-of-range value throws
                // and is caught below, leaving "".
                short intRMSMessageCode = Convert.ToInt16(ConfigManager.RMS_MESSAGE_CODE);

                // A null dealer or group code throws on Trim rather than failing this test; the
                // outer catch logs it and returns "".
                if (!string.IsNullOrEmpty(strDealerCode.Trim()) &&
                        !string.IsNullOrEmpty(strGroupCode.Trim()))
                {
                    // The id is the trimmed user id, the request type and a twelve-digit
                    // day-month-year-hour-minute-second stamp. For example, user "U1" with type 3
                    // gives "U1-3-" followed by those digits. The same id is written into the
                    // message and later looked up in the database.
                    string strTranReqID = strUserId.Trim() + "-" + intRMSRequestType.ToString() + "-" + DateTime.Now.ToString("ddMMyyHHmmss");
                    

                    if (!string.IsNullOrEmpty(strTranReqID.Trim()))
                    {
                        // A failed write returns "N" here but leaves strRetVal at "", so callers
                        // see "" rather than "N" for a queue failure.
                        string strRMSLPQueuStatus = WriteRMSQSQueue(strUserId,
                                                                  strGroupId,
                                                                  strDealerCode,
                                                                  strGroupCode,
                                                                  intRMSMessageCode,
                                                                  intRMSRequestType,
                                                                  strTranReqID,
                                                                  strRMSQSPath,
                                                                  strManagerVersion);
                        if (strRMSLPQueuStatus == "Y")
                        {
                            // Each poll sleeps half a second inside CheckTransactionReqID before
                            // querying, so a count of 10 waits about five seconds plus query time.
                            // A count of 0 skips the loop and returns "N".
                            int iDBPollCount = Convert.ToInt32(ConfigManager.RMS_DBPOLL_COUNT);

                            // Preset so that exhausting the polls or breaking on an error both
                            // report "N".
                            strRetVal = "N";

                            try
                            {
                                for (int i = 0; i < iDBPollCount; i++)
                                {
                                    string strDataRetrieveStatus = CheckTransactionReqID(strODINConnection, strTranReqID);
                                    // "E" means the status query itself failed; polling stops at
                                    // once instead of retrying.
                                    if (strDataRetrieveStatus == "E")
                                    {
                                        ErrorLog.WriteLog("Reports.cs", "GenerateRMSQSRequest", "Error occurred");
                                        break;
                                    }
                                    else if (strDataRetrieveStatus == "Y")
                                    {
                                        // Stops polling at the first "Y"; later polls are not
                                        // needed.
                                        strRetVal = "Y";
                                        ErrorLog.WriteLog("Reports.cs", "GenerateRMSQSRequest",
                                            "Success :: User Id - " + strUserId + " :: Group Id - " + strGroupId +
                                            " :: User Code - " + strDealerCode + " :: Group Code - " + strGroupCode);

                                        break;
                                    }
                                    else
                                    {
                                        strRetVal = "N";
                                    }
                                }
                                // This log line is also written after an "E" break, because that
                                // path leaves the result at "N" as well.
                                if (strRetVal == "N")
                                    ErrorLog.WriteLog("Reports.cs", "GenerateRMSQSRequest", "No data found");
                            }
                            catch (Exception)
                            {
                                throw;
                            }

                        }
                        else
                        {
                            // The returned value stays "" on this path, not "N".
                            ErrorLog.WriteLog("Reports.cs", "GenerateRMSQSRequest", "Error creating Queue");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("Reports.cs", "GenerateRMSQSRequest", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return strRetVal;
        }

        /// <summary>
        /// Returns the client funds table from the ODIN connection with its columns renamed for
        /// display. A failure, including a missing expected column, is logged and gives null
        /// instead of an exception.
        /// </summary>
        public static DataTable GetFundsView(string strODINConnection, string strUserId, string strGroupId, long intPeriodicity)
        {
            DataTable dtFundsInfo = null;
            try
            {
                Database dbConn = DatabaseFactory.CreateDatabase(strODINConnection, true);
                dtFundsInfo = dbConn.ExecuteDataSet("stp_GenerateClientFundsView",
                                                                 strUserId,
                                                                 strGroupId,
                                                                 0,
                                                                 intPeriodicity,
                                                                 0).Tables[0];
                // Indexing a missing column returns null, so renaming it throws; the catch then
                // turns the whole call into null.
                dtFundsInfo.Columns["sSign"].ColumnName = "Sign";
                dtFundsInfo.Columns["sDescription"].ColumnName = "Description";
                dtFundsInfo.Columns["nTrading"].ColumnName = "Trading";
                dtFundsInfo.Columns["nIPO"].ColumnName = "IPO";
                dtFundsInfo.Columns["nMF"].ColumnName = "Mutual Fund";
                dtFundsInfo.Columns["nTotal"].ColumnName = "Total";
                // Commits any pending row changes, so the returned rows carry no added or modified
                // state.
                dtFundsInfo.AcceptChanges();
            }
            catch (Exception exFunds)
            {
                ErrorLog.WriteLog("AdminUser.cs", "GetFundsView", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, exFunds);
                return null;
            }
            return dtFundsInfo;
        }


        /// <summary>
        /// Same shape and failure handling as GetFundsView, but it reads from
        /// stp_RMSBasedStockWatchAndFundsView.
        /// </summary>
        public static DataTable GetAdvancedFundsView(string strODINConnection, string strUserId, string strGroupId, long intPeriodicity)
        {
            DataTable dtFundsInfo = null;
            try
            {
                Database dbConn = DatabaseFactory.CreateDatabase(strODINConnection, true);
                dtFundsInfo = dbConn.ExecuteDataSet("stp_RMSBasedStockWatchAndFundsView",
                                                                 strUserId,
                                                                 strGroupId,
                                                                 0,
                                                                 intPeriodicity,
                                                                 0).Tables[0];
                dtFundsInfo.Columns["sSign"].ColumnName = "Sign";
                dtFundsInfo.Columns["sDescription"].ColumnName = "Description";
                dtFundsInfo.Columns["nTrading"].ColumnName = "Trading";
                dtFundsInfo.Columns["nIPO"].ColumnName = "IPO";
                dtFundsInfo.Columns["nMF"].ColumnName = "Mutual Fund";
                dtFundsInfo.Columns["nTotal"].ColumnName = "Total";
                dtFundsInfo.AcceptChanges();
            }
            catch (Exception exFunds)
            {
                ErrorLog.WriteLog("AdminUser.cs", "GetFundsView", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, exFunds);
                return null;
            }
            return dtFundsInfo;
        }


        /// <summary>
        /// Builds the same kind of transaction id as GenerateRMSQSRequest and hands the report type
        /// and market segment to the margin-report writer. Exceptions, such as a null dealer code
        /// failing on Trim, are logged and leave the result at "".
        /// </summary>
        public static string GenerateRMSQSReqForMarginReport(string strODINConnection,
                                          string strUserId,
                                          string strGroupId,
                                          string strDealerCode,
                                          string strGroupCode,
                                          string strRMSQSPath,
                                          string strManagerVersion,
                                          int intReportType,
                                          int intRMSRequestType,
                                          int intMarketSegmentId)
        {
            string strRetVal = string.Empty;
            try
            {
                short intRMSMessageCode = Convert.ToInt16(ConfigManager.RMS_MESSAGE_CODE);

                if (!string.IsNullOrEmpty(strDealerCode.Trim()) &&
                        !string.IsNullOrEmpty(strGroupCode.Trim()))
                {
                    string strTranReqID = strUserId.Trim() + "-" + intRMSRequestType.ToString() + "-" + DateTime.Now.ToString("ddMMyyHHmmss");
                    

                    if (!string.IsNullOrEmpty(strTranReqID.Trim()))
                    {
                        strRetVal = WriteRMSQSQueueMarginReport(strUserId,
                                                                  strGroupId,
                                                                  strDealerCode,
                                                                  strGroupCode,
                                                                  intRMSMessageCode,
                                                                  intRMSRequestType,
                                                                  strTranReqID,
                                                                  strRMSQSPath,
                                                                  strManagerVersion,
                                                                  intReportType,
                                                                  intMarketSegmentId);

                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("Reports.cs", "GenerateRMSQSRequest", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            // The result is the queue write's: "Y" when written, "N" when not, "" when the dealer or
            // group code is blank. Unlike GenerateRMSQSRequest, it does not poll the database for
            // the reply.
            return strRetVal;

        }


        /// <summary>
        /// Fills a zeroed 38-byte buffer by copying each field at a running cursor, then writes the
        /// buffer to the queue at strRMSQSPath as a binary message. Integers are converted with
        /// BitConverter, so they use the machine's byte order and are 4 bytes long. Strings are
        /// copied as ASCII bytes. The result is "Y" when the write returns and "N" when any step
        /// throws.
        /// </summary>
        private static string WriteRMSQSQueueMarginReport(string strUserId,
                                              string strGroupId,
                                              string strDealerCode,
                                              string strGroupCode,
                                              short intRMSMessageCode,
                                              int intRMSRequestType,
                                              string strTranReqID,
                                              string strRMSQSPath,
                                              string strManagerVersion,
                                              int intReportType,
                                              int intMarketSegmentId)
        {
            // Starts at "N" so that any exception, including a copy past the end of the buffer,
            // reports failure.
            string strRetVal = "N";
            try
            {
                byte[] byMessageFixLength;
                byte[] byUserIdFixLength;
                byte[] bySeqNetFixLength;
                byte[] byAlgorithmIdFixLength;
                byte[] byHashMacFixLength;
                byte[] byMessageSizeFixLength;
                byte[] byMarketSegmentIdFixLength;
                byte[] byDealerCodeFixLength;
                byte[] byReportTypeFixLength;
                byte[] byHashMacAlgoFixLength;

                //Constant Values
                string sMessageFixLength = "";//4 Bytes
                string sUserIdFixLength = "";//7 Bytes
                int iSeqNetFixLength = 30423;//4 Bytes
                string sAlgorithmIdFixLength = "";//4 Bytes
                string sHashMacFixLength = "";//9 Bytes
                int iMessageSizeFixLength = 38;//2 Bytes
                int iReportTypeFixLength = intReportType; //2 Bytes
                int iHashMacAlgoFixLength = -9; //4 Bytes  

                // The ASCII strings are empty, so their copies below write nothing and those slots
                // stay zero.
                byMessageFixLength = System.Text.Encoding.ASCII.GetBytes(sMessageFixLength);
                byUserIdFixLength = System.Text.Encoding.ASCII.GetBytes(sUserIdFixLength);
                bySeqNetFixLength = System.BitConverter.GetBytes(iSeqNetFixLength);
                byAlgorithmIdFixLength = System.Text.Encoding.ASCII.GetBytes(sAlgorithmIdFixLength);
                byHashMacFixLength = System.Text.Encoding.ASCII.GetBytes(sHashMacFixLength);
                byMessageSizeFixLength = System.BitConverter.GetBytes(iMessageSizeFixLength);
                byMarketSegmentIdFixLength = System.BitConverter.GetBytes(intMarketSegmentId);
                byDealerCodeFixLength = System.Text.Encoding.ASCII.GetBytes(strDealerCode);
                byReportTypeFixLength = System.BitConverter.GetBytes(iReportTypeFixLength);
                byHashMacAlgoFixLength = System.BitConverter.GetBytes(iHashMacAlgoFixLength);

                // A new byte array is zero-filled, so every byte that no copy reaches is sent as
                // zero.
                byte[] arr = new byte[38];

                // Each copy starts at the cursor and writes as many bytes as its source holds; the
                // cursor then advances by the amount that follows each copy.
                int iCurrentPtr = 0;

                System.Buffer.BlockCopy(byMessageFixLength, 0, arr, iCurrentPtr, byMessageFixLength.Length);
                iCurrentPtr += 4;    //4 Bytes                                                                                              

                System.Buffer.BlockCopy(byUserIdFixLength, 0, arr, iCurrentPtr, byUserIdFixLength.Length);
                iCurrentPtr += 3;

                System.Buffer.BlockCopy(bySeqNetFixLength, 0, arr, iCurrentPtr, bySeqNetFixLength.Length);
                iCurrentPtr += 2;

                System.Buffer.BlockCopy(byAlgorithmIdFixLength, 0, arr, iCurrentPtr, byAlgorithmIdFixLength.Length);
                iCurrentPtr += 2;

                System.Buffer.BlockCopy(byHashMacFixLength, 0, arr, iCurrentPtr, byHashMacFixLength.Length);
                iCurrentPtr += 9;    //9 Bytes                                                                                                

                System.Buffer.BlockCopy(byMessageSizeFixLength, 0, arr, iCurrentPtr, byMessageSizeFixLength.Length);
                iCurrentPtr += 2;    //2 Bytes

                System.Buffer.BlockCopy(byMarketSegmentIdFixLength, 0, arr, iCurrentPtr, byMarketSegmentIdFixLength.Length);
                iCurrentPtr += 4;    //4 Bytes

                System.Buffer.BlockCopy(byDealerCodeFixLength, 0, arr, iCurrentPtr, byDealerCodeFixLength.Length);
                iCurrentPtr += 6;    //6 Bytes

                System.Buffer.BlockCopy(byReportTypeFixLength, 0, arr, iCurrentPtr, byReportTypeFixLength.Length);
                iCurrentPtr += 2;    //2 Bytes

                System.Buffer.BlockCopy(byHashMacAlgoFixLength, 0, arr, iCurrentPtr, byHashMacAlgoFixLength.Length);
                iCurrentPtr += 4;    //4 Bytes   

                // The queue label and the last argument are the same values that WriteRMSQSQueue
                // uses.
                QueueWriter objRMSLPQueuWrite = new QueueWriter(strRMSQSPath,
                                               QueueWriter.MessageFormat.Bin,
                                               "RMSQSRequestMsg",
                                               80);
                objRMSLPQueuWrite.WriteQueue(arr);

                // Reached only when the queue write did not throw.
                strRetVal = "Y";


            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("Reports.cs", "WriteRMSQSQueue", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                strRetVal = "N";
            }
            return strRetVal;

        }

        /// <summary>
        /// Funds view for users without ODIN access, read from the given connection. Failures are
        /// logged and give null, as in GetFundsView.
        /// </summary>
        public static DataTable GetNonOdinUserFundsView(string strPGConnection, string strUserId, string strGroupId)
        {
            DataTable dtFundsInfo = null;
            try
            {
                Database dbConn = DatabaseFactory.CreateDatabase(strPGConnection, true);
                dtFundsInfo = dbConn.ExecuteDataSet("stp_GenerateFundsViewForNonOdinUser",
                                                                 strUserId,
                                                                 strGroupId).Tables[0];
                // This table has no nTrading column to rename, unlike the ODIN funds views.
                dtFundsInfo.Columns["sSign"].ColumnName = "Sign";
                dtFundsInfo.Columns["sDescription"].ColumnName = "Description";
                dtFundsInfo.Columns["nIPO"].ColumnName = "IPO";
                dtFundsInfo.Columns["nMF"].ColumnName = "Mutual Fund";
                dtFundsInfo.Columns["nTotal"].ColumnName = "Total";
                dtFundsInfo.AcceptChanges();
            }
            catch (Exception exFunds)
            {
                ErrorLog.WriteLog("AdminUser.cs", "GetNonOdinUserFundsView", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, exFunds);
                return null;
            }
            return dtFundsInfo;
        }


        /// <summary>
        /// Places each field at a fixed offset in a zeroed buffer and writes it to the queue as a
        /// binary message. Manager versions found in MANAGER_VERSION_INTEGRATED_10X_LIST get the
        /// 99-byte layout. Other versions get the 97-byte layout, in which every field after the
        /// message code sits two bytes earlier. The result is "Y" after a successful write and "N"
        /// on any exception.
        /// </summary>
        private static string WriteRMSQSQueue(string strUserId,
                                              string strGroupId,
                                              string strDealerCode,
                                              string strGroupCode,
                                              short intRMSMessageCode,
                                              int intRMSRequestType,
                                              string strTranReqID,
                                              string strRMSQSPath,
                                              string strManagerVersion)
        {
            string strRetVal = "N";
            try
            {
                // A short gives 2 bytes and the int request type gives 4, in the machine's byte
                // order; the strings are copied as ASCII, one byte per character.
                byte[] byMessageCode = System.BitConverter.GetBytes(intRMSMessageCode);
                byte[] byDealerCode = System.Text.Encoding.ASCII.GetBytes(strDealerCode);
                byte[] byUserId = System.Text.Encoding.ASCII.GetBytes(strUserId);
                byte[] byGroupCode = System.Text.Encoding.ASCII.GetBytes(strGroupCode);
                byte[] byGroupId = System.Text.Encoding.ASCII.GetBytes(strGroupId);
                byte[] byRMSRequestType = System.BitConverter.GetBytes(intRMSRequestType);
                byte[] byTranReqID = System.Text.Encoding.ASCII.GetBytes(strTranReqID);
                byte[] arr;
                // The version string must match a key exactly; an unknown or empty version falls
                // to the 97-byte layout.
                if (GenericConfigManager.MANAGER_VERSION_INTEGRATED_10X_LIST.ContainsKey(strManagerVersion))
                {
                    // The gaps between offsets set the room each string has; unfilled bytes of a
                    // field stay zero.
                    arr = new byte[99];

                    System.Buffer.BlockCopy(byMessageCode, 0, arr, 7, byMessageCode.Length);  //since byMessageCode size is 2 bytes, written from 7th byte
                    System.Buffer.BlockCopy(byDealerCode, 0, arr, 26, byDealerCode.Length);
                    System.Buffer.BlockCopy(byUserId, 0, arr, 32, byUserId.Length);
                    System.Buffer.BlockCopy(byGroupCode, 0, arr, 48, byGroupCode.Length);
                    System.Buffer.BlockCopy(byGroupId, 0, arr, 54, byGroupId.Length);
                    System.Buffer.BlockCopy(byRMSRequestType, 0, arr, 70, byRMSRequestType.Length);
                    System.Buffer.BlockCopy(byTranReqID, 0, arr, 74, byTranReqID.Length);
                }
                else
                {
                    // Same field order as the other layout, with the message code still at offset
                    // 7.
                    arr = new byte[97];

                    System.Buffer.BlockCopy(byMessageCode, 0, arr, 7, byMessageCode.Length);  //since byMessageCode size is 2 bytes, written from 7th byte
                    System.Buffer.BlockCopy(byDealerCode, 0, arr, 24, byDealerCode.Length);
                    System.Buffer.BlockCopy(byUserId, 0, arr, 30, byUserId.Length);
                    System.Buffer.BlockCopy(byGroupCode, 0, arr, 46, byGroupCode.Length);
                    System.Buffer.BlockCopy(byGroupId, 0, arr, 52, byGroupId.Length);
                    System.Buffer.BlockCopy(byRMSRequestType, 0, arr, 68, byRMSRequestType.Length);
                    System.Buffer.BlockCopy(byTranReqID, 0, arr, 72, byTranReqID.Length);


                }
              
                // The message is sent in binary format with the label "RMSQSRequestMsg"; the 80
                // argument is passed through to QueueWriter unchanged.
                QueueWriter objRMSLPQueuWrite = new QueueWriter(strRMSQSPath,
                                               QueueWriter.MessageFormat.Bin,
                                               "RMSQSRequestMsg",
                                               80);
                objRMSLPQueuWrite.WriteQueue(arr);

                strRetVal = "Y";


            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("Reports.cs", "WriteRMSQSQueue", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                strRetVal = "N";
            }
            return strRetVal;

        }

        /// <summary>
        /// Answers one poll of GenerateRMSQSRequest: "Y" when the recorded type id for the request
        /// id trims to "1", "N" for any other value, and "E" when opening the database or running
        /// the query throws.
        /// </summary>
        private static string CheckTransactionReqID(string strODINConnection, string strTranReqID)
        {
            string strRetVal = "";
            try
            {

                // The sleep below runs on every call, so each poll costs at least half a second of
                // blocked thread time.
                Database dbConn = DatabaseFactory.CreateDatabase(strODINConnection, true);

                //Wait for half a second before trying to get the data
                System.Threading.Thread.Sleep(500);

                // A null scalar, for example when no row matches, makes ToString throw, and the
                // catch reports that as "E" rather than "N".
                string strTransactionTypeId = dbConn.ExecuteScalar("stp_GetTransactionTypeId",
                                         strTranReqID).ToString();

                if (strTransactionTypeId.Trim() == "1")
                    strRetVal = "Y";
                else
                    strRetVal = "N";
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("Reports.cs", 
                                    "CheckTransactionReqID", 
                                    GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, 
                                    ex);
                strRetVal = "E";
            }
            return strRetVal;
        }

        /// <summary>
        /// Returns the whole dealer-code DataSet from the ODIN connection, and the caller reads the
        /// group code from it. Failures are logged and thrown again.
        /// </summary>
        public static DataSet GetGroupCode(string strUserId,
                                           string strGroupId,
                                           string strODINConnection)
        {
            string strGroupCode = string.Empty;
            try
            {

                Database dbConn = DatabaseFactory.CreateDatabase(strODINConnection, true);

                DataSet ds = dbConn.ExecuteDataSet("stp_GetDealerCodeDetails", strUserId, strGroupId);
                if (ds != null && ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                        strGroupCode = ds.Tables[0].Rows[0]["sGroupCode"].ToString().Trim();

                }
                // A null DataSet is returned as is, without an exception.
                return ds;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("User.cs", "GetGroupCode", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                throw ex;
            }

        }

        /// <summary>
        /// Passes all filters straight to stp_WAGetConnectionLogInfo, with dates as strings in
        /// whatever form the procedure accepts. The status is true whenever a DataSet is returned,
        /// even with no tables or rows.
        /// </summary>
        public static GenericResponse GetConnectionLogInfo(
                                                            string strLoginUserId,
                                                                string strLoginGroupId,
                                                                string strUserId,
                                                                string strGroupId,
                                                                string strFromDate,
                                                                string strToDate,
                                                            string strWebConnString,
                                                            string strIsAdmin
                                                        )
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            Database obAD = DatabaseFactory.CreateDatabase(strWebConnString, true);
            objResponse.ResponseDataset = obAD.ExecuteDataSet("stp_WAGetConnectionLogInfo", strLoginUserId,
                                            strLoginGroupId,
                                            strUserId,
                                            strGroupId,
                                            strFromDate,
                                            strToDate,
                                            strIsAdmin
                                            );
            // Unlike GetAllMappedDealerSubBrokers, this check does not require at least one table.
            if (objResponse.ResponseDataset != null)
            {
                objResponse.ResponseStatus = true;
            }
            else
            {
                objResponse.ResponseStatus = false;
            }
            return objResponse;
        }

        /// <summary>
        /// Maps trimmed nODINCategory values to their descriptions for the given category id; the
        /// first row wins for duplicate keys. It returns an empty dictionary, not null, when
        /// nothing comes back.
        /// </summary>
        public static Dictionary<string, string> GetODINCategories(string strCategoryId)
        {
            Dictionary<string, string> dcODINCategory = new Dictionary<string, string>();
            Database obAD = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            DataSet dsODINCategory = obAD.ExecuteDataSet("stp_WAGetODINCategory", strCategoryId);
            if (dsODINCategory != null && dsODINCategory.Tables.Count > 0)
            {
                if (dsODINCategory.Tables[0].Rows.Count > 0)
                {
                    // Replaces the dictionary created at the top with another empty one before
                    // filling it, so the result is the same.
                    dcODINCategory = new Dictionary<string, string>();
                    foreach (DataRow row in dsODINCategory.Tables[0].Rows)
                    {
                        if (!dcODINCategory.ContainsKey(row["nODINCategory"].ToString().Trim()))
                            dcODINCategory.Add(row["nODINCategory"].ToString().Trim(), row["sCategoryDesc"].ToString());
                    }
                }
            }
            return dcODINCategory;
        }

        /// <summary>
        /// Returns the first table of stp_RMSMarginQuery from the ODIN connection. Any failure,
        /// including a DataSet with no tables, is logged and rethrown.
        /// </summary>
        public static DataTable GetSegmentForMarginReport(string strODINConnection, string strUserId, string strGroupId)
        {
            DataTable dtSegment = null;
            try
            {
                Database dbConn = DatabaseFactory.CreateDatabase(strODINConnection, true);
                dtSegment = dbConn.ExecuteDataSet("stp_RMSMarginQuery", strUserId, strGroupId, 0, 1, 0).Tables[0];
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("AdminUser.cs", "GetSegmentForMarginReport", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                throw;
            }
            return dtSegment;
        }

        /// <summary>
        /// Ends only the gateway session held by this instance and leaves the database session row
        /// in place. The gateway's response is not checked, and nothing happens when SSO is not
        /// enabled for the user.
        /// </summary>
        public void LogoutSSOSession()
        {
            if (SSOEnabled)
            {
                SSOResponse objLogoutResponse = SSO.LogoutInstance(UserId,
                                                                SSOTokenId,
                                                                SSOAPPId,
                                                                SSOInstanceId,
                                                                GenericConfigManager.SSO_HOST_IP_ADDRESS);
            }
        }

        /// <summary>
        /// Failures are only logged, and nothing is returned.
        /// </summary>
        public void LogoutUser(string strWAUserId, string strClientManagerIP, bool bSkipLogoffToSSO)
        {
            try
            {
            // Opening the database inside the try means a missing UserInfo is logged here instead
            // of thrown.
            Database obAD = DatabaseFactory.CreateDatabase(this.UserInfo.WEBADMINConString, true);
                // Callers pass true when the gateway already has no session, as ValidateSSOSession
                // does, so only the local row is removed. The gateway call, when made, uses this
                // instance's SSO fields, not values looked up for strWAUserId.
                if (!bSkipLogoffToSSO)
                {
                    SSOResponse objLogoutResponse = SSO.LogoutInstance(UserId,
                                                                    SSOTokenId,
                                                                    SSOAPPId,
                                                                    SSOInstanceId,
                                                                    GenericConfigManager.SSO_HOST_IP_ADDRESS);
                }
                // Runs after the gateway call, so a gateway exception skips the session delete and
                // goes straight to the log.
                obAD.ExecuteNonQuery("stp_WADeleteSession", strWAUserId, strClientManagerIP, strOCToken);
        }
            catch (Exception exLogOut)
            {
                ErrorLog.WriteLog("AdminUser.cs", "LogoutUser", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, exLogOut);
        }
        }



        /// <summary>
        /// Builds a user from stored details alone through GetUserDetails. Check LoggedIn
        /// afterwards to learn whether the load worked.
        /// </summary>
        public AdminUser(string strClientId, string strGroupId)
        {
            GetUserDetails(strClientId, strGroupId);
        }
        /// <summary>
        /// This loads the user without checking a password and marks them logged in whenever the
        /// procedure returns a DataSet. Every exception is logged and leaves a partly filled object
        /// with LoggedIn false.
        /// </summary>
        private void GetUserDetails(string strClientId, string strGroupId)
        {
            try
            {
                Database dbConn = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                // Both ids are trimmed for the query, but the untrimmed arguments are stored as
                // UserId and GroupId below.
                DataSet dsUser = dbConn.ExecuteDataSet("stp_WAGetUserDetailsForTWS", strClientId.Trim(),
                                                                                     strGroupId.Trim());

                // A null DataSet leaves the object empty with LoggedIn false, and nothing is
                // logged.
                if (dsUser != null)
                {
                    SetSpecialPANs();
                    // An empty first table throws here, and the catch leaves LoggedIn false.
                    DataTable dt = dsUser.Tables[0];
                    DataRow row = dt.Rows[0];
                    UserUniqueId = row["WAUserId"].ToString();
                    OdinUser = Convert.ToBoolean(row["ODINUser"]);
               
                    UserId = strClientId;
                    GroupId = strGroupId;
                    ProductsAllowed = Convert.ToInt32(row["ProductAllowed"].ToString());
                    Category = Convert.ToInt32(row["Category"].ToString());
                    
                    GroupId = row["GroupId"].ToString();
                    //Set the ACL List
                    SetACLList(row["ACL"].ToString());
                    // Set before UserInfo and the mapped details are loaded, so an exception in
                    // those later steps resets it to false in the catch.
                    LoggedIn = true;

                    UserInfo = new UserInfo(UserId, GroupId, "OFF");
                    GetMappedUserDetails(UserId, GroupId);
                    SetXPLAZAGroupId(GroupId, Category);
                }                
            }

            catch (Exception exUser)
            {
                ErrorLog.WriteLog("AdminUser.cs", "GetUserDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, exUser);
                LoggedIn = false;
            }
        }

    }
}
