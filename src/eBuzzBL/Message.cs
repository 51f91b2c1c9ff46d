using System;
using LORVETRO.GenericBL;
using Newtonsoft.Json.Linq;

namespace eBuzzBL
{
    /// <summary>
    /// Sends SMS and mail through the message gateway at ConfigManager.EBUZZ_GATEWAY_URL.
    /// </summary>
    public static class Message
    {
        /// <summary>
        /// An ad hoc message: strChannel "1" for SMS to strMobile, "2" for mail to strEmail.
        /// </summary>
        public static bool SendADHOCMessage(string strApplication, string strChannel, string strSubject, string strText, string strEmail, string strMobile)
        {
            return Send("SendADHOCMessage", new JObject
            {
                ["Application"] = strApplication, ["Channel"] = strChannel, ["Subject"] = strSubject, ["Text"] = strText, ["Email"] = strEmail, ["Mobile"] = strMobile
            });
        }

        /// <summary>
        /// The notice to a client that a fund withdrawal was made.
        /// </summary>
        public static bool SendFundWithdraw(string strUserId, string strGroupId, string strProduct, string strAmount, string strDateTime, string strStatus, string strTxnRefNo)
        {
            return Send("SendFundWithdraw", new JObject
            {
                ["UserId"] = strUserId, ["GroupId"] = strGroupId, ["Product"] = strProduct, ["Amount"] = strAmount,
                ["DateTime"] = strDateTime, ["Status"] = strStatus, ["TxnRefNo"] = strTxnRefNo
            });
        }

        private static bool Send(string strCall, JObject objBody)
        {
            try
            {
                string strURL = ConfigManager.EBUZZ_GATEWAY_URL ?? string.Empty;
                NodeResponse objResponse = RestClientHelper.Post<NodeResponse>(strURL.TrimEnd('/') + "/" + strCall, objBody);
                return objResponse != null && objResponse.isSuccess;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("Message.cs", strCall, GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                return false;
            }
        }
    }
}
