/*
 * Six private methods on User each stage one kind of bulk-uploaded user data: mapping to dealers,
 * status, contact details, allowed products, second-level auth details, and MCT channel mapping.
 * Each method walks the uploaded DataTable and validates every row. It copies accepted rows into
 * an in-memory table shaped like a SQL Server staging table and bulk copies that table to the
 * server. It then runs a processing stored procedure and an error-log procedure under one
 * transaction ID. The processing procedure receives no row data, only that ID and the uploader's
 * user, group and category, so the bulk copy must finish before it runs. Several methods also
 * rewrite the caller's DataTable in place (adding a column, uppercasing, forcing a status), and
 * callers see those edits afterwards.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LORVETRO.GenericBL;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;


namespace LORVETRO.UserBL
{
    public partial class User : BaseUser
    {
        #region Private Methods

        /// <summary>
        /// Method to upload bulk uploaded user data
        /// </summary>
        /// <param name="objUser"></param>
        /// <param name="dtDetails"></param>
        /// <param name="strUploadIdentifier"></param>
        /// <param name="strTransactionId"></param>
        /// <param name="strEnteredBy"></param>
        /// <returns></returns>
        private DataSet UploadUserMappingDetails(AdminUser objUser, string strWAConnection, DataTable dtDetails, string strUploadIdentifier, string strTransactionId, string strEnteredBy)
        {
            // dsReturn starts empty and is filled only after staging and processing succeed, so
            // when no row validates the caller gets a DataSet with zero tables, not null.
            DataSet dsReturn = new DataSet();
            DataTable dtTempData = new DataTable();
            DataRow drUploadNewRow = null;
            DataRow dataRow = null;

            // These column names must match both the SqlBulkCopy mappings below and the staging
            // table's columns. Every column here is typed string, so the default-product code and
            // the action travel to the server as text.
            dtTempData.Columns.Add(new DataColumn(DBColTransactionId, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColUserId, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColDealerId, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColGroupId, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColEnteredBy, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColDefaultProduct, typeof(string)));
            dtTempData.Columns.Add(new DataColumn("nAction", typeof(string)));

            // Adds a blank Action column to the caller's own table when the sheet has none, so the
            // per-row read further down never hits a missing column; the caller's DataTable keeps
            // the new column.
            if (dtDetails.Columns.Contains("Action") == false)
                dtDetails.Columns.Add("Action");
            // The row count is read once; the loop only reads dtDetails rows and never adds or
            // removes them.
            int Count = dtDetails.Rows.Count;
            for (int i = 0; i < Count; i++)
            {
                dataRow = dtDetails.Rows[i];
                // ValidateUserMappingDetails judges each row on its own; a failing row is skipped
                // here without any record, so it is never staged and the processing procedure
                // never sees it.
                if (ValidateUserMappingDetails(objUser, dataRow))
                {
                    drUploadNewRow = dtTempData.NewRow();
                    // Every staged row carries the same transaction ID, the value later passed to
                    // both stored procedures, which ties this upload's staged rows to its
                    // processing and error log.
                    drUploadNewRow[DBColTransactionId] = strTransactionId;
                    // The sheet's retail user ID becomes the staged user ID; the uploader's
                    // identity goes only into EnteredBy.
                    drUploadNewRow[DBColUserId] = dataRow[CSVColRetailUserId];
                    drUploadNewRow[DBColDealerId] = dataRow[CSVColDealerId];
                    drUploadNewRow[DBColGroupId] = dataRow[CSVColGroupId];
                    drUploadNewRow[DBColEnteredBy] = strEnteredBy;

                    /*
                    Column to define the default product for name mapping
                    Product 	Binary 		Value
                    MF 		0000 0010 	2
                    IPO 		0000 0100 	4
                    MF + IPO 	0000 0110 	6

                    N , N  - 0
                    Y , N - 2
                    N,  Y - 4
                    Y , Y - 6

                    */
                    if (dataRow[CSVColMFDefault].ToString() == "N" && dataRow[CSVColIPODefault].ToString() == "N")
                    {
                        // The comparisons are exact and case-sensitive, so lowercase "y", blanks
                        // or any other text match none of the four branches and leave the default
                        // product as DBNull in the staged row.
                        drUploadNewRow[DBColDefaultProduct] = "0";
                    }
                    else
                    {
                        if (dataRow[CSVColMFDefault].ToString() == "Y" && dataRow[CSVColIPODefault].ToString() == "N")
                        {
                            drUploadNewRow[DBColDefaultProduct] = "2";
                        }
                        else
                        {
                            if (dataRow[CSVColMFDefault].ToString() == "N" && dataRow[CSVColIPODefault].ToString() == "Y")
                            {
                                drUploadNewRow[DBColDefaultProduct] = "4";
                            }
                            else
                            {
                                if (dataRow[CSVColMFDefault].ToString() == "Y" && dataRow[CSVColIPODefault].ToString() == "Y")
                                {
                                    // Reached only when both flags are "Y"; each earlier test has
                                    // already excluded the other three combinations.
                                    drUploadNewRow[DBColDefaultProduct] = "6";
                                }
                            }
                        }
                    }
                    // A blank Action defaults to 1; any other text passes through unchanged as a
                    // string. The check above guarantees the column exists, so sheets without an Action
                    // column always stage 1.
                    if (dataRow["Action"].ToString() == "") drUploadNewRow["nAction"] = 1; else drUploadNewRow["nAction"] = dataRow["Action"].ToString();
                    // Only rows that passed validation are added, so the staging table is empty
                    // when every row fails, and the whole database section below is then skipped.
                    dtTempData.Rows.Add(drUploadNewRow);
                }
            }
            // With nothing staged, no connection is opened and neither procedure runs.
            if (dtTempData.Rows.Count > 0)
            {
                // A SqlBulkCopy built from a connection string opens and manages its own
                // connection, separate from the one the procedures use below, so the rows are
                // written before the processing procedure starts.
                SqlBulkCopy objBulkCopyInsertData = new SqlBulkCopy(strWAConnection);
                objBulkCopyInsertData.DestinationTableName = "dbo.tbl_WAUserDealerMappingTemp";
                // Each mapping pairs a dtTempData column with the destination column of the same
                // name; a name absent on either side makes WriteToServer throw.
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTransactionId, DBColTransactionId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColUserId, DBColUserId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDealerId, DBColDealerId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGroupId, DBColGroupId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColEnteredBy, DBColEnteredBy));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDefaultProduct, DBColDefaultProduct));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping("nAction", "nAction"));

                // A timeout of 0 means no time limit, so a very large sheet is never cut off
                // partway by a timeout.
                objBulkCopyInsertData.BulkCopyTimeout = 0;
                // Rows go to the server in batches; for example, 12,000 staged rows are sent as
                // 5,000, 5,000 and 2,000. Without an internal transaction, batches already sent
                // stay in the staging table if a later batch fails.
                objBulkCopyInsertData.BatchSize = 5000;

                try
                {
                    // The finally closes the bulk copy even when writing throws; such an exception
                    // propagates straight to the caller, without the error-log entry written in
                    // the catch further down.
                    objBulkCopyInsertData.WriteToServer(dtTempData);
                }
                finally
                {
                    objBulkCopyInsertData.Close();
                }
                objBulkCopyInsertData = null;

                SqlConnection objSqlConnection = null;
                SqlCommand objSqlCommand = null;
                SqlDataAdapter objAdapter = null;
                try
                {
                    // The processing procedure is given the transaction ID and the uploader's
                    // identity, and nothing else, so it relies on the rows just staged under that
                    // ID.
                    string strQuery = "Exec stp_WAUploadUserDealerMapping @TransactionId, @UserId, @GroupId, @Category";
                    objSqlConnection = new SqlConnection(strWAConnection);
                    objSqlConnection.Open();
                    objSqlCommand = new SqlCommand(strQuery, objSqlConnection);
                    objSqlCommand.CommandTimeout = 0;
                    // Casting to object lets ?? replace a null string with an empty string, so
                    // every parameter is added with a non-null value.
                    objSqlCommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@UserId", (object)objUser.UserId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@GroupId", (object)objUser.GroupId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@Category", (object)objUser.Category ?? string.Empty);
                    // ExecuteNonQuery discards any rows the procedure returns; only the error-log
                    // query below fills the returned DataSet.
                    objSqlCommand.ExecuteNonQuery();

                    // The same command and open connection are reused for the error-log query,
                    // keyed by the same transaction ID plus the uploader's name.
                    strQuery = "Exec stp_GetErrorLogs @TransactionId, @EnteredBy";
                    objSqlCommand.CommandType = CommandType.Text;
                    objSqlCommand.CommandText = strQuery;
                    // The command still holds the four parameters of the previous call; clearing
                    // them first prevents a duplicate @TransactionId and unused extra parameters.
                    objSqlCommand.Parameters.Clear();
                    objSqlCommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@EnteredBy", (object)strEnteredBy ?? string.Empty);
                    objAdapter = new SqlDataAdapter(objSqlCommand);
                    // The connection is already open, so Fill runs on it and leaves it open; each
                    // result set from stp_GetErrorLogs becomes one table in dsReturn.
                    objAdapter.Fill(dsReturn);
                }
                catch (Exception ex)
                {
                    // Logs under the label "User.cs" with this method's name, then rethrows with
                    // the original stack trace; the caller gets the exception and no DataSet.
                    ErrorLog.WriteLog("User.cs", "UploadUserMappingDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    throw;
                }
                finally
                {
                    // The adapter is disposed whenever it was created. The connection is closed
                    // and disposed only if it is not already closed, so when Open itself fails
                    // nothing is done with it here.
                    if (objAdapter != null)
                        objAdapter.Dispose();
                    if (objSqlConnection != null && objSqlConnection.State != ConnectionState.Closed)
                    {
                        objSqlConnection.Close();
                        objSqlConnection.Dispose();
                    }
                }
            }
            // Holds the error-log tables when processing ran, or no tables when nothing validated.
            return dsReturn;
        }

        /// <summary>
        /// Method to Update user status
        /// </summary>
        /// <param name="objUser"></param>
        /// <param name="strWAConnection"></param>
        /// <param name="dtDetails"></param>
        /// <param name="strUploadIdentifier"></param>
        /// <param name="strTransactionId"></param>
        /// <param name="strEnteredBy"></param>
        /// <returns></returns>
        private DataSet UploadUserStatus(AdminUser objUser, string strWAConnection, DataTable dtDetails, string strUploadIdentifier, string strTransactionId, string strEnteredBy)
        {
            // As in the mapping upload, an all-invalid sheet returns this DataSet with no tables.
            DataSet dsReturn = new DataSet();
            DataTable dtTempData = new DataTable();
            DataRow drUploadNewRow = null;
            DataRow dataRow = null;

            // Five string columns; the status is staged as text whatever form the sheet gives it.
            dtTempData.Columns.Add(new DataColumn(DBColTransactionId, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColUserId, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColGroupId, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColStatus, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColEnteredBy, typeof(string)));

            int Count = dtDetails.Rows.Count;
            for (int i = 0; i < Count; i++)
            {
                dataRow = dtDetails.Rows[i];
                // Client and group IDs are uppercased in the caller's row before validation, so
                // the validator and the staged row both see, for example, "AB12" for "ab12", and
                // the caller's table keeps the change.
                dataRow[CSVColClientId] = dataRow[CSVColClientId].ToString().ToUpper();
                dataRow[CSVColGroupId] = dataRow[CSVColGroupId].ToString().ToUpper();
                // ValidateUserStatusDetails sees the uppercased values; rows it rejects are
                // dropped without being staged.
                if (ValidateUserStatusDetails(objUser, dataRow))
                {
                    drUploadNewRow = dtTempData.NewRow();
                    drUploadNewRow[DBColTransactionId] = strTransactionId;
                    // The sheet's client ID becomes the staged user ID.
                    drUploadNewRow[DBColUserId] = dataRow[CSVColClientId];
                    drUploadNewRow[DBColGroupId] = dataRow[CSVColGroupId];
                    // Status is read from a column named literally "Status" and copied unchanged;
                    // a sheet without that column makes the DataRow indexer throw
                    // ArgumentException.
                    drUploadNewRow[DBColStatus] = dataRow["Status"];
                    drUploadNewRow[DBColEnteredBy] = strEnteredBy;

                    dtTempData.Rows.Add(drUploadNewRow);
                }
            }
            // Nothing staged means no bulk copy and no procedure calls.
            if (dtTempData.Rows.Count > 0)
            {
                // Stages to the user-status table with the same timeout, batch size and
                // no-rollback behaviour as the mapping upload.
                SqlBulkCopy objBulkCopyInsertData = new SqlBulkCopy(strWAConnection);
                objBulkCopyInsertData.DestinationTableName = "dbo.tbl_WAUserStatusTemp";
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTransactionId, DBColTransactionId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColUserId, DBColUserId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGroupId, DBColGroupId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColStatus, DBColStatus));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColEnteredBy, DBColEnteredBy));

                objBulkCopyInsertData.BulkCopyTimeout = 0;
                objBulkCopyInsertData.BatchSize = 5000;

                try
                {
                    // A bulk-copy failure here reaches the caller without the error-log entry
                    // below.
                    objBulkCopyInsertData.WriteToServer(dtTempData);
                }
                finally
                {
                    objBulkCopyInsertData.Close();
                }
                objBulkCopyInsertData = null;

                SqlConnection objSqlConnection = null;
                SqlCommand objSqlCommand = null;
                SqlDataAdapter objAdapter = null;
                try
                {
                    // Only the transaction ID and the uploader's identity are passed, so the
                    // procedure works from the rows staged under that ID.
                    string strQuery = "Exec stp_WAUploadUserStatus @TransactionId, @UserId, @GroupId, @Category";
                    objSqlConnection = new SqlConnection(strWAConnection);
                    objSqlConnection.Open();
                    objSqlCommand = new SqlCommand(strQuery, objSqlConnection);
                    objSqlCommand.CommandTimeout = 0;
                    objSqlCommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? string.Empty);
                    // Null identity fields of the uploader are sent as empty strings.
                    objSqlCommand.Parameters.AddWithValue("@UserId", (object)objUser.UserId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@GroupId", (object)objUser.GroupId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@Category", (object)objUser.Category ?? string.Empty);
                    // Result sets of the processing call are not kept.
                    objSqlCommand.ExecuteNonQuery();

                    strQuery = "Exec stp_GetErrorLogs @TransactionId, @EnteredBy";
                    objSqlCommand.CommandType = CommandType.Text;
                    objSqlCommand.CommandText = strQuery;
                    // Removes the four earlier parameters before the error-log query adds its two.
                    objSqlCommand.Parameters.Clear();
                    objSqlCommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@EnteredBy", (object)strEnteredBy ?? string.Empty);

                    objAdapter = new SqlDataAdapter(objSqlCommand);
                    // Each result set from the error-log procedure becomes a table in dsReturn.
                    objAdapter.Fill(dsReturn);
                }
                catch (Exception ex)
                {
                    // Logs with this method's name and rethrows the original exception.
                    ErrorLog.WriteLog("User.cs", "UploadUserStatus", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    throw;
                }
                finally
                {
                    if (objAdapter != null)
                        objAdapter.Dispose();
                    // The connection is closed and disposed only when it was opened.
                    if (objSqlConnection != null && objSqlConnection.State != ConnectionState.Closed)
                    {
                        objSqlConnection.Close();
                        objSqlConnection.Dispose();
                    }
                }
            }

            // Error-log tables after a run, or an empty DataSet when nothing validated.
            return dsReturn;
        }

        /// <summary>
        /// Method to upload bulk uploading of user contact details
        /// </summary>
        /// <param name="objUser"></param>
        /// <param name="dtDetails"></param>
        /// <param name="strUploadIdentifier"></param>
        /// <param name="strTransactionId"></param>
        /// <param name="strEnteredBy"></param>
        /// <returns></returns>
        private DataSet UploadUserContactDetails(AdminUser objUser, string strWAConnection, DataTable dtDetails, string strUploadIdentifier, string strTransactionId, string strEnteredBy)
        {
            // Empty result when no row passes ValidateDetails.
            DataSet dsReturn = new DataSet();
            DataTable dtTempData = new DataTable();
            DataRow drUploadNewRow = null;
            DataRow dataRow = null;

            dtTempData.Columns.Add(new DataColumn(DBColTransactionId, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColUserId, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColGroupId, typeof(string)));
            // Email and mobile are typed byte[] because they hold the output of
            // GenericMethods.Compress rather than text; the destination columns must accept binary
            // data.
            dtTempData.Columns.Add(new DataColumn(DBColEmail, typeof(byte[])));
            dtTempData.Columns.Add(new DataColumn(DBColMobile, typeof(byte[])));
            dtTempData.Columns.Add(new DataColumn(DBColEnteredBy, typeof(string)));

            int Count = dtDetails.Rows.Count;
            for (int i = 0; i < Count; i++)
            {
                dataRow = dtDetails.Rows[i];
                // This uses the shared ValidateDetails, which receives strUploadIdentifier to know
                // the upload kind, unlike the dedicated validators of the two methods above.
                if (ValidateDetails(objUser, dataRow, strUploadIdentifier))
                {
                    drUploadNewRow = dtTempData.NewRow();
                    drUploadNewRow[DBColTransactionId] = strTransactionId;
                    drUploadNewRow[DBColUserId] = dataRow[CSVColUserId];
                    drUploadNewRow[DBColGroupId] = dataRow[CSVColGroupId];
                    drUploadNewRow[DBColEmail] = GenericMethods.Compress(dataRow[CSVColContactEmailId].ToString().ToLower());
                    drUploadNewRow[DBColMobile] = GenericMethods.Compress(dataRow[CSVColContactMobileId].ToString());
                    drUploadNewRow[DBColEnteredBy] = strEnteredBy;
                    dtTempData.Rows.Add(drUploadNewRow);
                }
            }
            // An empty staging table skips all database work.
            if (dtTempData.Rows.Count > 0)
            {
                SqlBulkCopy objBulkCopyInsertData = new SqlBulkCopy(strWAConnection);
                // Contact rows are staged to their own table; column names must line up with the
                // mappings below.
                objBulkCopyInsertData.DestinationTableName = "dbo.tbl_WABulkUserContactDetails";
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTransactionId, DBColTransactionId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColUserId, DBColUserId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGroupId, DBColGroupId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColEmail, DBColEmail));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMobile, DBColMobile));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColEnteredBy, DBColEnteredBy));

                objBulkCopyInsertData.BulkCopyTimeout = 0;
                objBulkCopyInsertData.BatchSize = 5000;

                try
                {
                    // Writes in batches of 5,000 with no time limit; a failure closes the bulk
                    // copy and propagates unlogged.
                    objBulkCopyInsertData.WriteToServer(dtTempData);
                }
                finally
                {
                    objBulkCopyInsertData.Close();
                }
                objBulkCopyInsertData = null;

                SqlConnection objSqlConnection = null;
                SqlCommand objSqlCommand = null;
                SqlDataAdapter objAdapter = null;
                try
                {
                    // This procedure takes a fifth parameter, @RedisFlag, besides the transaction
                    // ID and uploader identity.
                    string strQuery = "Exec stp_WAUploadContactDetails @TransactionId, @UserId, @GroupId, @Category, @RedisFlag";
                    objSqlConnection = new SqlConnection(strWAConnection);
                    objSqlConnection.Open();
                    objSqlCommand = new SqlCommand(strQuery, objSqlConnection);
                    objSqlCommand.CommandTimeout = 0;
                    objSqlCommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@UserId", (object)objUser.UserId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@GroupId", (object)objUser.GroupId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@Category", (object)objUser.Category ?? string.Empty);
                    // Convert.ToString on a null object returns an empty string, so an unset
                    // config flag is sent as "" rather than null.
                    objSqlCommand.Parameters.AddWithValue("@RedisFlag", Convert.ToString((object)ConfigManager.USER_DATA_IN_REDIS_FLAG));
                    // Processing output is discarded; only the error log is returned.
                    objSqlCommand.ExecuteNonQuery();

                    strQuery = "Exec stp_GetErrorLogs @TransactionId, @EnteredBy";
                    objSqlCommand.CommandType = CommandType.Text;
                    objSqlCommand.CommandText = strQuery;
                    // Clearing drops the five earlier parameters, including @RedisFlag, before the
                    // two error-log parameters are added.
                    objSqlCommand.Parameters.Clear();
                    objSqlCommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@EnteredBy", (object)strEnteredBy ?? string.Empty);
                    objAdapter = new SqlDataAdapter(objSqlCommand);
                    // Fills dsReturn with one table per result set of stp_GetErrorLogs.
                    objAdapter.Fill(dsReturn);
                }
                catch (Exception ex)
                {
                    // Logs under this method's name and rethrows unchanged.
                    ErrorLog.WriteLog("User.cs", "UploadUserContactDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    throw;
                }
                finally
                {
                    if (objAdapter != null)
                        objAdapter.Dispose();
                    // Closes and disposes the connection only if it reached an open state.
                    if (objSqlConnection != null && objSqlConnection.State != ConnectionState.Closed)
                    {
                        objSqlConnection.Close();
                        objSqlConnection.Dispose();
                    }
                }
            }
            // Error-log tables, or none when nothing was staged.
            return dsReturn;
        }

        /// <summary>
        /// Method to upload bulk uploading of products allowed details
        /// </summary>
        /// <param name="objUser"></param>
        /// <param name="dtDetails"></param>
        /// <param name="strUploadIdentifier"></param>
        /// <param name="strTransactionId"></param>
        /// <param name="strEnteredBy"></param>
        /// <returns></returns>
        private DataSet UploadProductsAllowedDetails(AdminUser objUser, string strWAConnection, DataTable dtDetails, string strUploadIdentifier, string strTransactionId, string strEnteredBy)
        {
            // As with the other uploads, a sheet with no valid row returns an empty DataSet.
            DataSet dsReturn = new DataSet();
            DataTable dtTempData = new DataTable();
            DataRow drUploadNewRow = null;
            DataRow dataRow = null;

            dtTempData.Columns.Add(new DataColumn(DBColTransactionId, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColUserId, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColGroupId, typeof(string)));
            // The three allowed flags are staged as strings and copied as-is; this method applies
            // no Y/N check of its own.
            dtTempData.Columns.Add(new DataColumn(DBMFAllowed, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBIPOAllowed, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBBondAllowed, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColEnteredBy, typeof(string)));

            int Count = dtDetails.Rows.Count;
            for (int i = 0; i < Count; i++)
            {
                dataRow = dtDetails.Rows[i];
                // ValidateDetails decides each row using the upload identifier; rejected rows are
                // not staged.
                if (ValidateDetails(objUser, dataRow, strUploadIdentifier))
                {
                    drUploadNewRow = dtTempData.NewRow();
                    drUploadNewRow[DBColTransactionId] = strTransactionId;
                    drUploadNewRow[DBColUserId] = dataRow[CSVColUserId];
                    drUploadNewRow[DBColGroupId] = dataRow[CSVColGroupId];
                    // The flags are read by literal header text rather than CSVCol constants; a
                    // sheet lacking any of these three columns makes the DataRow indexer throw
                    // ArgumentException and aborts the upload before anything is staged.
                    drUploadNewRow[DBMFAllowed] = dataRow["MF Allowed"];
                    drUploadNewRow[DBIPOAllowed] = dataRow["IPO Allowed"];
                    drUploadNewRow[DBBondAllowed] = dataRow["Bond Allowed"];
                    drUploadNewRow[DBColEnteredBy] = strEnteredBy;

                    dtTempData.Rows.Add(drUploadNewRow);
                }
            }
            // No staged rows means no connection and no procedure calls.
            if (dtTempData.Rows.Count > 0)
            {
                SqlBulkCopy objBulkCopyInsertData = new SqlBulkCopy(strWAConnection);
                // Products-allowed rows go to their own staging table under this upload's
                // transaction ID.
                objBulkCopyInsertData.DestinationTableName = "dbo.tbl_WABulkUserProductsAllowed";
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTransactionId, DBColTransactionId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColUserId, DBColUserId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGroupId, DBColGroupId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBMFAllowed, DBMFAllowed));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBIPOAllowed, DBIPOAllowed));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBBondAllowed, DBBondAllowed));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColEnteredBy, DBColEnteredBy));

                objBulkCopyInsertData.BulkCopyTimeout = 0;
                objBulkCopyInsertData.BatchSize = 5000;

                try
                {
                    // Writes with no time limit in batches of 5,000; batches already sent remain
                    // if a later one fails.
                    objBulkCopyInsertData.WriteToServer(dtTempData);
                }
                finally
                {
                    objBulkCopyInsertData.Close();
                }
                objBulkCopyInsertData = null;

                SqlConnection objSqlConnection = null;
                SqlCommand objSqlCommand = null;
                SqlDataAdapter objAdapter = null;
                try
                {
                    // Like the contact upload, this procedure also takes @RedisFlag.
                    string strQuery = "Exec stp_WAUploadProductsAllowedDetails @TransactionId, @UserId, @GroupId, @Category, @RedisFlag";
                    objSqlConnection = new SqlConnection(strWAConnection);
                    objSqlConnection.Open();
                    objSqlCommand = new SqlCommand(strQuery, objSqlConnection);
                    objSqlCommand.CommandTimeout = 0;
                    objSqlCommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@UserId", (object)objUser.UserId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@GroupId", (object)objUser.GroupId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@Category", (object)objUser.Category ?? string.Empty);
                    // A null configuration flag becomes "" through Convert.ToString.
                    objSqlCommand.Parameters.AddWithValue("@RedisFlag", Convert.ToString((object)ConfigManager.USER_DATA_IN_REDIS_FLAG));
                    objSqlCommand.ExecuteNonQuery();

                    strQuery = "Exec stp_GetErrorLogs @TransactionId, @EnteredBy";
                    objSqlCommand.CommandType = CommandType.Text;
                    objSqlCommand.CommandText = strQuery;
                    objSqlCommand.Parameters.Clear();
                    objSqlCommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@EnteredBy", (object)strEnteredBy ?? string.Empty);

                    objAdapter = new SqlDataAdapter(objSqlCommand);
                    // The error-log procedure's result sets become the tables of dsReturn.
                    objAdapter.Fill(dsReturn);
                }
                catch (Exception ex)
                {
                    // Logs under this method's name and rethrows the original exception.
                    ErrorLog.WriteLog("User.cs", "UploadProductsAllowedDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    throw;
                }
                finally
                {
                    if (objAdapter != null)
                        objAdapter.Dispose();
                    // Connection cleanup runs only for a connection that is not already closed.
                    if (objSqlConnection != null && objSqlConnection.State != ConnectionState.Closed)
                    {
                        objSqlConnection.Close();
                        objSqlConnection.Dispose();
                    }
                }
            }
            // Returns the error-log tables or an empty DataSet.
            return dsReturn;
        }

        /// <summary>
        /// Method to upload bulk uploaded with second level auth details
        /// </summary>
        /// <param name="objUser"></param>
        /// <param name="strWAConnection"></param>
        /// <param name="dtDetails"></param>
        /// <param name="strUploadIdentifier"></param>
        /// <param name="strTransactionId"></param>
        /// <param name="strEnteredBy"></param>
        /// <returns></returns>
        private DataSet UploadSecondLevelAuthDetails(AdminUser objUser, string strWAConnection, DataTable dtDetails, string strUploadIdentifier, string strTransactionId, string strEnteredBy)
        {
            // An empty DataSet comes back when no row validates.
            DataSet dsReturn = new DataSet();
            DataTable dtTempData = new DataTable();
            DataRow drUploadNewRow = null;
            DataRow dataRow = null;

            dtTempData.Columns.Add(new DataColumn(DBColTransactionId, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColUserId, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColGroupId, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColTokenId, typeof(string)));
            // The vendor ID and the three status columns are typed int, so assigning sheet text
            // converts it; a value that cannot become an int makes the assignment throw and aborts
            // the upload before any row is staged.
            dtTempData.Columns.Add(new DataColumn(DBColVendorId, typeof(int)));
            dtTempData.Columns.Add(new DataColumn(DBColAuthStatus, typeof(int)));
            dtTempData.Columns.Add(new DataColumn(DBColLoginLevelStatus, typeof(int)));
            dtTempData.Columns.Add(new DataColumn(DBColTransactionLevelStatus, typeof(int)));
            dtTempData.Columns.Add(new DataColumn(DBColEnteredBy, typeof(string)));
            int Count = dtDetails.Rows.Count;
            // The sheet's column count decides whether an optional Status column is staged.
            // Exactly 8 columns adds it; any other count leaves it out of the staging table, the
            // row copy and the bulk-copy mappings alike, and the three cols == 8 checks must stay
            // in step.
            int cols = dtDetails.Columns.Count;
            if (cols == 8)
                dtTempData.Columns.Add(new DataColumn(DBColStatus, typeof(int)));

            for (int i = 0; i < Count; i++)
            {
                dataRow = dtDetails.Rows[i];
                // Shared ValidateDetails with the upload identifier; invalid rows are skipped.
                if (ValidateDetails(objUser, dataRow, strUploadIdentifier))
                {
                    drUploadNewRow = dtTempData.NewRow();
                    drUploadNewRow[DBColTransactionId] = strTransactionId;
                    drUploadNewRow[DBColUserId] = dataRow[CSVColUserId];
                    drUploadNewRow[DBColGroupId] = dataRow[CSVColGroupId];
                    // Token, vendor, application-allowed, login-level and transaction-level values
                    // are copied from their sheet columns into the staged columns, with int
                    // conversion for all but the token.
                    drUploadNewRow[DBColTokenId] = dataRow[CSVColToken];
                    drUploadNewRow[DBColVendorId] = dataRow[CSVColVendor];
                    drUploadNewRow[DBColAuthStatus] = dataRow[CSVColApplicationAllowed];
                    drUploadNewRow[DBColLoginLevelStatus] = dataRow[CSVColLoginLevelStatus];
                    drUploadNewRow[DBColTransactionLevelStatus] = dataRow[CSVColTransLevelStatus];
                    drUploadNewRow[DBColEnteredBy] = strEnteredBy;
                    if (cols == 8)
                    {
                        // A blank or DBNull Status (Convert.ToString turns DBNull into "") leaves
                        // the staged column DBNull instead of converting "" to int, which would
                        // throw; a Status of "1" is stored as 1.
                        if (Convert.ToString(dataRow["Status"]) != "")
                            drUploadNewRow[DBColStatus] = dataRow["Status"];
                    }
                    dtTempData.Rows.Add(drUploadNewRow);
                }
            }

            // Skips all database work when nothing validated.
            if (dtTempData.Rows.Count > 0)
            {
                SqlBulkCopy objBulkCopyInsertData = new SqlBulkCopy(strWAConnection);
                // Second-level auth rows go to their own staging table.
                objBulkCopyInsertData.DestinationTableName = "dbo.tbl_WADumpSecondLevelAuthDetails";
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTransactionId, DBColTransactionId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColUserId, DBColUserId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGroupId, DBColGroupId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTokenId, DBColTokenId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColVendorId, DBColVendorId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColAuthStatus, DBColAuthStatus));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColLoginLevelStatus, DBColLoginLevelStatus));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTransactionLevelStatus, DBColTransactionLevelStatus));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColEnteredBy, DBColEnteredBy));
                // The Status mapping is added only when dtTempData has that column, since mapping
                // a missing source column makes WriteToServer throw.
                if (cols == 8)
                {
                    objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColStatus, DBColStatus));
                }

                objBulkCopyInsertData.BulkCopyTimeout = 0;
                objBulkCopyInsertData.BatchSize = 5000;

                try
                {
                    // Batches of 5,000 with no timeout; a failure propagates unlogged after the
                    // bulk copy is closed.
                    objBulkCopyInsertData.WriteToServer(dtTempData);
                }
                finally
                {
                    objBulkCopyInsertData.Close();
                }
                objBulkCopyInsertData = null;

                SqlConnection objSqlConnection = null;
                SqlCommand objSqlCommand = null;
                SqlDataAdapter objAdapter = null;
                try
                {
                    // Takes @RedisFlag in addition to the transaction ID and uploader identity.
                    string strQuery = "Exec stp_WAUploadSecondLevelAuthDetails @TransactionId, @UserId, @GroupId, @Category, @RedisFlag";
                    objSqlConnection = new SqlConnection(strWAConnection);
                    objSqlConnection.Open();
                    objSqlCommand = new SqlCommand(strQuery, objSqlConnection);
                    objSqlCommand.CommandTimeout = 0;
                    objSqlCommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@UserId", (object)objUser.UserId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@GroupId", (object)objUser.GroupId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@Category", (object)objUser.Category ?? string.Empty);
                    // An unset flag is sent as an empty string.
                    objSqlCommand.Parameters.AddWithValue("@RedisFlag", Convert.ToString((object)ConfigManager.USER_DATA_IN_REDIS_FLAG));
                    objSqlCommand.ExecuteNonQuery();

                    strQuery = "Exec stp_GetErrorLogs @TransactionId, @EnteredBy";
                    objSqlCommand.CommandType = CommandType.Text;
                    objSqlCommand.CommandText = strQuery;
                    objSqlCommand.Parameters.Clear();
                    objSqlCommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@EnteredBy", (object)strEnteredBy ?? string.Empty);
                    objAdapter = new SqlDataAdapter(objSqlCommand);
                    // Each result set of the error-log query becomes a table in dsReturn.
                    objAdapter.Fill(dsReturn);
                }
                catch (Exception ex)
                {
                    // Logs with this method's name and rethrows.
                    ErrorLog.WriteLog("User.cs", "UploadSecondLevelAuthDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    throw;
                }
                finally
                {
                    if (objAdapter != null)
                        objAdapter.Dispose();
                    // Closes and disposes only a connection that was opened.
                    if (objSqlConnection != null && objSqlConnection.State != ConnectionState.Closed)
                    {
                        objSqlConnection.Close();
                        objSqlConnection.Dispose();
                    }
                }
            }
            // Error-log tables, or an empty DataSet when nothing was staged.
            return dsReturn;
        }

        /// <summary>
        /// Method to upload bulk user MCT Channel Mapping details
        /// </summary>
        /// <param name="objUser"></param>
        /// <param name="strWAConnection"></param>
        /// <param name="dtDetails"></param>
        /// <param name="strUploadIdentifier"></param>
        /// <param name="strTransactionId"></param>
        /// <param name="strEnteredBy"></param>
        /// <returns></returns>
        private DataSet UploadUserMCTChannelMapping(AdminUser objUser, string strWAConnection, DataTable dtDetails, string strUploadIdentifier, string strTransactionId, string strEnteredBy)
        {
            // Returns an empty DataSet when no row validates.
            DataSet dsReturn = new DataSet();
            DataTable dtTempData = new DataTable();
            DataRow drUploadNewRow = null;
            DataRow dataRow = null;

            dtTempData.Columns.Add(new DataColumn(DBColTransactionId, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColUserId, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColGroupId, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColMsgCatTemplateName, typeof(string)));
            dtTempData.Columns.Add(new DataColumn(DBColChannelName, typeof(string)));
            // MCT status and nAction are typed int here, unlike the string nAction in the mapping
            // upload, so the values copied from Status and Action must convert to integers.
            dtTempData.Columns.Add(new DataColumn(DBColMCTStatus, typeof(int)));
            dtTempData.Columns.Add(new DataColumn("nAction", typeof(int)));
            dtTempData.Columns.Add(new DataColumn(DBColEnteredBy, typeof(string)));
            // The online option is filled only for channel names that contain C_S_ONLINE; other
            // rows leave it DBNull.
            dtTempData.Columns.Add(new DataColumn(DBColOnlineOption, typeof(string)));

            int Count = dtDetails.Rows.Count;
            for (int i = 0; i < Count; i++)
            {
                dataRow = dtDetails.Rows[i];
                // Four key fields are uppercased in the caller's row before validation, so the
                // validator and the channel-name comparisons below both work on the uppercased
                // text, and the caller's table keeps the change.
                dataRow[CSVColUserId] = dataRow[CSVColUserId].ToString().ToUpper();
                dataRow[CSVColGroupId] = dataRow[CSVColGroupId].ToString().ToUpper();
                dataRow[CSVColMsgCatTemplateName] = dataRow[CSVColMsgCatTemplateName].ToString().ToUpper();
                dataRow[CSVColChannelName] = dataRow[CSVColChannelName].ToString().ToUpper();

                // An Action of "0" forces Status to "0" in the caller's row before validation, so
                // both the validator and the staged row carry status 0 whatever the sheet said;
                // the sheet needs both "Action" and "Status" columns.
                if (dataRow["Action"].ToString() == "0")
                {
                    dataRow["Status"] = "0";
                }

                // ValidateDetails sees the row after the uppercasing and the forced status;
                // rejected rows are dropped.
                if (ValidateDetails(objUser, dataRow, strUploadIdentifier))
                {
                    drUploadNewRow = dtTempData.NewRow();
                    drUploadNewRow[DBColTransactionId] = strTransactionId;
                    drUploadNewRow[DBColUserId] = dataRow[CSVColUserId];
                    drUploadNewRow[DBColGroupId] = dataRow[CSVColGroupId];
                    drUploadNewRow[DBColMsgCatTemplateName] = dataRow[CSVColMsgCatTemplateName];
                    drUploadNewRow[DBColChannelName] = dataRow[CSVColChannelName];
                    // Channel names containing C_S_ONLINE are split into the base name C_S_ONLINE
                    // plus an online-option code; the equality tests below are ordinal and
                    // case-sensitive.
                    if (drUploadNewRow[DBColChannelName].ToString().Contains(C_S_ONLINE))
                    {
                        // A channel equal to C_S_ONLINEP is stored as C_S_ONLINE with option
                        // C_V_ONLINEP; C_S_ONLINEB and C_S_ONLINEPB follow the same pattern with
                        // their own codes.
                        if (drUploadNewRow[DBColChannelName].ToString().Equals(C_S_ONLINEP))
                        {
                            drUploadNewRow[DBColChannelName] = C_S_ONLINE;
                            drUploadNewRow[DBColOnlineOption] = C_V_ONLINEP;
                        }
                        else if (drUploadNewRow[DBColChannelName].ToString().Equals(C_S_ONLINEB))
                        {
                            drUploadNewRow[DBColChannelName] = C_S_ONLINE;
                            drUploadNewRow[DBColOnlineOption] = C_V_ONLINEB;
                        }
                        else if (drUploadNewRow[DBColChannelName].ToString().Equals(C_S_ONLINEPB))
                        {
                            drUploadNewRow[DBColChannelName] = C_S_ONLINE;
                            drUploadNewRow[DBColOnlineOption] = C_V_ONLINEPB;
                        }
                        else if (drUploadNewRow[DBColChannelName].ToString().Equals(C_S_ONLINE))
                        {
                            // The plain C_S_ONLINE name keeps its text and gets option "0".
                            drUploadNewRow[DBColChannelName] = C_S_ONLINE;
                            drUploadNewRow[DBColOnlineOption] = "0";
                        }
                        else
                        {
                            // Any other name containing C_S_ONLINE keeps its text unchanged and
                            // also gets option "0".
                            drUploadNewRow[DBColChannelName] = drUploadNewRow[DBColChannelName].ToString();
                            drUploadNewRow[DBColOnlineOption] = "0";
                        }
                    }
                    // Status and Action go into int columns; an Action of "1" is stored as 1, and
                    // a value that cannot convert throws, aborting the upload before any row is
                    // staged.
                    drUploadNewRow[DBColMCTStatus] = dataRow["Status"];
                    drUploadNewRow["nAction"] = dataRow["Action"];
                    drUploadNewRow[DBColEnteredBy] = strEnteredBy;

                    dtTempData.Rows.Add(drUploadNewRow);
                }
            }
            // Nothing staged means no bulk copy and no procedure calls.
            if (dtTempData.Rows.Count > 0)
            {
                SqlBulkCopy objBulkCopyInsertData = new SqlBulkCopy(strWAConnection);
                // MCT channel mapping rows go to their own staging table; the nine mappings below
                // cover every staging column.
                objBulkCopyInsertData.DestinationTableName = "dbo.tbl_WABulkUserMCTChannelMappingDetails";
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTransactionId, DBColTransactionId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColUserId, DBColUserId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGroupId, DBColGroupId));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMsgCatTemplateName, DBColMsgCatTemplateName));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColChannelName, DBColChannelName));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMCTStatus, DBColMCTStatus));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping("nAction", "nAction"));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColEnteredBy, DBColEnteredBy));
                objBulkCopyInsertData.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColOnlineOption, DBColOnlineOption));

                objBulkCopyInsertData.BulkCopyTimeout = 0;
                objBulkCopyInsertData.BatchSize = 5000;

                try
                {
                    // Batches of 5,000 with no time limit; a failure closes the bulk copy and
                    // propagates without the error-log entry.
                    objBulkCopyInsertData.WriteToServer(dtTempData);
                }
                finally
                {
                    objBulkCopyInsertData.Close();
                }
                objBulkCopyInsertData = null;

                SqlConnection objSqlConnection = null;
                SqlCommand objSqlCommand = null;
                SqlDataAdapter objAdapter = null;
                try
                {
                    // This procedure takes no @RedisFlag, only the transaction ID and uploader
                    // identity.
                    string strQuery = "Exec stp_WAUploadUserMCTChannelMappingDetails @TransactionId, @UserId, @GroupId, @Category";
                    objSqlConnection = new SqlConnection(strWAConnection);
                    objSqlConnection.Open();
                    objSqlCommand = new SqlCommand(strQuery, objSqlConnection);
                    objSqlCommand.CommandTimeout = 0;
                    objSqlCommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@UserId", (object)objUser.UserId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@GroupId", (object)objUser.GroupId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@Category", (object)objUser.Category ?? string.Empty);
                    // Any result sets from processing are discarded.
                    objSqlCommand.ExecuteNonQuery();

                    strQuery = "Exec stp_GetErrorLogs @TransactionId, @EnteredBy";
                    objSqlCommand.CommandType = CommandType.Text;
                    objSqlCommand.CommandText = strQuery;
                    // Clears the four processing parameters before the error-log query.
                    objSqlCommand.Parameters.Clear();
                    objSqlCommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? string.Empty);
                    objSqlCommand.Parameters.AddWithValue("@EnteredBy", (object)strEnteredBy ?? string.Empty);

                    objAdapter = new SqlDataAdapter(objSqlCommand);
                    // The error-log procedure's result sets become the tables returned to the
                    // caller.
                    objAdapter.Fill(dsReturn);
                }
                catch (Exception ex)
                {
                    // Logs with this method's name and rethrows the original exception.
                    ErrorLog.WriteLog("User.cs", "UploadUserMCTChannelMapping", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    throw;
                }
                finally
                {
                    if (objAdapter != null)
                        objAdapter.Dispose();
                    // The connection is closed and disposed only when it is not already closed.
                    if (objSqlConnection != null && objSqlConnection.State != ConnectionState.Closed)
                    {
                        objSqlConnection.Close();
                        objSqlConnection.Dispose();
                    }
                }
            }
            // Error-log tables after processing, or an empty DataSet when nothing validated.
            return dsReturn;
        }
        #endregion


    }
}
