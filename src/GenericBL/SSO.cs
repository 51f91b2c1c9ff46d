/*
 * Loads a user's SSO registration from the web admin database and calls the SSO gateway over HTTP.
 * The SSOUser constructor runs a stored procedure with the user and group id and fills its four
 * properties from the first returned row. When no row comes back or the call throws, the
 * properties keep their defaults (false and null) and the exception is only logged. Each SSO
 * method builds a JSON body and hands it to Call, which posts to the host plus "/" plus the call
 * name. Call turns a null answer or an exception into an SSOResponse whose ResponseStatus is
 * false.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json.Linq;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// A user's registration with the SSO gateway, as the web admin database keeps it.
    /// </summary>
    public class SSOUser
    {
        /// <summary>
        /// Loads the registration (stp_WAGetSSOUserDetails); a user without one is not SSO-enabled.
        /// </summary>
        public SSOUser(string strUserId, string strGroupId, string strWEBADMINConString = null)
        {
            try
            {
                // A null strWEBADMINConString falls back to the configured web admin connection
                // string.
                Database objDB = DatabaseFactory.CreateDatabase(strWEBADMINConString ?? GenericConfigManager.WEBADMIN_CONN_STRING, true);
                // The values are passed by position, so the user id must come before the group id.
                DataSet dsSSO = objDB.ExecuteDataSet("stp_WAGetSSOUserDetails", strUserId, strGroupId);
                if (dsSSO != null && dsSSO.Tables.Count > 0 && dsSSO.Tables[0].Rows.Count > 0)
                {
                    // Only the first row is read; any further rows are ignored.
                    DataRow drSSO = dsSSO.Tables[0].Rows[0];
                    // Convert.ToBoolean throws on a DBNull value, and the catch below logs that;
                    // Convert.ToString turns DBNull into an empty string instead.
                    SSOEnabled = Convert.ToBoolean(drSSO["bSSOEnabled"]);
                    APPId = Convert.ToString(drSSO["sAPPId"]);
                    InstanceId = Convert.ToString(drSSO["sInstanceId"]);
                    SSOTokenId = Convert.ToString(drSSO["sSSOTokenId"]);
                }
            }
            catch (Exception ex)
            {
                // Failures are not rethrown, so a database error looks to callers the same as a
                // user with SSOEnabled false.
                ErrorLog.WriteLog("SSO.cs", "SSOUser", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
        }

        public bool SSOEnabled { get; set; }

        public string APPId { get; set; }

        public string InstanceId { get; set; }

        public string SSOTokenId { get; set; }
    }

    /// <summary>
    /// The SSO gateway's answer.
    /// </summary>
    public class SSOResponse
    {
        public bool ResponseStatus { get; set; }

        public string ResponseMessage { get; set; }

        public int NetNetResponseCode { get; set; }

        public string TokenId { get; set; }
    }

    /// <summary>
    /// Client of the SSO gateway: each call posts JSON to {host}/{call} and reads an SSOResponse.
    /// </summary>
    public static class SSO
    {
        public static SSOResponse AuthenticateUser(string strAPPId, string strInstanceId, string strUserId, string strGroupId, string strPassword, string strNewPassword,
            bool bChangePassword, bool bForceLogout, string strHost, string strWAUserId, string strSessionId, string strClientIp, bool bLoginBySSOToken, string strSSOToken, string strTransactionId)
        {
            return Call(strHost, "AuthenticateUser", new JObject
            {
                ["APPId"] = strAPPId, ["InstanceId"] = strInstanceId, ["UserId"] = strUserId, ["GroupId"] = strGroupId,
                ["Password"] = strPassword, ["NewPassword"] = strNewPassword, ["ChangePassword"] = bChangePassword, ["ForceLogout"] = bForceLogout,
                ["WAUserId"] = strWAUserId, ["SessionId"] = strSessionId, ["ClientIp"] = strClientIp,
                ["LoginBySSOToken"] = bLoginBySSOToken, ["SSOToken"] = strSSOToken, ["TransactionId"] = strTransactionId
            });
        }

        public static SSOResponse ResetPassword(string strAPPId, string strInstanceId, string strUserId, string strNewPassword, string strHost, bool bSendMail)
        {
            return Call(strHost, "ResetPassword", new JObject
            {
                ["APPId"] = strAPPId, ["InstanceId"] = strInstanceId, ["UserId"] = strUserId, ["NewPassword"] = strNewPassword, ["SendMail"] = bSendMail
            });
        }

        public static SSOResponse LogoutInstance(string strUserId, string strTokenId, string strAPPId, string strInstanceId, string strHost)
        {
            return Call(strHost, "LogoutInstance", new JObject
            {
                ["UserId"] = strUserId, ["TokenId"] = strTokenId, ["APPId"] = strAPPId, ["InstanceId"] = strInstanceId
            });
        }

        public static SSOResponse ValidateSession(string strSessionId, string strAPPId, string strInstanceId, bool bBOSessionValid, bool bRefresh)
        {
            // Unlike the other calls, this one takes no host argument and always posts to the
            // configured SSO host.
            return Call(GenericConfigManager.SSO_HOST_IP_ADDRESS, "ValidateSession", new JObject
            {
                ["SessionId"] = strSessionId, ["APPId"] = strAPPId, ["InstanceId"] = strInstanceId, ["BOSessionValid"] = bBOSessionValid, ["Refresh"] = bRefresh
            });
        }

        public static SSOResponse ChangeUserStatus(string strUserId, string strAPPId, string strInstanceId, int iStatus, string strHost)
        {
            return Call(strHost, "ChangeUserStatus", new JObject
            {
                ["UserId"] = strUserId, ["APPId"] = strAPPId, ["InstanceId"] = strInstanceId, ["Status"] = iStatus
            });
        }

        public static SSOResponse ValidateForgotPassword(string strUserId, string strAPPId, string strInstanceId, string strEmail, string strMobile, string strPAN,
            int iMode, int iQuestionCode, string strAnswer, string strHost)
        {
            return Call(strHost, "ValidateForgotPassword", new JObject
            {
                ["UserId"] = strUserId, ["APPId"] = strAPPId, ["InstanceId"] = strInstanceId, ["Email"] = strEmail, ["Mobile"] = strMobile, ["PAN"] = strPAN,
                ["Mode"] = iMode, ["QuestionCode"] = iQuestionCode, ["Answer"] = strAnswer
            });
        }

        /// <summary>
        /// Shared by every gateway call: it builds the URL, posts the body and maps each kind of
        /// failure to a failed SSOResponse, so callers never see an exception.
        /// </summary>
        private static SSOResponse Call(string strHost, string strCall, JObject objBody)
        {
            try
            {
                return RestClientHelper.Post<SSOResponse>(strHost.TrimEnd('/') + "/" + strCall, objBody) ?? new SSOResponse { ResponseMessage = "No response from SSO gateway" };
            }
            catch (Exception ex)
            {
                // The call name is logged in place of a method name, so the log shows which
                // gateway call failed.
                ErrorLog.WriteLog("SSO.cs", strCall, GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                // The exception text becomes ResponseMessage; NetNetResponseCode stays 0 and
                // TokenId stays null.
                return new SSOResponse { ResponseStatus = false, ResponseMessage = ex.Message };
            }
        }
    }
}
