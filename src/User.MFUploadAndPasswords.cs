/*
 * Bulk upload and password-related database calls for the user class. The upload method keeps each
 * sheet row that passes ValidateDetails and copies it into a staging DataTable tagged with one
 * transaction id and entered-by value. It bulk-copies that table into a staging table, then runs a
 * processing procedure and reads back the error log, both keyed by the same transaction id. The
 * three Save methods each hand an XML string to a stored procedure and return a new, untouched
 * GenericResponse. GetDefaultPassword and the two reset methods catch every exception and report
 * the outcome through ResponseStatus, ResponseString or message codes instead.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using GenConfig = LORVETRO.GenericBL.GenericConfigManager;
using Newtonsoft.Json;
using System.Web;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace LORVETRO.UserBL
{
    public partial class User : BaseUser
    {
        /// <summary>
        /// Stages the valid rows of an uploaded sheet, bulk-loads them under one transaction id,
        /// runs the server-side processing and returns the error log for that id. The result is an
        /// empty DataSet with no tables when no row passes validation; a failing procedure call
        /// throws to the caller.
        /// </summary>
        private DataSet UploadMFAdditionalDetails(AdminUser objUser, string strWAConnection, DataTable dtDetails, string strUploadIdentifier, string strTransactionId, string strEnteredBy)
        {
            // Only the error-log Fill near the end adds tables to this DataSet, so it stays empty
            // on every path that never reaches that Fill.
            DataSet dsErrorLogs = new DataSet();
            // The staging table's column names are the DBCol constants, and the bulk copy below
            // maps each name to the identical destination name. Adding a field therefore needs
            // three matching edits: a column here, an assignment in the loop and a mapping.
            DataTable dt = new DataTable();
            DataRow drNewRow = null;
            DataRow drRow = null;
            // The transaction id column comes first because every staged row carries the same id,
            // and both procedures later receive that id as their first parameter.
            dt.Columns.Add(new DataColumn(DBColTransactionId, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColUserId, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColGroupId, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColAlternateAddress1, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColAlternateAddress2, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColAlternateAddress3, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColAlternateCity, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColAlternateState, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColAlternateCountry, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColAlternatePincode, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColReserved1, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColReserved2, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColReserved3, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColReserved4, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColReserved5, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColPlaceBirth1, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColCountryBirth1, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColTaxRes1, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColTaxResID1, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColPlaceBirth2, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColCountryBirth2, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColTaxRes2, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColTaxResID2, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColPlaceBirth3, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColCountryBirth3, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColTaxRes3, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColTaxResID3, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColFormType, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColCHA4STA, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColSCFlag, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColNIGOFlag, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColFinStatus1, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColNetWorth1, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColNetDateJ1, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColPEP1, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColFinStatus2, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColNetWorth2, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColNetDateJ2, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColPEP2, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColOCCCOD2, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColFinStatus3, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColNetWorth3, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColNetDateJ3, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColPEP3, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColOCCCOD3, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColFinStatusG, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColNetWorthG, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColNetDateG, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColPEPg, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColOCCCODG, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColForexMCS, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColGameGable, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColLSMLPA, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColFHExemptCat, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColFHKRAExemptNo, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColJH1ExemptCat, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColJH1KRAExemptNo, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColJH2ExemptCat, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColJH2KRAExemptNo, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColGExemptCat, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColGKRAExemptNo, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColFHCKYCRefNo, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColJH1CKYCRefNo, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColJH2CKYCRefNo, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColGCKYCRefNo, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColJH1DOB, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColJH2DOB, typeof(string)));
            dt.Columns.Add(new DataColumn(DBColEnteredBy, typeof(string)));
            // The row count is read once before the loop. An empty dtDetails adds no rows, so the
            // database steps below are skipped and an empty DataSet comes back.
            for (int iRowCount = dtDetails.Rows.Count, iIndex = 0; iIndex < iRowCount; iIndex++)
            {
                // Source rows are read by index and never changed, so dtDetails is the same after
                // the call as before it.
                drRow = dtDetails.Rows[iIndex];

                // Rows for which ValidateDetails returns false are dropped here and never reach
                // the database; the last argument is passed as null.
                if (ValidateDetails(objUser, drRow, strUploadIdentifier, null))
                {
                    // NewRow only builds a row with the staging schema; it joins the table only at
                    // the Rows.Add after the assignments.
                    drNewRow = dt.NewRow();
                    // The transaction id comes from the parameter, not the sheet, so every staged
                    // row from one call shares it.
                    drNewRow[DBColTransactionId] = strTransactionId;
                    // Values are copied as objects without conversion, so a DBNull cell stays
                    // DBNull. A sheet missing any named column makes the DataRow indexer throw
                    // ArgumentException, and the method stops before any database work.
                    drNewRow[DBColUserId] = drRow[CSVColUserId];
                    drNewRow[DBColGroupId] = drRow[CSVColGroupId];
                    drNewRow[DBColAlternateAddress1] = drRow[CSVColAlternateAddress1];
                    drNewRow[DBColAlternateAddress2] = drRow[CSVColAlternateAddress2];
                    drNewRow[DBColAlternateAddress3] = drRow[CSVColAlternateAddress3];
                    drNewRow[DBColAlternateCity] = drRow[CSVColAlternateCity];
                    // State and Pincode are read by the literal header names "State" and "Pincode"
                    // rather than CSVCol constants, so a change to those sheet headers has to be
                    // made on these two lines.
                    drNewRow[DBColAlternateState] = drRow["State"];
                    drNewRow[DBColAlternateCountry] = drRow[CSVColAlternateCountry];
                    drNewRow[DBColAlternatePincode] = drRow["Pincode"];
                    drNewRow[DBColReserved1] = drRow[CSVColReserved1];
                    drNewRow[DBColReserved2] = drRow[CSVColReserved2];
                    drNewRow[DBColReserved3] = drRow[CSVColReserved3];
                    drNewRow[DBColReserved4] = drRow[CSVColReserved4];
                    drNewRow[DBColReserved5] = drRow[CSVColReserved5];
                    drNewRow[DBColPlaceBirth1] = drRow[CSVColPlaceBirth1];
                    drNewRow[DBColCountryBirth1] = drRow[CSVColCountryBirth1];
                    drNewRow[DBColTaxRes1] = drRow[CSVColTaxRes1];
                    drNewRow[DBColTaxResID1] = drRow[CSVColTaxResID1];
                    drNewRow[DBColPlaceBirth2] = drRow[CSVColPlaceBirth2];
                    drNewRow[DBColCountryBirth2] = drRow[CSVColCountryBirth2];
                    drNewRow[DBColTaxRes2] = drRow[CSVColTaxRes2];
                    drNewRow[DBColTaxResID2] = drRow[CSVColTaxResID2];
                    drNewRow[DBColPlaceBirth3] = drRow[CSVColPlaceBirth3];
                    drNewRow[DBColCountryBirth3] = drRow[CSVColCountryBirth3];
                    drNewRow[DBColTaxRes3] = drRow[CSVColTaxRes3];
                    drNewRow[DBColTaxResID3] = drRow[CSVColTaxResID3];
                    drNewRow[DBColFormType] = drRow[CSVColFormType];
                    drNewRow[DBColCHA4STA] = drRow[CSVColCHA4STA];
                    drNewRow[DBColSCFlag] = drRow[CSVColSCFlag];
                    drNewRow[DBColNIGOFlag] = drRow[CSVColNIGOFlag];
                    drNewRow[DBColFinStatus1] = drRow[CSVColFinStatus1];
                    drNewRow[DBColNetWorth1] = drRow[CSVColNetWorth1];
                    drNewRow[DBColNetDateJ1] = drRow[CSVColNetDateJ1];
                    drNewRow[DBColPEP1] = drRow[CSVColPEP1];
                    drNewRow[DBColFinStatus2] = drRow[CSVColFinStatus2];
                    drNewRow[DBColNetWorth2] = drRow[CSVColNetWorth2];
                    drNewRow[DBColNetDateJ2] = drRow[CSVColNetDateJ2];
                    drNewRow[DBColPEP2] = drRow[CSVColPEP2];
                    drNewRow[DBColOCCCOD2] = drRow[CSVColOCCCOD2];
                    drNewRow[DBColFinStatus3] = drRow[CSVColFinStatus3];
                    drNewRow[DBColNetWorth3] = drRow[CSVColNetWorth3];
                    drNewRow[DBColNetDateJ3] = drRow[CSVColNetDateJ3];
                    drNewRow[DBColPEP3] = drRow[CSVColPEP3];
                    drNewRow[DBColOCCCOD3] = drRow[CSVColOCCCOD3];
                    drNewRow[DBColFinStatusG] = drRow[CSVColFinStatusG];
                    drNewRow[DBColNetWorthG] = drRow[CSVColNetWorthG];
                    drNewRow[DBColNetDateG] = drRow[CSVColNetDateG];
                    drNewRow[DBColPEPg] = drRow[CSVColPEPg];
                    drNewRow[DBColOCCCODG] = drRow[CSVColOCCCODG];
                    drNewRow[DBColForexMCS] = drRow[CSVColForexMCS];
                    drNewRow[DBColGameGable] = drRow[CSVColGameGable];
                    drNewRow[DBColLSMLPA] = drRow[CSVColLSMLPA];
                    drNewRow[DBColFHExemptCat] = drRow[CSVColFHExemptCat];
                    drNewRow[DBColFHKRAExemptNo] = drRow[CSVColFHKRAExemptNo];
                    drNewRow[DBColJH1ExemptCat] = drRow[CSVColJH1ExemptCat];
                    drNewRow[DBColJH1KRAExemptNo] = drRow[CSVColJH1KRAExemptNo];
                    drNewRow[DBColJH2ExemptCat] = drRow[CSVColJH2ExemptCat];
                    drNewRow[DBColJH2KRAExemptNo] = drRow[CSVColJH2KRAExemptNo];
                    drNewRow[DBColGExemptCat] = drRow[CSVColGExemptCat];
                    drNewRow[DBColGKRAExemptNo] = drRow[CSVColGKRAExemptNo];
                    drNewRow[DBColFHCKYCRefNo] = drRow[CSVColFHCKYCRefNo];
                    drNewRow[DBColJH1CKYCRefNo] = drRow[CSVColJH1CKYCRefNo];
                    drNewRow[DBColJH2CKYCRefNo] = drRow[CSVColJH2CKYCRefNo];
                    drNewRow[DBColGCKYCRefNo] = drRow[CSVColGCKYCRefNo];
                    drNewRow[DBColJH1DOB] = drRow[CSVColJH1DOB];
                    drNewRow[DBColJH2DOB] = drRow[CSVColJH2DOB];
                    // The same entered-by value is stamped on every row and later passed to the
                    // error-log procedure alongside the transaction id.
                    drNewRow[DBColEnteredBy] = strEnteredBy;
                    dt.Rows.Add(drNewRow);
                }
            }
            // The bulk copy and both procedures run only when at least one row passed validation.
            // For example, 10 sheet rows with 3 valid stage 3 rows, while 0 valid rows skip the
            // whole block.
            if (dt.Rows.Count > 0)
            {
                // Built from a connection string, the bulk copy opens its own connection, separate
                // from the one the procedures use below.
                SqlBulkCopy objbulkcopy = new SqlBulkCopy(strWAConnection);
                // All staged rows go to this one destination table, whatever the upload
                // identifier.
                objbulkcopy.DestinationTableName = "dbo.tbl_WABulkMFAdditionalDetails";
                // Mappings go by column name, so the order of columns in the staging table does
                // not matter, but each destination name must exist in the target table.
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTransactionId, DBColTransactionId));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColUserId, DBColUserId));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGroupId, DBColGroupId));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColAlternateAddress1, DBColAlternateAddress1));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColAlternateAddress2, DBColAlternateAddress2));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColAlternateAddress3, DBColAlternateAddress3));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColAlternateCity, DBColAlternateCity));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColAlternateState, DBColAlternateState));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColAlternateCountry, DBColAlternateCountry));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColAlternatePincode, DBColAlternatePincode));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColReserved1, DBColReserved1));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColReserved2, DBColReserved2));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColReserved3, DBColReserved3));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColReserved4, DBColReserved4));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColReserved5, DBColReserved5));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColPlaceBirth1, DBColPlaceBirth1));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColCountryBirth1, DBColCountryBirth1));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTaxRes1, DBColTaxRes1));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTaxResID1, DBColTaxResID1));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColPlaceBirth2, DBColPlaceBirth2));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColCountryBirth2, DBColCountryBirth2));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTaxRes2, DBColTaxRes2));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTaxResID2, DBColTaxResID2));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColPlaceBirth3, DBColPlaceBirth3));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColCountryBirth3, DBColCountryBirth3));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTaxRes3, DBColTaxRes3));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTaxResID3, DBColTaxResID3));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColFormType, DBColFormType));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColCHA4STA, DBColCHA4STA));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColSCFlag, DBColSCFlag));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColNIGOFlag, DBColNIGOFlag));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColFinStatus1, DBColFinStatus1));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColNetWorth1, DBColNetWorth1));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColNetDateJ1, DBColNetDateJ1));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColPEP1, DBColPEP1));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColFinStatus2, DBColFinStatus2));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColNetWorth2, DBColNetWorth2));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColNetDateJ2, DBColNetDateJ2));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColPEP2, DBColPEP2));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColOCCCOD2, DBColOCCCOD2));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColFinStatus3, DBColFinStatus3));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColNetWorth3, DBColNetWorth3));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColNetDateJ3, DBColNetDateJ3));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColPEP3, DBColPEP3));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColOCCCOD3, DBColOCCCOD3));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColFinStatusG, DBColFinStatusG));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColNetWorthG, DBColNetWorthG));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColNetDateG, DBColNetDateG));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColPEPg, DBColPEPg));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColOCCCODG, DBColOCCCODG));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColForexMCS, DBColForexMCS));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGameGable, DBColGameGable));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColLSMLPA, DBColLSMLPA));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColFHExemptCat, DBColFHExemptCat));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColFHKRAExemptNo, DBColFHKRAExemptNo));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColJH1ExemptCat, DBColJH1ExemptCat));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColJH1KRAExemptNo, DBColJH1KRAExemptNo));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColJH2ExemptCat, DBColJH2ExemptCat));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColJH2KRAExemptNo, DBColJH2KRAExemptNo));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGExemptCat, DBColGExemptCat));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGKRAExemptNo, DBColGKRAExemptNo));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColFHCKYCRefNo, DBColFHCKYCRefNo));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColJH1CKYCRefNo, DBColJH1CKYCRefNo));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColJH2CKYCRefNo, DBColJH2CKYCRefNo));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGCKYCRefNo, DBColGCKYCRefNo));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColJH1DOB, DBColJH1DOB));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColJH2DOB, DBColJH2DOB));
                objbulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColEnteredBy, DBColEnteredBy));
                // A timeout of 0 lets the bulk copy wait without limit. The batch size sends rows
                // in groups of 5000, so 12,000 staged rows go as batches of 5000, 5000 and 2000.
                objbulkcopy.BulkCopyTimeout = 0;
                objbulkcopy.BatchSize = 5000;
                try
                {
                    // If WriteToServer throws, the finally still closes the bulk copy and the
                    // exception leaves the method. The procedures then never run, and the catch
                    // further down does not log it.
                    objbulkcopy.WriteToServer(dt);
                }
                finally
                {
                    objbulkcopy.Close();
                }
                objbulkcopy = null;
                SqlConnection objWAConnection = null;
                SqlCommand objWACommand = null;
                SqlDataAdapter objWADataAdapter = null;
                try
                {
                    // The procedure is called through EXEC text with positional parameters, so the
                    // order here must match the procedure's parameter order.
                    string strWAQuery = "Exec stp_WAUploadAdditionalMFDetails @TransactionId, @UserId, @GroupId, @Category";

                    // This connection is opened explicitly and stays open across both commands
                    // until the finally closes it.
                    objWAConnection = new SqlConnection(strWAConnection);
                    objWAConnection.Open();

                    objWACommand = new SqlCommand(strWAQuery, objWAConnection);
                    // CommandTimeout 0 means the processing and error-log procedures may run for
                    // any length of time without the client giving up.
                    objWACommand.CommandTimeout = 0;
                    // A null transaction id, user id or group id is sent as an empty string, but a
                    // null Category is sent as SQL NULL through DBNull.Value. The cast to object
                    // lets ?? mix a string with DBNull.
                    objWACommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? string.Empty);
                    objWACommand.Parameters.AddWithValue("@UserId", (object)objUser.UserId ?? string.Empty);
                    objWACommand.Parameters.AddWithValue("@GroupId", (object)objUser.GroupId ?? string.Empty);
                    objWACommand.Parameters.AddWithValue("@Category", (object)objUser.Category ?? DBNull.Value);
                    // The affected-row count of the processing procedure is ignored; only an
                    // exception marks it as failed.
                    objWACommand.ExecuteNonQuery();

                    // The error log is read only after processing finishes, on the same open
                    // connection and command object.
                    strWAQuery = "Exec stp_GetErrorLogs @TransactionId, @EnteredBy";

                    objWACommand.CommandType = CommandType.Text;
                    objWACommand.CommandText = strWAQuery;
                    // The parameters must be cleared first, because the error-log procedure takes
                    // a different list and the four earlier values would otherwise be sent as
                    // well.
                    objWACommand.Parameters.Clear();
                    // The same null-to-empty rule applies here, so the error-log lookup is keyed
                    // exactly as the processing call was.
                    objWACommand.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? string.Empty);
                    objWACommand.Parameters.AddWithValue("@EnteredBy", (object)strEnteredBy ?? string.Empty);
                    objWADataAdapter = new SqlDataAdapter(objWACommand);
                    // Fill adds one table to dsErrorLogs for each result set the procedure
                    // returns. Because the connection is already open, Fill leaves it open for the
                    // finally to close.
                    objWADataAdapter.Fill(dsErrorLogs);
                }
                catch (Exception ex)
                {
                    // Errors from either procedure are logged and rethrown, so the caller sees the
                    // failure.
                    GenericBL.ErrorLog.WriteLog("User.cs", "UploadMFAdditionalDetails", GenConfig.EXCEPTION_STACKTRACE_STATUS, ex);
                    throw;
                }
                finally
                {
                    // The adapter exists only if execution got past both procedure calls' setup,
                    // so the null check covers failures before that point.
                    if (objWADataAdapter != null)
                    {
                        objWADataAdapter.Dispose();
                    }
                    // The state check skips connections that were never opened, for example when
                    // Open threw.
                    if (objWAConnection != null && objWAConnection.State != ConnectionState.Closed)
                    {
                        objWAConnection.Close();
                        objWAConnection.Dispose();
                    }
                }
            }

            // The caller gets either the filled error log or, when nothing passed validation, the
            // empty DataSet created at the start.
            return dsErrorLogs;
        }

        /// <summary>
        /// The XML string is passed as the only positional parameter value of
        /// stp_WASaveUsersDetails. Any exception from the database call goes to the caller, and the
        /// returned response is exactly as constructed, with no status set from the call's outcome.
        /// </summary>
        public static GenericBL.GenericResponse SaveUsersDetailsUpload(AdminUser objUser, string strUsersDetailsXML)
        {
            GenericBL.GenericResponse objResponse = new GenericBL.GenericResponse();

            // The database comes from the configured web-admin connection name rather than a
            // connection string from the caller.
            Database database = DatabaseFactory.CreateDatabase(GenConfig.WEBADMIN_CONN_STRING, true);

            int intRows = 0;
            // The affected-row count is stored but does not change the response that is returned.
            intRows = database.ExecuteNonQuery("stp_WASaveUsersDetails", strUsersDetailsXML);

            return objResponse;
        }

        /// <summary>
        /// Same pattern as SaveUsersDetailsUpload, with the bank-details XML going to
        /// stp_WASaveUsersBankDetails; failures propagate and the response is returned unchanged.
        /// </summary>
        public static GenericBL.GenericResponse SaveUsersBankDetails(AdminUser objUser, string strBankDetailsXML)
        {
            GenericBL.GenericResponse objResponse = new GenericBL.GenericResponse();

            Database database = DatabaseFactory.CreateDatabase(GenConfig.WEBADMIN_CONN_STRING, true);

            int intRows = 0;
            // The XML is the single positional parameter value; the row count does not feed into
            // the response.
            intRows = database.ExecuteNonQuery("stp_WASaveUsersBankDetails", strBankDetailsXML);

            return objResponse;
        }

        /// <summary>
        /// Same pattern again, with the DP-details XML going to stp_WASaveUsersDPDetails; failures
        /// propagate and the response is returned unchanged.
        /// </summary>
        public static GenericBL.GenericResponse SaveUsersDPDetails(AdminUser objUser, string strDPDetailsXML)
        {
            GenericBL.GenericResponse objResponse = new GenericBL.GenericResponse();

            Database database = DatabaseFactory.CreateDatabase(GenConfig.WEBADMIN_CONN_STRING, true);

            int intRows = 0;
            // The XML is the single positional parameter value; the row count does not feed into
            // the response.
            intRows = database.ExecuteNonQuery("stp_WASaveUsersDPDetails", strDPDetailsXML);

            return objResponse;
        }
        /// <summary>
        /// Looks up the group's default password through a scalar procedure call. Unlike the Save
        /// methods, the connection name comes from the caller, and failures are reported in the
        /// response rather than thrown.
        /// </summary>
        public static GenericBL.GenericResponse GetDefaultPassword(string strConnection, string strGroupId)
        {
            GenericBL.GenericResponse objResponse = new GenericBL.GenericResponse();

            Database database = DatabaseFactory.CreateDatabase(strConnection, true);

            try
            {
                // ExecuteScalar returns the first column of the first row. A null result casts to
                // a null string and still counts as success, while a DBNull result fails the cast
                // and lands in the catch.
                string strPassword = (string)database.ExecuteScalar("stp_WAGetDefaultPassword", strGroupId);
                // Status true means only that the call and cast succeeded; ResponseString may
                // still be null when no row came back.
                objResponse.ResponseStatus = true;
                objResponse.ResponseString = strPassword;
            }
            catch
            {
                // Any exception, including connection failure or a bad cast, gives status false
                // with an empty string, so callers can tell failure apart from a successful null
                // result.
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = string.Empty;
            }

            return objResponse;
        }

        /// <summary>
        /// Passes the users and passwords XML to stp_WAInsertMailerServiceRequest on the caller's
        /// connection and reports the outcome with message codes instead of exceptions.
        /// </summary>
        public static GenericBL.GenericResponse ResetMultiplePwds(string strConnection, string strUserPwdXml, string strLoginUserId)
        {
            GenericBL.GenericResponse objResponse = new GenericBL.GenericResponse();
            // The Messages list is created before the try so that both the success branch and the
            // catch can add to it.
            objResponse.Messages = new List<string>();
            Database database = DatabaseFactory.CreateDatabase(strConnection, true);
            // The -1 start value is replaced by the procedure's count whenever the call returns.
            int intRows = -1;
            try
            {
                intRows = database.ExecuteNonQuery("stp_WAInsertMailerServiceRequest", strUserPwdXml);
                // Success is claimed only when the procedure reports affected rows. With a count
                // of 0, ResponseStatus keeps its default and Messages stays empty, so a caller
                // sees neither WA292 nor WA293.
                if (intRows > 0)
                {
                    objResponse.ResponseStatus = true;
                    // WA292 is resolved through MsgManager, so the text the caller sees comes from
                    // that lookup, not from this method.
                    objResponse.Messages.Add(GenericBL.MsgManager.GetMsgCodeValue("WA292"));
                }
            }
            catch
            {
                // Any exception sets status false and adds WA293 instead of propagating.
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(GenericBL.MsgManager.GetMsgCodeValue("WA293"));
            }
            return objResponse;
        }

        /// <summary>
        /// Same flow as ResetMultiplePwds, but it calls stp_WAInsertMailerServiceRequestForPM and
        /// returns the same WA292 and WA293 codes.
        /// </summary>
        public static GenericBL.GenericResponse ResetMultiplePwdsForPM(string strConnection, string strUserPwdXml, string strLoginUserId)
        {
            GenericBL.GenericResponse objResponse = new GenericBL.GenericResponse();
            objResponse.Messages = new List<string>();
            Database database = DatabaseFactory.CreateDatabase(strConnection, true);
            int intRows = -1;
            try
            {
                // The XML is the single positional parameter value, as in ResetMultiplePwds.
                intRows = database.ExecuteNonQuery("stp_WAInsertMailerServiceRequestForPM", strUserPwdXml);
                // As above, a count of 0 leaves the status at its default and adds no message.
                if (intRows > 0)
                {
                    objResponse.ResponseStatus = true;
                    objResponse.Messages.Add(GenericBL.MsgManager.GetMsgCodeValue("WA292"));
                }
            }
            catch
            {
                // Any exception sets status false with WA293, the same failure shape as
                // ResetMultiplePwds.
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(GenericBL.MsgManager.GetMsgCodeValue("WA293"));
            }
            return objResponse;
        }

    }
}
