/*
 * Packs fund allocation data into a binary message for OMS and writes it to an MSMQ queue, and
 * runs the PG database calls around it: manager status, unique reference numbers, and listing or
 * updating fund withdrawal requests. A caller fills the properties, then SendDataToOMS packs them
 * into a fixed-width record, whose layout depends on the manager version string, and writes it to
 * the queue at PG_MSMQ_PATH. The database methods build Exec statements as text, with string
 * arguments passed through EscapeSqlText, and close the DataFetcher connection in a finally block.
 * Most methods turn failures into a return value such as false, "-1" or an empty string;
 * GetFundWithdrawalRequests logs and rethrows instead.
 */
using LORVETRO.ConstantsBL;
using LORVETRO.GenericBL;
using LORVETRO.GenericDBManipulation;
using MSMQHandler;
using System;
using System.Data;
using System.Text;

namespace LORVETRO.UserBL
{
    /// <summary>
    /// Summary description for clsPGFundAllocation
    /// </summary>
    public class clsPGFundAllocation
    {
        #region Private vars
        private string sDealerId;
        private string sGroupId;
        private double dblCash;
        private double dblUtilizedAmount;
        private long iPeriodicity;
        private string strManagerId;
        private string strClientRmsNo;
        private string strGWRmsNo;
        private string strDealercode;
        /// <summary>
        /// Has no initializer. GenerateBytes encodes it like the other text fields, and
        /// Encoding.ASCII.GetBytes throws on null, so ErrMessage, like every string property, must
        /// be set before sending, or SendDataToOMS returns false.
        /// </summary>
        private string strErrMessage;

        /// <summary>
        /// Read from configuration once per instance. GenerateBytes parses it with Convert.ToInt32,
        /// so it must hold an integer, or sending fails.
        /// </summary>
        private string strAllocationMssgCode = PGConfigManager.PG_FUNDALLOC_MSGCODE;
        /// <summary>
        /// strQuery, intRetVal and strErrMsg are shared by GetManagerStatus and UniqueRefrenceNo,
        /// which pass the last two by ref and overwrite them on each call. The two update methods
        /// declare locals of the same names that hide these fields.
        /// </summary>
        private string strQuery = "";
        private int intRetVal = 0;
        private string strErrMsg = "";

        #endregion

        #region Constructor
        public clsPGFundAllocation()
        { }
        #endregion

        public string ManagerId { get => strManagerId; set => strManagerId = value; }
        public string DealerId { get => sDealerId; set => sDealerId = value; }
        public string GroupId { get => sGroupId; set => sGroupId = value; }
        public string DealerCode { get => strDealercode; set => strDealercode = value; }
        public string ErrMessage { get => strErrMessage; set => strErrMessage = value; }
        public long Periodicity { get => iPeriodicity; set => iPeriodicity = value; }
        public double Amount { get => dblCash; set => dblCash = value; }
        public double UtilizedAmount { get => dblUtilizedAmount; set => dblUtilizedAmount = value; }
        public string ClientRmsNo { get => strClientRmsNo; set => strClientRmsNo = value; }
        public string GWRmsNo { get => strGWRmsNo; set => strGWRmsNo = value; }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted T-SQL literal; for
        /// example, it's becomes it''s, and null becomes the empty literal ''.
        /// </summary>
        private static string EscapeSqlText(string strValue)
        {
            return strValue == null ? string.Empty : strValue.Replace("'", "''");
        }

        /// <summary>
        /// This function will generate a byte[] message to be sent to OMS
        /// </summary>
        /// <param name="strManagerVersion">Version of the manager</param>
        /// <returns>byte[]</returns>
        private byte[] GenerateBytes(string strManagerVersion)
        {
            byte[] bytManagerId, bytTimeStamp, bytMssgCode, bytDealerId, bytSegment;
            byte[] bytDealerCode, bytPeriodicity, bytClientRmsNo, bytGWRmsNo, bytAmount, bytUtilAmount, bytErrMessage;
            TimeSpan tsTime = DateTime.Now.Subtract(new DateTime(1980, 1, 1));

            // Elapsed local time from DateTime.Now; the cast drops fractional seconds, and the
            // later ToString and Convert.ToInt64 round trip leaves the value unchanged.
            long lTimeInSeconds = (long)(tsTime.TotalSeconds);
            byte[] bytPosMessage = null;

            // As per manager version, Byte[] will be formed
            if (strManagerVersion == "9.1.0.5")
            {
                //Manager version 9.1.0.5
                bytManagerId = Encoding.ASCII.GetBytes(ManagerId);//1
                bytTimeStamp = BitConverter.GetBytes(Convert.ToInt64(lTimeInSeconds.ToString()));//50
                bytMssgCode = BitConverter.GetBytes(Convert.ToInt32(strAllocationMssgCode));
                bytDealerId = Encoding.ASCII.GetBytes(DealerId);
                bytSegment = Encoding.ASCII.GetBytes(GroupId);
                bytDealerCode = Encoding.ASCII.GetBytes(DealerCode);
                bytPeriodicity = BitConverter.GetBytes(Convert.ToInt16(Periodicity));
                bytClientRmsNo = Encoding.ASCII.GetBytes(ClientRmsNo);
                bytGWRmsNo = Encoding.ASCII.GetBytes(GWRmsNo);
                bytAmount = BitConverter.GetBytes(Amount);
                bytUtilAmount = BitConverter.GetBytes(UtilizedAmount);
                bytErrMessage = Encoding.ASCII.GetBytes(strErrMessage);
                // The new array is all zeros, so text shorter than the gap to the next offset is
                // padded with zero bytes. Each text must fit its gap; for instance, DealerId gets
                // bytes 74 to 90, sixteen bytes, in this layout.
                bytPosMessage = new Byte[439];
                Buffer.BlockCopy(bytManagerId, 0, bytPosMessage, 0, bytManagerId.Length);
                Buffer.BlockCopy(bytTimeStamp, 0, bytPosMessage, 50, bytTimeStamp.Length);
                Buffer.BlockCopy(bytMssgCode, 0, bytPosMessage, 57, bytMssgCode.Length);
                Buffer.BlockCopy(bytDealerId, 0, bytPosMessage, 74, bytDealerId.Length);
                Buffer.BlockCopy(bytSegment, 0, bytPosMessage, 90, bytSegment.Length);
                Buffer.BlockCopy(bytDealerCode, 0, bytPosMessage, 106, bytDealerCode.Length);
                Buffer.BlockCopy(bytPeriodicity, 0, bytPosMessage, 112, bytPeriodicity.Length);
                Buffer.BlockCopy(bytClientRmsNo, 0, bytPosMessage, 114, bytClientRmsNo.Length);
                Buffer.BlockCopy(bytGWRmsNo, 0, bytPosMessage, 140, bytGWRmsNo.Length);
                Buffer.BlockCopy(bytAmount, 0, bytPosMessage, 166, bytAmount.Length);
                Buffer.BlockCopy(bytUtilAmount, 0, bytPosMessage, 174, bytUtilAmount.Length);
                Buffer.BlockCopy(bytErrMessage, 0, bytPosMessage, 182, bytErrMessage.Length);
            }
            else if (strManagerVersion == "9.1.0.5++" || strManagerVersion == "10.0.0.2")
            {

                bytManagerId = Encoding.ASCII.GetBytes(ManagerId);//1
                bytTimeStamp = BitConverter.GetBytes(Convert.ToInt64(lTimeInSeconds.ToString()));//50
                bytMssgCode = BitConverter.GetBytes(Convert.ToInt32(strAllocationMssgCode));
                bytDealerId = Encoding.ASCII.GetBytes(DealerId);
                bytSegment = Encoding.ASCII.GetBytes(GroupId);
                bytDealerCode = Encoding.ASCII.GetBytes(DealerCode);
                bytPeriodicity = BitConverter.GetBytes(Convert.ToInt32(Periodicity));
                bytClientRmsNo = Encoding.ASCII.GetBytes(ClientRmsNo);
                bytGWRmsNo = Encoding.ASCII.GetBytes(GWRmsNo);
                bytAmount = BitConverter.GetBytes(Amount);
                bytUtilAmount = BitConverter.GetBytes(UtilizedAmount);
                bytErrMessage = Encoding.ASCII.GetBytes(strErrMessage);
                bytPosMessage = new Byte[443];
                Buffer.BlockCopy(bytManagerId, 0, bytPosMessage, 0, bytManagerId.Length);
                Buffer.BlockCopy(bytTimeStamp, 0, bytPosMessage, 50, bytTimeStamp.Length);
                Buffer.BlockCopy(bytMssgCode, 0, bytPosMessage, 57, bytMssgCode.Length);
                Buffer.BlockCopy(bytDealerId, 0, bytPosMessage, 76, bytDealerId.Length);
                Buffer.BlockCopy(bytSegment, 0, bytPosMessage, 92, bytSegment.Length);
                Buffer.BlockCopy(bytDealerCode, 0, bytPosMessage, 108, bytDealerCode.Length);
                Buffer.BlockCopy(bytPeriodicity, 0, bytPosMessage, 114, bytPeriodicity.Length);
                Buffer.BlockCopy(bytClientRmsNo, 0, bytPosMessage, 118, bytClientRmsNo.Length);
                Buffer.BlockCopy(bytGWRmsNo, 0, bytPosMessage, 144, bytGWRmsNo.Length);
                Buffer.BlockCopy(bytAmount, 0, bytPosMessage, 170, bytAmount.Length);
                Buffer.BlockCopy(bytUtilAmount, 0, bytPosMessage, 178, bytUtilAmount.Length);
                Buffer.BlockCopy(bytErrMessage, 0, bytPosMessage, 186, bytErrMessage.Length);
            }
            else if (GenericConfigManager.MANAGER_VERSION_10XPLUS_LIST.ContainsKey(strManagerVersion))
            {
                // Versions found in MANAGER_VERSION_10XPLUS_LIST write Periodicity as all eight
                // bytes of the long, so the client RMS number starts at 122. The exact strings
                // tested above are checked first, so a version listed in both places still gets
                // the earlier layout.
                bytManagerId = Encoding.ASCII.GetBytes(ManagerId);//1
                bytTimeStamp = BitConverter.GetBytes(Convert.ToInt64(lTimeInSeconds.ToString()));//50
                bytMssgCode = BitConverter.GetBytes(Convert.ToInt32(strAllocationMssgCode));
                bytDealerId = Encoding.ASCII.GetBytes(DealerId);
                bytSegment = Encoding.ASCII.GetBytes(GroupId);
                bytDealerCode = Encoding.ASCII.GetBytes(DealerCode);
                bytPeriodicity = BitConverter.GetBytes(Periodicity);
                bytClientRmsNo = Encoding.ASCII.GetBytes(ClientRmsNo);
                bytGWRmsNo = Encoding.ASCII.GetBytes(GWRmsNo);
                bytAmount = BitConverter.GetBytes(Amount);
                bytUtilAmount = BitConverter.GetBytes(UtilizedAmount);
                bytErrMessage = Encoding.ASCII.GetBytes(strErrMessage);
                bytPosMessage = new Byte[447];

                Buffer.BlockCopy(bytManagerId, 0, bytPosMessage, 0, bytManagerId.Length);
                Buffer.BlockCopy(bytTimeStamp, 0, bytPosMessage, 50, bytTimeStamp.Length);
                Buffer.BlockCopy(bytMssgCode, 0, bytPosMessage, 57, bytMssgCode.Length);
                Buffer.BlockCopy(bytDealerId, 0, bytPosMessage, 76, bytDealerId.Length);
                Buffer.BlockCopy(bytSegment, 0, bytPosMessage, 92, bytSegment.Length);
                Buffer.BlockCopy(bytDealerCode, 0, bytPosMessage, 108, bytDealerCode.Length);
                Buffer.BlockCopy(bytPeriodicity, 0, bytPosMessage, 114, bytPeriodicity.Length);
                Buffer.BlockCopy(bytClientRmsNo, 0, bytPosMessage, 122, bytClientRmsNo.Length);
                Buffer.BlockCopy(bytGWRmsNo, 0, bytPosMessage, 148, bytGWRmsNo.Length);
                Buffer.BlockCopy(bytAmount, 0, bytPosMessage, 174, bytAmount.Length);
                Buffer.BlockCopy(bytUtilAmount, 0, bytPosMessage, 182, bytUtilAmount.Length);
                Buffer.BlockCopy(bytErrMessage, 0, bytPosMessage, 190, bytErrMessage.Length);
            }
            else
            {
                bytManagerId = Encoding.ASCII.GetBytes(ManagerId);//1
                bytTimeStamp = BitConverter.GetBytes(Convert.ToInt64(lTimeInSeconds.ToString()));//50
                bytMssgCode = BitConverter.GetBytes(Convert.ToInt32(strAllocationMssgCode));
                bytDealerId = Encoding.ASCII.GetBytes(DealerId);
                bytSegment = Encoding.ASCII.GetBytes(GroupId);
                bytDealerCode = Encoding.ASCII.GetBytes(DealerCode);
                bytPeriodicity = BitConverter.GetBytes(Convert.ToInt32(Periodicity));
                bytClientRmsNo = Encoding.ASCII.GetBytes(ClientRmsNo);
                bytGWRmsNo = Encoding.ASCII.GetBytes(GWRmsNo);
                bytAmount = BitConverter.GetBytes(Amount);
                bytUtilAmount = BitConverter.GetBytes(UtilizedAmount);
                bytErrMessage = Encoding.ASCII.GetBytes(strErrMessage);
                bytPosMessage = new Byte[441];
                Buffer.BlockCopy(bytManagerId, 0, bytPosMessage, 0, bytManagerId.Length);
                Buffer.BlockCopy(bytTimeStamp, 0, bytPosMessage, 50, bytTimeStamp.Length);
                Buffer.BlockCopy(bytMssgCode, 0, bytPosMessage, 57, bytMssgCode.Length);
                Buffer.BlockCopy(bytDealerId, 0, bytPosMessage, 74, bytDealerId.Length);
                Buffer.BlockCopy(bytSegment, 0, bytPosMessage, 90, bytSegment.Length);
                Buffer.BlockCopy(bytDealerCode, 0, bytPosMessage, 106, bytDealerCode.Length);
                Buffer.BlockCopy(bytPeriodicity, 0, bytPosMessage, 112, bytPeriodicity.Length);
                Buffer.BlockCopy(bytClientRmsNo, 0, bytPosMessage, 116, bytClientRmsNo.Length);
                Buffer.BlockCopy(bytGWRmsNo, 0, bytPosMessage, 142, bytGWRmsNo.Length);
                Buffer.BlockCopy(bytAmount, 0, bytPosMessage, 168, bytAmount.Length);
                Buffer.BlockCopy(bytUtilAmount, 0, bytPosMessage, 176, bytUtilAmount.Length);
                Buffer.BlockCopy(bytErrMessage, 0, bytPosMessage, 184, bytErrMessage.Length);
            }

            // bytPosMessage is assigned in every branch, so the null it starts with is never
            // returned.
            return bytPosMessage;
        }

        /// <summary>
        /// This function will grant the Fund Allcation Message to the configured Queue Path
        /// </summary>
        /// <param name="strManagerVersion">Version of the manager</param>
        /// <returns>bool</returns>
        public bool SendDataToOMS(string strManagerVersion)
        {
            try
            {
                // Everything, including GenerateBytes, runs inside the try. A null text property,
                // a non-numeric message code or an Int16 overflow all surface as a false return
                // rather than an exception.
                byte[] bytPosMessage = GenerateBytes(strManagerVersion);
                string strQPath = PGConfigManager.PG_MSMQ_PATH;

                // A new writer is created for each message, on the configured queue path and in
                // the Binary message format. True is returned as soon as WriteMessage returns
                // without throwing.
                OrdrEQueuewriter objQueueWriter = new OrdrEQueuewriter(strQPath, MSMQHandler.MessageFormat.Binary);
                objQueueWriter.WriteMessage(bytPosMessage);

                return true;
            }
            catch (Exception err)
            {
                return false;
            }
        }

        /// <summary>
        /// This function will retrieve the PG Manager Status 
        /// </summary>
        /// <param name="strWAConnection">Web Admin DB Connection</param>
        /// <param name="strManagerIp">Manager Long IP</param>
        /// <returns>string</returns>
        public string GetManagerStatus(string strWAConnection, string strManagerIp)
        {
            try
            {
                DataFetcher dfFetch = new DataFetcher(strWAConnection);
                DataTable dtManagerStatus = new DataTable();

                // The escaped IP text is placed between single quotes as the procedure's only
                // argument. The nested try lets the finally close the connection even when the
                // query throws.
                strQuery = "Exec stp_GetManagerStatus " + "'" + EscapeSqlText(strManagerIp) + "'";
                try
                {
                    dtManagerStatus = dfFetch.ExecuteTable(strQuery, ref intRetVal, ref strErrMsg, 0);
                }
                finally
                {
                    if (dfFetch != null && dfFetch.IsConnected)
                        dfFetch.CloseConnection();
                }

                // A zero return code means success, and the status is the sStatus column of the
                // first row. An empty result throws IndexOutOfRangeException, which the outer
                // catch turns into "-1", the same value used for a non-zero code.
                if (intRetVal == 0)
                {
                    return dtManagerStatus.Rows[0]["sStatus"].ToString();
                }
                else
                {
                    return ("-1");
                }
            }
            catch (Exception err)
            {
                return "-1";
            }
        }

        /// <summary>
        /// This Function will get the Unique Reference No from DB
        /// </summary>
        /// <param name="strPGConnection">PG DB connection string</param>
        /// <returns>string</returns>
        public string UniqueRefrenceNo(string strPGConnection)
        {
            DataTable dtUniqueRefNo = new DataTable();

            try
            {
                DataFetcher dfFetch = new DataFetcher(strPGConnection);

                // The argument is the fixed literal '12'; only the connection string varies
                // between calls.
                strQuery = "Exec stp_GetUniqueID " + "'12'";
                object objUniqueRefNo = "";
                try
                {
                    objUniqueRefNo = dfFetch.ExecuteScalar(strQuery, ref intRetVal, ref strErrMsg);
                }
                finally
                {
                    if (dfFetch != null && dfFetch.IsConnected)
                        dfFetch.CloseConnection();
                }
                // The result depends only on the scalar. A null scalar throws on ToString and the
                // catch returns an empty string, and DBNull also converts to an empty string, so
                // callers get empty text whenever no value came back.
                return objUniqueRefNo.ToString();
            }
            catch (Exception err)
            {
                return "";
            }
        }

        /// <summary>
        /// This function will retrive the Withrawal Request from the PG DB
        /// </summary>
        /// <param name="strPGConnection">PG DB Connection Strng</param>
        /// <param name="strClientId">Client ID</param>
        /// <param name="strGroupId">Group ID</param>
        /// <param name="nFromDate">From Date</param>
        /// <param name="nToDate">To Date</param>
        /// <param name="strStatus">Status Code</param>
        /// <param name="nAdminUser">Admin User Flag</param>
        /// <returns>DataTable</returns>
        public DataTable GetFundWithdrawalRequests(string strPGConnection, string strClientId, string strGroupId, long nFromDate, long nToDate, string strStatus, int nAdminUser)
        {
            DataTable dtFundRequests = new DataTable();
            string sQuery = string.Empty;
            string sErrMsg = string.Empty;
            int iRet = 0;
            try
            {
                DataFetcher dfFetch = new DataFetcher(strPGConnection);

                // Strings are escaped and quoted, while the two dates and the admin flag go in as
                // bare numbers. For client A1, group G, dates 1 and 2, status P and flag 1, this
                // gives Exec stp_PGGetFundsWithdrawalRequests 'A1','G',1,2,'P', 1.
                sQuery = "Exec stp_PGGetFundsWithdrawalRequests '" + EscapeSqlText(strClientId) + "','" + EscapeSqlText(strGroupId) + "'," + nFromDate + "," + nToDate + ",'" + EscapeSqlText(strStatus) + "', " + nAdminUser;

                try
                {
                    dtFundRequests = dfFetch.ExecuteTable(sQuery, ref iRet, ref sErrMsg, 0);
                    // A non-zero return code becomes an exception carrying the fetcher's message,
                    // so a failed query never returns a table.
                    if (iRet != 0)
                        throw new Exception(sErrMsg);
                }
                finally
                {
                    if (dfFetch != null && dfFetch.IsConnected)
                        dfFetch.CloseConnection();
                }
                return dtFundRequests;
            }
            catch (Exception err)
            {
                // Unlike the other methods here, failures are logged with the file and method name
                // and then rethrown with throw;, which keeps the original stack trace for the
                // caller.
                ErrorLog.WriteLog("clsPGFundAllocation.cs", "GetFundWithdrawalRequests", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
                throw;
            }
        }

        /// <summary>
        /// This function will update the Fund Transfer Status in case of Rejection Request
        /// </summary>
        /// <param name="strPGConnection">PG Connection String</param>
        /// <param name="strClientId">Client ID</param>
        /// <param name="strTxnRefNo">Transaction Id</param>
        /// <param name="strStatus">REjection Status</param>
        /// <param name="nAdminUser">Admin User Flag</param>
        /// <returns>bool</returns>
        public bool UpdateFundWithdrawalStatus(string strPGConnection, string strClientId, string strTxnRefNo, string strStatus, int nAdminUser)
        {

            // The fetcher is created before the try, so an exception from its constructor escapes
            // this method instead of yielding false.
            DataFetcher dfFetch = new DataFetcher(strPGConnection);

            bool bRetVal = false;
            string strQuery = string.Empty;
            string strErrMsg = string.Empty;
            int intRetVal = 0;

            try
            {
                // For client C1, reference T9, status R and flag 0, this runs Exec
                // stp_PGUpdateFundWithdrawalStatus 'C1','T9','R',0. True comes back only when the
                // return code is 0 and nothing threw.
                strQuery = "Exec stp_PGUpdateFundWithdrawalStatus '" + EscapeSqlText(strClientId) + "','" + EscapeSqlText(strTxnRefNo) + "','" + EscapeSqlText(strStatus) + "'," + nAdminUser;
                dfFetch.ExecuteQuery(strQuery, ref intRetVal, ref strErrMsg);
                if (intRetVal != 0)
                {
                    bRetVal = false;
                }
                else
                {
                    bRetVal = true;
                }
            }
            catch (Exception Exe)
            {
                bRetVal = false;
            }
            finally
            {
                if ((dfFetch != null) && (dfFetch.IsConnected))
                    dfFetch.CloseConnection();
            }
            return bRetVal;
        }

        /// <summary>
        /// This function will update the Fund Transfer Status in case Rejection Request
        /// </summary>
        /// <param name="strOMConnstring">OM DB Connection String</param>
        /// <param name="strClientId">Client ID</param>
        /// <param name="strTxnRefNo">Transaction ID</param>
        /// <param name="strStatus">Rejection status</param>
        /// <param name="nAdminUser">Admin User Flag</param>
        /// <returns>bool</returns>
        public bool UpdateFundWithdrawalStatusInManager(string strOMConnstring, string strClientId, string strTxnRefNo, string strStatus, int nAdminUser)
        {

            // Same procedure and statement as UpdateFundWithdrawalStatus; only the connection
            // string differs. This applies the status change to the OM database, so a caller
            // updating both databases must call the two methods separately.
            DataFetcher dfFetch = new DataFetcher(strOMConnstring);

            bool bRetVal = false;
            string strQuery = string.Empty;
            string strErrMsg = string.Empty;
            int intRetVal = 0;

            try
            {
                strQuery = "Exec stp_PGUpdateFundWithdrawalStatus '" + EscapeSqlText(strClientId) + "','" + EscapeSqlText(strTxnRefNo) + "','" + EscapeSqlText(strStatus) + "'," + nAdminUser;
                dfFetch.ExecuteQuery(strQuery, ref intRetVal, ref strErrMsg);
                if (intRetVal != 0)
                {
                    bRetVal = false;
                }
                else
                {
                    bRetVal = true;
                }
            }
            catch (Exception Exe)
            {
                bRetVal = false;
            }
            finally
            {
                if ((dfFetch != null) && (dfFetch.IsConnected))
                    dfFetch.CloseConnection();
            }
            return bRetVal;
        }
    }
}
