/*
 * Loads a batch of uploaded user records into staging tables, then runs a stored procedure chosen
 * by sub-upload category to process them. UploadUserDetails normalizes and validates each input
 * row. It copies the rows that pass into an in-memory table whose columns mirror the staging
 * schema, then bulk-copies that table into one staging table, or three when the category is "100".
 * Every staged row carries the transaction id, which is passed again to the processing procedure
 * and to the error-log procedure whose result sets are returned. The category string decides the
 * defaults, the copied fields, the extra tables and the procedure, so most branches key off it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using LORVETRO.GenericBL;
using System.Data;



namespace LORVETRO.UserBL
{
    public partial class User : BaseUser
    {

        #region Methods




        /// <summary>
        /// Returns the result sets of stp_GetErrorLogs for strTransactionId and strEnteredBy, or an
        /// empty DataSet when no input row passes validation. objUser supplies the UserId, GroupId
        /// and Category sent as procedure parameters; the uploaded users' own ids come from the
        /// rows. bAddACL is sent as "Y" or "N", and sendPwdForNewUser is sent only for categories
        /// "32" and "100". Rows in dtDetails are edited in place during normalization, so the
        /// caller's table keeps the upper-cased ids and filled-in defaults afterward.
        /// </summary>
        private DataSet UploadUserDetails(AdminUser objUser, string strWAConnection, DataTable dtDetails, string strUploadIdentifier, string strTransactionId, string strEnteredBy, string strSubUploadCatId, bool bAddACL, char sendPwdForNewUser = 'Y')
        {
            #region Init

            // Filled by the error-log fetch. If the procedure or the fetch throws, the catch below
            // logs and rethrows, so the caller reports the failure.
            DataSet dsResult = new DataSet();
            // Holds only the rows that pass validation. Each bulk-copy mapping below pairs a
            // column with the destination column of the same name, so these column names must
            // match the staging tables.
            DataTable dtUploadDetails = new DataTable();

            // Refers to the caller's row, not a copy, so the normalizing assignments below change
            // dtDetails itself.
            DataRow drUploadCSVFile = null;
            DataRow drUploadNewRow = null;
            // Set on every iteration by one of the two validators, so one row's result never
            // carries over to the next.
            bool status = false;
            // Stores the category on the instance field before the loop, so the field already
            // holds it while the validation methods run on this instance.
            sSubUploadCatId = strSubUploadCatId;
            // Column types here decide how assigned values are converted. For example, the string
            // "6" placed in an Int32 column is stored as 6, and a non-numeric string in such a
            // column throws when assigned.
            dtUploadDetails.Columns.Add(new DataColumn(DBColTransactionId, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColUserId, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColGroupId, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMode, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColCategory, System.Type.GetType("System.Int32")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColRoleName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColBrokerCode, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColSubBrokerCode, System.Type.GetType("System.String")));
            // These two columns use literal names instead of DBCol constants, and the same
            // literals appear in the bulk-copy mappings; both places must change together.
            dtUploadDetails.Columns.Add(new DataColumn("nProductAllowed", System.Type.GetType("System.Int32")));
            dtUploadDetails.Columns.Add(new DataColumn("sFirstName", System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColLastName, System.Type.GetType("System.String")));


            dtUploadDetails.Columns.Add(new DataColumn(DBColDOB, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColGender, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColFatherHusbandName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColPANCardNo, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColAddress1, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColAddress2, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColAddress3, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColCity, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColState, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColCountry, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColPincode, System.Type.GetType("System.String")));
            // Phone, mobile and email are Byte[] columns because they hold the output of
            // GenericMethods.Compress rather than text.
            dtUploadDetails.Columns.Add(new DataColumn(DBColPhone, System.Type.GetType("System.Byte[]")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMobile, System.Type.GetType("System.Byte[]")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColFax, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColEmail, System.Type.GetType("System.Byte[]")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColOccupation, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColTaxStatus, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColKYCCompleted, System.Type.GetType("System.Int32")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColForm60Submitted, System.Type.GetType("System.Int32")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMF2ndAppFirstName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMF2ndAppLastName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMF2ndAppPANNo, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMF2ndApplForm60Status, System.Type.GetType("System.Int32")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMF3rdAppFirstName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMF3rdAppLastName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMF3rdAppPANNo, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMF3rdApplForm60Status, System.Type.GetType("System.Int32")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMFGuardianFirstName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMFGuardianLastName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMFGuardianPANNo, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMFGuardianDOB, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMFGuardianForm60Status, System.Type.GetType("System.Int32")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMFGuardianAddress, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMFNomineeFirstName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMFNomineeLastName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMFNomineeDOB, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMFNomineeRelation, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMFNomineeAddress, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMFKarvyPaymentMode, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMFKarvyPaymentCode, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMFCAMSPaymentMode, System.Type.GetType("System.String")));

            // No step in the loop assigns the app category code, so every row sends DBNull for it
            // through the main bulk copy.
            dtUploadDetails.Columns.Add(new DataColumn(DBColAppCategoryCode, System.Type.GetType("System.Int32")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColClientTypeCode, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColCommunicationMode, System.Type.GetType("System.Int32")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColEnteredBy, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColMFHoldingMode, System.Type.GetType("System.String")));
            // Status and the DP and bank columns below are filled only for category "100" and are
            // sent only by the two extra bulk copies.
            dtUploadDetails.Columns.Add(new DataColumn(DBColStatus, System.Type.GetType("System.Int32")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDPId, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDPClientBenId, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDPHoldingType, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDPDefault, System.Type.GetType("System.Int32")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDPRemark, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDPGuardianFName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDPGuardianLName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDPGuardianDOB, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColDPGuardianPANNo, System.Type.GetType("System.String")));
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
            dtUploadDetails.Columns.Add(new DataColumn(DBColBankId, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColBankBranchName, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColBankBranchCity, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColBankAccountNo, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColBankIFSC, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColBankCustomerId, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColBankAccountTypeId, System.Type.GetType("System.Int32")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColBankDefault, System.Type.GetType("System.Int32")));
            // Product type is kept twice: the description column keeps the text from the file, and
            // this column receives the integer key looked up from the product list.
            dtUploadDetails.Columns.Add(new DataColumn(DBColProductType, System.Type.GetType("System.String")));
            dtUploadDetails.Columns.Add(new DataColumn(DBColProductTypeDesc, System.Type.GetType("System.String")));

            // The count is read once. The loop edits rows but never adds or removes any, so the
            // count stays valid.
            int iUserCount = dtDetails.Rows.Count;
            // Fetched once for the whole batch, passed to every validation call, and used for
            // category "100" to turn product type names into their integer keys.
            Dictionary<int, string> oPGProductList = GetPGProducts();




            #endregion

            // Each input row is normalized, validated and, if valid, copied to a new staging row.
            // Invalid rows add nothing to dtUploadDetails here.
            for (int jCount = 0; jCount < iUserCount; jCount++)
            {

                drUploadCSVFile = dtDetails.Rows[jCount];

                // Ids are upper-cased before validation, so the validators and the staged rows
                // both see the upper-case form. A DBNull cell becomes an empty string through
                // ToString.
                drUploadCSVFile[CSVColClientId] = drUploadCSVFile[CSVColClientId].ToString().ToUpper();
                drUploadCSVFile[CSVColGroupId] = drUploadCSVFile[CSVColGroupId].ToString().ToUpper();
                // Only category "32" gets these blank-field defaults. Category "100" rows keep
                // their blanks, which matters later, where blank Form60 and KYC values are left as
                // DBNull.
                if (strSubUploadCatId == "32")
                {
                    // Blank flags become "0" so the integer staging columns receive 0 instead of
                    // null. For example, an empty KYC cell is written back as "0" and later staged
                    // as 0.
                    if (drUploadCSVFile[CSVColProductsAllowed].ToString() == "") { drUploadCSVFile[CSVColProductsAllowed] = "0"; }
                    if (drUploadCSVFile[CSVColKYCCompleted].ToString() == "") { drUploadCSVFile[CSVColKYCCompleted] = "0"; }
                    if (drUploadCSVFile[CSVColForm60Submitted].ToString() == "") { drUploadCSVFile[CSVColForm60Submitted] = "0"; }
                    if (drUploadCSVFile[CSVColMF2ndApplForm60Status].ToString() == "") { drUploadCSVFile[CSVColMF2ndApplForm60Status] = "0"; }
                    if (drUploadCSVFile[CSVColMF3rdApplForm60Status].ToString() == "") { drUploadCSVFile[CSVColMF3rdApplForm60Status] = "0"; }
                    if (drUploadCSVFile[CSVColMFGuardianForm60Status].ToString() == "") { drUploadCSVFile[CSVColMFGuardianForm60Status] = "0"; }
                    // A blank holding mode defaults to the text code "SI" rather than a number.
                    if (drUploadCSVFile[CSVColMFHoldingMode].ToString() == "") { drUploadCSVFile[CSVColMFHoldingMode] = "SI"; }
                    // Trimmed and upper-cased so that " abc " and "ABC" reach validation and
                    // staging as the same value.
                    drUploadCSVFile[CSVColMFKarvyPaymentMode] = drUploadCSVFile[CSVColMFKarvyPaymentMode].ToString().Trim().ToUpper();
                    drUploadCSVFile[CSVColMFCAMSPaymentMode] = drUploadCSVFile[CSVColMFCAMSPaymentMode].ToString().Trim().ToUpper();

                }

                // The instance flag bStartsfromService chooses the validator. Both receive the
                // same row, category and product list, and only a true result lets the row be
                // staged.
                if (!bStartsfromService)
                {
                    status = ValidateUserDetails(objUser, drUploadCSVFile, strSubUploadCatId, oPGProductList);
                }
                else
                {
                    status = ValidateUserDetailsExtendedUser(objUser, drUploadCSVFile, strSubUploadCatId, oPGProductList);

                }


                if (status == true)
                {

                    // Every staged row gets the same transaction id and mode "A". The id is what
                    // the procedure calls below receive to identify this batch.
                    drUploadNewRow = dtUploadDetails.NewRow();
                    drUploadNewRow[DBColTransactionId] = strTransactionId;
                    drUploadNewRow[DBColUserId] = drUploadCSVFile[CSVColClientId];
                    drUploadNewRow[DBColGroupId] = drUploadCSVFile[CSVColGroupId];
                    drUploadNewRow[DBColMode] = "A";

                    // Category "100" is staged in the main table as category 32 with role
                    // "RETAILS", the same way as a "32" upload. Its DP and bank data go to the
                    // extra tables.
                    if (strSubUploadCatId == "100")
                    {
                        drUploadNewRow[DBColCategory] = 32;
                        drUploadNewRow[DBColRoleName] = "RETAILS";
                    }
                    else
                    {
                        // Any other category must be numeric text, or Convert.ToInt32 throws a
                        // FormatException that leaves the method before any bulk copy. Category 32
                        // always gets role "RETAILS"; other categories take the role from the
                        // file.
                        drUploadNewRow[DBColCategory] = Convert.ToInt32(strSubUploadCatId);
                        drUploadNewRow[DBColRoleName] = Convert.ToInt32(strSubUploadCatId) == 32 ? "RETAILS" : drUploadCSVFile[CSVColRoleName];
                    }
                    // Only the retail categories take products allowed from the file. Every other
                    // category gets a fixed "6", which the Int32 column stores as 6.
                    if (strSubUploadCatId=="32" || strSubUploadCatId == "100")
                    {
                        drUploadNewRow["nProductAllowed"] = drUploadCSVFile[CSVColProductsAllowed];

                    }
                    else
                    {
                        drUploadNewRow["nProductAllowed"] = "6";
                    }

                    drUploadNewRow["sFirstName"] = drUploadCSVFile[CSVColFirstName];
                    drUploadNewRow[DBColLastName] = drUploadCSVFile[CSVColLastName];

                    drUploadNewRow[DBColDOB] = drUploadCSVFile[CSVColDateOfBirth];
                    drUploadNewRow[DBColGender] = drUploadCSVFile[CSVColGender];

                    drUploadNewRow[DBColPANCardNo] = drUploadCSVFile[CSVColPANCardNo];
                    drUploadNewRow[DBColAddress1] = drUploadCSVFile[CSVColAddress1];
                    drUploadNewRow[DBColAddress2] = drUploadCSVFile[CSVColAddress2];
                    drUploadNewRow[DBColAddress3] = drUploadCSVFile[CSVColAddress3];
                    drUploadNewRow[DBColCity] = drUploadCSVFile[CSVColCity];
                    // State and Pincode are read by literal column names, so the input table must
                    // have columns named exactly "State" and "Pincode". Country is always staged
                    // as an empty string.
                    drUploadNewRow[DBColState] = drUploadCSVFile["State"];
                    drUploadNewRow[DBColCountry] = "";
                    drUploadNewRow[DBColPincode] = drUploadCSVFile["Pincode"];

                    drUploadNewRow[DBColPhone] = GenericMethods.Compress(drUploadCSVFile[CSVColPhone].ToString());
                    drUploadNewRow[DBColMobile] = GenericMethods.Compress(drUploadCSVFile[CSVColMobile].ToString());
                    drUploadNewRow[DBColFax] = drUploadCSVFile[CSVColFax];
                    drUploadNewRow[DBColEmail] = GenericMethods.Compress(drUploadCSVFile[CSVColEmail].ToString().ToLower());

                    drUploadNewRow[DBColCommunicationMode] = drUploadCSVFile[CSVColCommunicationMode];
                    // Entered-by comes from the parameter, not the file. It is also the value the
                    // error-log procedure is later called with.
                    drUploadNewRow[DBColEnteredBy] = strEnteredBy;

                    // Retail categories stage the mutual-fund fields and never the broker codes.
                    // Other categories stage only the broker codes, so their mutual-fund columns
                    // stay DBNull.
                    if (strSubUploadCatId == "32" || strSubUploadCatId== "100")
                    {
                        drUploadNewRow[DBColFatherHusbandName] = drUploadCSVFile[CSVColFatherHusbandName];
                        drUploadNewRow[DBColOccupation] = drUploadCSVFile[CSVColOccupation];
                        drUploadNewRow[DBColTaxStatus] = drUploadCSVFile[CSVColTaxStatus];

                        // Integer flags are assigned only when the cell is not blank, since an
                        // empty string cannot be converted for an Int32 column. For "32" the
                        // earlier defaults already turned blanks into "0", so the check only
                        // matters for "100", where a blank leaves DBNull.
                        if (drUploadCSVFile[CSVColKYCCompleted].ToString() != "") drUploadNewRow[DBColKYCCompleted] = drUploadCSVFile[CSVColKYCCompleted];
                        if (drUploadCSVFile[CSVColForm60Submitted].ToString() != "") drUploadNewRow[DBColForm60Submitted] = drUploadCSVFile[CSVColForm60Submitted];
                        drUploadNewRow[DBColMF2ndAppFirstName] = drUploadCSVFile[CSVColMF2ndAppFirstName];
                        drUploadNewRow[DBColMF2ndAppLastName] = drUploadCSVFile[CSVColMF2ndAppLastName];
                        drUploadNewRow[DBColMF2ndAppPANNo] = drUploadCSVFile[CSVColMF2ndAppPANNo];
                        if (drUploadCSVFile[CSVColMF2ndApplForm60Status].ToString() != "") drUploadNewRow[DBColMF2ndApplForm60Status] = drUploadCSVFile[CSVColMF2ndApplForm60Status];
                        drUploadNewRow[DBColMF3rdAppFirstName] = drUploadCSVFile[CSVColMF3rdAppFirstName];
                        drUploadNewRow[DBColMF3rdAppLastName] = drUploadCSVFile[CSVColMF3rdAppLastName];
                        drUploadNewRow[DBColMF3rdAppPANNo] = drUploadCSVFile[CSVColMF3rdAppPANNo];
                        if (drUploadCSVFile[CSVColMF3rdApplForm60Status].ToString() != "") drUploadNewRow[DBColMF3rdApplForm60Status] = drUploadCSVFile[CSVColMF3rdApplForm60Status];

                        drUploadNewRow[DBColMFGuardianFirstName] = drUploadCSVFile[CSVColMFGuardianFirstName];
                        drUploadNewRow[DBColMFGuardianLastName] = drUploadCSVFile[CSVColMFGuardianLastName];
                        drUploadNewRow[DBColMFGuardianPANNo] = drUploadCSVFile[CSVColMFGuardianPANNo];
                        drUploadNewRow[DBColMFGuardianDOB] = drUploadCSVFile[CSVColMFGuardianDOB];
                        if (drUploadCSVFile[CSVColMFGuardianForm60Status].ToString() != "") drUploadNewRow[DBColMFGuardianForm60Status] = drUploadCSVFile[CSVColMFGuardianForm60Status];
                        drUploadNewRow[DBColMFGuardianAddress] = drUploadCSVFile[CSVColMFGuardianAddress];

                        drUploadNewRow[DBColMFNomineeFirstName] = drUploadCSVFile[CSVColMFNomineeFirstName];
                        drUploadNewRow[DBColMFNomineeLastName] = drUploadCSVFile[CSVColMFNomineeLastName];
                        drUploadNewRow[DBColMFNomineeDOB] = drUploadCSVFile[CSVColMFNomineeDOB];
                        drUploadNewRow[DBColMFNomineeRelation] = drUploadCSVFile[CSVColMFNomineeRelation];
                        drUploadNewRow[DBColMFNomineeAddress] = drUploadCSVFile[CSVColMFNomineeAddress];

                        drUploadNewRow[DBColMFKarvyPaymentMode] = drUploadCSVFile[CSVColMFKarvyPaymentMode];
                        drUploadNewRow[DBColMFKarvyPaymentCode] = drUploadCSVFile[CSVColMFKarvyPaymentCode];
                        drUploadNewRow[DBColMFCAMSPaymentMode] = drUploadCSVFile[CSVColMFCAMSPaymentMode];

                        // Client type and holding mode are staged only for retail categories. For
                        // "32", the holding mode can no longer be blank by this point.
                        drUploadNewRow[DBColClientTypeCode] = drUploadCSVFile[CSVColClientType];
                        drUploadNewRow[DBColMFHoldingMode] = drUploadCSVFile[CSVColMFHoldingMode];
                    }
                    else
                    {
                        // Broker codes are staged only for non-retail categories; for "32" and
                        // "100" these columns stay DBNull.
                        drUploadNewRow[DBColBrokerCode] = drUploadCSVFile[CSVColBrokerCode];
                        drUploadNewRow[DBColSubBrokerCode] = drUploadCSVFile[CSVColSubBrokerCode];

                    }

                    // Category "100" also fills the DP and bank columns, which only the extra bulk
                    // copies send. Status 1 and the DP and bank default flags of 1 are fixed for
                    // every such row.
                    if (strSubUploadCatId == "100")
                    {
                        drUploadNewRow[DBColStatus] = 1;
                        drUploadNewRow[DBColDPId] = drUploadCSVFile[CSVColDPId];
                        drUploadNewRow[DBColDPClientBenId] = drUploadCSVFile[CSVColDPClientBeneId];
                        drUploadNewRow[DBColDPHoldingType] = drUploadCSVFile[CSVColDPHoldingType];
                        drUploadNewRow[DBColDPDefault] = "1";
                        drUploadNewRow[DBColDPRemark] = drUploadCSVFile[CSVColDPRemark];
                        drUploadNewRow[DBColDPGuardianFName] = drUploadCSVFile[CSVColDPGuardianFName];
                        drUploadNewRow[DBColDPGuardianLName] = drUploadCSVFile[CSVColDPGuardianLName];
                        drUploadNewRow[DBColDPGuardianDOB] = drUploadCSVFile[CSVColDPGuardianDOB];
                        drUploadNewRow[DBColDPGuardianPANNo] = drUploadCSVFile[CSVColDPGuardianPAN];
                        drUploadNewRow[DBColDP2ndHolderFName] = drUploadCSVFile[CSVColDP2ndHolderFName];
                        drUploadNewRow[DBColDP2ndHolderLName] = drUploadCSVFile[CSVColDP2ndHolderLName];
                        drUploadNewRow[DBColDP2ndHolderDOB] = drUploadCSVFile[CSVColDP2ndHolderDOB];
                        drUploadNewRow[DBColDP2ndHolderPANNo] = drUploadCSVFile[CSVColDP2ndHolderPAN];
                        // Second- and third-holder addresses are always staged as empty strings;
                        // no address column of the file is read for them.
                        drUploadNewRow[DBColDP2ndHolderAdd] = "";
                        drUploadNewRow[DBColDP3rdHolderFName] = drUploadCSVFile[CSVColDP3rdHolderFName];
                        drUploadNewRow[DBColDP3rdHolderLName] = drUploadCSVFile[CSVColDP3rdHolderLName];
                        drUploadNewRow[DBColDP3rdHolderDOB] = drUploadCSVFile[CSVColDP3rdHolderDOB];
                        drUploadNewRow[DBColDP3rdHolderPANNo] = drUploadCSVFile[CSVColDP3rdHolderPAN];
                        drUploadNewRow[DBColDP3rdHolderAdd] = "";
                        drUploadNewRow[DBColEnteredBy] = strEnteredBy;
                        drUploadNewRow[DBColBankId] = drUploadCSVFile[CSVColBankId];
                        drUploadNewRow[DBColBankBranchName] = drUploadCSVFile[CSVColBankBranchName];
                        drUploadNewRow[DBColBankBranchCity] = drUploadCSVFile[CSVColBankBranchCity];
                        drUploadNewRow[DBColBankAccountNo] = drUploadCSVFile[CSVColBankAccountNo];
                        // The IFSC setting chooses which bank identifier is staged. When it is
                        // exactly "ON", the IFSC comes from the file and the customer id is empty;
                        // otherwise it is the reverse. The comparison is case-sensitive, so "on"
                        // takes the customer-id branch.
                        if (ConfigManager.IFSC == "ON")
                        {
                            drUploadNewRow[DBColBankIFSC] = drUploadCSVFile[CSVColBankIFSC];
                            drUploadNewRow[DBColBankCustomerId] = "";
                        }
                        else
                        {
                            drUploadNewRow[DBColBankCustomerId] = drUploadCSVFile[CSVColBankCustomerId];
                            drUploadNewRow[DBColBankIFSC] = "";
                        }
                        // The account type from the file goes into an Int32 column, so a
                        // non-numeric value throws here and ends the upload.
                        drUploadNewRow[DBColBankAccountTypeId] = drUploadCSVFile[CSVColBankAccountType];
                        drUploadNewRow[DBColBankDefault] = 1;
                        drUploadNewRow[DBColEnteredBy] = strEnteredBy;
                        drUploadNewRow[DBColProductType] = drUploadCSVFile[CSVColProductType];

                        // The raw product type text is kept as the description before the column
                        // is overwritten with its integer key.
                        string strProductType =  Convert.ToString(drUploadNewRow[DBColProductType]);

                        drUploadNewRow[DBColProductTypeDesc] = strProductType;

                        // An empty product type is staged as "0", with an empty description.
                        if (strProductType == string.Empty)
                        {
                            drUploadNewRow[DBColProductType] = "0";
                        }
                        else
                        {
                            // Finds a key whose value equals the upper-cased text, so list values
                            // only match if they are upper case. If nothing matches,
                            // FirstOrDefault returns 0. For example, if the list mapped 4 to
                            // "XYZ", a file value "xyz" stages 4 with description "xyz", and an
                            // unknown name stages 0 with its own text as the description.
                            int iProductTypeBit = (from p in oPGProductList where p.Value == strProductType.ToUpper() select p.Key).FirstOrDefault();

                            drUploadNewRow[DBColProductType] = iProductTypeBit;
                        }
                    }

                    // The row is added only after every field is set. A conversion error in any
                    // assignment above throws before this point and ends the whole upload.
                    dtUploadDetails.Rows.Add(drUploadNewRow);
                }
            }

            // When no row passes validation, no bulk copy, processing procedure or error-log fetch
            // runs, and the method returns the empty DataSet created at the start.
            if (dtUploadDetails.Rows.Count > 0)
            {

                #region Table based bulk insert

                // The main copy opens its own connection from the connection string. Only the
                // mapped columns are sent, so the DP, bank, status and product type columns of
                // dtUploadDetails do not reach this table.
                SqlBulkCopy dataInsert = new SqlBulkCopy(strWAConnection);
                dataInsert.DestinationTableName = "dbo.tbl_WABulkUserDetails";


                // Each mapping pairs a source column with the destination column of the same name.
                // A name missing from the destination table makes WriteToServer throw.
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTransactionId, DBColTransactionId));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColUserId, DBColUserId));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGroupId, DBColGroupId));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMode, DBColMode));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColCategory, DBColCategory));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColRoleName, DBColRoleName));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColBrokerCode, DBColBrokerCode));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColSubBrokerCode, DBColSubBrokerCode));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping("nProductAllowed", "nProductAllowed"));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping("sFirstName", "sFirstName"));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColLastName, DBColLastName));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDOB, DBColDOB));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGender, DBColGender));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColFatherHusbandName, DBColFatherHusbandName));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColPANCardNo, DBColPANCardNo));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColAddress1, DBColAddress1));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColAddress2, DBColAddress2));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColAddress3, DBColAddress3));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColCity, DBColCity));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColState, DBColState));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColCountry, DBColCountry));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColPincode, DBColPincode));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColPhone, DBColPhone));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMobile, DBColMobile));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColFax, DBColFax));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColEmail, DBColEmail));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColOccupation, DBColOccupation));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTaxStatus, DBColTaxStatus));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColKYCCompleted, DBColKYCCompleted));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColForm60Submitted, DBColForm60Submitted));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMF2ndAppFirstName, DBColMF2ndAppFirstName));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMF2ndAppLastName, DBColMF2ndAppLastName));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMF2ndAppPANNo, DBColMF2ndAppPANNo));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMF2ndApplForm60Status, DBColMF2ndApplForm60Status));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMF3rdAppFirstName, DBColMF3rdAppFirstName));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMF3rdAppLastName, DBColMF3rdAppLastName));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMF3rdAppPANNo, DBColMF3rdAppPANNo));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMF3rdApplForm60Status, DBColMF3rdApplForm60Status));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMFGuardianFirstName, DBColMFGuardianFirstName));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMFGuardianLastName, DBColMFGuardianLastName));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMFGuardianPANNo, DBColMFGuardianPANNo));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMFGuardianDOB, DBColMFGuardianDOB));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMFGuardianForm60Status, DBColMFGuardianForm60Status));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMFGuardianAddress, DBColMFGuardianAddress));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMFNomineeFirstName, DBColMFNomineeFirstName));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMFNomineeLastName, DBColMFNomineeLastName));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMFNomineeDOB, DBColMFNomineeDOB));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMFNomineeRelation, DBColMFNomineeRelation));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMFNomineeAddress, DBColMFNomineeAddress));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMFKarvyPaymentMode, DBColMFKarvyPaymentMode));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMFKarvyPaymentCode, DBColMFKarvyPaymentCode));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMFCAMSPaymentMode, DBColMFCAMSPaymentMode));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColAppCategoryCode, DBColAppCategoryCode));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColClientTypeCode, DBColClientTypeCode));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColCommunicationMode, DBColCommunicationMode));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColEnteredBy, DBColEnteredBy));
                dataInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMFHoldingMode, DBColMFHoldingMode));
                // A timeout of 0 means no time limit. Rows go to the server in batches of 5000, so
                // 12,000 rows are sent as 5000, 5000 and 2000.
                dataInsert.BulkCopyTimeout = 0;
                dataInsert.BatchSize = 5000;
                try
                {
                    // If WriteToServer throws, the finally block still closes the copier, and the
                    // exception leaves the method without passing through the logging catch
                    // further down.
                    dataInsert.WriteToServer(dtUploadDetails);
                }
                finally
                {
                    dataInsert.Close();
                }
                dataInsert = null;


                // Category "100" also writes the same rows to the DP and bank staging tables, each
                // through a separate copier and connection. If a later copy fails, the tables
                // already written for this transaction id keep their rows.
                if (strSubUploadCatId == "100")
                {
                    // Each staging row gives one DP row carrying the same transaction, user and
                    // group ids as its row in the main table.
                    SqlBulkCopy dataInsert_DP = new SqlBulkCopy(strWAConnection);
                    dataInsert_DP.DestinationTableName = "dbo.tbl_WABulkUserDPDetails";
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTransactionId, DBColTransactionId));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColUserId, DBColUserId));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGroupId, DBColGroupId));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColStatus, DBColStatus));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMode, DBColMode));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDPId, DBColDPId));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDPClientBenId, DBColDPClientBenId));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDPHoldingType, DBColDPHoldingType));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDPDefault, DBColDPDefault));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDPRemark, DBColDPRemark));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDPGuardianFName, DBColDPGuardianFName));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDPGuardianLName, DBColDPGuardianLName));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDPGuardianDOB, DBColDPGuardianDOB));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDPGuardianPANNo, DBColDPGuardianPANNo));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDP2ndHolderFName, DBColDP2ndHolderFName));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDP2ndHolderLName, DBColDP2ndHolderLName));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDP2ndHolderDOB, DBColDP2ndHolderDOB));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDP2ndHolderPANNo, DBColDP2ndHolderPANNo));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDP2ndHolderAdd, DBColDP2ndHolderAdd));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDP3rdHolderFName, DBColDP3rdHolderFName));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDP3rdHolderLName, DBColDP3rdHolderLName));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDP3rdHolderDOB, DBColDP3rdHolderDOB));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDP3rdHolderPANNo, DBColDP3rdHolderPANNo));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColDP3rdHolderAdd, DBColDP3rdHolderAdd));
                    dataInsert_DP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColEnteredBy, DBColEnteredBy));
                    dataInsert_DP.BulkCopyTimeout = 0;
                    dataInsert_DP.BatchSize = 5000;
                    try
                    {
                        // Sends all of dtUploadDetails; only the mapped DP columns reach the
                        // table.
                        dataInsert_DP.WriteToServer(dtUploadDetails);
                    }
                    finally
                    {
                        dataInsert_DP.Close();
                    }
                    dataInsert_DP = null;

                    // Sends IFSC and customer id as staged, so the unused one arrives as an empty
                    // string rather than DBNull. It also carries both the integer product type and
                    // its text description.
                    SqlBulkCopy dataInsert_Bank = new SqlBulkCopy(strWAConnection);
                    dataInsert_Bank.DestinationTableName = "dbo.tbl_WABulkUserBankDetails";
                    dataInsert_Bank.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTransactionId, DBColTransactionId));
                    dataInsert_Bank.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColUserId, DBColUserId));
                    dataInsert_Bank.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColGroupId, DBColGroupId));
                    dataInsert_Bank.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColStatus, DBColStatus));
                    dataInsert_Bank.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMode, DBColMode));
                    dataInsert_Bank.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColBankId, DBColBankId));
                    dataInsert_Bank.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColBankBranchName, DBColBankBranchName));
                    dataInsert_Bank.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColBankBranchCity, DBColBankBranchCity));
                    dataInsert_Bank.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColBankAccountNo, DBColBankAccountNo));
                    dataInsert_Bank.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColBankIFSC, DBColBankIFSC));
                    dataInsert_Bank.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColBankCustomerId, DBColBankCustomerId));
                    dataInsert_Bank.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColBankAccountTypeId, DBColBankAccountTypeId));
                    dataInsert_Bank.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColBankDefault, DBColBankDefault));
                    dataInsert_Bank.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColEnteredBy, DBColEnteredBy));
                    dataInsert_Bank.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColProductType, DBColProductType));
                    dataInsert_Bank.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColProductTypeDesc, DBColProductTypeDesc));
                    dataInsert_Bank.BulkCopyTimeout = 0;
                    dataInsert_Bank.BatchSize = 5000;
                    try
                    {
                        dataInsert_Bank.WriteToServer(dtUploadDetails);
                    }
                    finally
                    {
                        dataInsert_Bank.Close();
                    }
                    dataInsert_Bank = null;

                }

                #endregion
                // Only the procedure call and the error-log fetch are inside this try block.
                // Exceptions here are logged and rethrown to the caller.
                SqlConnection oSqlConn = null;

                SqlCommand oSqlCmd = null;
                SqlDataAdapter oSqlAdapter = null;
                try
                {
                    string strCommand = string.Empty;
                    // The ACL choice is sent to the procedure as the text "Y" or "N".
                    string acl = bAddACL ? "Y" : "N";
                    // The procedure follows the same category split as staging. Categories "32"
                    // and "100" each have their own procedure that takes the password and Redis
                    // flag parameters; every other category uses the admin procedure, which takes
                    // the super-admin limit instead.
                    if (strSubUploadCatId == "32")
                    {
                        strCommand = "Exec stp_WAUploadUserDetails @TransactionId, @UserId, @GroupId, @Category, @AddACL, @SendPwdForNewUser, @UserDataInRedisFlag";
                    }
                    else if (strSubUploadCatId == "100")
                    {
                        strCommand = "Exec stp_WAUploadExtendedUserDetails @TransactionId, @UserId, @GroupId, @Category, @AddACL, @SendPwdForNewUser, @UserDataInRedisFlag";

                    }
                    else
                    {
                        strCommand = "Exec stp_WAUploadAdminUserDetails @TransactionId, @UserId, @GroupId, @Category, @AddACL, @NoOfSuperAdminAllowed";

                    }

                    // A new connection, separate from those of the bulk copies. Because the code
                    // runs in sequence, every copy has finished before the procedure starts.
                    oSqlConn = new SqlConnection(strWAConnection);
                    oSqlConn.Open();
                    oSqlCmd = new SqlCommand(strCommand, oSqlConn);
                    // A timeout of 0 lets the procedure run without a time limit, as with the bulk
                    // copies.
                    oSqlCmd.CommandTimeout = 0;
                    // Null strings are sent as empty strings and a null category as DBNull. These
                    // values come from objUser, not from the uploaded rows.
                    oSqlCmd.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? string.Empty);
                    oSqlCmd.Parameters.AddWithValue("@UserId", (object)objUser.UserId ?? string.Empty);
                    oSqlCmd.Parameters.AddWithValue("@GroupId", (object)objUser.GroupId ?? string.Empty);
                    oSqlCmd.Parameters.AddWithValue("@Category", (object)objUser.Category ?? DBNull.Value);
                    oSqlCmd.Parameters.AddWithValue("@AddACL", acl);
                    if (strSubUploadCatId == "32" || strSubUploadCatId == "100")
                    {
                        // The char argument is sent as a one-character string, "Y" when the caller
                        // omits it.
                        oSqlCmd.Parameters.AddWithValue("@SendPwdForNewUser", sendPwdForNewUser.ToString());
                        // The Redis flag comes from ConfigManager; a null setting is sent as an
                        // empty string.
                        oSqlCmd.Parameters.AddWithValue("@UserDataInRedisFlag", (object)ConfigManager.USER_DATA_IN_REDIS_FLAG ?? string.Empty);
                    }
                    else
                    {
                        // Admin uploads send the super-admin limit from AdminConfigManager; a null
                        // setting is sent as DBNull.
                        oSqlCmd.Parameters.AddWithValue("@NoOfSuperAdminAllowed", (object)AdminConfigManager.NO_OF_SUPERADMIN_ALLOWED ?? DBNull.Value);
                    }
                    // The error logs are fetched only after this call returns. If it throws, no
                    // logs are fetched and the catch below logs and rethrows.
                    oSqlCmd.ExecuteNonQuery();

                    strCommand = "Exec stp_GetErrorLogs @TransactionId, @EnteredBy";
                    // The same command and open connection are reused for the error-log fetch. The
                    // parameters are cleared so that only the two new ones are declared.
                    oSqlCmd.CommandType = CommandType.Text;
                    oSqlCmd.CommandText = strCommand;
                    oSqlCmd.Parameters.Clear();
                    oSqlCmd.Parameters.AddWithValue("@TransactionId", (object)strTransactionId ?? string.Empty);
                    oSqlCmd.Parameters.AddWithValue("@EnteredBy", (object)strEnteredBy ?? string.Empty);

                    // Fill adds one table to dsResult for each result set the procedure returns,
                    // named Table, Table1 and so on.
                    oSqlAdapter = new SqlDataAdapter(oSqlCmd);
                    oSqlAdapter.Fill(dsResult);
                }
                catch (Exception ex)
                {
                    // Writes the entry under the "User.cs" and "UploadUserDetails" labels. The
                    // bare throw then keeps the original stack trace for the caller.
                    ErrorLog.WriteLog("User.cs", "UploadUserDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    throw;
                }
                finally
                {
                    // The adapter exists only if the fetch step was reached, so it may still be
                    // null here.
                    if (oSqlAdapter != null)
                    {
                        oSqlAdapter.Dispose();
                    }
                    // Closed and disposed only when the connection was created and is not already
                    // closed. If Open threw, the connection is still closed and is left as it is.
                    if (oSqlConn != null && oSqlConn.State != ConnectionState.Closed)
                    {
                        oSqlConn.Close();
                        oSqlConn.Dispose();
                    }
                }
            }
            // Callers get either the error-log result sets or, when no row was valid, an empty
            // DataSet with no tables.
            return dsResult;
        }
        #endregion
    }
}
