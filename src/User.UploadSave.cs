/*
 * Processes a bulk upload of user-administration data that arrives as a DataTable, and returns
 * per-row errors with summary counts. SaveUploadedData picks an upload routine from the upload
 * identifier and passes it the uploader, the WebAdmin connection string (ODIN for TPA mappings), a
 * timestamped transaction id and the uploader's id. It then merges the procedure's error rows into
 * the shared dtUploadResult field and packs the response. That field is rebuilt at the start of
 * every call and holds the local rejects that are counted and returned. SaveUploadedPwdPTNData
 * follows the same pattern for password/PTN resets through UploadPwdPTNDetails, which validates
 * rows, bulk-copies the valid ones into a staging table, and then runs the upload procedure and
 * the error-log procedure in that order.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace LORVETRO.UserBL
{
    public partial class User : BaseUser
    {
        #region SaveUploadedData method
        /// <summary>
        /// Runs one upload and returns a response in which Messages gets one entry, the total error
        /// count as a string, and ResponseDataset holds the error table first, then the bank
        /// summary or the mapping result when present. Only the User branch catches exceptions and
        /// sets ResponseStatus to false. An identifier that matches no branch leaves dsResult
        /// empty, so the count is the local rejects alone, normally "0".
        /// </summary>
        public GenericBL.GenericResponse SaveUploadedData(string strUploadIdentifier,
        DataTable dtDetails,
        AdminUser objUser,
        DataTable dtMapUsers,
        String strSubUploadCategoryId,
        Boolean bAddACL, char sendPwdForNewUser = 'Y')
        {
            sSubUploadCatId = string.Empty;
            DataSet dsResult = new DataSet();
            String strLiveConnection = String.Empty;
            GenericBL.GenericResponse objResponse = new GenericBL.GenericResponse();

            StringBuilder sbMappedBranches = new StringBuilder(String.Empty);

            Database wlConnection = DatabaseFactory.CreateDatabase(GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
            Database odinConnection = DatabaseFactory.CreateDatabase(GenericBL.GenericConfigManager.ODIN_CONN_STRING, true);

            // The error table's columns depend on the upload type: branch uploads report
            // BranchCode and BranchName, and every other type reports ClientId and GroupId. TPA
            // mappings replace this table again in their own branch.
            if (strUploadIdentifier.Equals(((int)UploadIdentifiers.BranchDetails).ToString()))
            {
                dtUploadResult = new DataTable();
                dtUploadResult.Columns.Add(new DataColumn("BranchCode", typeof(String)));
                dtUploadResult.Columns.Add(new DataColumn("BranchName", typeof(String)));
                dtUploadResult.Columns.Add(new DataColumn("ErrorMessage", typeof(String)));
            }
            else
            {
                dtUploadResult = new DataTable();
                dtUploadResult.Columns.Add(new DataColumn("ClientId", typeof(String)));
                dtUploadResult.Columns.Add(new DataColumn("GroupId", typeof(String)));
                dtUploadResult.Columns.Add(new DataColumn("ErrorMessage", typeof(String)));

            }


            string strTransactionId = objUser.UserId;
            // The user id plus a timestamp to the millisecond is used as the transaction id that
            // tags staged rows, and as the key passed to the Redis call, so two uploads by the same
            // user within one second keep their rows and error logs apart.
            String strFileName = strTransactionId + "_" + System.DateTime.Now.ToString("ddMMyyyyHHmmssfff");

            strLiveConnection = GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING;
            Dictionary<String, String> uploadAdminMappedBranches = objUser.MappedBranches;

            DataTable dtBankSummary = null;
            DataTable adminUserMappingRes = null;
            // Each identifier is compared as the decimal string of its enum value, so
            // strUploadIdentifier must hold that number, not the enum's name.
            if (strUploadIdentifier.Equals(((int)UploadIdentifiers.User).ToString()))
            {
                DataSet result = GetAllMappedAdminUsers(objUser.UserId, objUser.GroupId).ResponseDataset;
                DataTable dtMappedUsers = null;
                if (result != null && result.Tables.Count > 0)
                {
                    dtMappedUsers = result.Tables[0];
                }

                try
                {
                    // The call is inside the try, so a failure in the upload or in the Redis call
                    // below is logged and marks the response as failed instead of propagating.
                    dsResult = UploadUserDetails(
                    objUser,
                    strLiveConnection,
                    dtDetails,
                    strUploadIdentifier,
                    strFileName,
                    strTransactionId,
                    strSubUploadCategoryId,
                    bAddACL, sendPwdForNewUser);
                    // Redis is notified only when the flag is exactly "ON" and the sub-category is
                    // CreateUser or CreateUserWithPTN. Other user sub-categories skip it.
                    if (GenericBL.ConfigManager.USER_DATA_IN_REDIS_FLAG == "ON" && (strSubUploadCategoryId == ((int)UploadSubCategoryIdentifiers.CreateUser).ToString() || strSubUploadCategoryId == ((int)UploadSubCategoryIdentifiers.CreateUserWithPTN).ToString()))
                        Redis.CommonMethod.RedisUploadTypeAPICall(strFileName, "User");
                }
                catch (Exception ex)
                {
                    // dsResult is still the empty DataSet created at the top, so the summary below
                    // takes the else path and reports only the local rejects.
                    GenericBL.ErrorLog.WriteLog("User.cs", "SaveUploadedData", GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    objResponse.ResponseStatus = false;
                }
            }
            else if (strUploadIdentifier.Equals(((int)UploadIdentifiers.BankDetails).ToString()))
            {
                dsResult = UploadBankDetails(
                    objUser,
                    strLiveConnection,
                    dtDetails,
                    strUploadIdentifier,
                    strFileName,
                    strTransactionId);
                // When rows were rejected locally, the preliminary-check counters are added to the
                // procedure's totals so the UI sees all rows. For example, a
                // TotalInsertModifyRecords of "10" with iAdditionFailedInPriliminaryCheck of 2
                // becomes 12. Row 0 must exist, or the indexer throws.
                if (dsResult.Tables.Count > 0 && dtUploadResult.Rows.Count > 0)
                {
                    dsResult.Tables[0].Rows[0]["TotalInsertModifyRecords"] = Convert.ToInt32(dsResult.Tables[0].Rows[0]["TotalInsertModifyRecords"].ToString()) + iAdditionFailedInPriliminaryCheck;
                    dsResult.Tables[0].Rows[0]["TotalDeletedRecords"] = Convert.ToInt32(dsResult.Tables[0].Rows[0]["TotalDeletedRecords"].ToString()) + iDeletionFailedInPriliminaryCheck;
                    dsResult.Tables[0].Rows[0]["TotalOtherRecords"] = Convert.ToInt32(dsResult.Tables[0].Rows[0]["TotalOtherRecords"].ToString()) + iOthersFailedInPriliminaryCheck;
                }
                //added for showing on web ui
                if (dsResult.Tables.Count > 0)
                    dtBankSummary = dsResult.Tables[0].Copy();
                else
                {
                    // When the bank upload returned no tables (for example, when no row passed
                    // local checks), this builds a summary of the same shape. The web UI then
                    // always gets a summary. Its ErrorRecords is 0 like the procedure's, which
                    // counts only its own errors: the local rejects are added once, below.
                    DataTable summary = new DataTable("Table");
                    summary.Columns.Add("InsertedRecords");
                    summary.Columns.Add("ModifiedRecords");
                    summary.Columns.Add("ErrorRecords");
                    summary.Columns.Add("DeletedRecords");
                    summary.Columns.Add("TotalInsertModifyRecords");
                    summary.Columns.Add("TotalDeletedRecords");
                    summary.Columns.Add("TotalOtherRecords");
                    // The three preliminary-check counters fill the total columns, so the totals
                    // count only rows rejected locally.
                    summary.Rows.Add("0", "0", "0", "0", iAdditionFailedInPriliminaryCheck, iDeletionFailedInPriliminaryCheck, iOthersFailedInPriliminaryCheck);
                    dsResult.Tables.Add(summary);
                    // An empty second table is added because the summary code below always reads
                    // Tables[1]. With zero rows it merges nothing.
                    dsResult.Tables.Add(new DataTable("Table1"));
                    // A copy is taken because dsResult is replaced at the end, and a DataTable
                    // that still belongs to one DataSet cannot be added to another.
                    dtBankSummary = dsResult.Tables[0].Copy();
                }

            }
            else if (strUploadIdentifier.Equals(((int)UploadIdentifiers.DPDetails).ToString()))
            {
                dsResult = UploadDPDetails(
                    objUser,
                    strLiveConnection,
                    dtDetails,
                    strUploadIdentifier,
                    strFileName,
                    strTransactionId);
            }
            else if (strUploadIdentifier.Equals(((int)UploadIdentifiers.UserMapping).ToString()))
            {
                DataSet result = GetAllMappedAdminUsers(objUser.UserId, objUser.GroupId).ResponseDataset;
                DataTable dtMappedUsers = null;
                if (result != null && result.Tables.Count > 0)
                {
                    dtMappedUsers = result.Tables[0];
                }
                // Unlike the User branch, this call and those in the remaining branches are not
                // wrapped in a try, so their exceptions propagate to the caller.
                dsResult = UploadUserMappingDetails(
                    objUser,
                    strLiveConnection,
                    dtDetails,
                    strUploadIdentifier,
                    strFileName,
                    strTransactionId);
                if (dsResult != null && dsResult.Tables.Count > 0)
                {
                    // The first result table is copied for the same ownership reason as the bank
                    // summary, and renamed so it can be told apart from the other tables in the
                    // returned set.
                    adminUserMappingRes = dsResult.Tables[0].Copy();
                    adminUserMappingRes.TableName = "UserUploadMappingRes";
                }

            }
            else if (strUploadIdentifier.Equals(((int)UploadIdentifiers.UserContacts).ToString()))
            {
                dsResult = UploadUserContactDetails(
                    objUser,
                    strLiveConnection,
                    dtDetails,
                    strUploadIdentifier, strFileName, strTransactionId);
                // For contacts, product permissions and second-level authorisation, Redis is
                // notified whenever the flag is "ON", whatever the sub-category.
                if (GenericBL.ConfigManager.USER_DATA_IN_REDIS_FLAG == "ON")
                    Redis.CommonMethod.RedisUploadTypeAPICall(strFileName, "Contact");

            }
            else if (strUploadIdentifier.Equals(((int)UploadIdentifiers.ProductsAllowed).ToString()))
            {

                dsResult = UploadProductsAllowedDetails(
                   objUser,
                   strLiveConnection,
                   dtDetails,
                   strUploadIdentifier, strFileName, strTransactionId);
                if (GenericBL.ConfigManager.USER_DATA_IN_REDIS_FLAG == "ON")
                    Redis.CommonMethod.RedisUploadTypeAPICall(strFileName, "ProductAllowed");
            }
            else if (strUploadIdentifier.Equals(((int)UploadIdentifiers.SecondLevelAuth).ToString()))
            {

                dsResult = UploadSecondLevelAuthDetails(
                   objUser,
                   strLiveConnection,
                   dtDetails,
                   strUploadIdentifier, strFileName, strTransactionId);
                if (GenericBL.ConfigManager.USER_DATA_IN_REDIS_FLAG == "ON")
                    Redis.CommonMethod.RedisUploadTypeAPICall(strFileName, "SecondLevelAuth");
            }
            else if (strUploadIdentifier.Equals(((int)UploadIdentifiers.UserMCTMapping).ToString()))
            {

                dsResult = UploadUserMCTChannelMapping(
                   objUser,
                   strLiveConnection,
                    dtDetails,
                    strUploadIdentifier,
                    strFileName,
                    strTransactionId);
            }
            else if (strUploadIdentifier.Equals(((int)UploadIdentifiers.MFAdditionalDetails).ToString()))
            {

                dsResult = UploadMFAdditionalDetails(
                   objUser,
                   strLiveConnection,
                   dtDetails,
                   strUploadIdentifier, strFileName, strTransactionId);
            }
            else if (strUploadIdentifier.Equals(((int)UploadIdentifiers.UserStatus).ToString()))
            {
                dsResult = UploadUserStatus(objUser, strLiveConnection,
                  dtDetails, strUploadIdentifier,
                  strFileName, strTransactionId);
            }
            else if (strUploadIdentifier.Equals(((int)UploadIdentifiers.TPACodeSegmentMapping).ToString()))
            {
                // The error table is rebuilt with the TPA columns plus Status before the upload
                // runs, so rows added to it during the call have this shape, not the
                // ClientId/GroupId one built at the top.
                dtUploadResult = new DataTable();
                dtUploadResult.Columns.Add(new DataColumn(CSVColSegmentName, typeof(String)));
                dtUploadResult.Columns.Add(new DataColumn(CSVColSegmentId, typeof(String)));
                dtUploadResult.Columns.Add(new DataColumn(CSVColName, typeof(String)));
                dtUploadResult.Columns.Add(new DataColumn(CSVColCode, typeof(String)));
                dtUploadResult.Columns.Add(new DataColumn(CSVColVendorName, typeof(String)));
                dtUploadResult.Columns.Add(new DataColumn(CSVColVendorCode, typeof(String)));
                dtUploadResult.Columns.Add(new DataColumn("Status", typeof(String)));
                dtUploadResult.Columns.Add(new DataColumn("ErrorMessage", typeof(String)));
                // This is the only branch that passes the ODIN connection string instead of the
                // WebAdmin one.
                dsResult = UploadTPACodeMapping(objUser, GenericBL.GenericConfigManager.ODIN_CONN_STRING, dtDetails,
                  strUploadIdentifier, strFileName, strTransactionId);
            }
            else if (strUploadIdentifier.Equals(((int)UploadIdentifiers.BranchDetails).ToString()))
            {
                dsResult = UploadBranchDetails(
                    objUser,
                    strLiveConnection,
                    dtDetails,
                    strUploadIdentifier,
                    strFileName,
                    strTransactionId);
            }



            // Every upload routine that returns tables must return at least two: a summary whose
            // row 0 has ErrorRecords, and an error-row table with an ErrorMessage column.
            if (dsResult != null && dsResult.Tables.Count > 0)
            {
                int errorRecords = 0;

                if (dsResult.Tables[0].Rows.Count > 0)
                    errorRecords = Convert.ToInt32(dsResult.Tables[0].Rows[0]["ErrorRecords"].ToString());

                // The local count is read before the procedure's error rows are merged in. Reading
                // it after the merge would count those errors twice. For example, 3 procedure
                // errors and 2 local rejects give "5".
                int localErrorRecords = dtUploadResult.Rows.Count;

                objResponse.Messages.Add(Convert.ToString(errorRecords + localErrorRecords));



                if (dsResult.Tables[1].Rows.Count > 0)
                {
                    if (dsResult.Tables[1].Rows.Count == 1)
                    {
                        // A single row carrying the "no users found" message (compared trimmed and
                        // upper-case) is treated as an empty result and not shown as an error. The
                        // same text among several rows is merged like any other row.
                        if (dsResult.Tables[1].Rows[0]["ErrorMessage"].ToString().Trim().ToUpper() != "NO USERS FOUND TO INSERT OR UPDATE")
                        {
                            // With DataTable.Merge's default schema handling, columns present only
                            // in the procedure's table are added to dtUploadResult, so the
                            // returned table can be wider than the columns built above.
                            dtUploadResult.Merge(dsResult.Tables[1]);
                        }
                    }
                    else
                    {
                        dtUploadResult.Merge(dsResult.Tables[1]);
                    }
                }
            }
            // When no row passed the local checks, no procedure ran and the count is the local
            // rejects alone.
            else
                objResponse.Messages.Add(Convert.ToString(dtUploadResult.Rows.Count));
            // The returned set is rebuilt from scratch, so the error table is always Tables[0] and
            // any summary follows it.
            dsResult = new DataSet();
            dsResult.Tables.Add(dtUploadResult);
            //added extra table for second result on web ui
            if(dtBankSummary!= null)
            dsResult.Tables.Add(dtBankSummary);
            if (strUploadIdentifier.Equals(((int)UploadIdentifiers.UserMapping).ToString()) && dsResult != null && adminUserMappingRes != null)
            {
                dsResult.Tables.Add(adminUserMappingRes);
            }
            objResponse.ResponseDataset = dsResult;            
            return objResponse;
        }

        /// <summary>
        /// Handles a password/PTN reset upload. It has the same error-table shape and count
        /// reporting as the User branch of SaveUploadedData, but a single fixed upload routine and
        /// no Redis call.
        /// </summary>
        public GenericBL.GenericResponse SaveUploadedPwdPTNData(DataTable dtDetails,
        AdminUser objUser,
        DataTable dtMapUsers)
        {
            DataSet dsResult = new DataSet();
            String strLiveConnection = String.Empty;
            GenericBL.GenericResponse objResponse = new GenericBL.GenericResponse();

            StringBuilder sbMappedBranches = new StringBuilder(String.Empty);

            Database wlConnection = DatabaseFactory.CreateDatabase(GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);

            dtUploadResult = new DataTable();
            dtUploadResult.Columns.Add(new DataColumn("ClientId", typeof(String)));
            dtUploadResult.Columns.Add(new DataColumn("GroupId", typeof(String)));
            dtUploadResult.Columns.Add(new DataColumn("ErrorMessage", typeof(String)));

            // The timestamped file name below is passed to UploadPwdPTNDetails as its transaction
            // id, and this user id is passed as its entered-by value.
            string strTransactionId = objUser.UserId;
            String strFileName = strTransactionId + "_" + System.DateTime.Now.ToString("ddMMyyyyHHmmssfff");

            strLiveConnection = GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING;
            Dictionary<String, String> uploadAdminMappedBranches = objUser.MappedBranches;
            {
                DataSet result = GetAllMappedAdminUsers(objUser.UserId, objUser.GroupId).ResponseDataset;
                DataTable dtMappedUsers = null;
                if (result != null && result.Tables.Count > 0)
                {
                    dtMappedUsers = result.Tables[0];
                }

                try
                {
                    // The argument order matters: strFileName fills the strTransactionId parameter
                    // and strTransactionId fills strEnteredBy. The staged rows and the error-log
                    // lookup are keyed by that pair.
                    dsResult = UploadPwdPTNDetails(
                    objUser,
                    strLiveConnection,
                    dtDetails,
                    strFileName,
                    strTransactionId);
                }
                catch (Exception ex)
                {
                    GenericBL.ErrorLog.WriteLog("User.cs", "SaveUploadedPwdPTNData", GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    // On failure dsResult keeps its empty DataSet, so only the local rejects are
                    // counted below.
                    objResponse.ResponseStatus = false;
                }
            }

            // The error-log procedure's result sets supply the two tables read here: the summary
            // with ErrorRecords and the error rows.
            if (dsResult != null && dsResult.Tables.Count > 0)
            {
                int errorRecords = 0;

                if (dsResult.Tables[0].Rows.Count > 0)
                    errorRecords = Convert.ToInt32(dsResult.Tables[0].Rows[0]["ErrorRecords"].ToString());

                int localErrorRecords = dtUploadResult.Rows.Count;

                objResponse.Messages.Add(Convert.ToString(errorRecords + localErrorRecords));

                if (dsResult.Tables[1].Rows.Count > 0)
                {
                    if (dsResult.Tables[1].Rows.Count == 1)
                    {
                        if (dsResult.Tables[1].Rows[0]["ErrorMessage"].ToString().Trim().ToUpper() != "NO USERS FOUND TO INSERT OR UPDATE")
                        {
                            dtUploadResult.Merge(dsResult.Tables[1]);
                        }
                    }
                    else
                    {
                        dtUploadResult.Merge(dsResult.Tables[1]);
                    }
                }
            }
            // As in SaveUploadedData, the count is the local rejects alone when no row was staged.
            else
                objResponse.Messages.Add(Convert.ToString(dtUploadResult.Rows.Count));
            dsResult = new DataSet();
            dsResult.Tables.Add(dtUploadResult);
            objResponse.ResponseDataset = dsResult;
            return objResponse;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Validates each uploaded row, stages the valid ones, runs the upload procedure, and
        /// returns the error-log procedure's result sets. When no row is valid, nothing touches the
        /// database and an empty DataSet is returned. Bulk-copy failures propagate; procedure
        /// failures are logged, then rethrown.
        /// </summary>
        private DataSet UploadPwdPTNDetails(
            AdminUser objUser,
        String strWAConnection,
        DataTable dtDetails,
        String strTransactionId,
        string strEnteredBy)
        {
            DataSet dsResult = new DataSet();

            DataTable dtTemp = new DataTable();
            DataRow drNew = null;
            DataRow dr = null;
            Boolean bValid = false;

            // The DB column names double as the staging table's column names, so the bulk-copy
            // mappings below map each column to itself.
            dtTemp.Columns.Add(new DataColumn(DBColTransactionId, typeof(String)));
            dtTemp.Columns.Add(new DataColumn(DBColUserId, typeof(String)));
            dtTemp.Columns.Add(new DataColumn(DBColGroupId, typeof(String)));
            // Operation type and sending mode are typed Int32, so their uploaded values must
            // convert to integers when assigned below. DataRow assignment throws if they do not.
            dtTemp.Columns.Add(new DataColumn(DBColOperationType, typeof(Int32)));
            dtTemp.Columns.Add(new DataColumn(DBColSendingMode, typeof(Int32)));
            dtTemp.Columns.Add(new DataColumn(DBColEnteredBy, typeof(String)));

            int iRows = dtDetails.Rows.Count;

            // The four key columns are upper-cased in the caller's own table before validation, so
            // the caller sees the changed values afterwards.
            for (int i = 0; i < iRows; i++)
            {
                dr = dtDetails.Rows[i];

                //Preprocessing before validation
                dr[CSVColClientId] = dr[CSVColClientId].ToString().ToUpper();
                dr[CSVColGroupId] = dr[CSVColGroupId].ToString().ToUpper();
                dr[CSVColOperationType] = dr[CSVColOperationType].ToString().ToUpper();
                dr[CSVColSendingMode] = dr[CSVColSendingMode].ToString().ToUpper();

                // Only rows that pass validation are staged. Rejected rows produce no staging row.
                bValid = ValidateResetPwdPTNDetails(objUser, dr);
                if (bValid)
                {
                    drNew = dtTemp.NewRow();

                    drNew[DBColTransactionId] = strTransactionId;
                    drNew[DBColUserId] = dr[CSVColClientId];
                    drNew[DBColGroupId] = dr[CSVColGroupId];
                    drNew[DBColOperationType] = dr[CSVColOperationType];
                    drNew[DBColSendingMode] = dr[CSVColSendingMode];
                    drNew[DBColEnteredBy] = strEnteredBy;

                    dtTemp.Rows.Add(drNew);
                }
            }

            // With no valid rows, no bulk copy or procedure runs and dsResult stays empty.
            if (dtTemp.Rows.Count > 0)
            {
                SqlBulkCopy sbc = new SqlBulkCopy(strWAConnection);
                sbc.DestinationTableName = "dbo.tbl_WABulkUserPwdPTNDetails";
                sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTransactionId, DBColTransactionId));
                sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColUserId, DBColUserId));
                sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGroupId, DBColGroupId));
                sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColOperationType, DBColOperationType));
                sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColSendingMode, DBColSendingMode));
                sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColEnteredBy, DBColEnteredBy));

                sbc.BulkCopyTimeout = 0;//no timeout
                // Rows are sent in batches of 5000, so 12000 rows go in three batches. No
                // transaction wraps the copy, so batches already written stay in the table if a
                // later one fails.
                sbc.BatchSize = 5000;

                // The staged rows must be fully written before the procedure runs, because it
                // reads them by transaction id. The bulk copy is closed even if the write fails.
                try
                {
                    sbc.WriteToServer(dtTemp);
                }
                finally
                {
                    sbc.Close();
                }

                sbc = null;

                SqlConnection sqlCon = null;
                SqlCommand cmd = null;
                SqlDataAdapter da = null;

                try
                {
                    string strUploadSP = string.Empty;

                    // The procedure receives the uploading admin's id and group, not values from
                    // the rows, along with the transaction id that selects this upload's staged
                    // rows.
                    strUploadSP = "Exec stp_WAUploadResetPwdPTNDetails @TransactionId, @UserId, @GroupId";

                    sqlCon = new SqlConnection(strWAConnection);
                    sqlCon.Open();

                    cmd = new SqlCommand(strUploadSP, sqlCon);
                    cmd.CommandTimeout = 0;//infinite
                    cmd.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? string.Empty);
                    cmd.Parameters.AddWithValue("@UserId", (object)objUser.UserId ?? string.Empty);
                    cmd.Parameters.AddWithValue("@GroupId", (object)objUser.GroupId ?? string.Empty);
                    cmd.ExecuteNonQuery();

                    // The command object is reused for the error-log query, so its parameters are
                    // cleared first and only the two new ones are bound.
                    strUploadSP = "Exec stp_GetErrorLogsResetPwdPTN @TransactionId, @EnteredBy";
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = strUploadSP;
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? string.Empty);
                    cmd.Parameters.AddWithValue("@EnteredBy", (object)strEnteredBy ?? string.Empty);

                    da = new SqlDataAdapter(cmd);

                    // Fill names the result sets Table, Table1 and so on, in order. The caller
                    // reads the first as the summary and the second as the error rows.
                    da.Fill(dsResult);
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and rethrown, so the caller reports the upload as failed.
                    GenericBL.ErrorLog.WriteLog("User.cs", "UploadPwdPTNDetails", GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    throw;
                }
                finally
                {
                    if (da != null)
                        da.Dispose();
                    // The adapter is disposed, and the connection is closed and disposed only if
                    // it is not already closed, so a failed Open leaves nothing to close.
                    if (sqlCon != null && sqlCon.State != ConnectionState.Closed)
                    {
                        sqlCon.Close();
                        sqlCon.Dispose();
                    }
                }
            }
            return dsResult;
        }
        #endregion
    }
}
