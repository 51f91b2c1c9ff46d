/*
 * Static and instance helpers of the partial User class that call stored procedures through the
 * Enterprise Library Database wrapper and wrap the results in GenericResponse objects, alongside a
 * few in-memory checks on DataTables of mapped users. Each data method opens its own Database from
 * a connection string, either passed in or taken from GenericConfigManager, so the methods share
 * no state, apart from GetManagerVersion, which writes the instance's strManagerVersion. Dealer
 * mappings are written in two steps: a bulk copy into a staging table, then a procedure keyed by
 * transaction id. Balance and limit updates can run the same procedure on two databases. The VTS
 * section builds a User from an uploaded field array, stores its mobile number and e-mail in
 * compressed form, and later uncompresses them to send activation or welcome messages.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.IO;

using Microsoft.Practices.EnterpriseLibrary.Data;

using LORVETRO.GenericBL;
namespace LORVETRO.UserBL
{
    public partial class User : BaseUser
    {

        #region Method for getting users mapped to some other user

        public static GenericResponse GetConnectedUsers(string strUserId, int iCategoryId, string strConn)
        {
            // Messages starts as an empty list so callers can append to it without a null check.
            GenericResponse objResults = new GenericResponse();
            objResults.Messages = new List<string>();
            Database objdb = DatabaseFactory.CreateDatabase(strConn);
            
            try
            {
                // The user id is converted inside the try, so a non-numeric id is logged and
                // returned as a failed response instead of being thrown. On success ResponseStatus
                // is left as GenericResponse set it.
                objResults.ResponseDataset = objdb.ExecuteDataSet("stp_WAGetConnectedUsersList", Convert.ToInt32(strUserId), iCategoryId);
            }
            catch (Exception ex)
            {
                objResults.ResponseDataset = null;
                objResults.ResponseStatus = false;
                ErrorLog.WriteLog("User.cs", "GetConnectedUsers", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResults;
        }

        #endregion

        #region Save User-Dealer Mappings

        /// <summary>
        /// Expects source columns 0 to 4 in the order the bulk-copy mappings below assume. The
        /// table must have at least one row, because row 0 supplies the entered-by and transaction
        /// id for the whole batch, and these two are the only row values the save procedure
        /// receives.
        /// </summary>
        public static GenericResponse SaveUserDealerMappings(string strConn, DataTable dtMappingDealerDetails,int iCategoryId)
        {
            GenericResponse objResponse = new GenericResponse();
            Database objdb = DatabaseFactory.CreateDatabase(strConn);

            // Read before any database work, so an empty table throws here and nothing is written
            // to the staging table.
            string strEnteredBy = dtMappingDealerDetails.Rows[0][DBColEnteredBy].ToString();
            string strTransactionId = dtMappingDealerDetails.Rows[0][DBColTransactionId].ToString();

            SqlBulkCopy objbulkcopy = new SqlBulkCopy(strConn);
            objbulkcopy.DestinationTableName = "dbo.tbl_WAUserDealerMappingTemp";
            // Source ordinals 0 to 4 go to destination ordinals 1, 2, 3, 4 and 8, so destination
            // columns 0 and 5 to 7 receive no data from the upload.
            objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 1));
            objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 2));
            objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 3));
            objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 4));
            objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, 8));
            // A timeout of 0 lets the copy run with no time limit, and rows go to the server in
            // batches of 5000.
            objbulkcopy.BulkCopyTimeout = 0;
            objbulkcopy.BatchSize = 5000;
            try
            {
                // A failure here is not caught inside this method: the finally block closes the
                // copy and the exception reaches the caller before the save procedure runs.
                objbulkcopy.WriteToServer(dtMappingDealerDetails);//Upload data in temporary data in Table(dbo.tbl_WAUserDealerMappingTemp)
            }
            finally
            {
                objbulkcopy.Close();
            }

            objbulkcopy = null;

            SqlConnection objConn = null;
            SqlCommand objCmd = null;
            try
            {
                // Runs only after the staging upload has finished, because the procedure reads the
                // staged rows by the transaction id taken from the first row.
                string strCmd = "Exec stp_WASaveUserDealerMapping @TransactionId, @EnteredBy, @CategoryId";
                objConn = new SqlConnection(strConn);
                objConn.Open();
                objCmd = new SqlCommand(strCmd, objConn);
                objCmd.Parameters.AddWithValue("@TransactionId", strTransactionId);
                objCmd.Parameters.AddWithValue("@EnteredBy", strEnteredBy);
                objCmd.Parameters.AddWithValue("@CategoryId", iCategoryId);
                // 0 means the command waits with no time limit.
                objCmd.CommandTimeout = 0;//In Seconds 
                objCmd.ExecuteNonQuery();
                objResponse.ResponseStatus = true;

            }
            catch (Exception e)
            {
                objResponse.ResponseStatus = false;
                ErrorLog.WriteLog("User.cs", "SaveUserDealerMappings", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, e);
            }
            finally
            {
                // Closes and disposes the connection only if it is still open, so the same cleanup
                // path serves both success and a failed Execute.
                if (objConn.State != ConnectionState.Closed)
                {
                    objConn.Close();
                    objConn.Dispose();
                }
            }

            return objResponse;

        }

        #endregion

        #region Get User-Dealer Mappings

        /// <summary>
        /// No try block here, so database errors reach the caller. A null dataset is reported as a
        /// false status.
        /// </summary>
        public static GenericResponse GetUserDealerMappings(string strConn, int nUserId)
        {
            GenericResponse objResponse = new GenericResponse();
            Database objdb = DatabaseFactory.CreateDatabase(strConn);

            objResponse.ResponseDataset = objdb.ExecuteDataSet("stp_WAGetUserDealerMappings", nUserId);
            if (objResponse.ResponseDataset == null)
                objResponse.ResponseStatus = false;
            return objResponse;
        }

        /// <summary>
        /// Works like GetUserDealerMappings, but looks up by dealer id and passes the indicator
        /// straight to the procedure.
        /// </summary>
        public static GenericResponse GetDealerUserMappings(string strConn, string strDealerId, string strIndicator)
        {
            GenericResponse objResponse = new GenericResponse();
            Database objdb = DatabaseFactory.CreateDatabase(strConn);

            objResponse.ResponseDataset = objdb.ExecuteDataSet("stp_WAGetDealerUserMappings", strDealerId, strIndicator);
            if (objResponse.ResponseDataset == null)
                objResponse.ResponseStatus = false;
            return objResponse;
        }

        #endregion

        #region Validate mapped Odin users
        /// <summary>
        /// Validate user against list of mapped Odin users
        /// </summary>
        /// <param name="dtMappedRetUsers">List of dealer mapped client users</param>
        /// <param name="strUserId">Odin UserId</param>
        /// <param name="strGroupId">Odin GroupId</param>
        public static bool IsValidMappedUser(AdminUser objUser, DataTable dtMappedRetUsers, string strUserId, string strGroupId, string strIsOdinUser, string strManagerIp)
        {
            // Stays false unless every check below passes. Any exception is logged and the method
            // still returns false.
            bool boolIsValidMappedUser = false;
            try
            {
                if (objUser.MappedBranches != null)
                {
                    // The user must first have the group among the keys of their mapped branches.
                    // Without that, the DataTable is not searched at all.
                    if (objUser.MappedBranches.ContainsKey(strGroupId))
                    {
                        if (dtMappedRetUsers.Rows.Count > 0)
                        {
                            string strFilterCondition = "";

                            // An empty flag adds no ODIN condition. Any other value except "0"
                            // counts as true. Example: "1" adds "bODINUser= True and ".
                            if (strIsOdinUser.Length > 0)
                            {
                                bool boolIsOdinuser = true;
                                if (strIsOdinUser == "0") boolIsOdinuser = false;
                                strFilterCondition = strFilterCondition + "bODINUser= "+ boolIsOdinuser.ToString() +" and ";
                            }

                            if (strManagerIp.Length > 0)
                            {
                                // Each text value goes through EscapeFilterValue so that a quote
                                // inside it cannot end the filter literal early.
                                strFilterCondition = strFilterCondition + "sManagerIP='" + EscapeFilterValue(strManagerIp) + "' and ";
                            }



                            // Example with user U1, group G1, flag "1" and manager value M1: the
                            // full filter is "bODINUser= True and sManagerIP='M1' and sLoginUserId
                            // ='U1' and sLoginGroupId='G1'".
                            strFilterCondition = strFilterCondition + "sLoginUserId ='" + EscapeFilterValue(strUserId) + "' and sLoginGroupId='" + EscapeFilterValue(strGroupId) + "'";

                            // DefaultView belongs to the table itself, so the RowFilter set next
                            // stays on that table's default view after this method returns.
                            DataView dv = dtMappedRetUsers.DefaultView;
                            dv.RowFilter = strFilterCondition;

                            if (dv.Count > 0)
                            {
                                boolIsValidMappedUser = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("UserManager.cs", "GetAllMappedRetailUsers", ex.ToString());
            }
            return boolIsValidMappedUser;
        }

        /// <summary>
        /// Quote a value for use inside a string literal of a DataView/DataTable filter expression
        /// </summary>
        private static string EscapeFilterValue(string strValue)
        {
            // Doubles every single quote, the escape used inside filter string literals. Example:
            // O'Neil becomes O''Neil. Null becomes an empty string.
            return strValue == null ? string.Empty : strValue.Replace("'", "''");
        }

        /// <summary>
        /// Convert Dictionary to String (Ex-'11','12','20')
        /// </summary>
        private static String GetMappedBranches(AdminUser objUser)
        {
            // Builds a quoted, comma-separated list of the branch keys. Keys 11, 12 and 20 give
            // '11','12','20'. An empty or null dictionary gives an empty string.
            StringBuilder sbMappedBranches = new StringBuilder();
            String strMappedBranchList = string.Empty;
            Dictionary<string, string> dict = objUser.MappedBranches != null ? objUser.MappedBranches : new Dictionary<string, string>();
            // Counts from 1, so when i equals dict.Count the key is the last one and gets no
            // trailing comma.
            int i = 1;

            foreach (string key in dict.Keys)
            {
                if (i == dict.Count)
                {
                    sbMappedBranches.Append("'");
                    sbMappedBranches.Append(key);
                    sbMappedBranches.Append("'");
                }
                else
                {
                    sbMappedBranches.Append("'");
                    sbMappedBranches.Append(key + "',");
                }
                i++;
            }
            strMappedBranchList = sbMappedBranches.ToString();

            return strMappedBranchList;
        }
        #endregion

        #region Validate Direct Users

        /// <summary>
        /// Returns "0" when the client may use the product, or a negative code naming the first
        /// check that failed. The checks are taken in a fixed order: -1 for no matching row, then
        /// -2 for product not allowed, then -3 for a deleted user.
        /// </summary>
        public static String ValidateClientIdAndProductAllowed(String strClientId, String strGroupId, Int32 intProductId, DataTable dtMappedUsers)
        {
            bool boolClientIdExists = false, boolProductAllowed = false, boolUserInactive = false;
            String strProductAllowed = string.Empty, strUserStatus = string.Empty, strErrorCode = string.Empty;
            // Matches on both login user id and group id, with both values quote-escaped. Only the
            // first matching row is used after this.
            DataRow[] rowCheckUser = dtMappedUsers.Select("sLoginUserId ='" + EscapeFilterValue(strClientId) + "' and sLoginGroupId ='" + EscapeFilterValue(strGroupId) + "'");
            if (rowCheckUser.Length != 0 && rowCheckUser != null)
            {
                boolClientIdExists = true;
                strProductAllowed = rowCheckUser[0]["nProductAllowed"].ToString();
                // nProductAllowed is read as a bit mask. Example: allowed 5 (binary 101) with
                // product 4 gives 5 & 4 = 4, which is allowed. With product 2 it gives 0, so the
                // code is "-2".
                if (Convert.ToBoolean(Convert.ToInt32(strProductAllowed) & intProductId)) boolProductAllowed = true;
                strUserStatus = rowCheckUser[0][DBColStatus].ToString();
                // The status is compared as text with the DELETE value of the user status enum.
                if (strUserStatus == ((int)AdminUser.USER_STATUS.DELETE).ToString()) boolUserInactive = true;
            }
            // The order of these tests sets which code wins. A deleted user who also lacks the
            // product gets "-2", not "-3".
            if (!boolClientIdExists) strErrorCode = "-1";
            else if (!boolProductAllowed) strErrorCode = "-2";
            else if (boolUserInactive) strErrorCode = "-3";
            else strErrorCode = "0";

            return strErrorCode;
        }
        #endregion

        #region User Registration And Forget Password

        public static GenericResponse GetClientAndGroupId(string strWAUserId)
        {
            GenericResponse objResults = new GenericResponse();
            objResults.Messages = new List<string>();
            // Always reads from the web-admin connection string rather than one passed in by the
            // caller.
            Database objDb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);

            try
            {
                // Non-numeric ids throw inside the try and come back as a failed response with a
                // null dataset.
                objResults.ResponseDataset = objDb.ExecuteDataSet("stp_WAGetClientAndGroupId", Convert.ToInt32(strWAUserId));
            }
            catch (Exception ex)
            {
                objResults.ResponseDataset = null;
                objResults.ResponseStatus = false;
                ErrorLog.WriteLog("User.cs", "GetClientAndGroupId", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResults;
        }

        public static GenericResponse GetNewUserRegistrationDetails(String strFromDate, String strTodate, int intStatus)
        {
            GenericResponse objResults = new GenericResponse();
            objResults.Messages = new List<string>();
            Database objDb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);

            // The date range goes to the procedure as strings, so their format is whatever the
            // procedure accepts. The status is true exactly when a dataset came back.
            objResults.ResponseDataset = objDb.ExecuteDataSet("stp_WAGetUserRegistrationDetails", strFromDate, strTodate, intStatus);
            if (objResults.ResponseDataset != null) objResults.ResponseStatus = true;
            else { objResults.ResponseStatus = false; }

            return objResults;
        }

        #endregion

        #region Limit Update
        public static GenericResponse GetProductBalance(Int32 nProductCode, string strClientId, string strOpt, string strGroupId, string strConnString)
        {
            GenericResponse objResults = new GenericResponse();
            Database objDb = DatabaseFactory.CreateDatabase(strConnString);

            // Parameters are passed in the procedure's positional order. The result goes into
            // ResponseObject, not ResponseDataset, so callers must read it from there.
            DataSet rsBalList = objDb.ExecuteDataSet("stp_PGGetAvailableBalance", new object[] { nProductCode, strClientId, strOpt, strGroupId });
            if (rsBalList != null)
            {
                objResults.ResponseObject = rsBalList;
                objResults.ResponseStatus = true;
            }
            else
            {
                objResults.ResponseObject = null;
                objResults.ResponseStatus = false;
                objResults.Messages.Add("No Records found!");
            }
            return objResults;
        }

        /// <summary>
        /// When strUser is "O" the same update procedure runs first against the ODIN database and
        /// then against the PG database. In every other case only the PG database is updated.
        /// </summary>
        public static GenericResponse UpdateProductBalance(Int32 nProductCode, string strClientId, double nAmount, string strGroupId, string strODINConnString, string strPGConnString, string strUser)
        {
            GenericResponse objResults = new GenericResponse();
            objResults.Messages = new List<string>();

            if (strUser == "O")
            {
                Database objODINDatabase = DatabaseFactory.CreateDatabase(strODINConnString);
                // This call's return value does not affect the response. Only an exception from it
                // stops the PG update below from running.
                int nODINResult = objODINDatabase.ExecuteNonQuery("stp_PGUpdateTradingBalance", nProductCode, strClientId, nAmount, strGroupId);
            }

            Database objDatabase = DatabaseFactory.CreateDatabase(strPGConnString);
            int nResult = objDatabase.ExecuteNonQuery("stp_PGUpdateTradingBalance", nProductCode, strClientId, nAmount, strGroupId);
            // Only -1 from ExecuteNonQuery counts as success. Any other value, a positive row
            // count included, is reported with the failure message.
            if (nResult == -1)
            {
                objResults.ResponseStatus = true;
                objResults.Messages.Add(MsgManager.GetMsgCodeValue("WA22"));
            }
            else
            {
                objResults.ResponseStatus = false;
                objResults.Messages.Add(MsgManager.GetMsgCodeValue("WA23"));
            }
            return objResults;
        }


        /// <summary>
        /// Follows the same two-database pattern and -1 success rule as UpdateProductBalance, but
        /// calls the user-limit procedure.
        /// </summary>
        public static GenericResponse UserLimitUpdate(Int32 nProductCode, string strClientId, double nAmount, string strGroupId, string strODINConnString, string strPGConnString, string strUser)
        {
            GenericResponse objResults = new GenericResponse();
            objResults.Messages = new List<string>();

            if (strUser == "O")
            {
                Database objODINDatabase = DatabaseFactory.CreateDatabase(strODINConnString);
                int nODINResult = objODINDatabase.ExecuteNonQuery("stp_PGUpdateUserLimit", nProductCode, strClientId, nAmount, strGroupId);
            }

            Database objDatabase = DatabaseFactory.CreateDatabase(strPGConnString);
            int nResult = objDatabase.ExecuteNonQuery("stp_PGUpdateUserLimit", nProductCode, strClientId, nAmount, strGroupId);
            if (nResult == -1)
            {
                objResults.ResponseStatus = true;
                objResults.Messages.Add(MsgManager.GetMsgCodeValue("WA22"));
            }
            else
            {
                objResults.ResponseStatus = false;
                objResults.Messages.Add(MsgManager.GetMsgCodeValue("WA23"));
            }
            return objResults;
        }
        #endregion

        #region Methods and properties for second level authorize
        public string GetManagerVersion()
        {
            try
            {
                // For users that are not ODIN users no query is made, and the current
                // strManagerVersion is returned unchanged.
                if (OdinUser)
                {
                    Database objDatabase = DatabaseFactory.CreateDatabase(UserInfo.OMConString);
                    object objResult = null;
                    objResult = objDatabase.ExecuteScalar("stp_GetUserManagerVersion");
                    // A null scalar leaves the previous value in place instead of clearing it.
                    if (objResult != null)
                        strManagerVersion = Convert.ToString(objResult).Trim();
                }
            }
            catch (Exception exp)
            {
                ErrorLog.WriteLog("User.cs", "GetManagerVersion", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, exp);
                // On any error the field is set to this fixed fallback string, so later calls
                // return it until a query succeeds.
                strManagerVersion = "9.1.0.5";
            }

            return strManagerVersion;
        }

        /// <summary>
        /// To check whether user has enable second level authorization
        /// </summary>
        public DataSet GetUserAuthDetails(string _strClientId, string _strGroupId)
        {
            // Starts as an empty DataSet, so a failed query returns an empty set instead of null.
            DataSet rsAuthorizationDetails = new DataSet();
            try
            {
                Database objDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);
                // Both ids are trimmed first. A null id throws here, which the catch below
                // handles, and the empty DataSet is returned.
                rsAuthorizationDetails = objDatabase.ExecuteDataSet("stp_WAGetSecondLevelAuthDetails", _strClientId.Trim(), _strGroupId.Trim());
            }
            catch (Exception err)
            {
                ErrorLog.WriteLog("User.cs", "GetUserAuthDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
            }
            return rsAuthorizationDetails;
        }


        #endregion

        #region Methods for Synchronizing User Table
        /// <summary>
        /// Synchronise WA User Table with the Odin/IPN Tables to populate the GroupId column if it is empty in the WAUser Table
        /// </summary>
        /// <param name="strManagerIpList">ManagerIp of the users for GroupId Synchronization </param>
        /// <param name="strCategory">Category of the users for GroupId Synchronization</param>
        /// <param name="strUserId">SP Parameter</param>
        /// <param name="strEnteredBy">SP Parameter</param>
        public static GenericResponse SynchronizeGroupId(string strManagerIpList, string strCategory, string strUserId, string strEnteredBy)
        {
            GenericResponse objResults = new GenericResponse();
            Database objDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);

            try
            {
                // The procedure is expected to return an integer count of updated rows. A null or
                // non-integer scalar makes the cast throw and goes to the catch.
                int nRecordsUpdated = (int)objDatabase.ExecuteScalar("stp_WASynchronizeGroupId", strManagerIpList, strCategory, strUserId, strEnteredBy);
                // A count of 0 and a positive count each add a message. A negative count adds
                // none, but the status is still set to true below.
                if (nRecordsUpdated == 0)
                {
                    objResults.Messages.Add("No User found for Group Synchronization");
                }
                else if (nRecordsUpdated > 0)
                {
                    objResults.Messages.Add("Group Synchronization done successfully for " + nRecordsUpdated + " user");
                }

                objResults.ResponseStatus = true;
            }
            catch (Exception err)
            {
                ErrorLog.WriteLog("User.cs", "SynchronizeGroupId", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
                objResults.ResponseStatus = false;
                objResults.Messages.Add("Error occurred while synchronization");
            }
            return objResults;
        }
        #endregion

        #region Ledger Report

        public static GenericResponse GetLedgerReport(string strClientId, string strGroupId, string strTransaction, string strCondition, double dbAmount,
                                                      string strFromDate, string strToDate, int nProductCode, string strConnString)
        {
            GenericResponse objResults = new GenericResponse();
            Database objDb = DatabaseFactory.CreateDatabase(strConnString);

            // Arguments must follow the procedure's parameter order. The amount and condition are
            // passed through without checks, for the procedure to apply.
            DataSet rsLedgerReport = objDb.ExecuteDataSet("stp_PGGetLedgerReport", new object[] { strClientId, strGroupId, strTransaction, strCondition,
                                                                                            dbAmount, strFromDate, strToDate, nProductCode });
            if (rsLedgerReport != null)
            {
                objResults.ResponseObject = rsLedgerReport;
                objResults.ResponseStatus = true;
            }
            else
            {
                objResults.ResponseObject = null;
                objResults.ResponseStatus = false;
                objResults.Messages.Add("No Records found!");
            }
            return objResults;
        }

        #endregion

        #region Download  Balance / User Limit

        public static GenericResponse GetBalanceDataForCSV(String strConnString)
        {
            GenericResponse objResults = new GenericResponse();
            Database objDb = DatabaseFactory.CreateDatabase(strConnString);
            // Takes no parameters. The report procedure returns balances for every client in a
            // single dataset.
            objResults.ResponseDataset = objDb.ExecuteDataSet("stp_PGClientBalanceReport");
            if (objResults.ResponseDataset != null)
            {
                objResults.ResponseStatus = true;
            }
            else
            {
                objResults.ResponseStatus = false;
                objResults.Messages.Add("No Records found!");
            }

            return objResults;
        }

        public static GenericResponse ExportCSVFile(DataTable dtDirectExport, String strFilePath)
        {
            GenericResponse objResults = new GenericResponse();
            System.IO.StreamWriter objWriter = null;
            try
            {
                string strSep = ",";
                string strGroupId = string.Empty;
                string strClientId = string.Empty;
                string strIPO = string.Empty;
                string strMF = string.Empty;

                // CreateText overwrites any existing file at this path. The header row is written
                // first, then one line per data row.
                objWriter = System.IO.File.CreateText(strFilePath);
                objWriter.WriteLine(CSVColGroupId + strSep + CSVColClientId + strSep + "IPO" + strSep + "MF" + strSep);

                for (int i = 0; i < dtDirectExport.Rows.Count; i++)
                {
                    strGroupId = dtDirectExport.Rows[i][DBColGroupId].ToString();
                    strClientId = dtDirectExport.Rows[i]["sClientId"].ToString();
                    strIPO = dtDirectExport.Rows[i]["IPO"].ToString();
                    strMF = dtDirectExport.Rows[i]["MF"].ToString();

                    // A zero balance in either product column is written as NA.
                    if (strIPO == "0") strIPO = "NA";
                    if (strMF == "0") strMF = "NA";

                    objWriter.WriteLine(strGroupId + strSep + strClientId + strSep + strIPO + strSep + strMF);
                }

                // Adds the configured message only when ResponseStatus is false at this point,
                // which depends on the value GenericResponse gives it by default.
                if (!objResults.ResponseStatus) objResults.Messages.Add(MsgManager.GetMsgCodeValue("IPO13"));
            }
            catch (Exception ex)
            {
                objResults.ResponseStatus = false;
                ErrorLog.WriteLog("User.cs", "ExportFile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            finally
            {
                // Closing in finally releases the file even when a row read throws partway
                // through, though the lines already written stay in the file.
                if (objWriter != null)
                    objWriter.Close();
            }
            return objResults;
        }

        #endregion

        #region User Limit
        /// <summary>
        /// Unlike UserLimitUpdate, this always updates both databases, ODIN first and then PG, and
        /// only the PG result decides the status.
        /// </summary>
        public static GenericResponse AllUserLimitUpdate(String strProductCode, string strClientId, string strODINConnString, string strPGConnString)
        {
            GenericResponse objResults = new GenericResponse();
            objResults.Messages = new List<string>();

            Database objODINDatabase = DatabaseFactory.CreateDatabase(strODINConnString);
            int nODINResult = objODINDatabase.ExecuteNonQuery("stp_PGUpdateAllUserLimit", strProductCode, strClientId);

            Database objDatabase = DatabaseFactory.CreateDatabase(strPGConnString);
            int nResult = objDatabase.ExecuteNonQuery("stp_PGUpdateAllUserLimit", strProductCode, strClientId);
            if (nResult == -1)
            {
                objResults.ResponseStatus = true;
                objResults.Messages.Add(MsgManager.GetMsgCodeValue("WA22"));
            }
            else
            {
                objResults.ResponseStatus = false;
                objResults.Messages.Add(MsgManager.GetMsgCodeValue("WA23"));
            }
            return objResults;
        }
        #endregion

        /// <summary>
        /// Returns an empty DataSet when the query fails. The error is logged under the name
        /// GetUserAuthDetails.
        /// </summary>
        public static DataSet GetUserEmail(string strUsers)
        {
            DataSet dsUserEmail = new DataSet();
            try
            {
                Database objDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);
                dsUserEmail = objDatabase.ExecuteDataSet("stp_WAGetUserEmail", strUsers);
            }
            catch (Exception err)
            {
                ErrorLog.WriteLog("User.cs", "GetUserAuthDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
            }
            return dsUserEmail;
        }

        #region For VTS  APIS
        /// <summary>
        /// Builds a product id to name map from the cached product master. Rows with an id of 0 or
        /// less are skipped, and for a repeated id the first name is kept. Example rows (3,A),
        /// (3,B), (0,C) give {3: A}.
        /// </summary>
        public static Dictionary<int, string> GetPGProducts()
        {
            DataSet dsAllProdStatMaster = AdminMaster.CreateProductMasterCache();

            DataTable dtProd = dsAllProdStatMaster.Tables[0];

            Dictionary<int, string> dictAllProducts = new Dictionary<int, string>();
            for (int j = 0; j < dtProd.Rows.Count; j++)
            {
                // A non-numeric sProductId throws from Convert.ToInt32, and the exception is not
                // caught in this method.
                if (!dictAllProducts.ContainsKey(Convert.ToInt32(dtProd.Rows[j]["sProductId"])) && Convert.ToInt32(dtProd.Rows[j]["sProductId"]) > 0)
                    dictAllProducts.Add(Convert.ToInt32(dtProd.Rows[j]["sProductId"]), dtProd.Rows[j]["sProductName"].ToString());
            }
            return dictAllProducts;
        }

        public static void SendActivationLink(string strActGuid, DataTable dtTemplate, string strEmailId, string strMobNo)
        {
            try
            {
                string strwebPath = ConfigManager.VTS_USER_ACTIVATION_LINK;
                // A slash is added if missing, so the page path is not joined directly onto the
                // last segment of the configured base.
                if (!strwebPath.EndsWith("/")) strwebPath += "/";
                strwebPath += "EndUser/frmNewUserRegistration.aspx?mode=act&";
                string strMailMsg = strwebPath + "Id=" + strActGuid;

                String strText = string.Empty, strTemplateTitle = "";

                // Only row 0 of the template is used. When the template is null nothing is sent
                // and nothing is logged.
                if (dtTemplate != null)
                {

                    strTemplateTitle = Convert.ToString(dtTemplate.Rows[0]["sSubject"]);
                    strText = Convert.ToString(dtTemplate.Rows[0]["sText"]);
                    // The template must contain the %%=LINK=%% placeholder, which is replaced with
                    // the page URL ending in Id=<activation guid>.
                    strText = strText.Replace("%%=LINK=%%", strMailMsg);

                    // Send failures are caught below and only logged, so the caller is never told
                    // that a message did not go out.
                    eBuzzBL.Message.SendADHOCMessage("NETNET", "2", strTemplateTitle, strText, strEmailId, strMobNo);
                }
            }
            catch (Exception err)
            {
                ErrorLog.WriteLog("User.cs", "SendActivationLink", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
            }
        }

        public static void SendVTSWelcomeMail(string strUserName, DataTable dtTemplate, string strPassword, string strUserId, string strEmailId, string strMobNo)
        {
            try
            {
                String strText = string.Empty, strTemplateTitle = "";

                if (dtTemplate != null)
                {

                    strTemplateTitle = Convert.ToString(dtTemplate.Rows[0]["sSubject"]);
                    strText = Convert.ToString(dtTemplate.Rows[0]["sText"]);
                    // Replaces the user-id and password placeholders in the template text. The
                    // subject line is used as it stands.
                    strText = strText.Replace("%%=UID=%%", strUserId);
                    strText = strText.Replace("%%=PASS=%%", strPassword);

                    eBuzzBL.Message.SendADHOCMessage("NETNET", "2", strTemplateTitle, strText, strEmailId, strMobNo);
                }
            }
            catch (Exception err)
            {
                ErrorLog.WriteLog("User.cs", "SendVTSWelcomeMail", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
            }
        }

        public static void SendOTPForVTS(string strPhoneNumber, string strOTP, string strMessage, string strSubject)
        {
            try
            {
                // The OTP is added after a single space. The e-mail argument is passed as an empty
                // string, so only the phone number is given as a target.
                strMessage = strMessage + " " + strOTP;
                eBuzzBL.Message.SendADHOCMessage("NETNET", "1", strSubject, strMessage, "", strPhoneNumber);
            }
            catch (Exception err)
            {
                ErrorLog.WriteLog("User.cs", "SendOTPForVTS", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
            }

        }


        /// <summary>
        /// Maps an uploaded field array onto a new User. Fields read: 1 id, 2 group, 3 name, 4
        /// password, 6 and 7 address, 8 city name, 9 PIN, 10 mobile, 11 fax, 12 e-mail. Index 5 is
        /// not read.
        /// </summary>
        public static User CreateUser(String strOpcode, String strSuccess, String[] arrUploadData)
        {
            User oUser = new User();
            try
            {
                // The name is split on single spaces. "A B C" gives first name A and last name B,
                // and any words after the second are dropped.
                string[] arrReceivedName = arrUploadData[3].Split(' ');
                oUser.IncrementalId = "1";
                oUser.ProductsAllowed = 0;
                oUser.UserId = "";

                // Opcode "1" fills an add-mode record keyed by registration id, and opcode "2"
                // fills a modify-mode record keyed by user id. With any other opcode, or when
                // strSuccess is "1", neither branch runs and Mode and NewUserRegistrationId keep
                // their defaults.
                if (strOpcode == "1" && strSuccess != "1")
                {
                    oUser.Mode = "A";
                    oUser.Status = 2;//User registration is pending
                    oUser.NewUserRegistrationId = arrUploadData[1].Trim().ToUpper();

                    oUser.Country = "";
                    try
                    {
                        // A failed country lookup is logged and leaves Country empty. It does not
                        // stop the rest of the user from being built.
                        DataSet dsResult = GenericMethods.SaveCountryForUser(oUser.NewUserRegistrationId, "", "D");
                        if (dsResult.Tables[0].Rows.Count > 0)
                            oUser.Country = System.Convert.ToString(dsResult.Tables[0].Rows[0][0]);
                    }
                    catch (Exception exp)
                    {
                        ErrorLog.WriteLog("User.s", "CreateUser-SaveCountryForUser", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, exp);
                    }
                }
                else if (strOpcode == "2" && strSuccess != "1")
                {
                    oUser.Mode = "M";
                    oUser.Status = (int)AdminUser.USER_STATUS.ACTIVE;//User is Active
                    oUser.NewUserRegistrationId = "";
                    oUser.UserId = arrUploadData[1].Trim().ToUpper();
                }

                oUser.GroupId = arrUploadData[2].Trim().ToUpper();
                oUser.Category = 32; //Category for Enduser user. 
                oUser.Role = "0";

                oUser.LoginThroughOdin = true;
                oUser.OdinUser = true;

                oUser.FirstName = arrReceivedName[0].Trim().ToUpper();
                // A name of one word has no last name.
                oUser.LastName = arrReceivedName.Length > 1 ? arrReceivedName[1].Trim().ToUpper() : string.Empty;
                oUser.DateOfBirth = "";
                oUser.Gender = "NA";
                oUser.FatherHusbandName = string.Empty;
                oUser.PANNo = string.Empty;

                oUser.AddressLine1 = arrUploadData[6].Trim();
                oUser.AddressLine2 = arrUploadData[7].Trim();

                oUser.AddressLine3 = "";

                DataSet dsCity = AdminMaster.CreateMasterCache((int)GenericMethods.CacheID.CityState);

                DataView dv = dsCity.Tables[0].DefaultView;
                // Looks up the city by its description in the cached city/state master, with the
                // value quote-escaped. The first match supplies both the city code and the state
                // code.
                dv.RowFilter = "sCityDesc = '" + EscapeFilterValue(arrUploadData[8].Trim()) + "'";
                if (dv.ToTable() != null && dv.ToTable().Rows.Count > 0)
                {
                    oUser.City = Convert.ToString(dv.ToTable().Rows[0]["sCityCode"]);
                    String strState = Convert.ToString(dv.ToTable().Rows[0]["sStateMappingCode"]);
                    // A state mapping code of "OT" is stored as an empty state.
                    if (strState != "OT")
                        oUser.State = strState;
                    else
                        oUser.State = string.Empty;
                }
                else
                {
                    oUser.City = string.Empty;
                    oUser.State = string.Empty;
                }
                oUser.PINCode = arrUploadData[9].Trim();
                oUser.Phone = null;


                // The mobile number and e-mail are stored compressed. SendMailToUser uncompresses
                // them before sending, so both sides must use the same GenericMethods pair.
                oUser.MobileNo = GenericMethods.Compress(arrUploadData[10].Trim());//zip mobile no
                oUser.Fax = arrUploadData[11].Trim();
                oUser.EMailId = GenericMethods.Compress(arrUploadData[12].Trim());//zip Email Id
                oUser.Occupation = "";
                oUser.TaxStatus = "";
                oUser.IsKYCCompleted = false;
                oUser.IsForm60Submitted = false;
                oUser.PwdSendMode = 1;
                oUser.Password = arrUploadData[4].Trim();

                // A fresh GUID for each call. SendMailToUser later puts it into the activation
                // link.
                oUser.ActivationGUID = System.Guid.NewGuid().ToString();
            }
            catch (Exception err)
            {
                // An exception partway through is logged, and the partly filled User is still
                // returned. Callers cannot tell it apart from a complete one.
                ErrorLog.WriteLog("User.s", "CreateUser", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
            }
            return oUser;
        }


        public static GenericResponse ActivateUserRegistration(String strActivationGuid, String strConnstring)
        {
            GenericResponse objResults = new GenericResponse();
            objResults.Messages = new List<string>();
            Database objDb = DatabaseFactory.CreateDatabase(strConnstring);

            // The affected-row count is kept in ResponseCode. Only a count of exactly 2 counts as
            // success.
            objResults.ResponseCode = objDb.ExecuteNonQuery("stp_WAActivateUserRegistration", strActivationGuid);

            if (objResults.ResponseCode == 2)
            {
                objResults.ResponseStatus = true;
                objResults.Messages.Add(MsgManager.GetMsgCodeValue("WAVTS15"));
            }
            else
            {
                objResults.ResponseStatus = false;
                objResults.Messages.Add(MsgManager.GetMsgCodeValue("WA23"));
            }

            return objResults;
        }


        public static GenericResponse GetActivationGuidStatus(String strActivationGuid, String strConnstring)
        {
            GenericResponse objResults = new GenericResponse();
            objResults.Messages = new List<string>();
            Database objDb = DatabaseFactory.CreateDatabase(strConnstring);

            // Maps the scalar to a status: -1 and -2 fail with their own messages, and 1 succeeds.
            // Any other value adds no message and leaves ResponseStatus as GenericResponse set it.
            // A null scalar makes the int cast throw to the caller.
            objResults.ResponseCode = (int)objDb.ExecuteScalar("stp_WAGetActivationGuidStatus", strActivationGuid);

            if (objResults.ResponseCode == -1)
            {
                objResults.ResponseStatus = false;
                objResults.Messages.Add(MsgManager.GetMsgCodeValue("WAVTS16"));
            }
            else if (objResults.ResponseCode == -2)
            {
                objResults.ResponseStatus = false;
                objResults.Messages.Add(MsgManager.GetMsgCodeValue("WAVTS17"));
            }
            else if (objResults.ResponseCode == 1)
            {
                objResults.ResponseStatus = true;
            }

            return objResults;
        }

        /// <summary>
        /// iFlag is passed straight to the procedure. The status is true only when a dataset comes
        /// back.
        /// </summary>
        public static GenericResponse GetVTSUserDetails(String strActivationGuid, int iFlag, String strConnstring)
        {
            GenericResponse objResults = new GenericResponse();
            objResults.Messages = new List<string>();
            Database objDb = DatabaseFactory.CreateDatabase(strConnstring);

            objResults.ResponseDataset = objDb.ExecuteDataSet("stp_WAVTSGetGUIDUserDetails", strActivationGuid, iFlag);

            if (objResults.ResponseDataset != null)
                objResults.ResponseStatus = true;

            else
                objResults.ResponseStatus = false;

            return objResults;
        }

        public static int verifyAndAddUserDetails(string strClientUserId, string strGuid, byte[] bClientEmailId, int nMode)
        {
            String strConnstring = GenericConfigManager.WEBADMIN_CONN_STRING;

            GenericResponse objResults = new GenericResponse();
            objResults.Messages = new List<string>();
            Database objDb = DatabaseFactory.CreateDatabase(strConnstring);

            // The e-mail is passed as bytes, and nMode selects the procedure's insert or update
            // path. Convert.ToInt32 turns a null scalar into 0. The GenericResponse here only
            // carries the code back to the return statement.
            objResults.ResponseCode = Convert.ToInt32(objDb.ExecuteScalar("stp_WAVTSGUIDInsertUpdate", strClientUserId, bClientEmailId, strGuid, nMode));
            return objResults.ResponseCode;
        }

        public static GenericResponse GetGUID(string strUserId, byte[] bEmailId)
        {
            String strConnstring = GenericConfigManager.WEBADMIN_CONN_STRING;

            GenericResponse objResults = new GenericResponse();
            objResults.Messages = new List<string>();
            Database objDb = DatabaseFactory.CreateDatabase(strConnstring);

            // Reads the first cell of the first table. If the procedure returns no table or no
            // row, this throws to the caller.
            objResults.ResponseString = objDb.ExecuteDataSet("stp_WAVTSGetGUID", strUserId, bEmailId).Tables[0].Rows[0][0].ToString();

            // An empty GUID string is treated as not found.
            if (objResults.ResponseString != "")
                objResults.ResponseStatus = true;

            else
                objResults.ResponseStatus = false;

            return objResults;
        }


        public static void SendMailToUser(User oUser, Boolean bSendActivationLink = false)
        {
            try
            {
                string strActGuid = oUser.ActivationGUID;
                String strEmailId = GenericMethods.UnCompress(oUser.EMailId);
                String strMobNo = GenericMethods.UnCompress(oUser.MobileNo);
                String strID = oUser.NewUserRegistrationId;
                // The welcome text uses the registration id when there is one and falls back to
                // the user id.
                if (string.IsNullOrEmpty(strID))//adding client id value if NewUserRegistration id is not provided.
                    strID = oUser.UserId;

                DataTable dtTemplate = null;
                // The activation link goes out only when the activation setting is "ON" and the
                // caller asked for it. Otherwise the welcome template with login id and password
                // is sent.
                if (ConfigManager.VTS_ACTIVATION == "ON" & bSendActivationLink)//Activation flow as per requirement
                {
                    dtTemplate = GenericMethods.GetWATemplateMasterDetails("NUR");
                    SendActivationLink(strActGuid, dtTemplate, strEmailId, strMobNo);
                }
                else//if guid based activation not required then directly send mail to user having User login name and password.
                {
                    dtTemplate = GenericMethods.GetWATemplateMasterDetails("NURNOACT");
                    SendVTSWelcomeMail(oUser.FirstName + " " + oUser.LastName, dtTemplate, oUser.Password, strID, strEmailId, strMobNo);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("User.cs", "SendMailToUser", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
        }
        #endregion
    }
}
