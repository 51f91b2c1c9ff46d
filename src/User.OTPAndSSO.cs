/*
 * Groups user-account operations that mostly open the web-admin database and call one stored
 * procedure each, turning the first result cell or the returned dataset into a GenericResponse, a
 * code or a flag. A forgot-password request first goes through SSO validation when SSO is on for
 * the user, then through a database check whose result code picks the reply message. For TPA code
 * mapping, rows that pass ValidateDetails are bulk-copied into a staging table and a procedure run
 * afterwards returns the validation report; ValidateTPACodeMapping holds field-by-field checks
 * that write their messages to the shared sbErrorReport field. Instance members read this user's
 * bank list and vendor, token and product fields to pick a default bank, derive a 2FA flag and
 * check MF mandate details. A VTS path posts the user's details as a form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Text.RegularExpressions;
using System.Text;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;

namespace LORVETRO.UserBL
{
    public partial class User : BaseUser
    {
        //WAPP-Forgot Password  -  Save OTP and fetch the user idetails
        public static GenericResponse SaveCheckAndDeleteOTP(string strPhoneNumber, string strOTP, int nRequestType)
        {
            // The same call serves every request type; whatever nRequestType selects is handled by
            // the procedure, and the caller gets back its raw first result cell as ResponseCode.
            try
            {
                string strWebAdminDBConnStr = GenericConfigManager.WEBADMIN_CONN_STRING;
                GenericResponse objresponse = new GenericResponse();
                objresponse.Messages = new List<string>();

                Database objDb = DatabaseFactory.CreateDatabase(strWebAdminDBConnStr, true);
                // ExecuteDataSet assigns these values to the procedure's parameters by position,
                // so the argument order must match the procedure. Only Tables[0].Rows[0][0] is
                // read; an empty result throws, and that exception reaches the caller through the
                // catch below.
                objresponse.ResponseCode = Convert.ToInt32(objDb.ExecuteDataSet("stp_WASaveCheckAndDeleteVTSOTP", strPhoneNumber, strOTP, nRequestType).Tables[0].Rows[0][0]);

                // -1 is the only code treated as failure; 0, 1 or any other value sets
                // ResponseStatus true and is left for the caller to tell apart through
                // ResponseCode.
                if (objresponse.ResponseCode != -1)
                    objresponse.ResponseStatus = true;
                else
                    objresponse.ResponseStatus = false;

                return objresponse;
            }
            catch (Exception ex)
            {
                // Errors are not turned into a failed response here; they propagate to the caller.
                throw ex;
            }
        }

        /// <summary>
        /// Forgot Password
        /// </summary>
        /// <param name="strUserId"></param>
        /// <param name="strGroupId"></param>
        /// <param name="strEmail"></param>
        /// <param name="strMobile"></param>
        /// <param name="strPAN"></param>
        /// <param name="nSecretQAFlag"></param>
        /// <param name="strQuestionCode"></param>
        /// <param name="strAnswer"></param>
        /// <param name="nOptionFlag"></param>
        /// <param name="strClientIp"></param>
        /// <param name="strClientMAC"></param>
        /// <returns></returns>
        public static GenericResponse SendForgotPwdRequest(string strUserId, string strGroupId, string strEmail, string strMobile, string strPAN, int nSecretQAFlag, string strQuestionCode, string strAnswer, int nOptionFlag, string strClientIp, string strClientMAC)
        {

            // Every failure inside the try below ends as ResponseStatus false with one entry in
            // Messages, so each path that returns carries exactly one message.
            GenericResponse objresponse = new GenericResponse();
            objresponse.Messages = new List<string>();
            int iTransaction = 0;
			string strMsg = string.Empty;
            // Created outside the try, so a failure while creating the database object propagates
            // instead of producing the "Forgot password failed" response.
            Database objDb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            try
            {
                // Stays true unless SSO validation runs and succeeds; it reaches the procedure
                // through Convert.ToInt32 as 1 or 0, so the procedure receives 0 only after SSO
                // has accepted the request.
                bool bSSOFlag = true;
                if (GenericConfigManager.IS_SSO_ENABLED)
                {
                    SSOUser objSSOUser = new SSOUser(strUserId, strGroupId, null);

                    // SSO is tried only when it is on in configuration and on for this user;
                    // otherwise the request goes straight to the database check with bSSOFlag
                    // still true.
                    if (objSSOUser.SSOEnabled)
                    {
                        // Any nonzero nSecretQAFlag parses the question code here, while the
                        // database call below parses it only when the flag is exactly 1; for
                        // example flag 2 sends the parsed code to SSO and 0 to the procedure. A
                        // non-numeric code throws and ends in the catch below.
                        int iSSOQCode = (nSecretQAFlag == 0) ? 0 : Convert.ToInt32(strQuestionCode);
                        SSOResponse objSSOResponse = SSO.ValidateForgotPassword(strUserId, objSSOUser.APPId, objSSOUser.InstanceId, strEmail, strMobile, strPAN, nSecretQAFlag, iSSOQCode, strAnswer, GenericConfigManager.SSO_HOST_IP_ADDRESS);
                        // Cleared before the status check, but a failed SSO response returns at
                        // once, so the procedure sees 0 only after a successful SSO validation.
                        bSSOFlag = false;
                        if (!objSSOResponse.ResponseStatus)
                        {
                            objresponse.ResponseStatus = false;
                            objresponse.Messages.Add(objSSOResponse.ResponseMessage);
                            return objresponse;
                        }
                        
                    }
                        
                }

                // Email and mobile are passed through GenericMethods.Compress, the same transform
                // GetUserIDForVTS applies and PostURLWithUserDetails reverses with UnCompress.
                // With nSecretQAFlag 1 the answer is encrypted and the question code parsed;
                // otherwise 0 and an empty string are sent. The (int) cast needs an Int32 scalar,
                // and any other type throws into the catch.
                iTransaction = (int)objDb.ExecuteScalar("stp_WAValidateDataAndSendForgotPwdReq", strUserId, strGroupId, GenericMethods.Compress(strEmail), GenericMethods.Compress(strMobile), strPAN, nSecretQAFlag, (nSecretQAFlag == 1) ?
                    Convert.ToInt32(strQuestionCode) : 0, (nSecretQAFlag == 1) ? GenericMethods.EncryptPassword(strAnswer) : "", nOptionFlag, strClientIp, strClientMAC, Convert.ToInt32(bSSOFlag));
                
                // 1 is the only success value; -1 and every other result are failures with
                // different messages.
                if (iTransaction == 1)
                {
                    objresponse.ResponseStatus = true;
                    // The success text depends on nOptionFlag: 0 and 9 read MsgManager codes 11007
                    // and 11008, while 1, 2 and 999 use fixed text. Any other option value leaves
                    // strMsg empty, so an empty string is what gets added to Messages.
                    if (nOptionFlag == 0)
                    {
                        strMsg = MsgManager.GetMsgCodeValue("11007");
                    }

                    if (nOptionFlag == 1)
                    {
                        strMsg = "Forgot PTN request sent";
                    }

                    if (nOptionFlag == 2)
                    {
                        strMsg = "Forgot Password and PTN request sent";
                    }

                    if (nOptionFlag == 999)
                    {
                        strMsg = "2FA Q/A request sent";
                    }
					
					if (nOptionFlag == 9)
					{
						strMsg = MsgManager.GetMsgCodeValue("11008");
					}
                }
                else if (iTransaction == -1)
                {
                    // -1 gets its own message from code 11010; every other non-1 result, such as 0
                    // or 2, falls through to the fixed invalid-details text.
                    objresponse.ResponseStatus = false;
                    strMsg = MsgManager.GetMsgCodeValue("11010");
                }
                else
                {
                    objresponse.ResponseStatus = false;
                    strMsg = "Invalid details provided";
                }

                    // Runs after all three result branches, so each outcome of the procedure call
                    // adds exactly one message.
                    objresponse.Messages.Add(strMsg);
            }
            catch (Exception)
            {
                // SSO, parsing, encryption and database errors all land here alike; the exception
                // is neither logged nor rethrown, and the caller only sees the fixed failure text.
                objresponse.ResponseStatus = false;
                iTransaction = 0;
                objresponse.Messages.Add("Forgot password failed");
            }

            return objresponse;
        }

        //WAPP-Forgot Password  -  User Id validation
        public static int ValidateClientId(string strUserId, string strGroupId)
        {
            // Only the procedure's raw code is returned, not a GenericResponse, so callers compare
            // it themselves; -1 is the value this method maps to failure.
            try
            {
                string strWebAdminDBConnStr = GenericConfigManager.WEBADMIN_CONN_STRING;
                GenericResponse objresponse = new GenericResponse();
                objresponse.Messages = new List<string>();

                Database objDb = DatabaseFactory.CreateDatabase(strWebAdminDBConnStr, true);
                objresponse.ResponseCode = Convert.ToInt32(objDb.ExecuteDataSet("stp_WAValidateClientID", strUserId, strGroupId).Tables[0].Rows[0][0]);
                if (objresponse.ResponseCode != -1)
                    objresponse.ResponseStatus = true;
                else
                    objresponse.ResponseStatus = false;

                return objresponse.ResponseCode;
            }
            catch (Exception ex)
            {
                // An empty result set or a database error propagates to the caller.
                throw ex;
            }
        }

        //
        //Get User Occupation Master
        //
        public bool ValidateOccupation(string strOccupation)
        {
            // Loads the whole occupation master on every call and tests membership of the exact
            // code; List.Contains compares ordinally and case-sensitively, so "sal" does not match
            // "SAL".
            bool blnCompare = false;
            GenericResponse objOccupation = GetOccupationMaster();

            DataSet objDataSet = objOccupation.ResponseDataset;

            // Throws if the dataset has no tables or lacks the sOccupationCode column, since
            // GetOccupationMaster hands back whatever dataset the procedure returned; Distinct
            // only removes repeated codes.
            List<string> occupationList = objDataSet.Tables[0].AsEnumerable().Select(x => x.Field<string>("sOccupationCode")).Distinct().ToList();

            if (occupationList.Contains(strOccupation)) blnCompare = true;
            else blnCompare = false;

            return blnCompare;
        }

        /// <summary>
        /// Passes an empty string as the procedure's only argument. ResponseStatus is true for any
        /// non-null dataset, including one whose tables have no rows, and errors are not caught
        /// here.
        /// </summary>
        public static GenericResponse GetOccupationMaster()
        {
            GenericResponse objresponse = new GenericResponse();
            objresponse.Messages = new List<string>();

            string strWebAdminDbConnStr = GenericConfigManager.WEBADMIN_CONN_STRING;

            Database objDb = DatabaseFactory.CreateDatabase(strWebAdminDbConnStr, true);

            objresponse.ResponseDataset = objDb.ExecuteDataSet("stp_WAGetOccupationMaster", "");

            if (objresponse.ResponseDataset != null) objresponse.ResponseStatus = true;
            else
            {
                objresponse.ResponseStatus = false;
            }
            return objresponse;
        }

        //TPA Module Changes
        private DataSet UploadTPACodeMapping(AdminUser objUser, string strWAConnection, DataTable dtDetails, string strUploadIdentifier, string strTransactionId, string strEnteredBy)
        {
            // Returns an empty DataSet when no row passes validation, because both the bulk copy
            // and the procedure are skipped in that case.
            DataSet dsValidationReport = new DataSet();
            DataTable dtInsert = new DataTable();
            DataRow drInsert;
            DataRow drDetail = null;
            int iTotalRows;

            #region Defining Columns with Datatype of Insert Table
            // Column names come from the DBCol fields, and the bulk-copy mappings below use the
            // same name for source and destination, so renaming one field changes both sides
            // together.
            dtInsert.Columns.Add(DBColSegmentName, typeof(string));
            dtInsert.Columns.Add(DBColMarketSegmentId, typeof(int));
            dtInsert.Columns.Add(DBColSymbol, typeof(string));
            dtInsert.Columns.Add(DBColInternalCode, typeof(int));
            dtInsert.Columns.Add(DBColVendorName, typeof(string));
            dtInsert.Columns.Add(DBColVendorCode, typeof(string));
            dtInsert.Columns.Add(DBColStatus, typeof(int));
            dtInsert.Columns.Add(DBColEnteredBy, typeof(string));

            #endregion

            iTotalRows = dtDetails.Rows.Count;

            //Loop thru all rows to add rows to be inserted into dtInsert table
            for (int iCnt = 0; iCnt < iTotalRows; iCnt++)
            {
                drDetail = dtDetails.Rows[iCnt];
                // Rows rejected by ValidateDetails are left out of dtInsert; only accepted rows
                // reach the staging table.
                if (ValidateDetails(objUser, drDetail, strUploadIdentifier, null))
                {
                    drInsert = dtInsert.NewRow();

                    // Text fields are upper-cased before storage, and the file's segment id is
                    // replaced by the value Common.ConvertToMappedSegmentId returns for it, the
                    // same mapping ValidateTPACodeMapping applies before IsValidCombination.
                    drInsert[DBColSegmentName] = drDetail[CSVColSegmentName].ToString().ToUpper();
                    drInsert[DBColMarketSegmentId] = Common.ConvertToMappedSegmentId(Convert.ToString(drDetail[CSVColSegmentId]));
                    drInsert[DBColSymbol] = drDetail[CSVColName].ToString().ToUpper();
                    // Copied as-is into an int column, so the DataRow assignment must convert it,
                    // and a value that cannot become an int throws here.
                    drInsert[DBColInternalCode] = drDetail[CSVColCode];
                    drInsert[DBColVendorName] = drDetail[CSVColVendorName].ToString().ToUpper();
                    drInsert[DBColVendorCode] = drDetail[CSVColVendorCode].ToString().ToUpper();
                    drInsert[DBColStatus] = drDetail["Status"];
                    drInsert[DBColEnteredBy] = strEnteredBy;

                    dtInsert.Rows.Add(drInsert);
                }
            }

            //Write dtInsert to DB temp table
            if (dtInsert.Rows.Count > 0)
            {
                //insert records to temporary server table using Bulk Insert
                SqlBulkCopy objBCP = new SqlBulkCopy(strWAConnection);
                // The destination is a fixed staging table; WriteToServer must finish before the
                // procedure below runs, and if it throws, Close still runs in finally and the
                // procedure is not reached.
                objBCP.DestinationTableName = "dbo.tbl_MUBulkTPACodeMapping";

                //Create required Column Mapping
                objBCP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColSegmentName, DBColSegmentName));
                objBCP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMarketSegmentId, DBColMarketSegmentId));
                objBCP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColSymbol, DBColSymbol));
                objBCP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColInternalCode, DBColInternalCode));
                objBCP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColVendorName, DBColVendorName));
                objBCP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColVendorCode, DBColVendorCode));
                objBCP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColStatus, DBColStatus));
                objBCP.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColEnteredBy, DBColEnteredBy));

                // Timeout 0 removes the time limit for the copy, and rows go to the server in
                // batches of 5000.
                objBCP.BulkCopyTimeout = 0;
                objBCP.BatchSize = 5000;
                try
                {
                    objBCP.WriteToServer(dtInsert);
                }
                finally
                {
                    objBCP.Close();
                }
                objBCP = null;

                #region Upload for all Vendors
                //Execute Upload Stored Procedure
                SqlConnection objSqlCon = null;
                SqlCommand objSqlCmd = null;
                SqlDataAdapter objSqlAdapter = null;

                try
                {
                    // The uploading admin's id is the only argument; a null UserId is sent as
                    // DBNull.Value because a plain null parameter value is not sent to SQL Server
                    // as NULL.
                    string strExecSp = "Exec stp_MUUploadTPACodeMapping @UserId";
                    objSqlCon = new SqlConnection(strWAConnection);
                    objSqlCon.Open();
                    objSqlCmd = new SqlCommand(strExecSp, objSqlCon);
                    objSqlCmd.Parameters.AddWithValue("@UserId", (object)objUser.UserId ?? DBNull.Value);
                    objSqlCmd.CommandTimeout = 0;
                    // Fill runs the procedure once and reads its validation report.
                    objSqlAdapter = new SqlDataAdapter(objSqlCmd);
                    objSqlAdapter.Fill(dsValidationReport);
                }
                catch (Exception ex)
                {
                    // Logged and rethrown with a bare throw, so the caller sees the original
                    // exception and stack trace.
                    ErrorLog.WriteLog("User.cs", "UploadTPACodeMapping", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    throw;
                }
                finally
                {
                    if (objSqlAdapter != null)
                        objSqlAdapter.Dispose();
                    // The connection is closed only while it is not already closed; if Open itself
                    // failed, the state is Closed and nothing more is done.
                    if (objSqlCon != null && objSqlCon.State != ConnectionState.Closed)
                    {
                        objSqlCon.Close();
                        objSqlCon.Dispose();
                    }
                }
                #endregion
            }

            return dsValidationReport;
        }

        //Common function to check validations
        private bool ValidateTPACodeMapping(AdminUser objUser, DataRow drUploadDetails)
        {
            // sbErrorReport is an instance field rebuilt on each call, so it holds only the errors
            // of the last row checked and must be read before the next row. Every check runs even
            // after one fails, so one row can collect several messages, each ending in " | ".
            sbErrorReport = new StringBuilder(string.Empty);
            bool blnUpload = true;

            string strSegmentName = Convert.ToString(drUploadDetails[CSVColSegmentName]);
            string strSegmentId = Convert.ToString(drUploadDetails[CSVColSegmentId]);
            string strSymbol = Convert.ToString(drUploadDetails[CSVColName]);
            string strInternalCode = Convert.ToString(drUploadDetails[CSVColCode]);
            string strVendorName = Convert.ToString(drUploadDetails[CSVColVendorName]);
            string strVendorCode = Convert.ToString(drUploadDetails[CSVColVendorCode]);
            string strStatus = Convert.ToString(drUploadDetails["Status"]);

            // The blank test trims, but the list test compares the raw text exactly, so "nse" or
            // "NSE " fails the list check.
            if (strSegmentName.Trim().Length == 0)
            {
                sbErrorReport.Append("SegmentName is not provided | ");
                blnUpload = false;
            }
            else if (strSegmentName != "NSE" && strSegmentName != "BSE" && strSegmentName != "MCX" &&
                strSegmentName != "NCDEX" && strSegmentName != "MSE" && strSegmentName != "NSECDS" &&
                strSegmentName != "BSECOMM" && strSegmentName != "MSEEQ" && strSegmentName != "ICEX")
            {
                sbErrorReport.Append("Segment Name provided is invalid | ");
                blnUpload = false;
            }

            // The id is checked as text against a fixed list, so "01" is rejected even though it
            // is numerically 1.
            if (strSegmentId.Trim().Length == 0)
            {
                sbErrorReport.Append("SegmentId is not provided | ");
                blnUpload = false;
            }
            else if (strSegmentId != "1" && strSegmentId != "3" && strSegmentId != "6" && strSegmentId != "8" && strSegmentId != "12" &&
                strSegmentId != "15" && strSegmentId != "18" && strSegmentId!="14" && strSegmentId!="34")
            {
                sbErrorReport.Append("Segment ID provided is invalid | ");
                blnUpload = false;
            }

            // Only the segment checks above can have cleared blnUpload so far, so the combination
            // is tested only when both the name and the id passed them.
            if (blnUpload)
            {
                // IsValidCombination receives the mapped id, not the one from the file, and its
                // switch keys on that mapped value.
                if (!IsValidCombination(Convert.ToInt32(  Common.ConvertToMappedSegmentId(strSegmentId)   ), strSegmentName))
                {
                    sbErrorReport.Append("Invalid combination of Segment ID and SegmentName | ");
                    blnUpload = false;
                }
            }

            // The name only has to be non-blank here; whether it exists is checked later by
            // IsValidScrip.
            if (strSymbol.Trim().Length == 0)
            {
                sbErrorReport.Append("Name is not provided | ");
                blnUpload = false;
            }

            // Status must be exactly "0" or "1"; " 1" passes the blank test but fails this one.
            if (strStatus.Trim().Length == 0)
            {
                sbErrorReport.Append("Status is not provided | ");
                blnUpload = false;
            }
            else if (strStatus != "0" && strStatus != "1")
            {
                sbErrorReport.Append("Status is not valid | ");
                blnUpload = false;
            }

            // Length is tested without trimming, so a code of spaces passes the empty test and is
            // then rejected by IsAlphaNumeric. Both later checks run, so a 25-character code with
            // a hyphen gets two messages.
            if (strVendorCode.Length == 0)
            {
                sbErrorReport.Append("Vendor Code is not provided | ");
                blnUpload = false;
            }
            else
            {
                if (!IsAlphaNumeric(strVendorCode))
                {
                    sbErrorReport.Append("Vendor Code should be alphanumeric | ");
                    blnUpload = false;
                }
                if (strVendorCode.Length > 20)   //string length
                {
                        sbErrorReport.Append("Vendor Code length shold be max 20 characters | ");
                        blnUpload = false;
                }
            }

            // Vendor name has no character rule, only a length of 1 to 10 counting spaces;
            // "ABCDEFGHIJK" with 11 characters is rejected.
            if (strVendorName.Length == 0)
            {
                sbErrorReport.Append("Vendor Name is not provided | ");
                blnUpload = false;
            }
            else
            {
                if (strVendorName.Length > 10)   //string length
                {
                        sbErrorReport.Append("Vendor Name length shold be max 10 characters | ");
                        blnUpload = false;
                }
            }

            // Only a decimal point is rejected; an empty code is not caught here but makes
            // IsValidScrip return false below.
            if (strInternalCode.IndexOf('.') != -1)
            {
                sbErrorReport.Append("Code cannot have decimal value | ");
                blnUpload = false;
            }
            
            // The database lookup runs last and only when every earlier check passed, so rows that
            // already failed never cause a scrip query.
            if(blnUpload && !IsValidScrip(strSegmentId, strInternalCode, strSymbol))
            {
                sbErrorReport.Append("Scrip does not exist | ");
                blnUpload = false;
            }

            return blnUpload;
        }

        /// <summary>
        /// Any empty argument returns false without a database call. Otherwise the procedure on the
        /// ODIN connection gets the mapped segment id, the code and the upper-cased symbol, and
        /// only a result whose text is "0" counts as invalid; "1" or "5" both count as valid.
        /// </summary>
        public static bool IsValidScrip(string strSegmentId, string strCode, string strSymbol)
        {
            //Validate scrip against bhavcopy
            string strBhavCopyDBConnStr = GenericConfigManager.ODIN_CONN_STRING;
            bool blnValidScrip = false;

            if (strSegmentId.Length > 0 && strCode.Length > 0 && strSymbol.Length > 0)
            {
                Database objDb = DatabaseFactory.CreateDatabase(strBhavCopyDBConnStr, true);
                object objResult = objDb.ExecuteScalar("stp_IsValidScrip", Common.ConvertToMappedSegmentId(strSegmentId), strCode, strSymbol.ToUpper());
                if (Convert.ToString(objResult) == "0") blnValidScrip = false;
                else blnValidScrip = true;
            }

            return blnValidScrip;
        }

        /// <summary>
        /// The pattern is anchored and needs at least one character, so an empty string fails; only
        /// ASCII letters and digits match, so "AB12" passes and "AB-12" or "ÄB" fails. A new Regex
        /// is built on each call.
        /// </summary>
        public static bool IsAlphaNumeric(string strSource)
        {
            string strPattern = @"^([A-Za-z0-9]+)$";   //Accept Alphabets and numbers
            Regex objRegExp = new Regex(strPattern);
            if (objRegExp.IsMatch(strSource))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Ids missing from the switch leave blnFlag true, so only the listed ids are tied to one
        /// required name; 8 with "BSE" gives true, 8 with "NSE" gives false, and 99 with any name
        /// gives true.
        /// </summary>
        public bool IsValidCombination(int iSegmentId, string strSegmentName)
        {
            bool blnFlag = true;
            try
            {
                switch (iSegmentId)
                {
                    case 1:
                        if (strSegmentName != "NSE")
                            blnFlag = false;
                        break;
                    case 8:
                        if (strSegmentName != "BSE")
                            blnFlag = false;
                        break;
                    case 32:
                        if (strSegmentName != "MCX")
                            blnFlag = false;
                        break;
                    case 128:
                        if (strSegmentName != "NCDEX")
                            blnFlag = false;
                        break;
                    case 1025:
                        if (strSegmentName != "MSE")
                            blnFlag = false;
                        break;
                    case 512:
                        if (strSegmentName != "MSEEQ")
                            blnFlag = false;
                        break;
                    case 16384:
                        if (strSegmentName != "BSECOMM")
                            blnFlag = false;
                        break;
                    case 2049:
                        if (strSegmentName != "NSECDS")
                            blnFlag = false;
                        break;
                    case 268435457:
                        if (strSegmentName != "BSECDS")
                            blnFlag = false;
                        break;
                    case 8388608:
                        if (strSegmentName != "ICEX")
                            blnFlag = false;
                        break;
                }
            }
            catch (Exception)
            {
                //silent
            }
            return blnFlag;
        }

        //Get default bank details for the given product, falling back to the common default bank
        public UserBank GetDefaultBankDetails(string strProduct)
        {
            UserBank objUserBank = null;
            try
            {
                // With no bank list, or no default bank for either the product or the common
                // product "0", an empty UserBank is returned in place of null.
                if (this.BankDetails != null)
                {
                    // A product default and the common default can both match; ordering
                    // ProductType descending as strings picks one, e.g. for product "8" the "8"
                    // bank comes before the "0" bank. Exceptions here are logged and the empty
                    // UserBank is returned.
                    objUserBank = this.BankDetails.Where(x => ((x.ProductType == strProduct && x.IsDefault == true)
                                                            || (x.ProductType == "0" && x.IsDefault == true))
                                                            ).OrderByDescending(x => x.ProductType).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("User.cs", "GetDefaultBankDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            if (objUserBank == null) objUserBank = new UserBank();

            return objUserBank;
        }

        //SSO Related changes
        public static bool SetUserSSOStatus(string strWAUserId, string strStatus, string strModifiedByWAUserId)
        {
            bool blnResult = false;
            Database objDb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            int iTransaction = -1;

             // strStatus must parse as an integer or Convert.ToInt32 throws, and database errors
             // are not caught. The result is true only when at least one row is reported as
             // affected.
             iTransaction = objDb.ExecuteNonQuery("stp_WAUpdateUserSSOStatus", strWAUserId, Convert.ToInt32(strStatus), strModifiedByWAUserId);

                if (iTransaction >= 1)
                {
                    blnResult = true;
                }
                else
                {
                    blnResult = false;
                }

            return blnResult;
        }

        public string Derive2FAAllowedForSSO()
        {
            // Three outcomes: "~" when second-level authentication is not ON in configuration, "N"
            // when it is ON but the user does not qualify, and "Y" when they do.
            string strOptFor2FA = "~";
            if (ConfigManager.CONST_SECONDLEVEL_AUTH_STATUS == "ON") 
            {
                strOptFor2FA = "N";
                // A VendorId of 0 or less keeps "N". Vendor 4 qualifies with a nonzero TokenState
                // and positive AuthStatus alone, while other vendors also need LoginLevelStatus
                // true; VendorId 4 with LoginLevelStatus false, TokenState 1 and AuthStatus 1
                // gives "Y", VendorId 3 with the same values gives "N".
                if (this.VendorId > 0)
                {
                    if (this.VendorId.ToString() != "4")
                    {
                        if (this.LoginLevelStatus && this.TokenState != 0 && this.AuthStatus > 0) 
                            strOptFor2FA = "Y";
                    }
                    else if (this.VendorId.ToString() == "4")
                    {
                        if (this.TokenState != 0 && this.AuthStatus > 0) 
                            strOptFor2FA = "Y";
                    }
                }
            }
            return strOptFor2FA;
        }


        public static GenericResponse UpdatePasswordInWebAdmin(string userId, string groupId, string encryptPassword, string strWebAdminConn)
        {
            // userId is passed both as the account to reset and as the modifying user, and the
            // password goes through as given. Success only means the procedure ran without an
            // exception; errors are logged under the name ChangePasswordInWebAdmin and returned as
            // ResponseStatus false.
            GenericResponse objResponse = new GenericResponse();
            try
            {
                Database objDb = DatabaseFactory.CreateDatabase(strWebAdminConn, true);
                objDb.ExecuteNonQuery("stp_WAResetPassword", userId, groupId, encryptPassword, userId);
                objResponse.ResponseStatus = true;
            }
            catch (Exception ex)
            {

                ErrorLog.WriteLog("User.cs", "ChangePasswordInWebAdmin",GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                objResponse.ResponseStatus = false;
            }
            return objResponse;
        }

        public static bool ValidationforIPOMFordersfromWebAdminDealer(int nClientId, string strValidationKeyValue)
        {
            // Reads only the first cell of the first table as a boolean; an empty result, a value
            // Convert.ToBoolean cannot handle or a database error throws to the caller.
            bool Eligible = false;
            Database objDb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);

            DataSet dsEligible = objDb.ExecuteDataSet("stp_WAValidationforIPOMForders", nClientId, strValidationKeyValue);
            Eligible = Convert.ToBoolean(dsEligible.Tables[0].Rows[0][0]);
            return Eligible;
        }
        public static GenericResponse GetUserIDForVTS(string sMobileNo)
        {
            // The mobile number is compressed before the lookup, the same transform
            // SendForgotPwdRequest applies; ResponseStatus only says a dataset came back, not that
            // a user was found.
            try
            {
                string strWebAdminDBConnStr = GenericConfigManager.WEBADMIN_CONN_STRING;
                GenericResponse objresponse = new GenericResponse();
                objresponse.Messages = new List<string>();

                Database objDb = DatabaseFactory.CreateDatabase(strWebAdminDBConnStr, true);
                objresponse.ResponseDataset = objDb.ExecuteDataSet("stp_WAGetUserIDForVTS", GenericMethods.Compress(sMobileNo));
                if (objresponse.ResponseDataset != null)
                    objresponse.ResponseStatus = true;
                else
                    objresponse.ResponseStatus = false;
                return objresponse;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public static string PostURLWithUserDetails(User objUser)
        {
            try
            {
                HttpWebRequest objVTSRequest = null;

                // Sends the user's registration details as a form post to the configured VTS
                // address.
                objVTSRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(ConfigManager.VTS_USER_DETAILS_URL);
                objVTSRequest.Method = "POST";
                objVTSRequest.ContentType = "application/x-www-form-urlencoded";
                objVTSRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; CK={CVxk71YSfgiE6+6P6ftT7lWzblrdvMbRqavYf/6OcMIH8wfE6iK7TNkcwFAsxeChX7qRAlQhvPWso3KI6Jthvnvls9scl+OnAEhsgv+tuvs=}; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";
                GenericResponse objresponse = new GenericResponse();
                string sCountryName = string.Empty;

                // If the lookup fails or returns no rows, Country is sent empty; database errors
                // rethrown by GetCountryFromCode end in this method's catch.
                objresponse = GetCountryFromCode(objUser.Country);
                if (objresponse.ResponseStatus && objresponse.ResponseDataset.Tables.Count > 0 && objresponse.ResponseDataset.Tables[0].Rows.Count > 0)
                    sCountryName = Convert.ToString(objresponse.ResponseDataset.Tables[0].Rows[0][0]);

                StringBuilder objDetails = new StringBuilder();
                objDetails.Append("UserId=" + HttpUtility.UrlEncode(objUser.NewUserRegistrationId) + "&");
                objDetails.Append("FirstName=" + HttpUtility.UrlEncode(objUser.FirstName) + "&");
                objDetails.Append("LastName=" + HttpUtility.UrlEncode(objUser.LastName) + "&");
                // Email and mobile are stored compressed and are uncompressed here. Values are
                // URL-encoded, so a value containing "&" or "=" stays one field.
                objDetails.Append("EmailId=" + HttpUtility.UrlEncode(GenericMethods.UnCompress(objUser.EMailId)) + "&");
                objDetails.Append("MobileNo=" + HttpUtility.UrlEncode(GenericMethods.UnCompress(objUser.MobileNo)) + "&");
                objDetails.Append("Country=" + HttpUtility.UrlEncode(sCountryName) + "&");
                objDetails.Append("State=" + HttpUtility.UrlEncode(objUser.State) + "&");
                objDetails.Append("City=" + HttpUtility.UrlEncode(objUser.City));
                string sParameters = objDetails.ToString();
                // ContentLength must be the UTF-8 byte count and be set before the request stream
                // is opened; it can exceed the character count for non-ASCII text.
                byte[] output = System.Text.Encoding.UTF8.GetBytes(sParameters);
                objVTSRequest.ContentLength = output.Length;
                objVTSRequest.AllowAutoRedirect = true;

                // The response is closed unread; the returned string is the URL with the
                // parameters appended, not the server's reply.
                System.IO.Stream os = objVTSRequest.GetRequestStream();
                os.Write(output, 0, output.Length);//Push it out there
                os.Close();
                objVTSRequest.GetResponse().Close();

                return ConfigManager.VTS_USER_DETAILS_URL + "?" + sParameters;
            }
            catch (Exception ex)
            {
                // Any failure, from the country lookup to the HTTP response, is logged and becomes
                // an empty string, so callers test for "" to detect it.
                ErrorLog.WriteLog("User.s", "PostURLWithUserDetails",GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                return "";
            }
        }
        public static GenericResponse GetCountryFromCode(string strCountryCode)
        {
            try
            {
                string strWebAdminDBConnStr = GenericConfigManager.WEBADMIN_CONN_STRING;
                GenericResponse objresponse = new GenericResponse();
                objresponse.Messages = new List<string>();
                Database objDb = DatabaseFactory.CreateDatabase(strWebAdminDBConnStr, true);
                // Only the dataset is returned; callers read the name from Tables[0].Rows[0][0],
                // as PostURLWithUserDetails does.
                objresponse.ResponseDataset = objDb.ExecuteDataSet("stp_WAGetCountryFromCode", strCountryCode);
                if (objresponse.ResponseDataset != null)
                    objresponse.ResponseStatus = true;
                else
                    objresponse.ResponseStatus = false;
                return objresponse;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public GenericResponse OdinUserDetails()
        {
            try
            {
                string strWebAdminDBConnStr = GenericConfigManager.WEBADMIN_CONN_STRING;
                GenericResponse objresponse = new GenericResponse();
                objresponse.Messages = new List<string>();
                Database objDb = DatabaseFactory.CreateDatabase(strWebAdminDBConnStr, true);
            
                // Uses this instance's NewUserRegistrationId and GroupId, so both must be set
                // before the call; the VTS manager IP and the fixed text "VTS" complete the
                // arguments.
                objresponse.ResponseDataset = objDb.ExecuteDataSet("stp_WASaveUserODINDetailsForVTS", NewUserRegistrationId, GroupId, ConfigManager.VTS_MANAGER_IP, "VTS");
    
                if (objresponse.ResponseDataset != null)
                    objresponse.ResponseStatus = true;
                else
                    objresponse.ResponseStatus = false;
                return objresponse;
            }
            catch (Exception ex)
            {
                throw ex;
            }        
        }

        /// <summary>
        /// This method is used to validate the bank details to do MF Mandate transactions
        /// </summary>
        /// <param name="intExchangeMode"></param>
        /// <param name="strBankTypeDesc"></param>
        /// <param name="objUserDetails"></param>
        /// <param name="strBankId"></param>
        /// <param name="strBankAccountNo"></param>
        /// <returns>GenericResponse</returns>
        public GenericResponse ValidateMFMandateDetails(int intExchangeMode, string strBankTypeDesc,User objUserDetails, string strBankId, string strBankAccountNo)
        {
            GenericResponse objResponse = new GenericResponse();
            // Every check below is skipped unless the new response already reports ResponseStatus
            // true.
            if (objResponse.ResponseStatus)
            {
                // PreventMFOrder UCC wise = 4
                if (intExchangeMode == Convert.ToInt32("3") && !Convert.ToBoolean(MFExchangeAllowed & 4))
                {
                    // Reached when exchange mode is 3 and bit 4 of MFExchangeAllowed is clear, for
                    // example 3 (binary 011) but not 6 (binary 110).
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseString = MsgManager.GetMsgCodeValue("MF207");
                }
                // ResponseString is overwritten by each later failing check, so the last failure
                // among MF207, MF146 and the product check decides it, while bank problems go to
                // Messages.
                if (!this.IsKYCCompleted)
                {
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseString = MsgManager.GetMsgCodeValue("MF146");
                }
                UserBank objUserBank = new UserBank();
                string strAccTypeDesc = string.Empty;
                if (BankDetails != null)
                {
                    // The description maps "CA" to "1", "SB" to "2", "NRE" to "3" and anything
                    // else, null included, to "4"; a match needs bank id, account number and that
                    // type to agree.
                    objUserBank = BankDetails.Find(x => x.BankId == strBankId && x.AccountNo == strBankAccountNo && x.AccountType == ((strBankTypeDesc == "CA") ? "1" : (strBankTypeDesc == "SB") ? "2" : (strBankTypeDesc == "NRE") ? "3" : "4"));
                    if (objUserBank != null)
                    {
                        // When strBankTypeDesc is null or empty, strAccTypeDesc stays empty, so
                        // the account-type comparison below adds MF15 although Find matched type
                        // "4".
                        if(!string.IsNullOrEmpty(strBankTypeDesc))
                            strAccTypeDesc = (strBankTypeDesc == "CA") ? "1" : (strBankTypeDesc == "SB") ? "2" : (strBankTypeDesc == "NRE") ? "3" : "4";
                        if(objUserBank.AccountNo!= strBankAccountNo)
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF14"));
                        }
                        if (objUserBank.AccountType != strAccTypeDesc)
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF15"));
                        }

                        //8-UPI Product
                        if (objUserBank.ProductType != "8" && objUserBank.ProductType != "0" && objUserBank.ProductType != "21")
                        {
                            // Reached for any product other than "8", "0" and "21", so only banks
                            // under those products can serve the mandate.
                            objResponse.ResponseStatus = false;
                            objResponse.Messages.Add("Bank is not Mapped to Default or MF Product");
                        }
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Invalid Bank Id");
                    }
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.Messages.Add("No Banks not Mapped for the User");
                }

                // Bit 2 of the passed-in user's ProductsAllowed enables MF, not this instance's
                // value: 6 (binary 110) passes, 5 (binary 101) fails.
                bool bAllowed = false;
                int nProductsAllowed = 0;
                nProductsAllowed = objUserDetails.ProductsAllowed;
                bAllowed = ((nProductsAllowed & 2) == 2) ? true : false;

                if (!bAllowed)
                {
                    objResponse.ResponseString = "MF Product is not Allowed for User";
                    objResponse.ResponseStatus = false;
                }
            }
            return objResponse;
        }

        public static GenericResponse GetNFTRTGSDetailsReport(string strClientId, string strGroupId, string strMode, string strFromDate, string strToDate, string strConnString)
        {
            GenericResponse objresponse = new GenericResponse();
            try
            {
                Database objDb = DatabaseFactory.CreateDatabase(strConnString, true);
                // Arguments go by position and this procedure takes group before client, unlike
                // stp_GetPGFundTransferReport below. The dataset goes into ResponseObject, not
                // ResponseDataset, and any exception yields ResponseStatus false without a log
                // entry.
                DataSet dsNFTRTGSDetailsReport = objDb.ExecuteDataSet("stp_LoadNFTRTGSDetails", strGroupId, strClientId, strMode, strFromDate, strToDate);
                if (dsNFTRTGSDetailsReport != null)
                {
                    objresponse.ResponseObject = dsNFTRTGSDetailsReport;
                    objresponse.ResponseStatus = true;
                }
                else
                {
                    objresponse.ResponseObject = null;
                    objresponse.ResponseStatus = false;
                    objresponse.Messages.Add("No Records found!");
                }
            }
            catch (Exception)
            {
                objresponse.ResponseStatus = false;
            }
            return objresponse;
        }

        public static GenericResponse GetFundTransferReportDtls(string strClientId, string strGroupId, string strFromDate, string strToDate, string strAllBankId, string strTransTypes, int nTransStatus, string strTransRefNo, string strBankRefNo, string strAllProductId, int iViewAll, string strConnString)
        {
            GenericResponse objresponse = new GenericResponse();
            try
            {
                Database objDb = DatabaseFactory.CreateDatabase(strConnString, true);
                // Client comes before group here. A non-null dataset counts as success even with
                // empty tables; errors are logged and returned with a generic message.
                DataSet dsFundTransferDetailsReport = objDb.ExecuteDataSet("stp_GetPGFundTransferReport", strClientId, strGroupId, strFromDate, strToDate, strAllBankId, strTransTypes, nTransStatus, strTransRefNo, strBankRefNo, strAllProductId, iViewAll);
                if (dsFundTransferDetailsReport != null)
                {
                    objresponse.ResponseObject = dsFundTransferDetailsReport;
                    objresponse.ResponseStatus = true;
                }
                else
                {
                    objresponse.ResponseObject = null;
                    objresponse.ResponseStatus = false;
                    objresponse.Messages.Add("No Records found!");
                }
            }
            catch (Exception ex)
            {
                objresponse.ResponseStatus = false;
                objresponse.ResponseStatus = false;
                objresponse.Messages.Add("Error occured while fetching the details.");
                ErrorLog.WriteLog("User.cs", "GetFundTransferReportDtls", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objresponse;
        }
    }
}
