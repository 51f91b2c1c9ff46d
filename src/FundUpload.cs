/*
 * Turns CSV upload tables into fund movements and user bank mappings for an admin user. Errors for
 * each client are collected in a table with ClientId, GroupId and ErrorMessage columns, which is
 * returned as the only table of the response DataSet. SaveUploadedData first checks each row in
 * memory, stages the rows that pass under one transaction id per call, and lets a web-admin
 * procedure check them again. By upload identifier it then stages them on the PG and manager
 * databases ("1") or on PG only ("2"), or withdraws them row by row against live balances ("4",
 * "5"). SaveUploaded handles identifier "3" through the thread-static result table.
 */
#region USING DIRECTIVES

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;
using LORVETRO.GenericDBManipulation;
using eBuzzBL;

#endregion USING DIRECTIVES
namespace LORVETRO.UserBL
{
    /// <summary>
    /// Business Class for Upload Funds Transfer
    /// </summary>
    public class FundUpload : BaseUser
    {
        #region DECLARATIONS

        /// <summary>Transaction Id database column name</summary>
        private const string DBColTransactionId = "sTransactionId";
        /// <summary>Client Id database column name</summary>
        private const string DBColClientId = "sClientId";
        /// <summary>User Id database column name</summary>
        private const string DBColUserId = "sUserId";
        /// <summary>Group Id database column name</summary>
        private const string DBColGroupId = "sGroupId";
        /// <summary>Entered By database column name</summary>
        private const string DBColEnteredBy = "sEnteredBy";
        /// <summary>Product Code database column name</summary>
        private const string DBColProductCode = "nProductCode";
        /// <summary>Amount database column name</summary>
        private const string DBColAmount = "nAmount";
        /// <summary>Txn Ref No database column name</summary>
        private const string DBColTxnRefNo = "sTxnRefNo";
        /// <summary>Template Id database column name</summary>
        private const string DBColTemplateId = "sTemplateId";

        /// <summary>User Id CSV column name</summary>
        private const string CSVColUserId = "UserId";
        /// <summary>Group Id CSV column name</summary>
        private const string CSVColGroupId = "GroupId";
        /// <summary>Product CSV column name</summary>
        private const string CSVColProduct = "Product";
        /// <summary>Amount CSV column name</summary>
        private const string CSVColAmount = "Amount";
        /// <summary>Template Id CSV column name</summary>
        private const string CSVColTemplateId = "TemplateId";

        /// <summary>
        /// Shared by the bank-mapping upload within one thread, so that uploads running at the same
        /// time keep their own results. SaveUploaded recreates it, and ValidateUserBankMapping
        /// appends to it, so the two must run in that order.
        /// </summary>
        [ThreadStatic]
        private static DataTable dtUploadResult;
        /// <summary>
        /// Holds the error text for the bank-mapping row being checked. It is null on every new
        /// thread until ValidateUserBankMapping assigns a fresh builder for each row.
        /// ValidateDetails declares a local of the same name, so fund uploads never touch this
        /// field.
        /// </summary>
        [ThreadStatic]
        private static System.Text.StringBuilder sbErrorReport = null;

        /// <summary>
        /// Maps each withdrawal product id (nFromProductId) to its upper-cased name. It is static,
        /// so every thread shares it for the life of the process. GetFundWithdrawalProducts only
        /// adds ids not yet present, so a name loaded once is never replaced. Withdrawal validation
        /// checks names against the values, and SaveUploadedData turns a name back into an id by
        /// taking the first entry whose value matches.
        /// </summary>
        private static Dictionary<int, string> dcFundWithdrawProducts = new Dictionary<int, string>();

        #endregion DECLARATIONS

        #region UPLOAD FUND TRANSFER DETAILS

        /// <summary>
        /// Method to Upload the Fund Transfer Details
        /// </summary>
        /// <param name="strUploadIdentifier">Upload Identifier 0 or 1 or 2 (0 - All, 1-ODIN, 2-Non-ODIN)</param>
        /// <param name="dtDetails">Data Table contains the Fund Transfer data from CSV File</param>
        /// <param name="objUser">Admin User Object</param>
        /// <param name="dtUploadResult">Data Table contains the either error report or success</param>
        /// <param name="strManagerIP">Client's Manager IP</param>
        /// <param name="strManagerVersion">Manager Version</param>
        /// <returns>Generic Response object which contains the Status as either Success or Failure</returns>
        public static GenericResponse SaveUploadedData(string strUploadIdentifier, DataTable dtDetails, AdminUser objUser, DataTable dtUploadResult, string strManagerConn, string strManagerIP, string strManagerVersion = "")
        {          
            // Only the identifier "1" and "2" paths fill this. The withdrawal paths write their
            // errors straight into dtUploadResult, so for them it stays an empty DataSet and the
            // status checks further down do nothing.
            DataSet dsUploadStatus = new DataSet();
            GenericResponse objResponse = new GenericResponse();

            StringBuilder sbQuery = new StringBuilder(string.Empty);
            Database database = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);

            string strUser = objUser.UserId;
            // Tags every staged row of this call and is passed to each procedure along with it.
            // The format gives the user id, an underscore and 14 digits for day, month, year,
            // hour, minute and second. Two uploads by the same user within the same second
            // therefore get the same id.
            string strTransactionId = strUser + "_" + System.DateTime.Now.ToString("ddMMyyyyHHmmss");
            string strWAConnection = GenericConfigManager.WEBADMIN_CONN_STRING;
            string strPGConnection = GenericConfigManager.PG_CONN_STRING;
            DataTable dtUploadedData = new DataTable();
            DataRow drRow = null, drDetails = null;

            // The column names equal the destination column names, which every
            // SqlBulkCopyColumnMapping below relies on. nProductCode is typed int and nAmount
            // double, so the DataColumn converts values assigned as strings on assignment.
            dtUploadedData.Columns.Add(new DataColumn(DBColTransactionId, typeof(string)));
            dtUploadedData.Columns.Add(new DataColumn(DBColClientId, typeof(string)));
            dtUploadedData.Columns.Add(new DataColumn(DBColGroupId, typeof(string)));
            dtUploadedData.Columns.Add(new DataColumn(DBColProductCode, typeof(int)));
            dtUploadedData.Columns.Add(new DataColumn(DBColAmount, typeof(Double)));
            dtUploadedData.Columns.Add(new DataColumn(DBColEnteredBy, typeof(string)));

            int intDetailsCount = dtDetails.Rows.Count;
            // The product map has to be loaded before the loop. ValidateDetails checks withdrawal
            // product names against it, and the row builder below resolves ids from it. Other
            // identifiers never read it.
            if (strUploadIdentifier == "4" || strUploadIdentifier == "5")
            {
                GetFundWithdrawalProducts();
            }

            for (int intDetailsCounter = 0; intDetailsCounter < intDetailsCount; intDetailsCounter++)
            {
                drDetails = dtDetails.Rows[intDetailsCounter];

                // dtUploadResult here is the caller's table, passed in as a parameter; it hides
                // the static field of the same name. It must already have ClientId, GroupId and
                // ErrorMessage columns, because ValidateDetails writes to them by name. A row that
                // fails has already been reported there with all its messages and is left out of
                // the staging table.
                if (ValidateDetails(drDetails, dtUploadResult, strUploadIdentifier))
                {
                    drRow = dtUploadedData.NewRow();
                    drRow[DBColTransactionId] = strTransactionId;
                    // User and group ids are upper-cased for storage. Error rows keep the values
                    // as typed in the CSV.
                    drRow[DBColClientId] = drDetails[CSVColUserId].ToString().ToUpper();
                    drRow[DBColGroupId] = drDetails[CSVColGroupId].ToString().ToUpper();
                    if (strUploadIdentifier == "4" || strUploadIdentifier == "5")
                    {
                        // For withdrawals the product name is matched case-insensitively, with
                        // "MF" widened to "MUTUAL FUND" exactly as ValidateDetails does, so a name
                        // that passed validation finds an id. With no match, FirstOrDefault yields
                        // a default pair whose key is 0.
                        string strProductName = drDetails[CSVColProduct].ToString().ToUpper();
                        strProductName = strProductName == "MF" ? "MUTUAL FUND" : strProductName;
                        drRow[DBColProductCode] = dcFundWithdrawProducts.FirstOrDefault(x => x.Value == strProductName).Key;
                    }
                    else
                    {
                        // Other identifiers only let "MF" and "IPO" through validation, so one of
                        // these branches always sets the code: 8 for MF, 7 for IPO. These are the
                        // two ids that GetBalanceAmount and UploadFundWithdrawalDetails send down
                        // their separate MF/IPO path. The column converts the strings to int.
                        if (drDetails[CSVColProduct].ToString().ToUpper() == "MF")
                            drRow[DBColProductCode] = "8";
                        else if(drDetails[CSVColProduct].ToString().ToUpper() == "IPO")
                            drRow[DBColProductCode] = "7";
                    }
                    // The amount is stored after GenericMethods.ConvertToPaisa.
                    // UploadFundWithdrawalDetails compares it with a balance passed through the
                    // same conversion and divides by 100 when it builds the notification text.
                    drRow[DBColAmount] = GenericMethods.ConvertToPaisa(Convert.ToDouble(drDetails[CSVColAmount]));
                    drRow[DBColEnteredBy] = strUser;

                    dtUploadedData.Rows.Add(drRow);
                }
            }

            // With no valid rows nothing is staged or called, and the response carries only the
            // validation errors.
            if (dtUploadedData.Rows.Count > 0)
            {

                // ValidateUserDetails returns the rows the web-admin procedure accepts as table 0,
                // which replaces the local staging table, and its rejections as table 1.
                // DataTable.Merge matches columns by name and adds any column the target lacks, so
                // extra columns from the procedure widen the result table.
                DataSet dsResult = ValidateUserDetails(objUser, dtUploadedData, strTransactionId, strManagerIP);
                dtUploadedData = dsResult.Tables[0];
                dtUploadResult.Merge(dsResult.Tables[1]);

                #region CALL PROC TO UPLOAD THE DETAILS AFTER VALIDATION
                // Each branch also needs at least one row left after the server check. Any
                // identifier other than "1", "2", "4" or "5" stages and checks the rows but moves
                // nothing.
                if (strUploadIdentifier.Equals("1") && dtUploadedData.Rows.Count > 0)
                {
                    dsUploadStatus = UploadODINUserDetails(strPGConnection, dtUploadedData, strTransactionId, strUser, dtUploadResult, strManagerConn);
                }
                else if (strUploadIdentifier.Equals("2") && dtUploadedData.Rows.Count > 0)
                {
                    dsUploadStatus = UploadNonODINUserDetails(strPGConnection, dtUploadedData, strTransactionId, strUser, dtUploadResult);
                }
                else if (strUploadIdentifier.Equals("4") && dtUploadedData.Rows.Count > 0)
                {
                    // Withdrawals return nothing and add their own error rows to dtUploadResult.
                    // true selects the ODIN handling for identifier "4", and false below selects
                    // the non-ODIN handling for "5".
                    UploadFundWithdrawalDetails(strPGConnection, dtUploadedData, strTransactionId, strUser, strManagerConn, strManagerVersion, strManagerIP, true, dtUploadResult);
                }
                else if (strUploadIdentifier.Equals("5") && dtUploadedData.Rows.Count > 0)
                {
                    UploadFundWithdrawalDetails(strPGConnection, dtUploadedData, strTransactionId, strUser, strManagerConn, strManagerVersion, strManagerIP, false, dtUploadResult);
                }

                // A single row whose ErrorMessage, trimmed and upper-cased, reads "NO USERS FOUND
                // TO INSERT OR UPDATE" is dropped. Any other single row, and every table with more
                // rows, is merged whole. The one-row check needs table 0 to have an ErrorMessage
                // column.
                if (dsUploadStatus != null && dsUploadStatus.Tables.Count > 0)
                {
                    if (dsUploadStatus.Tables[0].Rows.Count > 0)
                    {
                        if (dsUploadStatus.Tables[0].Rows.Count == 1)
                        {
                            if (dsUploadStatus.Tables[0].Rows[0]["ErrorMessage"].ToString().Trim().ToUpper() != "NO USERS FOUND TO INSERT OR UPDATE")
                            {
                                dtUploadResult.Merge(dsUploadStatus.Tables[0]);
                            }
                        }
                        else
                        {
                            dtUploadResult.Merge(dsUploadStatus.Tables[0]);
                        }
                    }
                }

                #endregion CALL PROC TO UPLOAD THE DETAILS AFTER VALIDATION
            }

            // The result table is wrapped in a fresh DataSet as its only table. DataSet.Tables.Add
            // throws when a table already belongs to another DataSet, so the caller's table must
            // not be in one.
            dsUploadStatus = new DataSet();
            dsUploadStatus.Tables.Add(dtUploadResult);
            objResponse.ResponseDataset = dsUploadStatus;
            return objResponse;
        }

        /// <summary>
        /// Method to Upload the Funds Transfer Details
        /// </summary>
        /// <param name="strPGConnection">Contains the connection string for PG Database</param>
        /// <param name="dtUploadData">Contains the required Uploaded Data as table</param>
        /// <param name="strTransactionId">Contains the Transaction Id which made for Unique Execution of procedure</param>
        /// <param name="strEnteredBy">Contains the Entered By value which is nothing but Logged in User Id</param>
        /// <param name="dtUploadResult">Data Table contains the either error report or success</param>
        private static DataSet UploadODINUserDetails(string strPGConnection, DataTable dtUploadData, string strTransactionId, string strEnteredBy, DataTable dtUploadResult, string strManagerConn)
        {
            // Stages the rows on the PG database and runs stp_WAUploadPGFundDetails. It then bulk
            // copies that procedure's second table, which carries an sTxnRefNo for each row, to
            // the manager database and runs stp_WAUploadODINFundDetails there. The manager
            // procedure's result is returned, with the PG procedure's first table merged into it.
            // Procedure failures are logged and rethrown, and bulk copy failures propagate as they
            // are. SaveUploadedData catches neither, so either one ends the whole upload.
            DataSet dsUploadStatus = new DataSet();
            DataSet dsPGUploadResponse = new DataSet();

            // SqlBulkCopy opens its own connection from the string. Rows go in batches of 5000, so
            // 12,000 rows are sent as 5,000, 5,000 and 2,000. No transaction option is set, so
            // batches already written stay in the table if a later one fails.
            SqlBulkCopy copy = new SqlBulkCopy(strPGConnection);
            copy.DestinationTableName = "dbo.tbl_WABulkPGFundUpload";
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTransactionId, DBColTransactionId));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColClientId, DBColClientId));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGroupId, DBColGroupId));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColProductCode, DBColProductCode));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColAmount, DBColAmount));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColEnteredBy, DBColEnteredBy));
            // Zero means no time limit, here and for every command timeout in this class. A slow
            // server therefore blocks the request instead of timing out.
            copy.BulkCopyTimeout = 0;
            copy.BatchSize = 5000;
            try
            {
                copy.WriteToServer(dtUploadData);
            }
            finally
            {
                // Closing in finally releases the bulk copy's connection even when WriteToServer
                // throws; the exception still propagates.
                copy.Close();
            }
            copy = null;
            SqlConnection PGConnection = null;
            SqlCommand PGCommand = null;
            SqlDataAdapter PGAdapter = null;

            SqlConnection managerConnection = null;
            SqlCommand managerCommand = null;
            SqlDataAdapter managerAdapter = null;

            try
            {
                string strQuery = "Exec stp_WAUploadPGFundDetails @sTransactionId, @sEnteredBy";

                PGConnection = new SqlConnection(strPGConnection);
                PGConnection.Open();
                PGCommand = new SqlCommand(strQuery, PGConnection);
                PGCommand.CommandTimeout = 0;
                // A null transaction id or user is sent as an empty string, so both parameters
                // always carry a value.
                PGCommand.Parameters.AddWithValue("@sTransactionId", strTransactionId ?? string.Empty);
                PGCommand.Parameters.AddWithValue("@sEnteredBy", strEnteredBy ?? string.Empty);
                PGAdapter = new SqlDataAdapter(PGCommand);
                // Fill keeps every result set the procedure returns. Table 0 ends up in the
                // returned messages, and table 1 feeds the manager copy below.
                PGAdapter.Fill(dsPGUploadResponse);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("FundUpload.cs", "stp_WAUploadPGFundDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                throw;
            }
            finally
            {
                PGAdapter?.Dispose();
                // The guard skips closing when construction or Open failed. The adapter is
                // disposed either way.
                if (PGConnection != null && PGConnection.State != ConnectionState.Closed)
                {
                    PGConnection.Close();
                    PGConnection.Dispose();
                }
            }

            // The PG procedure must return at least two tables. SqlBulkCopy throws if any mapped
            // source column, including sTxnRefNo, is missing from the second one.
            DataTable dtUploadToOms = dsPGUploadResponse.Tables[1];

            // Uses the same staging shape as the PG copy plus the transaction reference, written
            // through the client's manager connection string.
            copy = new SqlBulkCopy(strManagerConn);
            copy.DestinationTableName = "dbo.tbl_WABulkODINFundUpload";
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTransactionId, DBColTransactionId));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColClientId, DBColClientId));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGroupId, DBColGroupId));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColProductCode, DBColProductCode));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColAmount, DBColAmount));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColEnteredBy, DBColEnteredBy));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTxnRefNo, DBColTxnRefNo));
            copy.BulkCopyTimeout = 0;
            copy.BatchSize = 5000;
            try
            {
                copy.WriteToServer(dtUploadToOms);
            }
            finally
            {
                copy.Close();
            }
            copy = null;

            try
            {
                string strQuery = "Exec stp_WAUploadODINFundDetails @sTransactionId, @sEnteredBy";

                managerConnection = new SqlConnection(strManagerConn);
                managerConnection.Open();
                managerCommand = new SqlCommand(strQuery, managerConnection);
                managerCommand.CommandTimeout = 0;
                managerCommand.Parameters.AddWithValue("@sTransactionId", strTransactionId ?? string.Empty);
                managerCommand.Parameters.AddWithValue("@sEnteredBy", strEnteredBy ?? string.Empty);
                managerAdapter = new SqlDataAdapter(managerCommand);
                // This manager result becomes the method's return value.
                managerAdapter.Fill(dsUploadStatus);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("FundUpload.cs", "stp_WAUploadODINFundDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                throw;
            }
            finally
            {
                managerAdapter?.Dispose();
                if (managerConnection != null && managerConnection.State != ConnectionState.Closed)
                {
                    managerConnection.Close();
                    managerConnection.Dispose();
                }
            }

            // The PG messages are kept only when both procedures returned tables and both first
            // tables have rows; otherwise the PG table is dropped. Both DataSets were filled by a
            // SqlDataAdapter, so both first tables are named "Table". Merge therefore appends the
            // PG rows into table 0 instead of adding a second table, and SaveUploadedData sees the
            // combined row count.
            if (dsPGUploadResponse != null && dsPGUploadResponse.Tables.Count > 0 && dsUploadStatus != null && dsUploadStatus.Tables.Count > 0)
            {
                if (dsUploadStatus.Tables[0].Rows.Count > 0 && dsPGUploadResponse.Tables[0].Rows.Count > 0)
                {
                    if (dsUploadStatus.Tables[0].Rows.Count == 1 && dsPGUploadResponse.Tables[0].Rows.Count == 1)
                    {
                        dsUploadStatus.Merge(dsPGUploadResponse.Tables[0]);
                    }
                    else
                    {
                        dsUploadStatus.Merge(dsPGUploadResponse.Tables[0]);
                    }
                }
            }

            return dsUploadStatus;
        }

        /// <summary>
        /// Method to Upload the Funds Transfer Details
        /// </summary>
        /// <param name="strPGConnection">Contains the connection string for PG Database</param>
        /// <param name="dtUploadData">Contains the required Uploaded Data as table</param>
        /// <param name="strTransactionId">Contains the Transaction Id which made for Unique Execution of procedure</param>
        /// <param name="strEnteredBy">Contains the Entered By value which is nothing but Logged in User Id</param>
        /// <param name="dtUploadResult">Data Table contains the either error report or success</param>
        private static DataSet UploadNonODINUserDetails(string strPGConnection, DataTable dtUploadData, string strTransactionId, string strEnteredBy, DataTable dtUploadResult)
        {
            // Runs only the PG stage it shares with UploadODINUserDetails: a bulk copy into
            // tbl_WABulkPGFundUpload, then stp_WAUploadPGFundDetails. The procedure's whole result
            // is returned, and SaveUploadedData reads only its table 0. Failures are logged under
            // this method's name and rethrown.
            DataSet dsUploadStatus = new DataSet();

            SqlBulkCopy copy = new SqlBulkCopy(strPGConnection);
            copy.DestinationTableName = "dbo.tbl_WABulkPGFundUpload";
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTransactionId, DBColTransactionId));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColClientId, DBColClientId));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGroupId, DBColGroupId));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColProductCode, DBColProductCode));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColAmount, DBColAmount));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColEnteredBy, DBColEnteredBy));
            copy.BulkCopyTimeout = 0;
            copy.BatchSize = 5000;
            try
            {
                copy.WriteToServer(dtUploadData);
            }
            finally
            {
                copy.Close();
            }
            copy = null;
            SqlConnection PGConnection = null;
            SqlCommand PGCommand = null;
            SqlDataAdapter PGAdapter = null;

            try
            {
                string strQuery = "Exec stp_WAUploadPGFundDetails @sTransactionId, @sEnteredBy";

                PGConnection = new SqlConnection(strPGConnection);
                PGConnection.Open();
                PGCommand = new SqlCommand(strQuery, PGConnection);
                PGCommand.CommandTimeout = 0;
                PGCommand.Parameters.AddWithValue("@sTransactionId", strTransactionId ?? string.Empty);
                PGCommand.Parameters.AddWithValue("@sEnteredBy", strEnteredBy ?? string.Empty);
                PGAdapter = new SqlDataAdapter(PGCommand);
                PGAdapter.Fill(dsUploadStatus);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("FundUpload.cs", "UploadNonODINUserDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                throw;
            }
            finally
            {
                PGAdapter?.Dispose();
                if (PGConnection != null && PGConnection.State != ConnectionState.Closed)
                {
                    PGConnection.Close();
                    PGConnection.Dispose();
                }
            }

            return dsUploadStatus;
        }
        /// <summary>
        /// List the products for Fund Withdrawal
        /// </summary>
        private static void GetFundWithdrawalProducts()
        {
            // Loads the map with stp_PGGetWithdrawProductMaster, passing "A". Any failure is
            // logged and swallowed, leaving the map as it was. If the map was still empty, every
            // product under identifiers "4" and "5" then fails validation with "Product not
            // configured for Fund withdrawal".
            try
            {
                Database database = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true);
                DataSet response = new DataSet();
                response = database.ExecuteDataSet("stp_PGGetWithdrawProductMaster", "A");
                if (response != null && response.Tables.Count > 0)
                {
                    // Uploads running at the same time load the shared map one after the other.
                    lock (dcFundWithdrawProducts)
                    {
                        foreach (DataRow row in response.Tables[0].Rows)
                        {
                            // Keys already present are skipped. A reload after the first call
                            // therefore adds only new ids and never throws on duplicates.
                            if (!dcFundWithdrawProducts.ContainsKey(Convert.ToInt32(row["nFromProductId"])))
                                dcFundWithdrawProducts.Add(Convert.ToInt32(row["nFromProductId"]), Convert.ToString(row["sProductName"]).ToUpper());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("FundUpload.cs", "GetFundWithdrawalProducts", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
        }

        /// <summary>
        /// Calculates the balance amount for fund withdrawal
        /// </summary>
        /// <returns>Double type value</returns>
        private static double GetBalanceAmount(string strUserId, string strGroupId, int intProductId, string strManagerConn, string strManagerVersion)
        {
            // Works out the withdrawable balance as the smallest balance across the product's
            // mapped periodicities. For products other than 7 and 8 it then applies the reserve
            // block. Any failure inside the try, including a missing table or column, is logged
            // and gives 0, and the reserve block keeps 0 at 0.
            double dAmount = 0;
            try
            {
                Database database = null;
                database = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true);
                // Enterprise Library passes the values to the procedure's parameters by position.
                // Each returned nPGPeriodicityId is appended with a comma, so ids 1, 2 and 5 build
                // "1,2,5,", which the Remove below trims to "1,2,5".
                var periodicityResponse = database.ExecuteDataSet("stp_GetMappedPeriodicity", intProductId, strManagerVersion);
                string strPeriodicity = string.Empty;
                if (periodicityResponse != null)
                {
                    // A non-null result is taken to have a table 0.
                    for (int i = 0; i < periodicityResponse.Tables[0].Rows.Count; i++)
                    {
                        strPeriodicity = strPeriodicity + periodicityResponse.Tables[0].Rows[i]["nPGPeriodicityId"] + ",";
                    }
                }

                DataSet response = null;
                // If no periodicity rows came back, the string is empty and Remove(-1) throws. The
                // catch below then logs it and sets the balance to 0.
                strPeriodicity = strPeriodicity.Remove(strPeriodicity.Length - 1);

                // Products other than 7 and 8 read the manager database's RMS funds view for the
                // user and group. Products 7 and 8 read the PG balance for that product, and the
                // periodicity list becomes the product id itself, so the filter keeps rows whose
                // nPeriodicity equals 7 or 8.
                if (intProductId != 7 && intProductId != 8)
                {
                    database = DatabaseFactory.CreateDatabase(strManagerConn, true);
                    response = database.ExecuteDataSet("stp_RMSBasedFundsViewForAll", strUserId, strGroupId);
                }
                else
                {
                    database = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true);
                    response = database.ExecuteDataSet("stp_PGGetAvailableProductBalanceForMFIPO", strUserId, strGroupId, intProductId);
                    strPeriodicity = intProductId.ToString();
                }
                if (response != null)
                {
                    if (response.Tables[0].Rows.Count > 0)
                    {
                        // DataTable.Select with a filter such as "nPeriodicity in (1,2,5)" keeps
                        // only mapped periodicities. The amount is read from column index 1, so
                        // the procedures' second column must hold the balance.
                        DataRow[] rows = response.Tables[0].Select("nPeriodicity in (" + strPeriodicity + ")");

                        // Starting from the first match, the loop keeps the smallest value:
                        // matches of 500.00 and 320.50 give 320.50. With no match the balance
                        // stays 0.
                        if (rows.Length != 0)
                            dAmount = Convert.ToDouble(rows[0][1]);

                        for (int i = 0; i < rows.Length; i++)
                        {
                            if (dAmount > Convert.ToDouble(rows[i][1]))
                            {
                                dAmount = Convert.ToDouble(rows[i][1]);
                            }
                        }
                    }
                    else
                    {
                        dAmount = 0;
                    }
                }
                else
                {
                    dAmount = 0;
                }
                // A null response reaches this line and throws, and the catch turns that into 0 as
                // well.
                response.Dispose();
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("FundUpload.cs", "GetBalanceAmount", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                dAmount = 0;
            }

            // This runs outside the try, so a reserve setting that cannot be parsed throws to the
            // caller. The reserve result is a "0.00"-formatted string converted back, so the
            // balance comes back rounded to two decimals.
            if (intProductId != 7 && intProductId != 8)
            {
                dAmount = Convert.ToDouble(TradingReserveBlockBalance(dAmount).ResponseObject);
            }

            return dAmount;
        }
        /// <summary>
        /// If reserve block is enabled, Block the given percentage (in the config)
        /// amount from prodcut's available balance
        /// </summary>
        /// <param name="dTradingAvailableFund"></param>
        /// <returns>Generic response type call</returns>
        private static GenericResponse TradingReserveBlockBalance(double dTradingAvailableFund)
        {
            // Subtracts the larger of a percentage of the balance and an absolute amount, both
            // read from configuration, then floors the result at 0. With settings 5 and 300, a
            // balance of 10000 loses 500 and gives "9500.00". A balance of 2000 loses 300, since
            // 5% is only 100, and gives "1700.00". A balance of 200 gives "0.00". Empty settings
            // count as 0 and leave the balance unchanged.
            GenericResponse response = new GenericResponse();

            string strReserveBlockPercentage = ConfigManager.RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_PERCENTAGE.Trim();
            string strReserveBlockAbsolute = ConfigManager.RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_ABSOLUTE.Trim();

            double dReserveBlockPercentage = 0;
            int iReserveBlockAbsolute = 0;
            double dReserveBlockPercentageWorth = 0;
            double availableBalance = dTradingAvailableFund;
            if (strReserveBlockPercentage.Length != 0)
            {
                // The percentage may have decimals, but the absolute value must parse as a whole
                // number. Text that does not parse throws a FormatException, which this method
                // does not catch.
                dReserveBlockPercentage = Convert.ToDouble(strReserveBlockPercentage);
                dReserveBlockPercentageWorth = (dReserveBlockPercentage * availableBalance) / 100;
            }
            if (strReserveBlockAbsolute.Length != 0)
            {
                iReserveBlockAbsolute = Convert.ToInt32(strReserveBlockAbsolute);
            }
            // On a tie the absolute branch runs, which subtracts the same amount.
            if (dReserveBlockPercentageWorth > iReserveBlockAbsolute) //Percent - Value
            {
                availableBalance = availableBalance - dReserveBlockPercentageWorth;
            }
            else
            {
                availableBalance = availableBalance - iReserveBlockAbsolute;
            }
            if (availableBalance < 0)
            {
                availableBalance = 0;
            }
            response.ResponseObject = availableBalance.ToString("0.00");

            return response;
        }
        /// <summary>
        /// method to get the fund withdrawal configuration
        /// </summary>
        /// <returns>Generic Response type of call</returns>
        public static GenericResponse GetFundWithdrawConfig()
        {
            // Status is true whenever a DataSet comes back, even one with no rows. Only a null
            // result sets false and adds the WA320 message. UploadFundWithdrawalDetails reads
            // sProductId and dtCutOffTime from the dataset's table 0.
            GenericResponse response = new GenericResponse();
            response.Messages = new List<String>();
            Database database = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true);
            response.ResponseDataset = database.ExecuteDataSet("stp_GetFundWithdrawConfig");
            if (response.ResponseDataset != null)
            {
                response.ResponseStatus = true;
            }
            else
            {
                response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA320"));
            }
            return response;
        }
        /// <summary>
        /// method to validate fund withdrawal cut off time
        /// </summary>
        /// <param name="strCutOffTime">string type of parameter</param>
        /// <returns>boolean type of call</returns>
        private static bool ValidateCutOffTime(string strCutOffTime)
        {
            // Returns true once the cut-off has passed. Both times are cut to hours and minutes,
            // and only a strictly later time counts. With a cut-off of "15:30", 15:30:59 gives
            // false and 15:31 gives true. A null or empty cut-off gives false, meaning no limit.
            // Text that Convert.ToDateTime cannot parse throws to the caller.
            bool bStatus = false;
            TimeSpan nowTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 0);
            if (!string.IsNullOrEmpty(strCutOffTime))
            {
                DateTime dtMaxTime = Convert.ToDateTime(strCutOffTime);
                TimeSpan maxTime = new TimeSpan(dtMaxTime.Hour, dtMaxTime.Minute, 0);

                if (TimeSpan.Compare(nowTime, maxTime).Equals(1))
                    bStatus = true;
            }
            return bStatus;
        }
        /// <summary>
        /// Upload method to withdraw funds
        /// </summary>
        /// <param name="strPGConnection">PG connection string</param>
        /// <param name="dtUploadData">Data table containing user, group, product and amount</param>
        /// <param name="strTransactionId">System generated transaction id</param>
        /// <param name="strEnteredBy">Current Logged in Username</param>
        /// <param name="strManagerConn">Selected client's manager database connection</param>
        /// <param name="strManagerVersion">Selected client's manager version</param>
        /// <param name="strManagerIP">Selected client's manager IP</param>
        /// <param name="bODINUser">Either ODIN user or Non ODIN user, true if ODIN user, false if Non ODIN user</param>
        /// <param name="dtUploadResult">Result containing the error messages</param>
        private static void UploadFundWithdrawalDetails(string strPGConnection, DataTable dtUploadData, string strTransactionId, string strEnteredBy, string strManagerConn, string strManagerVersion, string strManagerIP, bool bODINUser, DataTable dtUploadResult)
        {
            // Withdraws the staged rows one at a time. For each row it reads the balance, applies
            // the optional product cut-off and the amount rule, then books the withdrawal in its
            // own transactions. When that succeeds it marks the request and sends a notification.
            // A problem in one row becomes an error row for that client, and the loop goes on. An
            // exception outside a row's inner try ends the loop and adds one generic row with
            // empty ids. Rows are added by position, so the result table's first three columns
            // must be ClientId, GroupId and ErrorMessage.
            try
            {
                clsPGFundAllocation objFundWithdrawal = new clsPGFundAllocation();
                // A null or "OFF" setting means withdrawals go through ODIN. In that case an ODIN
                // upload first asks for the manager's status. Anything but "0" stops the whole
                // upload with one error row before any row is touched.
                if (ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN == null || ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN == "OFF")
                {
                    if (bODINUser && objFundWithdrawal.GetManagerStatus(GenericConfigManager.WEBADMIN_CONN_STRING, strManagerIP) != "0") // If 0 manager service is running
                    {
                        dtUploadResult.Rows.Add(string.Empty, string.Empty, "Service is not running. Please contact administrator");
                        return;
                    }
                }

                // With no config DataSet, or one with no tables, nothing is withdrawn and a single
                // error row with empty ids is added.
                DataSet dsWithdrawConfig = GetFundWithdrawConfig().ResponseDataset;
                if (dsWithdrawConfig != null && dsWithdrawConfig.Tables.Count > 0)
                {
                    // These connection and command objects serve every row. Each row sets the
                    // connection string and opens the connection, and the row's finally closes and
                    // disposes them again.
                    SqlConnection ODINConnection = new SqlConnection();
                    SqlCommand ODINCommand = new SqlCommand();
                    SqlTransaction ODINTransaction = null;

                    SqlConnection PGConnection = new SqlConnection();
                    SqlCommand PGCommand = new SqlCommand();
                    SqlTransaction PGTransaction = null;

                    Database PGdatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true);
                    String strDealerID = String.Empty;
                    // Only ODIN uploads look up the manager's dealer id, which prefixes every
                    // GWRmsNo. For non-ODIN uploads, or when the scalar is null, it stays empty
                    // and GWRmsNo starts with an underscore.
                    if (bODINUser)
                    {
                        Database database = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                        Object objDealerId = database.ExecuteScalar("stp_GetManagerDealerID", strManagerIP);
                        if (objDealerId != null)
                            strDealerID = Convert.ToString(objDealerId);
                    }

                    foreach (DataRow row in dtUploadData.Rows)
                    {
                        // These are staging values: the upper-cased ids, the product code and the
                        // amount after ConvertToPaisa.
                        string strUserId = Convert.ToString(row[DBColClientId]);
                        string strGroupId = Convert.ToString(row[DBColGroupId]);
                        int intProductId = Convert.ToInt32(row[DBColProductCode]);
                        double dAmount = Convert.ToDouble(row[DBColAmount]);

                        // The balance goes through the same ConvertToPaisa as the requested
                        // amount, so both sides of the comparisons below use one unit. An
                        // exception here is outside the row's inner try, so it ends the whole
                        // upload.
                        double dAvailableBalance = GetBalanceAmount(strUserId, strGroupId, intProductId, strManagerConn, strManagerVersion);
                        dAvailableBalance = GenericMethods.ConvertToPaisa(dAvailableBalance);
                        // With the setting "ON", the config row for this product decides the
                        // cut-off. RowFilter compares sProductId as text, as in "sProductId in
                        // ('8')", and is reset for each row on the table's shared DefaultView.
                        // When there is no config row the row goes on.
                        if (PGConfigManager.PRODUCTWISE_FUND_WITHDRAWAL_CUTOFF == "ON")
                        {
                            DataView dvFilteredData = dsWithdrawConfig.Tables[0].DefaultView;
                            dvFilteredData.RowFilter = "sProductId in ('" + intProductId.ToString() + "')";
                            if (dvFilteredData != null && dvFilteredData.ToTable().Rows.Count > 0)
                            {
                                // The first matching row's cut-off is used. A DBNull becomes an
                                // empty string, which ValidateCutOffTime treats as no limit.
                                String strCutOffTime = Convert.ToString(dvFilteredData.ToTable().Rows[0]["dtCutOffTime"]);
                                if (ValidateCutOffTime(strCutOffTime))
                                {
                                    dtUploadResult.Rows.Add(strUserId, strGroupId, String.Format(MsgManager.GetMsgCodeValue("PG09"), strCutOffTime));
                                    continue;
                                }
                            }
                        }

                        // A fresh object for each row keeps the previous row's allocation fields
                        // from carrying over.
                        objFundWithdrawal = new clsPGFundAllocation();
                        // With "OFF", a request above the balance is rejected with PG10. With any
                        // other value the request is cut down to the balance: a request of 50000
                        // against 30000 withdraws 30000, while a balance of 0 or less is still
                        // rejected. A request equal to the balance passes either way.
                        if (PGConfigManager.FUND_WITHDRAWAL_TOTAL_AMT_VIA_UPLOAD == "OFF")
                        {
                            if (dAmount > dAvailableBalance)
                            {
                                dtUploadResult.Rows.Add(strUserId, strGroupId, MsgManager.GetMsgCodeValue("PG10"));
                                continue;
                            }
                        }
                        else
                        {
                            if (dAmount > dAvailableBalance)
                            {
                                if (dAvailableBalance <= 0)
                                {
                                    dtUploadResult.Rows.Add(strUserId, strGroupId, MsgManager.GetMsgCodeValue("PG10"));
                                    continue;
                                }
                                else
                                {
                                    dAmount = dAvailableBalance;
                                }
                            }
                        }

                        string strQuery = "";
                        bool bPGCommitted = false;

                        try
                        {
                            // Each row gets its own transaction on the PG database, and also on the
                            // manager database for ODIN users. A failure in one row, including
                            // opening its connections, is rolled back without touching the other
                            // rows.
                            if (bODINUser)
                            {
                                ODINConnection.ConnectionString = strManagerConn;
                                ODINConnection.Open();
                                ODINTransaction = ODINConnection.BeginTransaction();
                                ODINCommand.Connection = ODINConnection;
                                ODINCommand.CommandTimeout = 0;
                                ODINCommand.Transaction = ODINTransaction;
                            }
                            PGConnection.ConnectionString = GenericConfigManager.PG_CONN_STRING;
                            PGConnection.Open();
                            PGTransaction = PGConnection.BeginTransaction();
                            PGCommand.Connection = PGConnection;
                            PGCommand.CommandTimeout = 0;
                            PGCommand.Transaction = PGTransaction;

                            // The reference comes from stp_GetUniqueID 12 inside the PG
                            // transaction. That one value ties together the request rows, every
                            // GWRmsNo, the status updates and the notification.
                            strQuery = "Exec stp_GetUniqueID 12";
                            PGCommand.CommandType = CommandType.Text;
                            PGCommand.CommandText = strQuery;
                            string strTxnRefNo = PGCommand.ExecuteScalar().ToString();
                            // Both commands get the same four parameters, even when only the PG
                            // command will run. A text command may declare parameters its
                            // statement does not use.
                            foreach (SqlCommand sqlCommand in new SqlCommand[] { PGCommand, ODINCommand })
                            {
                                sqlCommand.Parameters.Clear();
                                sqlCommand.Parameters.AddWithValue("@sUserId", strUserId);
                                sqlCommand.Parameters.AddWithValue("@sGroupId", strGroupId);
                                sqlCommand.Parameters.AddWithValue("@sTxnRefNo", strTxnRefNo);
                                sqlCommand.Parameters.AddWithValue("@sEnteredBy", strEnteredBy ?? string.Empty);
                            }
                            // The amount is booked as a negative value, so 30000 becomes -30000.
                            // The product id and amount go into the statement text as literals,
                            // while the ids, reference and entered-by go as parameters.
                            int intProd = intProductId;
                            double dFundAmount = 0;
                            dFundAmount = -1 * dAmount;
                            string strResult = string.Empty;
                            bool bSuccess = false;

                            // Read through its own connection, outside the row transactions. It is
                            // fetched for every product but used only on the path for products
                            // other than 7 and 8. When it is null or has no rows, nothing is
                            // booked and bSuccess stays false. The near-empty transactions then
                            // commit, and the row is reported as an error.
                            var periodicityResponse = PGdatabase.ExecuteDataSet("stp_GetMappedPeriodicity", intProductId, strManagerVersion);
                            if (intProductId != 7 && intProductId != 8)
                            {
                                if (periodicityResponse != null)
                                {
                                    // There is one pass per mapped periodicity. The suffix i keeps
                                    // each GWRmsNo distinct: reference 12345 with dealer D1 gives
                                    // D1_12345_0, D1_12345_1 and so on.
                                    for (int i = 0; i < periodicityResponse.Tables[0].Rows.Count; i++)
                                    {
                                        objFundWithdrawal.DealerId = strUserId;
                                        objFundWithdrawal.GroupId = strGroupId;
                                        objFundWithdrawal.ClientRmsNo = strTxnRefNo.Trim();
                                        objFundWithdrawal.GWRmsNo = strDealerID + "_" + strTxnRefNo.Trim() + "_" + i.ToString();
                                        objFundWithdrawal.Amount = dFundAmount;
                                        objFundWithdrawal.UtilizedAmount = 0;
                                        objFundWithdrawal.Periodicity = Convert.ToInt64(periodicityResponse.Tables[0].Rows[i]["nPGPeriodicityId"].ToString());
                                        objFundWithdrawal.ManagerId = strManagerIP;
                                        objFundWithdrawal.DealerCode = "";
                                        objFundWithdrawal.ErrMessage = "";

                                        // The withdrawal request is inserted once, on the first
                                        // periodicity. Its last argument is 1 when withdrawals go
                                        // through ODIN and 0 when they are disallowed, matching
                                        // the branch taken below. ODIN uploads run the same
                                        // statement on the manager database inside its
                                        // transaction.
                                        if (i == 0)
                                        {
                                            strQuery = "Exec stp_PGInsertFundWithdrawalRequest " + intProd + ", " + intProd + ", ";
                                            strQuery += "@sUserId, " + dFundAmount + ", @sTxnRefNo, ";
                                            strQuery += "@sEnteredBy, @sGroupId, '', ''";
                                            if (ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN == null || ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN == "OFF")
                                                strQuery += ",1";
                                            else
                                                strQuery += ",0";
                                            PGCommand.CommandText = strQuery;
                                            PGCommand.ExecuteNonQuery();
                                            if (bODINUser)
                                            {
                                                ODINCommand.CommandText = strQuery;
                                                ODINCommand.ExecuteNonQuery();
                                            }
                                        }

                                        // When withdrawal through ODIN is allowed, each
                                        // periodicity is sent to OMS and bSuccess keeps the last
                                        // result. Otherwise a negative fund allocation is booked
                                        // locally for each periodicity.
                                        if (ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN == null || ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN == "OFF")
                                            bSuccess = objFundWithdrawal.SendDataToOMS(strManagerVersion);
                                        else
                                        {
                                            bSuccess = true;
                                            // Each periodicity gets its own allocation row with
                                            // the negative amount, type 'FA' and that
                                            // periodicity's id.
                                            strQuery = "Exec stp_PGInsertFundAllocationRequest " + intProd + ", @sUserId, ";
                                            strQuery += dFundAmount + ", @sTxnRefNo, 'FA', ";
                                            strQuery += "@sEnteredBy, @sGroupId, " + objFundWithdrawal.Periodicity + ", 0";
                                            PGCommand.CommandText = strQuery;
                                            PGCommand.ExecuteNonQuery();
                                            if (bODINUser)
                                            {
                                                ODINCommand.CommandText = strQuery;
                                                ODINCommand.ExecuteNonQuery();
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // MF/IPO withdrawals do not go to OMS. The request is inserted and
                                // the funds are moved in the same transaction, so bSuccess is always
                                // true on this path.
                                strQuery = "Exec stp_PGInsertFundWithdrawalRequest " + intProd + ", " + intProd + ", ";
                                strQuery += "@sUserId, " + dFundAmount + ", @sTxnRefNo, ";
                                strQuery += "@sEnteredBy, @sGroupId";
                                PGCommand.CommandText = strQuery;
                                PGCommand.ExecuteNonQuery();
                                if (bODINUser)
                                {
                                    ODINCommand.CommandText = strQuery;
                                    ODINCommand.ExecuteNonQuery();
                                }

                                // The product id appears three times in the move statement. The
                                // request insert above uses the shorter form, without the two
                                // trailing arguments of the other path.
                                strQuery = "Exec stp_PGMoveFunds " + intProd + ", " + intProd + ", ";
                                strQuery += "@sUserId, " + dFundAmount + ", @sTxnRefNo, ";
                                strQuery += "'FA', @sEnteredBy, @sGroupId," + intProd;
                                PGCommand.CommandText = strQuery;
                                PGCommand.ExecuteNonQuery();
                                if (bODINUser)
                                {
                                    ODINCommand.CommandText = strQuery;
                                    ODINCommand.ExecuteNonQuery();
                                }
                                bSuccess = true;
                            }

                            // The manager transaction is committed before the PG transaction. If
                            // the PG commit then fails, the catch below rolls back what is not yet
                            // committed and reports the row.
                            if (bODINUser)
                                ODINTransaction.Commit();
                            PGTransaction.Commit();
                            bPGCommitted = true;

                            // The status updates run after both commits, on their own connections,
                            // so they are not part of the row transactions. For ODIN uploads the
                            // manager copy is set to "P" only when the PG update reports true.
                            if (bSuccess)
                            {
                                if (bODINUser)
                                {
                                    if (objFundWithdrawal.UpdateFundWithdrawalStatus(GenericConfigManager.PG_CONN_STRING, strUserId, strTxnRefNo.Trim(), "P", 1))
                                    {
                                        objFundWithdrawal.UpdateFundWithdrawalStatusInManager(strManagerConn, strUserId, strTxnRefNo.Trim(), "P", 1);
                                    }
                                }
                                else
                                {
                                    objFundWithdrawal.UpdateFundWithdrawalStatus(GenericConfigManager.PG_CONN_STRING, strUserId, strTxnRefNo.Trim(), "P", 1);
                                }

                                // Turns the booked amount back for the message: -30000 gives
                                // "300", and -30050 gives "300.5", since Convert.ToString drops
                                // trailing zeros.
                                string strWithdrawalAmt = Convert.ToString(dFundAmount * -1 / 100);
                                string strWithdrawalStatus = "Initiated";
                                string strWithdrawalDate = System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                                string strProduct = GenericMethods.GetProductName(Convert.ToString(intProd), "");

                                Message.SendFundWithdraw(strUserId, strGroupId, strProduct, strWithdrawalAmt, strWithdrawalDate, strWithdrawalStatus, strTxnRefNo);
                            }
                            else
                            {
                                // Reached when SendDataToOMS returned false for the last
                                // periodicity, or when no periodicity existed. The row's
                                // transactions have already committed by then.
                                dtUploadResult.Rows.Add(strUserId, strGroupId, "Error occurred, while Withdrawing Funds");
                            }
                        }
                        catch (Exception)
                        {
                            // A failure before the PG commit rolls back what is still open and
                            // records a generic error for that client. A committed (or an earlier
                            // row's) transaction has no connection left; a failure after the PG
                            // commit leaves the row booked.
                            if (bODINUser && ODINTransaction?.Connection != null)
                            {
                                ODINTransaction.Rollback();
                            }
                            if (PGTransaction?.Connection != null)
                            {
                                PGTransaction.Rollback();
                            }
                            if (!bPGCommitted)
                            {
                                dtUploadResult.Rows.Add(strUserId, strGroupId, "Error occurred, while Withdrawing Funds");
                            }
                        }
                        finally
                        {
                            // Runs for every row, so each row starts with closed connections,
                            // including the ODIN ones that a non-ODIN upload never opens.
                            ODINCommand.Dispose();
                            if (ODINConnection.State != ConnectionState.Closed)
                                ODINConnection.Close();
                            ODINConnection.Dispose();

                            PGCommand.Dispose();
                            if (PGConnection.State != ConnectionState.Closed)
                                PGConnection.Close();
                            PGConnection.Dispose();
                        }
                    }
                }
                else
                {
                    dtUploadResult.Rows.Add(string.Empty, string.Empty, "Product not configured for Fund withdrawal");
                }
            }
            catch (Exception)
            {
                dtUploadResult.Rows.Add(string.Empty, string.Empty, "Error occurred, while Withdrawing funds");
            }
        }
        /// <summary>
        /// Method to Validate the Case Fund Transfer Details
        /// </summary>
        /// <param name="drUploadDetails">Row contains the required Uploaded Data as row</param>
        /// <param name="dtUploadResult">Data Table contains the either error report or success</param>
        /// <returns>Boolean which status of the user as either valid or invalid</returns>
        private static bool ValidateDetails(DataRow drUploadDetails, DataTable dtUploadResult, string strUploadIdentifier)
        {
            // Checks one CSV row and collects every failure, not just the first, joined with " |
            // ". An empty user id with amount "-5" yields "User Id is not provided | Amount can
            // not be less than or equal zero | ". User and group ids must be 1 to 10 characters
            // and pass GenericMethods.IsAlphaAndNumeric. A failing row is added to the given
            // result table and false is returned. The builder is local and hides the static field
            // of the same name.
            bool bValidationStatus = true;
            string strValue = string.Empty;
            StringBuilder sbErrorReport = new StringBuilder(string.Empty);

            string strUserId = drUploadDetails[CSVColUserId].ToString();
            string strGroupId = drUploadDetails[CSVColGroupId].ToString();
            string strProduct = drUploadDetails[CSVColProduct].ToString();
            string strAmount = drUploadDetails[CSVColAmount].ToString();           

            // User Id validation
            if (strUserId.Length == 0)
            {
                sbErrorReport.Append("User Id is not provided | ");
                bValidationStatus = false;
            }
            else if (strUserId.Length > 10)
            {
                sbErrorReport.Append("User Id cannot be of more than " + 10 + " characters | ");
                bValidationStatus = false;
            }
            else if (!GenericMethods.IsAlphaAndNumeric(strUserId))
            {
                sbErrorReport.Append("User Id should contain only alphanumeric characters | ");
                bValidationStatus = false;
            }

            // Group Id validation
            if (strGroupId.Length == 0)
            {
                sbErrorReport.Append("Group Id is not provided | ");
                bValidationStatus = false;
            }
            else if (strGroupId.Length > 10)
            {
                sbErrorReport.Append("Group Id cannot be of more than " + 10 + " characters | ");
                bValidationStatus = false;
            }
            else if (!GenericMethods.IsAlphaAndNumeric(strGroupId))
            {
                sbErrorReport.Append("Group Id should contain only alphanumeric characters | ");
                bValidationStatus = false;
            }

            // Mode 4 accepts any product found in the withdrawal product map. "MF" in any case is
            // widened to "MUTUAL FUND" before the lookup.
            if (strUploadIdentifier == "4")
            {
                strProduct = strProduct.ToUpper() == "MF" ? "MUTUAL FUND" : strProduct;
                if (strProduct.Length == 0)
                {
                    sbErrorReport.Append("Product is not provided | ");
                    bValidationStatus = false;
                }
                else if (!dcFundWithdrawProducts.ContainsValue(strProduct.ToUpper()))
                {
                    sbErrorReport.Append("Product not configured for Fund withdrawal | ");
                    bValidationStatus = false;
                }
            }
            else if (strUploadIdentifier == "5")
            {
                // Identifier "5" needs the name to be in the withdrawal map and also limits it to
                // MUTUAL FUND or IPO. "IPO" must therefore be in the map too.
                strProduct = strProduct.ToUpper() == "MF" ? "MUTUAL FUND" : strProduct;
                if (strProduct.Length == 0)
                {
                    sbErrorReport.Append("Product is not provided | ");
                    bValidationStatus = false;
                }
                else
                {
                    if (!dcFundWithdrawProducts.ContainsValue(strProduct.ToUpper()))
                    {
                        sbErrorReport.Append("Product not configured for Fund withdrawal | ");
                        bValidationStatus = false;
                    }
                    else if (strProduct.ToUpper() != "MUTUAL FUND" && strProduct.ToUpper() != "IPO")
                    {
                        sbErrorReport.Append("Product cannot be other than IPO/MF | ");
                        bValidationStatus = false;
                    }
                }
            }
            else
            {
                // Product validation
                if (strProduct.Length == 0)
                {
                    sbErrorReport.Append("Product is not provided | ");
                    bValidationStatus = false;
                }
                else if (strProduct.ToUpper() != "MF" && strProduct.ToUpper() != "IPO")
                {
                    sbErrorReport.Append("Product cannot be other than IPO/MF | ");
                    bValidationStatus = false;
                }
            }

            // Runs for every identifier. Under "4" and "5" an "MF" product has already been
            // widened to "MUTUAL FUND"; elsewhere it is still "MF", so both spellings are caught.
            // While only RTA direct transfer mode is active, every MF row fails.
            if ((strProduct.ToUpper() == "MF" || strProduct.ToUpper() == "MUTUAL FUND"))
            {
                if (MFConfigManager.IS_ONLY_RTA_DIRECT_TRANSFER_MODE)
                {
                    sbErrorReport.Append("Fund Upload is not allowed when only RTA Direct Transfer mode is active | ");
                    bValidationStatus = false;
                }
            }

            // Amount validation
            if (strAmount.Length == 0)
            {
                sbErrorReport.Append("Amount is not provided | ");
                bValidationStatus = false;
            }
            else
            {
                double dAmount;

                // With the default number styles, text with a thousands separator or an exponent
                // such as "1e3" also parses. Only positive values pass. The length check works on
                // the raw text: "12345678901.25" has 14 characters and passes, while
                // "123456789012.50" has 15 and fails.
                if (double.TryParse(strAmount, out dAmount))
                {
                    if (dAmount > 0)
                    {
                        if (strAmount.Length > 14)
                        {
                            sbErrorReport.Append("Amount should be in 11,2 decimal format | ");
                            bValidationStatus = false;
                        }
                        else if (!GenericMethods.IsDecimalDigits(dAmount, 2))
                        {
                            sbErrorReport.Append("Amount should have max 2 decimals | ");
                            bValidationStatus = false;
                        }
                    }
                    else
                    {
                        sbErrorReport.Append("Amount can not be less than or equal zero | ");
                        bValidationStatus = false;
                    }
                }
                else
                {
                    sbErrorReport.Append("Amount contains invalid characters | ");
                    bValidationStatus = false;
                }
            }

            if (!bValidationStatus)
            {
                // The reported ids are read by position, from columns 0 and 1, and as typed. The
                // CSV table must have UserId and GroupId first for the report to show the ids that
                // were checked.
                DataRow drNew = dtUploadResult.NewRow();

                drNew["ClientId"] = drUploadDetails[0];
                drNew[CSVColGroupId] = drUploadDetails[1];
                drNew["ErrorMessage"] = sbErrorReport.ToString();
                dtUploadResult.Rows.Add(drNew);
            }

            return bValidationStatus;
        }
        /// <summary>
        /// Checks whether the user is valid or not
        /// </summary>
        /// <param name="objUser">Admin User Object</param>
        /// <returns>Data Set which contains the validated details and the error report</returns>
        private static DataSet ValidateUserDetails(AdminUser objUser, DataTable dtUploadData, string strTransactionId, string strManagerIP)
        {
            // Stages the rows in tbl_WABulkUserFundDetails through the admin user's own web-admin
            // connection string. It then runs stp_WAUploadFundDetails through the configured
            // web-admin connection, with the transaction id, the admin's ids, the category and the
            // manager IP. SaveUploadedData takes table 0 as accepted rows and table 1 as errors,
            // so the procedure must return both. Table 0 is later bulk copied with the same column
            // mappings. Procedure failures are logged and rethrown.
            DataSet dsUploadStatus = new DataSet();
            SqlBulkCopy copy = new SqlBulkCopy(objUser.UserInfo.WEBADMINConString);
            copy.DestinationTableName = "dbo.tbl_WABulkUserFundDetails";
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTransactionId, DBColTransactionId));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColClientId, DBColClientId));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGroupId, DBColGroupId));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColProductCode, DBColProductCode));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColAmount, DBColAmount));
            copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColEnteredBy, DBColEnteredBy));
            copy.BulkCopyTimeout = 0;
            copy.BatchSize = 5000;
            try
            {
                copy.WriteToServer(dtUploadData);
            }
            finally
            {
                copy.Close();
            }
            copy = null;
            SqlConnection connection = null;
            SqlCommand command = null;
            SqlDataAdapter adapter = null;

            try
            {
                // The category goes into the statement text as a literal; the other values go as
                // parameters.
                string strQuery = "Exec stp_WAUploadFundDetails @sTransactionId, @sUserId, @sGroupId, " + objUser.Category + " ,@sManagerIP";

                connection = new SqlConnection(GenericConfigManager.WEBADMIN_CONN_STRING);
                connection.Open();
                command = new SqlCommand(strQuery, connection);
                command.CommandTimeout = 0;
                command.Parameters.AddWithValue("@sTransactionId", strTransactionId ?? string.Empty);
                command.Parameters.AddWithValue("@sUserId", objUser.UserId ?? string.Empty);
                command.Parameters.AddWithValue("@sGroupId", objUser.GroupId ?? string.Empty);
                command.Parameters.AddWithValue("@sManagerIP", strManagerIP ?? string.Empty);
                adapter = new SqlDataAdapter(command);
                adapter.Fill(dsUploadStatus);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("FundUpload.cs", "ValidateUserDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                throw;
            }
            finally
            {
                adapter?.Dispose();
                if (connection != null && connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }

            return dsUploadStatus;
        }
        #endregion UPLOAD FUND TRANSFER DETAILS

        #region UPLOAD USER BANK MAPPING DETAILS
        /// <summary>
        /// Method to Upload the User Mapping Details
        /// </summary>
        /// <param name="strUploadIdentifier">Upload Identifier 0 or 1 or 2</param>
        /// <param name="dtDetails">Data Table contains the User Bank Mapping data from CSV File</param>
        /// <param name="objUser">Admin User Object</param>
        /// <returns>Generic Response object which contains the Status as either Success or Failure</returns>
        public static GenericResponse SaveUploaded(string strUploadIdentifier, DataTable dtDetails, AdminUser objUser)
        {
            // Recreates the thread-static result table first, so each call starts with no errors
            // and with a table that belongs to no DataSet yet. Only identifier "3" uploads
            // anything; any other identifier returns an empty result table. From the upload's
            // result, table 1 holds the error log rows and is filtered the way the fund upload
            // filters its table 0.
            DataSet dsUploadStatus = new DataSet();
            GenericResponse objResponse = new GenericResponse();

            StringBuilder sbQuery = new StringBuilder(string.Empty);
            Database database = DatabaseFactory.CreateDatabase(objUser.UserInfo.WEBADMINConString, true);

            dtUploadResult = new DataTable();

            dtUploadResult.Columns.Add(new DataColumn("ClientId", typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn(CSVColGroupId, typeof(string)));
            dtUploadResult.Columns.Add(new DataColumn("ErrorMessage", typeof(string)));

            string strUser = objUser.UserId;
            string strTransactionId = strUser + "_" + System.DateTime.Now.ToString("ddMMyyyyHHmmss");
            string strWAConnection = objUser.UserInfo.WEBADMINConString;
            Dictionary<string, string> dcMappedBranches = objUser.MappedBranches;

            if (strUploadIdentifier == "3")
            {
                dsUploadStatus = UploadUserBankMapping(objUser, strWAConnection, dtDetails, strUploadIdentifier, strTransactionId, strUser);
            }

            // Table 1 is read whenever any table came back, so the error-log call must return at
            // least two tables.
            if (dsUploadStatus != null && dsUploadStatus.Tables.Count > 0)
            {
                if (dsUploadStatus.Tables[1].Rows.Count > 0)
                {
                    if (dsUploadStatus.Tables[1].Rows.Count == 1)
                    {
                        if (dsUploadStatus.Tables[1].Rows[0]["ErrorMessage"].ToString().Trim().ToUpper() != "NO USERS FOUND TO INSERT OR UPDATE")
                        {
                            dtUploadResult.Merge(dsUploadStatus.Tables[1]);
                        }
                    }
                    else
                    {
                        dtUploadResult.Merge(dsUploadStatus.Tables[1]);
                    }
                }
            }

            // The thread-static table goes into the response as its only table. The next call on
            // this thread makes a new table rather than changing this response.
            dsUploadStatus = new DataSet();
            dsUploadStatus.Tables.Add(dtUploadResult);
            objResponse.ResponseDataset = dsUploadStatus;
            return objResponse;
        }

        /// <summary>
        /// Method to Upload the User Bank Mapping Details
        /// </summary>
        /// <param name="objUser">Admin User Object</param>
        /// <param name="strWAConnection">Contains the connection string for Web Admin Database</param>
        /// <param name="dtDetails">Contains the required Uploaded Data as table</param>
        /// <param name="strUploadIdentifier">Upload Identifier 0 or 1 or 2</param>
        /// <param name="strTransactionId">Contains the Transaction Id which made for Unique Execution of procedure</param>
        /// <param name="strEnteredBy">Contains the Entered By value which is nothing but Logged in User Id</param>
        /// <returns>Data Set which contains the error logs of the upload</returns>
        private static DataSet UploadUserBankMapping(AdminUser objUser, string strWAConnection, DataTable dtDetails, string strUploadIdentifier, string strTransactionId, string strEnteredBy)
        {
            // Checks each CSV row and stages the valid ones as typed, without upper-casing, in
            // tbl_WABulkUserBankMapping. It then runs stp_WAUploadUserBankMapping and reads this
            // transaction's error log with stp_GetErrorLogs. When no row is valid, nothing is
            // staged and an empty DataSet is returned. Failures are logged under "User.cs" and
            // "UploadUserMappingDetails" and rethrown.
            DataSet dsUploadStatus = new DataSet();

            DataTable dtUploadData = new DataTable();
            DataRow drRow = null, drDetails = null;

            dtUploadData.Columns.Add(new DataColumn(DBColTransactionId, typeof(string)));
            dtUploadData.Columns.Add(new DataColumn(DBColUserId, typeof(string)));
            dtUploadData.Columns.Add(new DataColumn(DBColGroupId, typeof(string)));
            dtUploadData.Columns.Add(new DataColumn(DBColTemplateId, typeof(string)));
            dtUploadData.Columns.Add(new DataColumn(DBColEnteredBy, typeof(string)));

            int intDetailsCount = dtDetails.Rows.Count;
            for (int intDetailsCounter = 0; intDetailsCounter < intDetailsCount; intDetailsCounter++)
            {
                drDetails = dtDetails.Rows[intDetailsCounter];
                if (ValidateUserBankMapping(objUser, drDetails))
                {
                    drRow = dtUploadData.NewRow();
                    drRow[DBColTransactionId] = strTransactionId;
                    drRow[DBColUserId] = drDetails[CSVColUserId];
                    drRow[DBColGroupId] = drDetails[CSVColGroupId];
                    drRow[DBColTemplateId] = drDetails[CSVColTemplateId];
                    drRow[DBColEnteredBy] = strEnteredBy;

                    dtUploadData.Rows.Add(drRow);
                }
            }

            if (dtUploadData.Rows.Count > 0)
            {
                SqlBulkCopy copy = new SqlBulkCopy(strWAConnection);
                copy.DestinationTableName = "dbo.tbl_WABulkUserBankMapping";
                copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTransactionId, DBColTransactionId));
                copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColUserId, DBColUserId));
                copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGroupId, DBColGroupId));
                copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTemplateId, DBColTemplateId));
                copy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColEnteredBy, DBColEnteredBy));
                copy.BulkCopyTimeout = 0;
                copy.BatchSize = 5000;
                try
                {
                    copy.WriteToServer(dtUploadData);
                }
                finally
                {
                    copy.Close();
                }
                copy = null;

                SqlConnection waConnection = null;
                SqlCommand waCommand = null;
                SqlDataAdapter waAdapter = null;

                try
                {
                    // The admin's category becomes part of the statement text; the other values
                    // are parameters.
                    string strQuery = "Exec stp_WAUploadUserBankMapping @sTransactionId, @sUserId, @sGroupId, " + objUser.Category + "" + string.Empty;

                    waConnection = new SqlConnection(strWAConnection);
                    waConnection.Open();
                    waCommand = new SqlCommand(strQuery, waConnection);
                    waCommand.CommandTimeout = 0;
                    waCommand.Parameters.AddWithValue("@sTransactionId", strTransactionId ?? string.Empty);
                    waCommand.Parameters.AddWithValue("@sUserId", objUser.UserId ?? string.Empty);
                    waCommand.Parameters.AddWithValue("@sGroupId", objUser.GroupId ?? string.Empty);
                    waCommand.ExecuteNonQuery();

                    // The same command is reused. Its three parameters stay and @sEnteredBy is
                    // added, so it carries four, of which the log call uses the transaction id and
                    // entered-by.
                    strQuery = "Exec stp_GetErrorLogs @sTransactionId, @sEnteredBy";
                    waCommand.Parameters.AddWithValue("@sEnteredBy", strEnteredBy ?? string.Empty);
                    waCommand.CommandType = CommandType.Text;
                    waCommand.CommandText = strQuery;
                    waAdapter = new SqlDataAdapter(waCommand);
                    waAdapter.Fill(dsUploadStatus);
                }
                catch (Exception ex)
                {
                    ErrorLog.WriteLog("User.cs", "UploadUserMappingDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    throw;
                }
                finally
                {
                    waAdapter?.Dispose();
                    if (waConnection != null && waConnection.State != ConnectionState.Closed)
                    {
                        waConnection.Close();
                        waConnection.Dispose();
                    }
                }
            }

            return dsUploadStatus;
        }

        /// <summary>
        /// Method to Validate the Case Bank Mapping Details
        /// </summary>
        /// <param name="objUser">Admin User Object</param>
        /// <param name="drUploadDetails">Data row contains the details required for Validation</param>
        /// <returns>Boolean which status of the user as either valid or invalid</returns>
        private static bool ValidateUserBankMapping(AdminUser objUser, DataRow drUploadDetails)
        {
            // Applies the same id rules as ValidateDetails, 1 to 10 alphanumeric characters, plus
            // a required alphanumeric template id with no length limit. On a thread where
            // SaveUploaded has not run, dtUploadResult is null and adding an error row throws.
            // Unlike ValidateDetails, the error row shows the ids read by column name.
            sbErrorReport = new StringBuilder(string.Empty);
            bool bValidationStatus = true;

            string strUserId = drUploadDetails[CSVColUserId].ToString();
            string strGroupId = drUploadDetails[CSVColGroupId].ToString();
            string strTemplateId = drUploadDetails[CSVColTemplateId].ToString();

            // User Id validation
            if (strUserId.Length == 0)
            {
                sbErrorReport.Append("User Id is not provided | ");
                bValidationStatus = false;
            }
            else if (strUserId.Length > 10)
            {
                sbErrorReport.Append("User Id cannot be of more than " + 10 + " characters | ");
                bValidationStatus = false;
            }
            else if (!GenericMethods.IsAlphaAndNumeric(strUserId))
            {
                sbErrorReport.Append("User Id should contain only alphanumeric characters | ");
                bValidationStatus = false;
            }

            // Group Id validation
            if (strGroupId.Length == 0)
            {
                sbErrorReport.Append("Group Id is not provided | ");
                bValidationStatus = false;
            }
            else if (strGroupId.Length > 10)
            {
                sbErrorReport.Append("Group Id cannot be of more than " + 10 + " characters | ");
                bValidationStatus = false;
            }
            else if (!GenericMethods.IsAlphaAndNumeric(strGroupId))
            {
                sbErrorReport.Append("Group Id should contain only alphanumeric characters | ");
                bValidationStatus = false;
            }

            // Template Id validation
            if (strTemplateId.Length == 0)
            {
                sbErrorReport.Append("Template Id is not provided | ");
                bValidationStatus = false;
            }
            else if (!GenericMethods.IsAlphaAndNumeric(strTemplateId))
            {
                sbErrorReport.Append("Template Id should contain only alphanumeric characters | ");
                bValidationStatus = false;
            }

            if (!bValidationStatus)
            {
                DataRow drNew = dtUploadResult.NewRow();

                drNew["ClientId"] = strUserId;
                drNew[CSVColGroupId] = strGroupId;
                drNew["ErrorMessage"] = sbErrorReport.ToString();
                dtUploadResult.Rows.Add(drNew);
            }

            return bValidationStatus;
        }
        #endregion UPLOAD USER BANK MAPPING DETAILS
    }
}
