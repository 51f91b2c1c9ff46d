/*
 * Stores and reads pending change requests for a user's profile through stored procedures: it
 * reads and saves each kind of change and updates pending requests of each kind. A caller builds
 * the object with a database name, sets the identity and request properties, then calls methods.
 * Every method reads those fields rather than taking them as arguments, so the properties must be
 * set first. Each call opens its own Database from DatabaseFactory, and any exception is caught:
 * readers then return null and writers return a GenericResponse whose ResponseStatus is false.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.UserBL
{    
    /// <summary>
    /// Pending Change Request - User NCT Details 
    /// </summary>
    public class UserNCTDetails
    {
        /// <summary>
        /// Sent with _strGroupId to every Get and Save method except GetMasterNCTTypes. Like the
        /// other reference fields without an initializer, it starts null, and nothing here checks
        /// it before a call.
        /// </summary>
        private string _strUserId;
        private string _strGroupId;
        /// <summary>
        /// Sent as the last argument of every Update call and among the common fields of every Save
        /// call, so each write records who made it only if this is set first.
        /// </summary>
        private string _strModifiedBy;
        /// <summary>
        /// Read only by GetNCTPendingNCT; if never set, 0 is sent.
        /// </summary>
        private int _nNCTTypeId;
        /// <summary>
        /// Read only by the Update methods, which send it second, right after _nNCTId.
        /// </summary>
        private int _nNCTUserId;
        /// <summary>
        /// First argument of every Save and Update call; an unset object sends 0.
        /// </summary>
        private int _nNCTId;
        /// <summary>
        /// _strReason and _strReqMode are read only by the Update methods and are passed as given,
        /// with no trimming or length check.
        /// </summary>
        private string _strReason;
        private string _strReqMode;
        /// <summary>
        /// Sent by the bank, nomination, contact and dividend saves and by GetNCTPendingNCT;
        /// SaveHoldingMode ignores it and uses its nRequestStatus argument instead.
        /// </summary>
        private int _nNCTStatus;
        private DateTime _dtRequestDate;
        /// <summary>
        /// _strFromDate and _strTodate stay as text and are read only by GetNCTPendingNCT. Their
        /// format is whatever that procedure accepts, and nothing checks that one precedes the
        /// other.
        /// </summary>
        private string _strFromDate;
        private string _strTodate;
        /// <summary>
        /// Set once by the constructor and used as the name given to DatabaseFactory.CreateDatabase
        /// on every call; no property exposes or changes it.
        /// </summary>
        private string _strConnString = string.Empty;

        /// <summary>
        /// Taking the name here ties each instance to one database for its lifetime. A wrong name
        /// is not detected now: it surfaces later as a null DataSet or a false ResponseStatus,
        /// since every method catches any exception, including one from CreateDatabase.
        /// </summary>
        public UserNCTDetails(string strConnString)
        {
            _strConnString = strConnString;
        }

        /// <summary>
        /// Logged in UserId
        /// </summary>
        public string strUserId
        {
            get
            {
                return _strUserId;
            }
            set
            {
                _strUserId = value;
            }
        }

        /// <summary>
        /// Logged in GroupId
        /// </summary>
        public string strGroupId
        {
            get
            {
                return _strGroupId;
            }
            set
            {
                _strGroupId = value;                
            }
        }

        /// <summary>
        /// User group Id who is modifying the record
        /// </summary>
        public string strModifiedBy
        {
            get
            {
                return _strModifiedBy;
            }
            set
            {
                _strModifiedBy = value;
            }
        }

        /// <summary>
        /// Change request type
        /// </summary>
        public int nNCTTypeId
        {
            get
            {
                return _nNCTTypeId;
            }
            set
            {
                _nNCTTypeId = value;
            }
        }

        /// <summary>
        /// Sent second by each Update call and read by no Get or Save method.
        /// </summary>
        public int nNCTUserId
        {
            get
            {
                return _nNCTUserId;
            }
            set
            {
                _nNCTUserId = value;
            }
        }

        public int nNCTId
        {
            get
            {
                return _nNCTId;
            }
            set
            {
                _nNCTId = value;
            }
        }

        public string strReason
        {
            get
            {
                return _strReason;
            }
            set
            {

                _strReason = value;
            }
        }

        public string strReqMode
        {
            get
            {
                return _strReqMode;
            }
            set
            {

                _strReqMode = value;
            }
        }

        public int nNCTStatus
        {
            get
            {
                return _nNCTStatus;
            }
            set
            {
                _nNCTStatus = value;
            }
        }

        public DateTime dtRequestDate
        {
            get
            {
                return _dtRequestDate;
            }
            set
            {
                _dtRequestDate = value;
            }
        }

        /// <summary>
        /// The setter stores the text unparsed; an empty or malformed value is sent to the
        /// pending-request procedure as it is.
        /// </summary>
        public string strFromDate
        {
            get
            {
                return _strFromDate;
            }
            set
            {
                _strFromDate = value;
            }
        }

        public string strTodate
        {
            get
            {
                return _strTodate;
            }
            set
            {
                _strTodate = value;
            }
        }

        /// <summary>
        /// Runs stp_WANCTGetMasterNCTTypes with no parameters, so it needs only the database name
        /// and none of the request properties. The GenericResponse only carries the DataSet, which
        /// is returned on its own; any failure returns null rather than throwing.
        /// </summary>
        public DataSet GetMasterNCTTypes()
        {
            GenericResponse objGenResp = new GenericResponse();
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(_strConnString);
                // Each result set the procedure returns becomes one table of the DataSet, in
                // order, so callers index Tables by the position the procedure returns them.
                objGenResp.ResponseDataset = objDB.ExecuteDataSet("stp_WANCTGetMasterNCTTypes");                
            }
            catch(Exception)
            {
                // Callers therefore must test for null before using Tables; a missing procedure
                // and an unreachable server both end here the same way.
                objGenResp.ResponseDataset = null;
            }

            return objGenResp.ResponseDataset;
        }      

        /// <summary>
        /// Save Holding Mode Profile Details
        /// </summary>
        /// <returns></returns>
        public GenericResponse SaveHoldingMode(int nRequestStatus, string strHoldingMode, string strSHFname, string strSHLName, string strSHPanNo, bool bSHKYC, string strTHFname, string strTHLName, string strTHPanNo, bool bTHKYC)
        {
            // Saves a holding-mode change and reports the outcome in the returned GenericResponse.
            // Unlike the other saves, the request status comes from the nRequestStatus argument
            // rather than the nNCTStatus property. The request id, user, group and modifier still
            // come from properties set beforehand. The SH and TH name, PAN and KYC arguments are
            // sent unchanged, with no check that they are filled.
            GenericResponse objGenResp = new GenericResponse();

            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(_strConnString);

                // Enterprise Library binds these values to the procedure's parameters by position,
                // so their order must follow its signature exactly; the literal 1 here is also
                // sent by GetNCTHoldingModeDetails.
                objGenResp.SucessRecords = objDB.ExecuteNonQuery(
                                                                    "stp_WANCTSaveUserHoldingMode",
                                                                    _nNCTId,
                                                                    1,
                                                                    nRequestStatus,
                                                                    _strUserId,
                                                                    _strGroupId,
                                                                    strHoldingMode,                                                                    
                                                                    _strModifiedBy,
                                                                    strSHFname,
                                                                    strSHLName,
                                                                    strSHPanNo,
                                                                    bSHKYC,
                                                                    strTHFname,
                                                                    strTHLName,
                                                                    strTHPanNo,
                                                                    bTHKYC
                                                                );
                // ExecuteNonQuery gives the affected-row count. A count of 1 or more sets
                // ResponseStatus true, while 0, or a negative count when no row count is reported,
                // sets it false even though no exception was thrown.
                if (objGenResp.SucessRecords > 0)
                {
                    objGenResp.ResponseStatus = true;
                }
                else
                {
                    objGenResp.ResponseStatus = false;
                }
            }
            catch (Exception)
            {
                // Exceptions are caught, not rethrown, so the caller sees only ResponseStatus
                // false; SucessRecords keeps the value GenericResponse started with because the
                // assignment never ran.
                objGenResp.ResponseStatus = false;
            }

            return objGenResp;

        }

        /// <summary>
        /// Get NCT Holding Mode Details
        /// </summary>
        /// <returns></returns>
        public DataSet GetNCTHoldingModeDetails()
        {
            // Reads holding-mode data for the user and group set on the object, sending the
            // literal 1 last; unlike the savers, it does not send nNCTId.
            GenericResponse objGenResp = new GenericResponse();
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(_strConnString);

                objGenResp.ResponseDataset = objDB.ExecuteDataSet(
                                                                        "stp_WANCTGetUserHoldingMode",
                                                                         _strUserId,
                                                                         _strGroupId,
                                                                         1
                                                                    );

            }
            catch (Exception)
            {
                objGenResp.ResponseDataset = null;
            }

            // Returning only the DataSet discards the GenericResponse, so a null result is the
            // only sign that the read failed.
            return objGenResp.ResponseDataset;
        }

        /// <summary>
        /// Get NCT Bank Details
        /// </summary>
        /// <returns></returns>
        public DataSet GetNCTBankDetails()
        {
            // Reads bank data for the set user and group, sending 3 last, the same literal
            // SaveBankDefaultModeDetails sends; null means the read failed.
            GenericResponse objGenResp = new GenericResponse();
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(_strConnString);

                objGenResp.ResponseDataset = objDB.ExecuteDataSet(
                                                                        "stp_WANCTGetBankDetails",                                                                        
                                                                         _strUserId,
                                                                         _strGroupId,
                                                                         3
                                                                    );

            }
            catch (Exception)
            {
                objGenResp.ResponseDataset = null;
            }

            return objGenResp.ResponseDataset;
        }
            
        /// <summary>
        /// Save default bank mode
        /// </summary>
        /// <param name="strBankId"></param>
        /// <param name="strAccountNo"></param>
        /// <param name="nDefault"></param>
        /// <param name="strProductType"></param>
        /// <returns></returns>
        public GenericResponse SaveBankDefaultModeDetails(string strBankId, string strAccountNo, int nDefault, string strProductType = "")
        {
            // Saves a bank change using the request id, the literal 3, the nNCTStatus property and
            // the identity fields, then the bank id, account number, nDefault and product type.
            // strProductType is optional and defaults to an empty string, so a caller that omits
            // it sends an empty string rather than null.
            GenericResponse objGenResp = new GenericResponse();

            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(_strConnString);

                objGenResp.SucessRecords = objDB.ExecuteNonQuery(
                                                                    "stp_WANCTSaveBankDetails",
                                                                    _nNCTId,
                                                                    3,
                                                                    _nNCTStatus,
                                                                    _strUserId,
                                                                    _strGroupId,
                                                                    _strModifiedBy,
                                                                    strBankId,                                                                    
                                                                    strAccountNo,
                                                                    nDefault,
                                                                    strProductType
                                                                 );                                                               

                // Success follows the shared rule of at least one affected row; for example, a
                // result of 0 returns ResponseStatus false with SucessRecords 0.
                if (objGenResp.SucessRecords > 0)
                {
                    objGenResp.ResponseStatus = true;
                }
                else
                {
                    objGenResp.ResponseStatus = false;
                }
            }
            catch (Exception)
            {
                objGenResp.ResponseStatus = false;
            }

            return objGenResp;

        }

        /// <summary>
        /// Get Nomination Details
        /// </summary>
        /// <returns></returns>
        public DataSet GetNCTNomineeDetails()
        {
            // Reads nomination data for the set user and group with 4 last, matching the literal
            // SaveNCTNominationDetails sends; null on failure.
            GenericResponse objGenResp = new GenericResponse();
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(_strConnString);

                objGenResp.ResponseDataset = objDB.ExecuteDataSet(
                                                                        "stp_WANCTGetNominationDetails",                                                                        
                                                                         _strUserId,
                                                                         _strGroupId,
                                                                         4
                                                                    );

            }
            catch (Exception)
            {
                objGenResp.ResponseDataset = null;
            }

            return objGenResp.ResponseDataset;
        }     

        /// <summary>
        /// Save Nomination Details
        /// </summary>
        /// <returns></returns>
        public GenericResponse SaveNCTNominationDetails(string strNomFName, string strNomLName, string strNomRelation, string strNomPAN, string strNomDOB,
                                                        string strNomAdd, string strNomDate, string strGuardFName, string strGuardLName, string strGuardPAN, string strGuardDOB,
                                                        string strGuardAdd)
        {
            // Saves nominee and guardian values after the request id, the literal 4, nNCTStatus
            // and the identity fields. The twelve string arguments, dates included, are sent
            // unparsed and unchecked. The procedure receives them by position, so reordering them,
            // even between two date strings, would send values to the wrong parameters without any
            // error.
            GenericResponse objGenResp = new GenericResponse();

            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(_strConnString);

                objGenResp.SucessRecords = objDB.ExecuteNonQuery(
                                                                    "stp_WANCTSaveNominationDetails",
                                                                    _nNCTId,
                                                                    4,
                                                                    _nNCTStatus,
                                                                    _strUserId,
                                                                    _strGroupId,
                                                                    _strModifiedBy,
                                                                    strNomFName,
                                                                    strNomLName,
                                                                    strNomRelation,
                                                                    strNomPAN,
                                                                    strNomDOB,
                                                                    strNomAdd,
                                                                    strNomDate,
                                                                    strGuardFName,
                                                                    strGuardLName,
                                                                    strGuardPAN,
                                                                    strGuardDOB,
                                                                    strGuardAdd
                                                                 );
                // As in the other saves, a row count of 0 is reported as failure rather than
                // raised as an error.
                if (objGenResp.SucessRecords > 0)
                {
                    objGenResp.ResponseStatus = true;
                }
                else
                {
                    objGenResp.ResponseStatus = false;
                }
            }
            catch (Exception)
            {
                objGenResp.ResponseStatus = false;
            }

            return objGenResp;

        }

        /// <summary>
        /// Get NCT Contact Details
        /// </summary>
        /// <returns></returns>
        public DataSet GetNCTContactDetails()
        {
            // Reads contact data for the set user and group with 5 last, the literal
            // SaveNCTContactDetails also sends; null on failure.
            GenericResponse objGenResp = new GenericResponse();
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(_strConnString);

                objGenResp.ResponseDataset = objDB.ExecuteDataSet(
                                                                        "stp_WANCTGetContactDetails",                                                                         
                                                                        _strUserId,
                                                                        _strGroupId,
                                                                        5
                                                                    );

            }
            catch (Exception)
            {
                objGenResp.ResponseDataset = null;
            }

            return objGenResp.ResponseDataset;
        }

        /// <summary>
        /// Saves address and contact fields after the request id, the literal 5, nNCTStatus and the
        /// identity fields. Phone, mobile and email are passed through GenericMethods.Compress
        /// before being sent, while every other value, FAX and PIN included, goes unchanged;
        /// strTAXStatusId is sent last as a string.
        /// </summary>
        public GenericResponse SaveNCTContactDetails(string strAdd1, string strAdd2, string strAdd3, string strCity, string strState,
                                                     string strPhoneNo, string strPIN, string strMobileNo, string strEmail, string strFAX, string strTAXStatusId)
        {
            GenericResponse objGenResp = new GenericResponse();

            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(_strConnString);

                // GenericMethods.Compress is called inside the argument list, so an exception it
                // raises is caught below like a database error and ends as ResponseStatus false.
                objGenResp.SucessRecords = objDB.ExecuteNonQuery(
                                                                    "stp_WANCTSaveContactDetails",
                                                                    _nNCTId,
                                                                    5,
                                                                    _nNCTStatus,
                                                                    _strUserId,
                                                                    _strGroupId,
                                                                    _strModifiedBy,
                                                                    strAdd1,
                                                                    strAdd2,
                                                                    strAdd3,
                                                                    strCity,
                                                                    strState,
                                                                    GenericMethods.Compress(strPhoneNo),
                                                                    strPIN,
                                                                    GenericMethods.Compress(strMobileNo),
                                                                    GenericMethods.Compress(strEmail),
                                                                    strFAX,
                                                                    strTAXStatusId
                                                                 );
                if (objGenResp.SucessRecords > 0)
                {
                    objGenResp.ResponseStatus = true;
                }
                else
                {
                    objGenResp.ResponseStatus = false;
                }
            }
            catch (Exception)
            {
                objGenResp.ResponseStatus = false;
            }

            return objGenResp;

        }

        /// <summary>
        /// Reads unit holdings with only the user and group ids and no type literal, unlike the
        /// other readers; null on failure.
        /// </summary>
        public DataSet GetNCTUnitHoldings()
        {
            GenericResponse objGenResp = new GenericResponse();
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(_strConnString);

                objGenResp.ResponseDataset = objDB.ExecuteDataSet(
                                                                        "stp_WANCTGetUnitHoldings",
                                                                        _strUserId,
                                                                        _strGroupId
                                                                    );

            }
            catch (Exception)
            {
                objGenResp.ResponseDataset = null;
            }

            return objGenResp.ResponseDataset;
        }

        /// <summary>
        /// Reads one scheme's detail, sending 2 first, then the user and group ids and the four
        /// scheme values. The literal leads here but comes last in the holding-mode, bank,
        /// nomination and contact readers, so copying one call's layout to another would misplace
        /// it. 2 is also the literal SaveNCTDividendDetails sends.
        /// </summary>
        public DataSet GetUnitHodlingDetail(int nSchemeCode, string strAMCCode, string strAMCSchemeCode, string strOptionCode)
        {
            GenericResponse objGenResp = new GenericResponse();
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(_strConnString);

                // Values bind by position, so the four scheme arguments must keep the order the
                // procedure declares.
                objGenResp.ResponseDataset = objDB.ExecuteDataSet(
                                                                        "stp_WANCTGetUnitHoldingDetail",
                                                                        2,
                                                                        _strUserId,
                                                                        _strGroupId,
                                                                        nSchemeCode,
                                                                        strAMCCode,
                                                                        strAMCSchemeCode,
                                                                        strOptionCode
                                                                   );

            }
            catch (Exception)
            {
                objGenResp.ResponseDataset = null;
            }

            return objGenResp.ResponseDataset;
        }

        /// <summary>
        /// Saves a dividend change with the request id, the literal 2, nNCTStatus and the identity
        /// fields, then nModSchemeCode, nSchemeCode, nExchCode and the folio number. The first
        /// three are all int, so swapping two of them still compiles but sends each value in the
        /// other's position.
        /// </summary>
        public GenericResponse SaveNCTDividendDetails(int nModSchemeCode, int nSchemeCode, int nExchCode, string strFolioNo)
        {
            GenericResponse objGenResp = new GenericResponse();

            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(_strConnString);

                objGenResp.SucessRecords = objDB.ExecuteNonQuery(
                                                                    "stp_WANCTSaveDividendDetails",
                                                                    _nNCTId,
                                                                    2,
                                                                    _nNCTStatus,
                                                                    _strUserId,                                                                                                                                       
                                                                    _strGroupId,
                                                                    _strModifiedBy,
                                                                    nModSchemeCode,
                                                                    nSchemeCode,
                                                                    nExchCode,
                                                                    strFolioNo
                                                                 );                                                               

                // Zero affected rows reports failure, the same as an exception does.
                if (objGenResp.SucessRecords > 0)
                {
                    objGenResp.ResponseStatus = true;
                }
                else
                {
                    objGenResp.ResponseStatus = false;
                }
            }
            catch (Exception)
            {
                objGenResp.ResponseStatus = false;
            }

            return objGenResp;

        }

        /// <summary>
        /// Get Pending Signup / Change Request Details
        /// </summary>
        /// <returns></returns>
        public DataSet GetNCTPendingNCT(string strSelGroupId, bool bAdminUser)
        {
            // Lists pending requests using nNCTTypeId, nNCTStatus, strFromDate and strTodate from
            // the object plus strSelGroupId, so those properties must be set first; unset ones go
            // as 0 or null. Both the object's group id and strSelGroupId are sent, as separate
            // parameters.
            GenericResponse objGenResp = new GenericResponse();
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(_strConnString);

                // Convert.ToInt16 turns bAdminUser into a number for the procedure: true becomes 1
                // and false becomes 0.
                objGenResp.ResponseDataset = objDB.ExecuteDataSet(
                                                                        "stp_WANCTGetPendingReq",
                                                                        _strUserId,
                                                                        _strGroupId,
                                                                        _nNCTTypeId,
                                                                        _nNCTStatus,
                                                                        _strFromDate,
                                                                        _strTodate,
                                                                        strSelGroupId,
                                                                        Convert.ToInt16(bAdminUser)
                                                                    );

            }
            catch (Exception)
            {
                // As with the other readers, a failure returns null, not an empty DataSet, so an
                // empty pending list and a failed read look different to the caller.
                objGenResp.ResponseDataset = null;
            }

            return objGenResp.ResponseDataset;
        }

        /// <summary>
        /// Updates a pending holding-mode request from nNCTId, nNCTUserId, strReason, strReqMode
        /// and strModifiedBy, in that order. It sends no user id, group id or status, so those
        /// properties have no effect here.
        /// </summary>
        public GenericResponse UpdatePendingHoldingModeStatus()
        {
            GenericResponse objGenResp = new GenericResponse();

            try
            {
                 Database objDB = DatabaseFactory.CreateDatabase(_strConnString);

                // Only properties are sent, so a caller must set all five before calling; unset
                // ints go as 0.
                objGenResp.SucessRecords = objDB.ExecuteNonQuery(
                                                                    "stp_WANCTUpdatePendingHoldingMode",
                                                                    _nNCTId,
                                                                    _nNCTUserId,
                                                                    _strReason,
                                                                    _strReqMode,
                                                                    _strModifiedBy
                                                                 );
                // Success needs at least one affected row; 0 rows gives false though no exception
                // occurred.
                if (objGenResp.SucessRecords > 0)
                {
                    objGenResp.ResponseStatus = true;
                }
                else
                {
                    objGenResp.ResponseStatus = false;
                }
            }
            catch (Exception)
            {
                objGenResp.ResponseStatus = false;
            }

            return objGenResp;

        }

        /// <summary>
        /// Uses the same five property values, order and success rule as
        /// UpdatePendingHoldingModeStatus, against the bank-details procedure.
        /// </summary>
        public GenericResponse UpdatePendingBankDetailStatus()
        {
            GenericResponse objGenResp = new GenericResponse();

            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(_strConnString);

                objGenResp.SucessRecords = objDB.ExecuteNonQuery(
                                                                    "stp_WANCTUpdatePendingBankDetails",
                                                                    _nNCTId,
                                                                    _nNCTUserId,
                                                                    _strReason,
                                                                    _strReqMode,
                                                                    _strModifiedBy
                                                                 );
                if (objGenResp.SucessRecords > 0)
                {
                    objGenResp.ResponseStatus = true;
                }
                else
                {
                    objGenResp.ResponseStatus = false;
                }
            }
            catch (Exception)
            {
                objGenResp.ResponseStatus = false;
            }

            return objGenResp;

        }

        /// <summary>
        /// Same inputs and success rule as the other Update methods, sent to the nomination
        /// procedure; strReason and strReqMode must be set first, as they start null.
        /// </summary>
        public GenericResponse UpdatePendingNominationStatus()
        {
            GenericResponse objGenResp = new GenericResponse();

            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(_strConnString);

                objGenResp.SucessRecords = objDB.ExecuteNonQuery(
                                                                    "stp_WANCTUpdatePendingNomination",
                                                                    _nNCTId,
                                                                    _nNCTUserId,
                                                                    _strReason,
                                                                    _strReqMode,
                                                                    _strModifiedBy
                                                                 );
                if (objGenResp.SucessRecords > 0)
                {
                    objGenResp.ResponseStatus = true;
                }
                else
                {
                    objGenResp.ResponseStatus = false;
                }
            }
            catch (Exception)
            {
                objGenResp.ResponseStatus = false;
            }

            return objGenResp;

        }

        /// <summary>
        /// Same five property values as the other Update methods, for the contact-detail procedure;
        /// it returns its own GenericResponse, so each update is reported separately.
        /// </summary>
        public GenericResponse UpdatePendingContactDetailStatus()
        {
            GenericResponse objGenResp = new GenericResponse();

            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(_strConnString);

                objGenResp.SucessRecords = objDB.ExecuteNonQuery(
                                                                    "stp_WANCTUpdatePendingContactDetail",
                                                                    _nNCTId,
                                                                    _nNCTUserId,
                                                                    _strReason,
                                                                    _strReqMode,
                                                                    _strModifiedBy
                                                                 );
                if (objGenResp.SucessRecords > 0)
                {
                    objGenResp.ResponseStatus = true;
                }
                else
                {
                    objGenResp.ResponseStatus = false;
                }
            }
            catch (Exception)
            {
                objGenResp.ResponseStatus = false;
            }

            return objGenResp;

        }

        /// <summary>
        /// Last of the Update methods, for dividend requests. Like the others it reads only
        /// properties, so an object reused for several updates keeps earlier values unless each
        /// property is reset.
        /// </summary>
        public GenericResponse UpdatePendingDividendOption()
        {
            GenericResponse objGenResp = new GenericResponse();

            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(_strConnString);

                objGenResp.SucessRecords = objDB.ExecuteNonQuery(
                                                                    "stp_WANCTUpdatePendingDividend",
                                                                    _nNCTId,
                                                                    _nNCTUserId,
                                                                    _strReason,
                                                                    _strReqMode,
                                                                    _strModifiedBy
                                                                 );
                if (objGenResp.SucessRecords > 0)
                {
                    objGenResp.ResponseStatus = true;
                }
                else
                {
                    objGenResp.ResponseStatus = false;
                }
            }
            catch (Exception)
            {
                // Any exception, including a failed connection, ends as ResponseStatus false with
                // no detail passed back.
                objGenResp.ResponseStatus = false;
            }

            return objGenResp;

        }
    }
}
