/*
 * Stages bank, branch and depository rows from an uploaded sheet into working-area tables, then
 * has the database process them. Each of the three methods walks the sheet's rows and keeps only
 * those that ValidateDetails accepts. It copies each kept row into an in-memory staging table
 * shaped like its destination table and bulk copies that table over the working-area connection.
 * It then runs a processing procedure and stp_GetErrorLogs, both keyed by the caller's transaction
 * id, and returns the result sets from stp_GetErrorLogs. The order matters: the procedure can only
 * see rows already bulk copied, and the error logs exist only after it has run. When no row passes
 * validation, the method returns an empty DataSet and makes no database call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVETRO.GenericBL;

namespace LORVETRO.UserBL
{
    public partial class User:BaseUser
    {
        #region "UploadBankDetails (for Client)"

        /// <summary>
        /// Turns a bank-details sheet into rows of dbo.tbl_WABulkUserBankDetails, runs
        /// stp_WAUploadBankDetails on them, and returns the error-log result sets for
        /// strTransactionId. Product names in the sheet are resolved to product codes through
        /// GetPGProducts. The IFSC setting decides whether the IFSC or the customer id column is
        /// carried.
        /// </summary>
        private DataSet UploadBankDetails(AdminUser objUser, String strWAConnection, DataTable dtDetails,
        String strUploadIdentifier, String strTransactionId, String strEnteredBy)
        {
            // Filled only by the error-log query at the end, so it stays empty when no row reaches
            // the staging table.
            DataSet dsUploadedDetails = new DataSet();
            // Columns are matched to the destination table by name in the bulk-copy mappings
            // below, so each name must exist there. The types set here are the types each assigned
            // cell is converted to.
            DataTable dtUploadDetails = new DataTable();
            DataRow drUploadNewRow = null;
            DataRow drUploadCSVFile = null;

            dtUploadDetails.Columns.Add(new DataColumn(DBColTransactionId, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColUserId, System.Type.GetType("System.String"))); 
            dtUploadDetails.Columns.Add(new DataColumn(DBColGroupId, System.Type.GetType("System.String"))); 
            dtUploadDetails.Columns.Add(new DataColumn(DBColStatus, System.Type.GetType("System.Int32")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMode, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColBankId, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColBankBranchName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColBankBranchCity, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColBankAccountNo, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColBankIFSC, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColBankCustomerId, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColBankAccountTypeId, System.Type.GetType("System.Int32")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColBankDefault, System.Type.GetType("System.Int32")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColEnteredBy, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColProductType, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColProductTypeDesc, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColWithdrawAllowed, System.Type.GetType("System.Int32")));
            // The column is string-typed, so the integer default assigned to it below is stored as
            // its text "1".
            dtUploadDetails.Columns.Add(new DataColumn("nAction", System.Type.GetType("System.String"))); //added this for data deletion from upload function

            // These instance fields are set to zero at the start of every bank upload, so no count
            // carries over from an earlier call; nothing else in this method changes them.
            iAdditionFailedInPriliminaryCheck = 0;
            iDeletionFailedInPriliminaryCheck = 0;
            iOthersFailedInPriliminaryCheck = 0;

            // The Action column is added when the spreadsheet lacks it, so the reads below
            // never throw for older templates. Cells in the added column are DBNull, and
            // ToString() turns them into "", so such rows take the default action.
            if (!dtDetails.Columns.Contains("Action"))
                dtDetails.Columns.Add("Action");

            // The column is added for the same reason as Action, so a sheet without it stages the
            // default of 1 below for every row.
            if (!dtDetails.Columns.Contains(CSVColAllowWithdrawal))
            {
                dtDetails.Columns.Add(CSVColAllowWithdrawal);
            }

            // The count is read once after the two optional columns are added. Adding columns does
            // not change how many rows there are.
            Int32 iRowCount = dtDetails.Rows.Count;
            String strProductType = string.Empty;
            

            DataSet ds = AdminMaster.CreateProductMasterCache();
            DataTable dtProducts = ds.Tables[0];
            // Maps product code to product name. The map is given to ValidateDetails and used
            // below to turn a sheet's product name back into its code.
            Dictionary<int, string> dicProduct = GetPGProducts();
            // A row that ValidateDetails rejects is skipped with nothing staged for it, and the
            // loop goes on to the next row.
            for (int iIndex = 0; iIndex < iRowCount; iIndex++)
            {
                drUploadCSVFile = dtDetails.Rows[iIndex];

                // Check details
                if (ValidateDetails(objUser, drUploadCSVFile, strUploadIdentifier, dicProduct))
                {
                    //Initialise a new Row
                    drUploadNewRow = dtUploadDetails.NewRow();
                    // Every staged row carries the same transaction id. Both procedures called
                    // later select on it, so rows from other uploads in the same table are left
                    // alone.
                    drUploadNewRow[DBColTransactionId] = strTransactionId; 
                    // Only the user id is upper-cased, so a sheet value of "ab12" is staged as
                    // "AB12". The other cells are copied as they appear.
                    drUploadNewRow[DBColUserId] = Convert.ToString(drUploadCSVFile[CSVColUserId]).ToUpper();
                    drUploadNewRow[DBColGroupId] = drUploadCSVFile[CSVColBankGroupId];                      
                    // Status 1 and mode "M" are fixed for every row staged here, whatever the
                    // sheet holds.
                    drUploadNewRow[DBColStatus] = 1;
                    drUploadNewRow[DBColMode] = "M";
                    drUploadNewRow[DBColBankId] = drUploadCSVFile[CSVColBankId];
                    drUploadNewRow[DBColBankBranchName] = drUploadCSVFile[CSVColBankBranchName];
                    drUploadNewRow[DBColBankBranchCity] = drUploadCSVFile[CSVColBankBranchCity];
                    drUploadNewRow[DBColBankAccountNo] = drUploadCSVFile[CSVColBankAccountNo];
                    // Only one of the two bank identifiers is staged, and the other gets an empty
                    // string. With the setting "ON", a row's IFSC goes through and its customer id
                    // is blanked. With any other value, the customer id goes through and the IFSC
                    // is blank.
                    if (ConfigManager.IFSC == "ON")
                    {
                        drUploadNewRow[DBColBankIFSC] = drUploadCSVFile[CSVColBankIFSC];
                        drUploadNewRow[DBColBankCustomerId] = "";
                    }
                    else
                    {
                        drUploadNewRow[DBColBankIFSC] = "";
                        drUploadNewRow[DBColBankCustomerId] = drUploadCSVFile[CSVColBankCustomerId];
                    }
                    // Both target columns are Int32. A text cell that cannot be converted makes
                    // the assignment throw, which ends the whole upload before anything is
                    // written.
                    drUploadNewRow[DBColBankAccountTypeId] = drUploadCSVFile[CSVColBankAccountType];
                    drUploadNewRow[DBColBankDefault] = drUploadCSVFile[CSVColBankDefault];
                    drUploadNewRow[DBColEnteredBy] = strEnteredBy;

                    //Product Code
                    strProductType = drUploadCSVFile[CSVColProductType].ToString();

                    // The description keeps the product text exactly as typed, before the
                    // upper-casing used in the lookup below.
                    drUploadNewRow[DBColProductTypeDesc] = strProductType;

                    if (strProductType == string.Empty)
                    {
                        // The column is string-typed, so this code is stored as the text "0".
                        drUploadNewRow[DBColProductType] = "0";
                    }
                    else
                    {
                        // A product name that is not in dicProduct gives FirstOrDefault's default
                        // of 0, the same code an empty product gets above. So an unknown
                        // product and no product stage the same value, and only the description
                        // column above tells them apart. The input is upper-cased before it
                        // is compared, so the dictionary values must be upper case or nothing will
                        // ever match.
                        int productTypeID = dicProduct.Where (n => n.Value == strProductType.ToUpper())
                                                     .Select(p => p.Key)
                                                     .FirstOrDefault();
                        // The integer code goes into a string-typed column and is stored as its
                        // text; for example, a key of 7 is staged as "7".
                        drUploadNewRow[DBColProductType] = productTypeID;
                    }

                    // A blank Action cell is staged as 1, and any other text is staged as typed.
                    // This holds for rows from sheets that had no Action column at all.
                    if (drUploadCSVFile["Action"].ToString() == "") drUploadNewRow["nAction"] = 1;
                    else drUploadNewRow["nAction"] = drUploadCSVFile["Action"].ToString();


                    if (drUploadCSVFile[CSVColAllowWithdrawal].ToString() == "" || drUploadCSVFile[CSVColAllowWithdrawal].ToString() == null)
                    {
                        drUploadNewRow[DBColWithdrawAllowed] = 1;
                    }
                    else
                    {
                        // The raw cell goes into an Int32 column, so a value that is not numeric
                        // makes this assignment throw and ends the upload.
                        drUploadNewRow[DBColWithdrawAllowed] = drUploadCSVFile[CSVColAllowWithdrawal];
                    }
                    // The row is added only after every column is set, so a row whose assignment
                    // throws leaves no partial row behind.
                    dtUploadDetails.Rows.Add(drUploadNewRow);
                }
            } // Bulk Insert into the Working Area

            // The bulk copy sits outside the try block, so a failure while writing to the staging
            // table propagates to the caller. Failures in the procedure calls are logged, then
            // rethrown.
            if (dtUploadDetails.Rows.Count > 0)
            {
                // Initialise the SqlBulkCopy
                System.Data.SqlClient.SqlBulkCopy sqlBKWAUploadDetails 
                    = new System.Data.SqlClient.SqlBulkCopy(strWAConnection);
                // The copier opens its own connection from strWAConnection; it is separate from
                // the connection the procedures use later.
                sqlBKWAUploadDetails.DestinationTableName = "dbo.tbl_WABulkUserBankDetails";
                // Source and destination columns share the same name in every mapping. A name
                // missing from the destination table makes WriteToServer fail.
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColTransactionId, DBColTransactionId));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColUserId, DBColUserId));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColGroupId, DBColGroupId));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColStatus, DBColStatus));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColMode, DBColMode));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColBankId, DBColBankId));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColBankBranchName, DBColBankBranchName));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColBankBranchCity, DBColBankBranchCity));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColBankAccountNo, DBColBankAccountNo));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColBankIFSC, DBColBankIFSC));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColBankCustomerId, DBColBankCustomerId));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColBankAccountTypeId, DBColBankAccountTypeId));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColBankDefault, DBColBankDefault));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColEnteredBy, DBColEnteredBy));
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColProductType, DBColProductType));
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColProductTypeDesc, DBColProductTypeDesc));               
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping("nAction", "nAction"));
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColWithdrawAllowed, DBColWithdrawAllowed));
                // A timeout of 0 lets the copy run without a time limit. Rows are sent 5000 at a
                // time, so 12,000 staged rows go as 5000, 5000 and 2000.
                sqlBKWAUploadDetails.BulkCopyTimeout = 0;
                sqlBKWAUploadDetails.BatchSize = 5000;
                try
                {
                    sqlBKWAUploadDetails.WriteToServer(dtUploadDetails);
                }
                finally
                {
                    // Close runs whether or not the write succeeds, so the copier's connection is
                    // released even when WriteToServer throws.
                    sqlBKWAUploadDetails.Close();
                }

                sqlBKWAUploadDetails = null;

                // Call the procedure that will process the working area
                System.Data.SqlClient.SqlConnection objConnection = null;
                System.Data.SqlClient.SqlCommand objCommand = null;
                System.Data.SqlClient.SqlDataAdapter objAdapter = null;
                String strProcedure = "";
                try
                {

                    // The user, group and category come from the uploading AdminUser, not from the
                    // sheet. They are the same for every staged row.
                    strProcedure = "Exec stp_WAUploadBankDetails @TransactionId, @UserId, @GroupId, @Category";
                    objConnection = new System.Data.SqlClient.SqlConnection(strWAConnection);
                    objConnection.Open();
                    objCommand = new System.Data.SqlClient.SqlCommand(strProcedure, objConnection);
                    // A null value is sent as an empty string, so the procedure always receives
                    // every parameter it names.
                    objCommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? "");
                    objCommand.Parameters.AddWithValue("@UserId", (object)objUser.UserId ?? "");
                    objCommand.Parameters.AddWithValue("@GroupId", (object)objUser.GroupId ?? "");
                    objCommand.Parameters.AddWithValue("@Category", (object)objUser.Category ?? "");
                    // 0 means the processing procedure may run without a time limit.
                    objCommand.CommandTimeout = 0;
                    objCommand.ExecuteNonQuery();

                    // The command and its open connection are reused for the second call. The old
                    // parameters are cleared first because this statement names a different set.
                    strProcedure = "Exec stp_GetErrorLogs @TransactionId, @EnteredBy";
                    objCommand.Parameters.Clear();
                    objCommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? "");
                    objCommand.Parameters.AddWithValue("@EnteredBy", (object)strEnteredBy ?? "");
                    // Both statements are plain Exec text with named placeholders, so the command
                    // runs as Text rather than as a stored procedure name.
                    objCommand.CommandType = CommandType.Text;
                    objCommand.CommandText = strProcedure;
                    // Fill adds one DataTable for each result set the statement returns, and those
                    // tables become the method's result.
                    objAdapter = new System.Data.SqlClient.SqlDataAdapter(objCommand);
                    objAdapter.Fill(dsUploadedDetails);
                }
                catch (Exception err)
                {
                    // The exception is logged and rethrown, so the caller sees the failure; the
                    // rows may already be staged or processed.
                    ErrorLog.WriteLog(@"User.cs", "UploadBankDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
                    throw;
                }
                finally
                {
                    // Cleanup runs on success and after the rethrow alike, so the connection is
                    // closed whichever step fails.
                    if (objAdapter != null) objAdapter.Dispose();
                    if (objConnection != null && objConnection.State != ConnectionState.Closed)
                    {
                        objConnection.Close();
                        objConnection.Dispose();
                    }
                }                
            }

            // Holds the error-log tables for this transaction, or nothing when no row was staged.
            return dsUploadedDetails;
        }

        #endregion

        #region "UploadBranchDetails"

        /// <summary>
        /// Turns a branch sheet into rows of tbl_WABulkBranchUpload, runs
        /// stp_WAUploadBranchDetails, and returns the error-log result sets for strTransactionId.
        /// Sheet cells are read by position and written to the staging table by position, so both
        /// the sheet layout and the destination table's column order are fixed.
        /// BRANCH_LOCATOR_CONFIG decides whether the locator fields after column 6 are staged at
        /// all.
        /// </summary>
        private DataSet UploadBranchDetails(AdminUser objUser, String strWAConnection, DataTable dtDetails,
       String strUploadIdentifier, String strTransactionId, String strEnteredBy)
        {
            DataSet dsUploadedDetails = new DataSet();
            DataTable dtUploadDetails = new DataTable();
            DataRow drUploadNewRow = null;
            DataRow drUploadCSVFile = null;

            // Column order is significant because the bulk-copy mappings below use ordinals, not
            // names. Columns added without a type are string columns.
            dtUploadDetails.Columns.Add("nIsPhoenix", typeof(int));
            dtUploadDetails.Columns.Add(DBColTransactionId);
            dtUploadDetails.Columns.Add(DBColEnteredBy);
            dtUploadDetails.Columns.Add("Branch Id");
            dtUploadDetails.Columns.Add(CSVColBankBranchName);
            dtUploadDetails.Columns.Add("Group Admin Id");
            dtUploadDetails.Columns.Add("Status", typeof(int));
            dtUploadDetails.Columns.Add("Branch Address");
            dtUploadDetails.Columns.Add("Longitude");
            dtUploadDetails.Columns.Add("Latitude");
            dtUploadDetails.Columns.Add(CSVColCity);
            dtUploadDetails.Columns.Add("PinCode");
            dtUploadDetails.Columns.Add("Contact");
            dtUploadDetails.Columns.Add("Category",typeof(int));
            dtUploadDetails.Columns.Add("Contact Person"); 
            dtUploadDetails.Columns.Add("Branch Remark");

         

            if (dtDetails.Rows.Count > 0)
            {
                foreach (System.Data.DataRow dr in dtDetails.Rows)
                {
                    drUploadCSVFile = dr;
                    // No product dictionary is passed because branch rows carry no product.
                    if (ValidateDetails(objUser, drUploadCSVFile, strUploadIdentifier, null))
                    {
                        drUploadNewRow= dtUploadDetails.NewRow();
                        // Each staged row records the locator setting that was in effect when it
                        // was built, in column 0.
                        drUploadNewRow[0] = AdminConfigManager.BRANCH_LOCATOR_CONFIG;
                        drUploadNewRow[1] = strTransactionId;
                        drUploadNewRow[2] = strEnteredBy;
                        // The sheet is read by position: cell 0 is staged as the branch id and
                        // cell 1 as the branch name. Reordering the sheet's columns would shift
                        // what lands where.
                        drUploadNewRow[3] = drUploadCSVFile[0];
                        drUploadNewRow[4] = drUploadCSVFile[1];
                        // A blank cell becomes 0, and anything else is converted to an integer, so
                        // "12" becomes 12 and text such as "x" throws. Column 5 is a string
                        // column, so the result is stored as text.
                        drUploadNewRow[5] = Convert.ToInt32(Convert.ToString(drUploadCSVFile[2]) == "" ? 0 : drUploadCSVFile[2]);
                        // The same blank-to-0 rule applies to the status, which lands in the Int32
                        // Status column.
                        drUploadNewRow[6] = Convert.ToInt32(Convert.ToString(drUploadCSVFile[3]) == "" ? 0 : drUploadCSVFile[3]);
                        // When the locator setting is not 1, columns 7 to 15 stay null and are not
                        // mapped below. Both conditions must stay identical.
                        if (AdminConfigManager.BRANCH_LOCATOR_CONFIG == 1)
                        {
                            // The sheet order and the staging order differ from here on. Sheet
                            // cells 4 to 8 fill address, longitude, latitude, city and pin code.
                            // Cell 10 fills the contact, cell 12 the category, cell 9 the contact
                            // person and cell 11 the remark.
                            drUploadNewRow[7] = drUploadCSVFile[4];
                            drUploadNewRow[8] = drUploadCSVFile[5];
                            drUploadNewRow[9] = drUploadCSVFile[6];
                            drUploadNewRow[10] = drUploadCSVFile[7];
                            drUploadNewRow[11] = drUploadCSVFile[8];
                            drUploadNewRow[12] = drUploadCSVFile[10];
                            // A blank category defaults to 1, while a blank status or group admin
                            // id defaults to 0.
                            drUploadNewRow[13] = Convert.ToInt32(Convert.ToString(drUploadCSVFile[12]) == "" ? 1 : drUploadCSVFile[12]);
                            drUploadNewRow[14] = drUploadCSVFile[9] == "" ? "" : drUploadCSVFile[9];
                            drUploadNewRow[15] = drUploadCSVFile[11] == "" ? "" : drUploadCSVFile[11];
                        }
                        // The row is added only after every assignment has succeeded.
                        dtUploadDetails.Rows.Add(drUploadNewRow);
                    }
                }
            }

            if (dtUploadDetails.Rows.Count > 0)
            {
                // The using block disposes the copier even when WriteToServer throws.
                using (System.Data.SqlClient.SqlBulkCopy sqlBkWAUploadDetails
                  = new System.Data.SqlClient.SqlBulkCopy(strWAConnection))
                {
                    sqlBkWAUploadDetails.DestinationTableName = "tbl_WABulkBranchUpload";
                    // Columns 0 to 6 are mapped on every upload. This matches the cells that are
                    // filled whatever the locator setting is.
                    sqlBkWAUploadDetails.ColumnMappings.Add(0,0);
                    sqlBkWAUploadDetails.ColumnMappings.Add(1,1);
                    sqlBkWAUploadDetails.ColumnMappings.Add(2,2);
                    sqlBkWAUploadDetails.ColumnMappings.Add(3,3);
                    sqlBkWAUploadDetails.ColumnMappings.Add(4,4);
                    sqlBkWAUploadDetails.ColumnMappings.Add(5,5);
                    sqlBkWAUploadDetails.ColumnMappings.Add(6,6);
                    if (AdminConfigManager.BRANCH_LOCATOR_CONFIG == 1)
                    {
                        sqlBkWAUploadDetails.ColumnMappings.Add(7, 7);
                        sqlBkWAUploadDetails.ColumnMappings.Add(8, 8);
                        sqlBkWAUploadDetails.ColumnMappings.Add(9, 9);
                        sqlBkWAUploadDetails.ColumnMappings.Add(10, 10);
                        sqlBkWAUploadDetails.ColumnMappings.Add(11, 11);
                        sqlBkWAUploadDetails.ColumnMappings.Add(12, 12);
                        sqlBkWAUploadDetails.ColumnMappings.Add(13, 13);
                        sqlBkWAUploadDetails.ColumnMappings.Add(14, 14);
                        sqlBkWAUploadDetails.ColumnMappings.Add(15, 15);
                    }
                    sqlBkWAUploadDetails.BulkCopyTimeout = 0;
                    sqlBkWAUploadDetails.BatchSize = 5000;
                    // No try surrounds this write, so a failure here propagates straight to the
                    // caller and the processing procedure is never run.
                    sqlBkWAUploadDetails.WriteToServer(dtUploadDetails);
                    sqlBkWAUploadDetails.Close();
                }
                // Call the procedure that will process the working area
                System.Data.SqlClient.SqlConnection objConnection = null;
                System.Data.SqlClient.SqlCommand objCommand = null;
                System.Data.SqlClient.SqlDataAdapter objAdapter = null;
                String strProcedure = "";

                try
                {
                    // This runs only after the bulk copy has finished, so the procedure sees all
                    // of this upload's rows.
                    strProcedure = "Exec stp_WAUploadBranchDetails @TransactionId, @UserId, @GroupId, @Category";
                    objConnection = new System.Data.SqlClient.SqlConnection(strWAConnection);
                    objConnection.Open();
                    objCommand = new System.Data.SqlClient.SqlCommand(strProcedure, objConnection);
                    objCommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? "");
                    objCommand.Parameters.AddWithValue("@UserId", (object)objUser.UserId ?? "");
                    objCommand.Parameters.AddWithValue("@GroupId", (object)objUser.GroupId ?? "");
                    // Convert.ToString returns an empty string for a null category, which gives
                    // the same result as the null checks on the other parameters.
                    objCommand.Parameters.AddWithValue("@Category", Convert.ToString((object)objUser.Category));
                    objCommand.CommandTimeout = 0;
                    objCommand.ExecuteNonQuery();

                    // The open connection is reused, and the parameters are cleared because the
                    // error-log statement takes a different set.
                    strProcedure = "Exec stp_GetErrorLogs @TransactionId, @EnteredBy";
                    objCommand.Parameters.Clear();
                    objCommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? "");
                    objCommand.Parameters.AddWithValue("@EnteredBy", (object)strEnteredBy ?? "");
                    objCommand.CommandType = CommandType.Text;
                    objCommand.CommandText = strProcedure;
                    objAdapter = new System.Data.SqlClient.SqlDataAdapter(objCommand);
                    // Each result set from the error-log statement becomes one table of the
                    // returned DataSet.
                    objAdapter.Fill(dsUploadedDetails);
                }
                catch (Exception err)
                {
                    // The error is logged under this method's name and then rethrown unchanged.
                    ErrorLog.WriteLog(@"User.cs", "UploadBranchDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
                    throw;
                }
                finally
                {
                    if (objAdapter != null) objAdapter.Dispose();
                    if (objConnection != null && objConnection.State != ConnectionState.Closed)
                    {
                        objConnection.Close();
                        objConnection.Dispose();
                    }
                }
            }
            // Empty when no row passed validation, because the database is then never called.
            return dsUploadedDetails;
        }

        #endregion
        
        #region "UploadDPDetails (for Client)"

        /// <summary>
        /// Turns a depository sheet into rows of dbo.tbl_WABulkUserDPDetails, runs
        /// stp_WAUploadDPDetails, and returns the error-log result sets for strTransactionId. Cells
        /// are read by column name and mapped to the destination by name. The flow from validation
        /// through the bulk copy to the two procedure calls matches the bank upload.
        /// </summary>
        private DataSet UploadDPDetails(AdminUser objUser, String strWAConnection, DataTable dtDetails,
            String strUploadIdentifier, String strTransactionId, String strEnteredBy)
        {
            DataSet dsUploadedDetails = new DataSet();
            DataTable dtUploadDetails = new DataTable();
            DataRow drUploadNewRow = null;
            DataRow drUploadCSVFile = null;

            // Bulk-copy mappings below are by name, so each mapped name must also exist in the
            // destination table.
            dtUploadDetails.Columns.Add(new DataColumn(DBColTransactionId, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColUserId, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColGroupId, System.Type.GetType("System.String")));  
            dtUploadDetails.Columns.Add(new DataColumn(DBColStatus, System.Type.GetType("System.Int32")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMode, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDPId, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDPClientBenId, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDPHoldingType, System.Type.GetType("System.String"))); 
            dtUploadDetails.Columns.Add(new DataColumn(DBColDPDefault, System.Type.GetType("System.Int32")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDPRemark, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDPGuardianFName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDPGuardianLName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDPGuardianDOB, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDPGuardianPANNo, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDPGuardianAdd, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDP1stHolderAdd, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDP2ndHolderFName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDP2ndHolderLName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDP2ndHolderDOB, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDP2ndHolderPANNo, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDP2ndHolderAdd, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDP3rdHolderFName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDP3rdHolderLName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDP3rdHolderDOB, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDP3rdHolderPANNo, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDP3rdHolderAdd, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColEnteredBy, System.Type.GetType("System.String")));

            // Rows are visited in sheet order, and only rows that ValidateDetails accepts are
            // staged.
            Int32 iRowCount = dtDetails.Rows.Count;
            for (int iIndex = 0; iIndex < iRowCount; iIndex++)
            {
                drUploadCSVFile = dtDetails.Rows[iIndex];

                // Check details
                if (ValidateDetails(objUser, drUploadCSVFile, strUploadIdentifier, null))
                {
                    drUploadNewRow = dtUploadDetails.NewRow();
                    drUploadNewRow[DBColTransactionId] = strTransactionId;
                    // The sheet's client id is staged as the user id without upper-casing, unlike
                    // in the bank upload.
                    drUploadNewRow[DBColUserId] = drUploadCSVFile[CSVColClientId];
                    drUploadNewRow[DBColGroupId] = drUploadCSVFile[CSVColGroupId];
                    drUploadNewRow[DBColStatus] = 1;
                    drUploadNewRow[DBColMode] = "M";
                    drUploadNewRow[DBColDPId] = drUploadCSVFile[CSVColDPId];
                    drUploadNewRow[DBColDPClientBenId] = drUploadCSVFile[CSVColDPClientBeneId];
                    drUploadNewRow[DBColDPHoldingType] = drUploadCSVFile[CSVColDPHoldingType];
                    // Only the exact text "Y" marks the default; "y", "Yes" or a blank cell all
                    // stage "0". The string is converted to an integer by the Int32 column.
                    if (drUploadCSVFile[CSVColDPDefault].ToString() == "Y")
                        drUploadNewRow[DBColDPDefault] = "1"; else drUploadNewRow[DBColDPDefault] = "0";
                    drUploadNewRow[DBColDPRemark] = drUploadCSVFile[CSVColDPRemark];
                    drUploadNewRow[DBColDPGuardianFName] = drUploadCSVFile[CSVColDPGuardianFName];
                    drUploadNewRow[DBColDPGuardianLName] = drUploadCSVFile[CSVColDPGuardianLName];
                    drUploadNewRow[DBColDPGuardianDOB] = drUploadCSVFile[CSVColDPGuardianDOB];
                    drUploadNewRow[DBColDPGuardianPANNo] = drUploadCSVFile[CSVColDPGuardianPAN];
                    // Address columns are always staged as empty strings, whatever the sheet
                    // holds.
                    drUploadNewRow[DBColDPGuardianAdd] = "";
                    drUploadNewRow[DBColDP2ndHolderFName] = drUploadCSVFile[CSVColDP2ndHolderFName];
                    drUploadNewRow[DBColDP2ndHolderLName] = drUploadCSVFile[CSVColDP2ndHolderLName];
                    drUploadNewRow[DBColDP2ndHolderDOB] = drUploadCSVFile[CSVColDP2ndHolderDOB];
                    drUploadNewRow[DBColDP2ndHolderPANNo] = drUploadCSVFile[CSVColDP2ndHolderPAN];
                    drUploadNewRow[DBColDP2ndHolderAdd] = "";
                    drUploadNewRow[DBColDP3rdHolderFName] = drUploadCSVFile[CSVColDP3rdHolderFName];
                    drUploadNewRow[DBColDP3rdHolderLName] = drUploadCSVFile[CSVColDP3rdHolderLName];
                    drUploadNewRow[DBColDP3rdHolderDOB] = drUploadCSVFile[CSVColDP3rdHolderDOB];
                    drUploadNewRow[DBColDP3rdHolderPANNo] = drUploadCSVFile[CSVColDP3rdHolderPAN];
                    drUploadNewRow[DBColDP3rdHolderAdd] = "";
                    // Every staged row records who entered it, and strEnteredBy is also passed to
                    // the error-log query.
                    drUploadNewRow[DBColEnteredBy] = strEnteredBy;
                    // The row is added only after every assignment has succeeded.
                    dtUploadDetails.Rows.Add(drUploadNewRow);
                }
            } // Bulk Insert into the Working Area

            if (dtUploadDetails.Rows.Count > 0)
            {
                // Initialise the SqlBulkCopy
                System.Data.SqlClient.SqlBulkCopy sqlBKWAUploadDetails 
                    = new System.Data.SqlClient.SqlBulkCopy(strWAConnection);
                // The copier opens its own connection from strWAConnection, separate from the
                // connection used by the procedures below.
                sqlBKWAUploadDetails.DestinationTableName = "dbo.tbl_WABulkUserDPDetails";
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColTransactionId, DBColTransactionId));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColUserId, DBColUserId));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColGroupId, DBColGroupId)); 
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColStatus, DBColStatus));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColMode, DBColMode));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDPId, DBColDPId));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDPClientBenId, DBColDPClientBenId));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDPHoldingType, DBColDPHoldingType));
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDPDefault, DBColDPDefault));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDPRemark, DBColDPRemark));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDPGuardianFName, DBColDPGuardianFName));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDPGuardianLName, DBColDPGuardianLName));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDPGuardianDOB, DBColDPGuardianDOB));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDPGuardianPANNo, DBColDPGuardianPANNo));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDPGuardianAdd, DBColDPGuardianAdd));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDP2ndHolderFName, DBColDP2ndHolderFName));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDP2ndHolderLName, DBColDP2ndHolderLName));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDP2ndHolderDOB, DBColDP2ndHolderDOB));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDP2ndHolderPANNo, DBColDP2ndHolderPANNo));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDP2ndHolderAdd, DBColDP2ndHolderAdd));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDP3rdHolderFName, DBColDP3rdHolderFName));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDP3rdHolderLName, DBColDP3rdHolderLName));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDP3rdHolderDOB, DBColDP3rdHolderDOB));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDP3rdHolderPANNo, DBColDP3rdHolderPANNo));                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColDP3rdHolderAdd, DBColDP3rdHolderAdd));                                
                sqlBKWAUploadDetails.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(DBColEnteredBy, DBColEnteredBy));                
                // There is no time limit on the copy, and rows go 5000 per batch, so 7,500 rows
                // are sent as 5000 and 2500.
                sqlBKWAUploadDetails.BulkCopyTimeout = 0;
                sqlBKWAUploadDetails.BatchSize = 5000;
                try
                {
                    sqlBKWAUploadDetails.WriteToServer(dtUploadDetails);
                }
                finally
                {
                    // The copier is closed even when the write throws, and the exception still
                    // reaches the caller.
                    sqlBKWAUploadDetails.Close();
                }

                sqlBKWAUploadDetails = null;

                // Call the procedure that will process the working area
                System.Data.SqlClient.SqlConnection objConnection = null;
                System.Data.SqlClient.SqlCommand objCommand = null;
                System.Data.SqlClient.SqlDataAdapter objAdapter = null;
                String strProcedure = "";

                try
                {
                    // The procedure gets the transaction id so that it processes only the rows
                    // staged by this call.
                    strProcedure = "Exec stp_WAUploadDPDetails @TransactionId, @UserId, @GroupId, @Category";
                    objConnection = new System.Data.SqlClient.SqlConnection(strWAConnection);
                    objConnection.Open();
                    objCommand = new System.Data.SqlClient.SqlCommand(strProcedure, objConnection);
                    objCommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? "");
                    objCommand.Parameters.AddWithValue("@UserId", (object)objUser.UserId ?? "");
                    objCommand.Parameters.AddWithValue("@GroupId", (object)objUser.GroupId ?? "");
                    // A null category is sent as an empty string, matching the bank upload.
                    objCommand.Parameters.AddWithValue("@Category", (object)objUser.Category ?? "");
                    objCommand.CommandTimeout = 0;
                    objCommand.ExecuteNonQuery();

                    // The same command and open connection are reused. The earlier parameters are
                    // cleared because the error-log statement names a different set.
                    strProcedure = "Exec stp_GetErrorLogs @TransactionId, @EnteredBy";
                    objCommand.Parameters.Clear();
                    objCommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? "");
                    objCommand.Parameters.AddWithValue("@EnteredBy", (object)strEnteredBy ?? "");
                    objCommand.CommandType = CommandType.Text;
                    objCommand.CommandText = strProcedure;
                    objAdapter = new System.Data.SqlClient.SqlDataAdapter(objCommand);
                    // One DataTable is added for each result set returned, and these make up the
                    // method's result.
                    objAdapter.Fill(dsUploadedDetails);
                }
                catch (Exception err)
                {
                    // The error is logged under this method's name and rethrown. Rows may already
                    // be in the staging table by then.
                    ErrorLog.WriteLog(@"User.cs", "UploadDPDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
                    throw;
                }
                finally
                {
                    // Runs whether or not an exception occurred, so the connection opened above is
                    // closed in every case.
                    if (objAdapter != null) objAdapter.Dispose();
                    if (objConnection != null && objConnection.State != ConnectionState.Closed)
                    {
                        objConnection.Close();
                        objConnection.Dispose();
                    }
                } 
            }

            // Empty when no row was staged, because neither procedure ran.
            return dsUploadedDetails;
        }

        #endregion
    }
}
