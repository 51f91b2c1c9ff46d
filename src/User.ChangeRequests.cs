/*
 * Runs the database side of user change requests and account administration for the User class.
 * Instance methods work on the object's own UserId, GroupId and properties: GetModifiedMFDetails
 * loads pending personal, guardian and nominee changes into the object, and ModifyUserDetails
 * saves guardian and nominee data back as XML. Static methods take ids and connection names as
 * arguments, so they can run without a loaded user. Most methods build an Enterprise Library
 * Database, run one stored procedure, and wrap the outcome in a GenericResponse whose
 * ResponseStatus and message texts come from MsgManager codes or literals. SetUserStatus and
 * SendForgotPwdRequest first consult SSO when configuration enables it.
 */
using LORVETRO.GenericBL;


using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Web;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using eBuzzBL;

namespace LORVETRO.UserBL
{
    public partial class User : BaseUser
    {
        /// <summary>
        /// Fills this object from the pending personal and mutual fund change data of the current
        /// UserId and GroupId. The procedure's result set is read as two tables: table 0 holds
        /// personal and contact fields, and table 1 holds guardian and nominee rows. ResponseStatus
        /// reflects only whether a DataSet came back; it does not say whether either table had
        /// rows.
        /// </summary>
        public GenericResponse GetModifiedMFDetails()
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            Database objdb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            objResponse.ResponseDataset = objdb.ExecuteDataSet("stp_WAGetModifiedMFDetails", UserId, GroupId);
            if (objResponse.ResponseDataset != null)
                objResponse.ResponseStatus = true;
            else
            {
                objResponse.ResponseStatus = false;
            }
            // Only the first row of table 0 is used. With no rows, the personal properties keep
            // whatever values the object already had.
            DataTable dtNCT = objResponse.ResponseDataset.Tables[0];
            if (dtNCT.Rows.Count > 0)
            {
                AddressLine1 = dtNCT.Rows[0][DBColAddress1].ToString();
                AddressLine2 = dtNCT.Rows[0][DBColAddress2].ToString();
                AddressLine3 = dtNCT.Rows[0][DBColAddress3].ToString();
                City = dtNCT.Rows[0][DBColCity].ToString();
                State = dtNCT.Rows[0][DBColState].ToString();
                CityDesc = dtNCT.Rows[0]["sCityDesc"].ToString();
                StateDesc = dtNCT.Rows[0]["sStateDesc"].ToString();
                Country = dtNCT.Rows[0][DBColCountry].ToString();
                // Phone, mobile number and e-mail come back as binary columns and are cast
                // straight to byte[]. A DBNull in any of these columns makes the cast throw.
                Phone = (byte[])(dtNCT.Rows[0]["sPhoneNo"]);
                PINCode = dtNCT.Rows[0]["sPIN"].ToString();
                MobileNo = ((byte[])dtNCT.Rows[0][DBColMobileNo]);
                EMailId = ((byte[])dtNCT.Rows[0][DBColEmail]);
                Fax = dtNCT.Rows[0][DBColFax].ToString();
                Occupation = dtNCT.Rows[0][DBColOccupation].ToString();
                TaxStatus = dtNCT.Rows[0]["sTaxStatusId"].ToString();
                OccupationDesc = dtNCT.Rows[0]["sOccupationDesc"].ToString();
                TaxStatusDesc = dtNCT.Rows[0]["sTaxStatusDesc"].ToString();
                RequestStatus = dtNCT.Rows[0]["RequestStatus"].ToString();
                Date = dtNCT.Rows[0]["dtModifiedDate"].ToString();
                Reason = dtNCT.Rows[0]["sReason"].ToString();
            }
            // The guardian and nominee objects are replaced only when table 1 has rows. An empty
            // table leaves the previous MFGuardian and MFNominee in place.
            DataTable dtModifiedMFDetails = objResponse.ResponseDataset.Tables[1];
            if (dtModifiedMFDetails.Rows.Count > 0)
            {
                MFGuardian = new LORVETRO.UserBL.UserApplicant();
                MFNominee = new LORVETRO.UserBL.UserApplicant();
                DataRow[] foundRows = null;
                // Rows are told apart by sApplicantCode. 'MF-G' is the guardian and 'MF-N' is the
                // nominee, the same codes CreateModifyMFDetailsXml writes. If several rows share a
                // code, only the first found is read.
                foundRows = dtModifiedMFDetails.Select("sApplicantCode='MF-G'");
                if (foundRows != null && foundRows.Length > 0)
                {
                    MFGuardian.ApplicantFirstName = foundRows[0]["sFirstName"].ToString();
                    MFGuardian.ApplicantLastName = foundRows[0][DBColLastName].ToString();
                    MFGuardian.ApplicantPANNo = foundRows[0]["sPANNo"].ToString();
                    MFGuardian.ApplicantDOB = foundRows[0][DBColDOB].ToString();
                    MFGuardian.ApplicantRelation = foundRows[0]["sRelation"].ToString();
                    MFGuardian.ApplicantAddress = foundRows[0]["sAddress"].ToString();
                    // The request status, reason and modified date for the whole mutual fund
                    // change are taken from the guardian row only. When no guardian row exists,
                    // these three properties are not set here.
                    MFDetailsRequestStatus = foundRows[0]["RequestStatus"].ToString();
                    MFDetailsReason = foundRows[0]["sReason"].ToString();
                    MFDetailsDate = foundRows[0]["ModifiedDate"].ToString();
                }
                foundRows = dtModifiedMFDetails.Select("sApplicantCode='MF-N'");
                if (foundRows != null && foundRows.Length > 0)
                {
                    MFNominee.ApplicantFirstName = foundRows[0]["sFirstName"].ToString();
                    MFNominee.ApplicantLastName = foundRows[0][DBColLastName].ToString();
                    MFNominee.ApplicantPANNo = foundRows[0]["sPANNo"].ToString();
                    MFNominee.ApplicantDOB = foundRows[0][DBColDOB].ToString();
                    MFNominee.ApplicantRelation = foundRows[0]["sRelation"].ToString();
                    MFNominee.ApplicantAddress = foundRows[0]["sAddress"].ToString();
                }
            }
            return objResponse;
        }

        /// <summary>
        /// Submits the current personal and contact property values as one change request, with
        /// Status, Reason and EnteredBy, through a single scalar procedure call. The argument order
        /// must match the procedure's parameter order, because Enterprise Library maps these values
        /// by position.
        /// </summary>
        public GenericResponse SaveModifiedMFDetails()
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            Database objdb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            object objsResult = objdb.ExecuteScalar("stp_WAInsertUpdateModifyPersonalDetails", UserId, GroupId,
                                Occupation, TaxStatus, AddressLine1, AddressLine2, AddressLine3, City,
                                State, Country, Phone, PINCode, MobileNo, EMailId, Fax, Status,
                                Reason, EnteredBy);
            // A scalar of 0 means success (MF130), and any other number means failure (MF131).
            // Convert.ToInt32 turns a null scalar into 0, so a null result is treated like 0.
            if (Convert.ToInt32(objsResult) == 0)
            {
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF130"));
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF131"));
            }
            return objResponse;
        }

        /// <summary>
        /// Saves the guardian and nominee details as one XML document along with UserId, GroupId
        /// and EnteredBy. The XML is built first from the guardian and nominee objects, so both
        /// must be set before this is called. GetModifiedMFDetails, for example, creates them when
        /// the pending data has rows.
        /// </summary>
        public GenericResponse ModifyUserDetails()
        {
            string xmlModifyMFDetails = CreateModifyMFDetailsXml();
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            Database objdb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            objResponse.ResponseDataset = objdb.ExecuteDataSet("stp_MFSaveModifiedMFDetails", xmlModifyMFDetails, UserId, GroupId, EnteredBy);
            // Success here means only that the procedure returned a DataSet (message MF132). A
            // null result gives MF133.
            if (objResponse.ResponseDataset != null)
            {
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF132"));
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF133"));
            }
            return objResponse;
        }
        /// <summary>
        /// Builds the XML root holding two MF elements, guardian first and nominee second. Each
        /// element is made by CreateElementXML from a key/value dictionary.
        /// </summary>
        private string CreateModifyMFDetailsXml()
        {
            string strDetails = string.Empty;
            Dictionary<string, string> lstElements = new Dictionary<string, string>();
            lstElements.Add(CSVColCode, "MF-G");
            lstElements.Add("FName", objMFGuardian.ApplicantFirstName);
            lstElements.Add("LName", objMFGuardian.ApplicantLastName);
            lstElements.Add("PanNo", objMFGuardian.ApplicantPANNo);
            lstElements.Add("DOB", objMFGuardian.ApplicantDOB);
            // The guardian element always carries an empty Relation, while the nominee element
            // carries the nominee's relation.
            lstElements.Add("Relation", string.Empty);
            lstElements.Add("Address", objMFGuardian.ApplicantAddress);
            strDetails += CreateElementXML("MF", lstElements);
            // Dictionary.Add throws on a key that already exists. The dictionary must therefore be
            // cleared before the nominee's keys are added again. The guardian XML has already been
            // appended as a string, so clearing does not affect it.
            lstElements.Clear();
            lstElements.Add(CSVColCode, "MF-N");
            lstElements.Add("FName", objMFNominee.ApplicantFirstName);
            lstElements.Add("LName", objMFNominee.ApplicantLastName);
            lstElements.Add("PanNo", objMFNominee.ApplicantPANNo);
            lstElements.Add("DOB", objMFNominee.ApplicantDOB);
            lstElements.Add("Relation", objMFNominee.ApplicantRelation);
            lstElements.Add("Address", objMFNominee.ApplicantAddress);
            strDetails += CreateElementXML("MF", lstElements);
            // The result has the shape <UserDetails> + guardian MF element + nominee MF element +
            // </UserDetails>. This is the string ModifyUserDetails passes as its first procedure
            // argument.
            strDetails = "<UserDetails>" + strDetails + "</UserDetails>";
            return strDetails;
        }

        /// <summary>
        /// Returns the procedure's full pending-modification list with no filter. ResponseStatus
        /// only tells whether a DataSet came back.
        /// </summary>
        public GenericResponse GetModifyPendingUserList()
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            Database objdb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            objResponse.ResponseDataset = objdb.ExecuteDataSet("stp_MFGetModifyPendingUserList");
            if (objResponse.ResponseDataset != null)
                objResponse.ResponseStatus = true;
            else
            {
                objResponse.ResponseStatus = false;
            }
            return objResponse;
        }
        /// <summary>
        /// Rejects a pending change for the given user and group, recording sReason and sEnteredBy.
        /// sTabName is passed unchanged to the procedure. Any affected row counts as success
        /// (MF141); zero or a negative count gives MF142.
        /// </summary>
        public static GenericResponse RejectModifyPendingUserDetails(string sUserId, string sGroupId, string sReason, string sTabName, string sEnteredBy)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            Database objdb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            int iRowsAffected = objdb.ExecuteNonQuery("stp_MFRejectModifyPendingUserDetails", sUserId, sGroupId, sReason, sTabName, sEnteredBy);
            if (iRowsAffected > 0)
            {
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF141"));
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF142"));
            }
            return objResponse;
        }

        /// <summary>
        /// Reports success with no message when the procedure affects at least one row. Otherwise
        /// it adds MF144, the same failure code the accept methods below use.
        /// </summary>
        public static GenericResponse InsertUpdateWAUserNCTChanges(string sUserId, string sGroupId, string sEnteredBy)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            Database objdb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            int iRowsAffected = objdb.ExecuteNonQuery("stp_MFInsertUpdateWAUserNCTChanges", sUserId, sGroupId, sEnteredBy);
            if (iRowsAffected > 0)
            {
                objResponse.ResponseStatus = true;
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF144"));
            }
            return objResponse;
        }

        /// <summary>
        /// Accepts pending contact changes. It shares its MF143/MF144 messages with
        /// AcceptModifyPendingMFDetails, and the two differ only in the procedure they call.
        /// </summary>
        public static GenericResponse AcceptModifyPendingContactDetails(string sUserId, string sGroupId, string sReason, string sEnteredBy)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            Database objdb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            int iRowsAffected = objdb.ExecuteNonQuery("stp_MFAcceptModifyPendingContactDetails", sUserId, sGroupId, sReason, sEnteredBy);
            if (iRowsAffected > 0)
            {
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF143"));
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF144"));
            }
            return objResponse;
        }

        /// <summary>
        /// Accepts pending mutual fund changes for a user. The rule is the same as for contact
        /// acceptance: a positive affected-row count means success.
        /// </summary>
        public static GenericResponse AcceptModifyPendingMFDetails(string sUserId, string sGroupId, string sReason, string sEnteredBy)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            Database objdb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            int iRowsAffected = objdb.ExecuteNonQuery("stp_MFAcceptModifyPendingMFDetails", sUserId, sGroupId, sReason, sEnteredBy);
            if (iRowsAffected > 0)
            {
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF143"));
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF144"));
            }
            return objResponse;
        }


        /// <summary>
        /// Queues a mailer request built from strUserPwdXml on the connection named by
        /// strConnection. Only a positive row count sets success. A zero or -1 count with no
        /// exception leaves ResponseStatus as the GenericResponse was constructed and adds no
        /// message. An exception is caught and turned into WA293.
        /// </summary>
        public static GenericResponse SendMultiplePwds(string strConnection, string strUserPwdXml, string strLoginUserId)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            Database objdb = DatabaseFactory.CreateDatabase(strConnection, true);
            int iRowsAffected = -1;
            try
            {
                iRowsAffected = objdb.ExecuteNonQuery("stp_WAInsertMailerServiceRequest", strUserPwdXml);
                if (iRowsAffected > 0)
                {
                    objResponse.ResponseStatus = true;
                    objResponse.Messages.Add("Password send request made");
                }
            }
            catch (Exception)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA293"));
            }
            return objResponse;
        }

        /// <summary>
        /// Send Multiple pwd data to Mailer Service Queue db
        /// </summary>
        public static GenericResponse SendMultiplePwdsForPM(string strConnection, string strUserPwdXml, string strLoginUserId)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            Database objdb = DatabaseFactory.CreateDatabase(strConnection, true);
            int iRowsAffected = -1;
            try
            {
                iRowsAffected = objdb.ExecuteNonQuery("stp_WAInsertMailerServiceRequestForPM", strUserPwdXml);
                if (iRowsAffected > 0)
                {
                    objResponse.ResponseStatus = true;
                    objResponse.Messages.Add("Password send request made");
                }
            }
            catch (Exception)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA293"));
            }
            return objResponse;
        }

        /// <summary>
        /// Lists admin users mapped to the given user and group. The constant 1 is passed as the
        /// procedure's third argument.
        /// </summary>
        public static GenericResponse GetAllMappedAdminUsers(string strUserId, string strGroupId)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            Database objdb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            objResponse.ResponseDataset = objdb.ExecuteDataSet("stp_WAGetAllMappedAdminUsers", strUserId, strGroupId, 1);
            if (objResponse.ResponseDataset != null)
                objResponse.ResponseStatus = true;
            else
            {
                objResponse.ResponseStatus = false;
            }
            return objResponse;
        }

        /// <summary>
        /// Fetches the user list for the status-change screen from the connection named by strConn.
        /// The long positional argument list must stay in the procedure's parameter order; it
        /// starts with the configured USERLIST_MAX_RECORDS and then the logged-in and target client
        /// and group ids.
        /// </summary>
        public static GenericResponse GetUsersForChangeUserStatus(string strLoggedInClientId, string strLoggedinGroupId, string strClientId, string strGroupId, string strConn)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            Database objDb = DatabaseFactory.CreateDatabase(strConn, true);
            try
            {
                objResponse.ResponseDataset = objDb.ExecuteDataSet("stp_WAGetUserList", AdminConfigManager.USERLIST_MAX_RECORDS, strLoggedInClientId, strLoggedinGroupId, strClientId, strGroupId, "", "", 0, 0, 'S', 1, 'N', "", "", "", string.Empty, string.Empty, 0, -1, "", 0);
            }
            catch (Exception)
            {
                objResponse.ResponseDataset = null;
            }
            if (objResponse.ResponseDataset != null)
            {
                objResponse.ResponseStatus = true;
                // On success, ResponseObject holds only the first table, while ResponseDataset
                // still holds all tables.
                objResponse.ResponseObject = objResponse.ResponseDataset.Tables[0];
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseObject = null;
            }
            return objResponse;
        }

        /// <summary>
        /// Changes a user's status and returns true only when the local stp_WAUpdateStatus call
        /// affects at least one row. strStatus and strUserId must be numeric strings, because
        /// Convert.ToInt32 throws on other text before any update runs.
        /// </summary>
        public static bool SetUserStatus(string strStatus, string strUserId, string strConn, string strClientId, string strGroupId)
        {
            Database objdb = DatabaseFactory.CreateDatabase(strConn, true);
            int iRowsAffected = -1;
            bool bSuccess = true;
            SSOUser objSSOUser = null;
            //Do this before all other API's and only for a disable and enable operation and only if configured. If this is successfull, update
            //local DB.
            if (GenericConfigManager.IS_SSO_ENABLED && GenericConfigManager.IS_SSO_UPDATE_FROM_WEBADMIN && (Convert.ToInt32(strStatus) == 1 || Convert.ToInt32(strStatus) == 3))
            {
                objSSOUser = new SSOUser(strClientId, strGroupId, null);
                if (objSSOUser.SSOEnabled)
                {
                    SSOResponse result = SSO.ChangeUserStatus(strClientId, objSSOUser.APPId, objSSOUser.InstanceId, Convert.ToInt32(strStatus), GenericConfigManager.SSO_HOST_IP_ADDRESS);
                    bSuccess = result.ResponseStatus;
                }
            }
            bool bActualSetUserStatusStatus = false;
            if (bSuccess)
            {
                // If the update throws, iRowsAffected stays at its initial -1. The row-count check
                // below then also gives false, so the exception ends as a false return.
                try
                {
                    iRowsAffected = objdb.ExecuteNonQuery("stp_WAUpdateStatus", Convert.ToInt32(strUserId), Convert.ToInt32(strStatus));
                }
                catch (Exception)
                {
                    bActualSetUserStatusStatus = false;
                }
                if (iRowsAffected >= 1)
                {
                    bActualSetUserStatusStatus = true;
                }
                else
                {
                    bActualSetUserStatusStatus = false;
                }
            }
            // The same three conditions as the first SSO block, so objSSOUser was created there
            // and is not null when this line runs. It runs only for users whose SSO record reports
            // SSOEnabled false, under their client id. The call's result does not change the
            // return value.
            if (GenericConfigManager.IS_SSO_ENABLED && GenericConfigManager.IS_SSO_UPDATE_FROM_WEBADMIN && 
                (Convert.ToInt32(strStatus) == 1 || Convert.ToInt32(strStatus) == 3)
                && !objSSOUser.SSOEnabled)
            {
                SSOResponse result = SSO.ChangeUserStatus(strClientId, objSSOUser.APPId, objSSOUser.InstanceId, Convert.ToInt32(strStatus), GenericConfigManager.SSO_HOST_IP_ADDRESS);
            }
            return bActualSetUserStatusStatus;
        }
        
        /// <summary>
        /// Lists new user registrations between the two dates, filtered by intStatus. The dates are
        /// passed as strings without parsing here, so the procedure decides their format.
        /// </summary>
        public static GenericResponse GetNewUserRegistrationsList(string strFromDate, string strTodate, int intStatus)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            Database objdb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            objResponse.ResponseDataset = objdb.ExecuteDataSet("stp_WAGetNewUserRegistrations", strFromDate, strTodate, intStatus);
            if (objResponse.ResponseDataset != null)
                objResponse.ResponseStatus = true;
            else {
                objResponse.ResponseStatus = false;
            }
            return objResponse;
        }

        /// <summary>
        /// Records an accept or reject decision on a new registration. On failure the same WA5
        /// message is used for both decisions.
        /// </summary>
        public static GenericResponse AcceptRejectNewUserRegistration(string strClientId, int intStatus, string sReason, string sEnteredBy)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            Database objdb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            // intStatus decides acceptance (ACTIVE) or rejection in the procedure.
            int iRowsAffected = objdb.ExecuteNonQuery("stp_WAAcceptRejectNewUserRegistration", strClientId, intStatus, sReason, sEnteredBy);
            if (iRowsAffected > 0)
            {
                objResponse.ResponseStatus = true;
                // The success text is picked by comparing intStatus with
                // AdminUser.USER_STATUS.ACTIVE. Any other status value is reported as a rejection.
                objResponse.Messages.Add(intStatus == (int)AdminUser.USER_STATUS.ACTIVE ? "Client accepted successfully" : "Client rejected successfully");
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            return objResponse;
        }

        /// <summary>
        /// Runs the check-and-delete procedure for one bank account. Its arguments are passed in
        /// the order client, group, bank, account number, product type, which differs from this
        /// method's parameter order. A scalar of 1 sets ResponseStatus false; any other value
        /// leaves the response as constructed.
        /// </summary>
        public static GenericResponse CheckAndDeleteBankDetails(string strClientId, string strGroupId, string strBankId, string strProductType, string strAccountNo) {
            int iResult = 0;
            GenericResponse objResponse = new GenericResponse();
            Database objDb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            iResult = Convert.ToInt32(objDb.ExecuteScalar("stp_MFCheckAndDeleteBankDetails", new object[] { strClientId, strGroupId, strBankId, strAccountNo, strProductType }));
            if (iResult == 1) {
                objResponse.ResponseStatus = false;
            }
            return objResponse;
        }

        /// <summary>
        /// Checks whether a user id is free. A scalar of exactly 1 gives ResponseStatus true with
        /// WAVTS1, and every other value, including 0, gives false with WAVTS2.
        /// </summary>
        public static GenericResponse CheckUserIdAvailability(string strUserId)
        {
            int int_Result = 0;
            GenericResponse objResponse = new GenericResponse();
            Database objDb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            int_Result = Convert.ToInt32(objDb.ExecuteScalar("stp_WACheckUserIdAvailability", strUserId));
            if (int_Result == 1)
            {
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WAVTS1"));
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WAVTS2"));
            }
            return objResponse;
        }

        /// <summary>
        /// Same 1-or-other rule as CheckUserIdAvailability, but checked against new user
        /// registrations with its own procedure and the same WAVTS1/WAVTS2 messages.
        /// </summary>
        public static GenericResponse CheckNewUserRegsIdAvailability(string strUserId)
        {
            int int_Result = 0;
            GenericResponse objResponse = new GenericResponse();
            Database objDb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            int_Result = Convert.ToInt32(objDb.ExecuteScalar("stp_WACheckNewUserRegsIdAvailability", strUserId));
            if (int_Result == 1)
            {
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WAVTS1"));
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WAVTS2"));
            }
            return objResponse;
        }

        /// <summary>
        /// Checks a mobile number, passed as bytes, against new registrations. A result of 1 gives
        /// WAVTS4, and anything else gives WAVTS5.
        /// </summary>
        public static GenericResponse CheckNewUserMobileNoAvailability(byte[] bitMobileNo)
        {
            int int_Result = 0;
            GenericResponse objResponse = new GenericResponse();
            Database objDb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            int_Result = Convert.ToInt32(objDb.ExecuteScalar("stp_WACheckNewUserMobileNoAvailability", bitMobileNo));
            if (int_Result == 1)
            {
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WAVTS4"));
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WAVTS5"));
            }
            return objResponse;
        }
        /// <summary>
        /// Forms the login id of a new registration by putting the configured prefix in front of
        /// the trimmed registration id. For an id of " 42 ", the result is that prefix followed by
        /// "42". The id must not be null, because Trim is called on it.
        /// </summary>
        public static string GetNewUserRegsLoginUserId(string strNewUserRegsId)
        {
            return GenericConfigManager.EBUZZ_WA_USER_PREFIX_NEW_USER_REGS + strNewUserRegsId.Trim();
        }
        /// <summary>
        /// Deletes one bank account record. Only an affected-row count of 0 means failure, so a
        /// count of -1 is reported as success here.
        /// </summary>
        public static GenericResponse DeleteBankDetails(string strClientId, string strGroupId, string strBankId, string strAccountNo)
        {
            GenericResponse objResponse = new GenericResponse();
            Database objdb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            int iRowsAffected = objdb.ExecuteNonQuery("stp_WADeleteUserBankDetails", strClientId, strGroupId, strBankId, strAccountNo);
            if (iRowsAffected == 0)
                objResponse.ResponseStatus = false;
            else
                objResponse.ResponseStatus = true;
            return objResponse;
        }

        /// <summary>
        /// Deletes DP details for a beneficiary, passing nDeleteMode (0 when omitted) to the
        /// procedure. Both 0 and -1 count as failure here. ADO.NET returns -1 when the procedure
        /// reports no row count, for example under SET NOCOUNT ON.
        /// </summary>
        public static GenericResponse DeleteIPODPDetails(string strClientId, string strGroupId, string strClientBeneficiaryId, string strDPId, 
            int nDeleteMode=0)
        {
            GenericResponse objResponse = new GenericResponse();
            Database objdb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            int iRowsAffected = objdb.ExecuteNonQuery("stp_WADeleteIPODPDetails", strClientId, strGroupId, strClientBeneficiaryId, strDPId, nDeleteMode);
            if (iRowsAffected == 0 || iRowsAffected == -1)
                objResponse.ResponseStatus = false;
            else
                objResponse.ResponseStatus = true;
            return objResponse;
        }

        /// <summary>
        /// Loads the list of secret questions from the connection named by strWebAdminConn and
        /// returns the first table in ResponseObject. Exceptions are logged under
        /// "User.cs"/"GetSecretQuestions" with the configured stack-trace setting and come back as
        /// ResponseStatus false with a null ResponseObject.
        /// </summary>
        public static GenericResponse GetSecretQuestions(string strWebAdminConn)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            try
            {
                DataTable objTable = null;
                if (objTable == null)
                {
                    Database objdb = DatabaseFactory.CreateDatabase(strWebAdminConn, true);
                    DataSet objDs = objdb.ExecuteDataSet("stp_WAGetSecretQuestions");

                    if (objDs != null)
                    {
                        objTable = objDs.Tables[0];
                        objResponse.ResponseStatus = true;
                        objResponse.ResponseObject = objTable;
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.ResponseObject = null;
                    }
                }
            }
            catch (Exception exp)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseObject = null;
                ErrorLog.WriteLog("User.cs", "GetSecretQuestions", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, exp);
            }
            return objResponse;
        }

        /// <summary>
        /// Validates a secret-question answer and raises a forgot-password request. SSO is checked
        /// first when it is enabled globally and for this user. strQuestionCode must be numeric,
        /// because it is converted with Convert.ToInt32.
        /// </summary>
        public static GenericResponse SendForgotPwdRequest(string strUserId, string strGroupId, string strQuestionCode, string strAnswer, string strConn)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            int iStatus = 0;
            Database objdb = DatabaseFactory.CreateDatabase(strConn, true);
            try
            {
                bool bExecuteODin = true;
                //Stage 1 execute if above IS_SSO_ENABLED is true AND SSO is enabled for this user.
                if (GenericConfigManager.IS_SSO_ENABLED)
                {
                    SSOUser objTempSSOUser = new SSOUser(strUserId, strGroupId, null);
                    if (objTempSSOUser.SSOEnabled)
                    {
                        // When SSO takes part, bExecuteODin becomes false. A failed SSO check
                        // returns at once with SSO's own message, and the local procedure is never
                        // called. A passed check still runs the local procedure, but with the flag
                        // set to 0.
                        SSOResponse result = SSO.ValidateForgotPassword(strUserId, objTempSSOUser.APPId, objTempSSOUser.InstanceId, "", "", "", (int)ForgotPasswordValidationMode.SECQUESTIONANDANS, Convert.ToInt32(strQuestionCode), strAnswer, GenericConfigManager.SSO_HOST_IP_ADDRESS);
                        bExecuteODin = false;
                        if (!result.ResponseStatus)
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.Messages.Add(result.ResponseMessage);
                            return objResponse;
                        }
                    }
                }
                // The answer is sent through GenericMethods.EncryptPassword, the same encoding
                // SavePasswordSettings uses. Convert.ToInt32 on the bool sends 1 or 0. The direct
                // (int) cast needs the scalar to be a boxed int; a null or other type throws, and
                // the catch turns that into "Forgot password failed".
                iStatus = (int)(objdb.ExecuteScalar("stp_WAValidateAnsAndSendPwd", strUserId, strGroupId, Convert.ToInt32(strQuestionCode), GenericMethods.EncryptPassword(strAnswer), 1, null, 0, "", "", Convert.ToInt32(bExecuteODin)));
                if (iStatus == 1)
                {
                    objResponse.ResponseStatus = true;
                    objResponse.Messages.Add("Forgot password request sent");
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.Messages.Add("Invalid details provided");
                }
            }
            catch (Exception)
            {
                objResponse.ResponseStatus = false;
                iStatus = 0;
                objResponse.Messages.Add("Forgot password failed");
            }
            return objResponse;
        }

        /// <summary>
        /// Saves the secret question and encrypted answer for the user with the given numeric
        /// unique id. A scalar of 1 means saved; any other value is reported as "Invalid Password".
        /// Non-numeric ids or a scalar that is not a boxed int end in the catch with "Saving
        /// failed".
        /// </summary>
        public static GenericResponse SavePasswordSettings(string strUniqueId, string strSecretQueCode, string strAnswer, string strConn)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            int iStatus = 0;
            Database objdb = DatabaseFactory.CreateDatabase(strConn, true);
            try
            {
                iStatus = (int)(objdb.ExecuteScalar("stp_WASavePasswordSettings", Convert.ToInt32(strUniqueId), Convert.ToInt32(strSecretQueCode), GenericMethods.EncryptPassword(strAnswer)));
                if (iStatus == 1)
                {
                    objResponse.Messages.Add("Data updated successfully");
                    objResponse.ResponseStatus = true;
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.Messages.Add("Invalid Password");
                }
            }
            catch (Exception)
            {
                iStatus = 0;
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add("Saving failed");
            }
            return objResponse;
        }

        /// <summary>
        /// Looks up password settings by numeric unique id and encrypted password, passing
        /// strValidatePwdInWA through unchanged. ResponseStatus only tells whether a DataSet came
        /// back; an empty table still counts as true.
        /// </summary>
        public static GenericResponse GetPasswordSettings(string strUniqueId, string strPassword, string strConn,string strValidatePwdInWA)
        {
            GenericResponse objResponse = new GenericResponse();
            Database objdb = DatabaseFactory.CreateDatabase(strConn, true);
            objResponse.ResponseDataset = objdb.ExecuteDataSet("stp_WAAuthenticatePasswordSettings", Convert.ToInt32(strUniqueId), GenericMethods.EncryptPassword(strPassword), strValidatePwdInWA);
            if (objResponse.ResponseDataset == null)
                objResponse.ResponseStatus = false;
            else
                objResponse.ResponseStatus = true;
            return objResponse;
        }

        /// <summary>
        /// Searches user templates on the connection named by strOdinConfig. Only a null DataSet
        /// sets ResponseStatus, to false; otherwise ResponseStatus keeps its constructed value.
        /// </summary>
        public static GenericResponse GetUserTemplates(string strSearchText, string strCriteria, string strOdinConfig)
        {
            GenericResponse objResponse = new GenericResponse();
            Database objDb = DatabaseFactory.CreateDatabase(strOdinConfig, true);
            objResponse.ResponseDataset = objDb.ExecuteDataSet("stp_GetUserTemplate", strSearchText, strCriteria);
            if (objResponse.ResponseDataset == null)
                objResponse.ResponseStatus = false;
            return objResponse;
        }
        /// <summary>
        /// Returns the first DP entry in ClientDPList whose beneficiary id matches after trimming
        /// both sides, so " 123 " matches "123". If the list is null or has no match, an empty
        /// IPODPDetails is returned instead of null.
        /// </summary>
        public IPODPDetails GetIPODPDetails(string strClientBeneficiaryId)
        {
            IPODPDetails objIPODPDetails = new IPODPDetails();
            if (ClientDPList != null)
            {
                objIPODPDetails = ClientDPList.Find(delegate (IPODPDetails objIPODP)
                {
                    return objIPODP.ClientBeneficiaryId.Trim() == strClientBeneficiaryId.Trim();
                });
            }
            // List.Find returns null when nothing matches, which would replace the earlier
            // default. This check restores a non-null empty object.
            if (objIPODPDetails == null)
                objIPODPDetails = new IPODPDetails();
            return objIPODPDetails;
        }

        /// <summary>
        /// Returns the first entry flagged IsDefaultDP, in list order, when several are flagged.
        /// With no list or no flagged entry, an empty IPODPDetails is returned.
        /// </summary>
        public IPODPDetails GetDefaultDPDetails()
        {
            IPODPDetails objIPODPDetails = new IPODPDetails();
            if (ClientDPList != null)
            {
                objIPODPDetails = ClientDPList.Find(delegate (IPODPDetails objIPODP)
                {
                    return objIPODP.IsDefaultDP == true;
                });
            }
            if (objIPODPDetails == null)
                objIPODPDetails = new IPODPDetails();
            return objIPODPDetails;
        }
    }
}
