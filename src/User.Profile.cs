using System;
using System.Collections.Generic;
using System.Data;
using System.Security;
using System.Text;

using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Xml;

using LORVETRO.GenericBL;
using LORVETRO.ConstantsBL;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LORVETRO.UserBL
{
    /// <summary>
    /// This class is for all requests related to User (currently client).
    /// </summary>
    public partial class User : BaseUser
    {
        #region Properties

        #region Upload Specific

        /// <summary>
        /// True only when TaxStatus exactly matches one of the listed ids. The comparison is a
        /// plain string match, so it relies on TaxStatus being trimmed when loaded (see
        /// GetUserDetails). A padded value such as "11 " would not count as NRI.
        /// </summary>
        public bool IsNRI
        {
            get
            {
                if (TaxStatus == 11.ToString() || TaxStatus == 21.ToString() || TaxStatus == 24.ToString() || TaxStatus == 26.ToString() || TaxStatus == 27.ToString())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        private string sSubUploadCatId = string.Empty;
        private string sUploadType = string.Empty;

        // version of manager that client is using (default to 9.1.0.5)
        private string strManagerVersion = "9.1.0.5";


        #endregion
        /// <summary>
        /// Incremental Id 
        /// </summary>
        private string strIncrementalId = string.Empty;
        /// <summary>
        /// GroupId from ODIN
        /// </summary>
        private string strODINGroupId = string.Empty;
        /// <summary>
        /// Get User Info
        /// </summary>
        public UserInfo UserInfo
        {
            get
            {
                // UserInfo is built lazily on first read and then cached. If LoginThroughOdin or
                // OdinUser changes after the first read, the cached object is not rebuilt.
                if (objUserInfo == null)
                {
                    // The status passed in is "OFF" only when the user neither logs in through
                    // ODIN nor is an ODIN user. If either flag is set, the configured
                    // single-interface status is used.
                    if (!LoginThroughOdin && !OdinUser)
                    {
                        objUserInfo = new UserInfo(UserId, GroupId, "OFF", null);
                    }
                    else
                    {
                        objUserInfo = new UserInfo(UserId, GroupId, GenericConfigManager.SINGLEINTERFACE_ACTIVE_STATUS, null);
                    }
                }
                return objUserInfo;
            }
        }

        /// <summary>
        /// ODIN Category Id
        /// </summary>
        private string strOdinCategoryId = string.Empty;

        /// <summary>
        /// ODIN Category
        /// </summary>
        private string strOdinCategory = string.Empty;

        /// <summary>
        /// 1 - Active, 0 - Not authenticated
        /// </summary>
        private int iUserStatus = 1;
        /// <summary>
        /// true - Login thru ODIN, false - Login thru BackOffice.
        /// </summary>
        private bool bLoginThroughOdin = false;
        /// <summary>
        /// For Holding the Payment mechanism
        /// </summary>
        private string strPayMech = string.Empty;
        public string PayMech
        {
            get { return strPayMech; }
            set { strPayMech = value; }
        }

        //PayMechCode
        private string strPayMechCode = string.Empty;
        public string PayMechCode
        {
            get { return strPayMechCode; }
            set { strPayMechCode = value; }
        }
        //CAMS Pay Mech

        private string strCAMSPayMech = string.Empty;
        public string CAMSPayMech
        {
            get { return strCAMSPayMech; }
            set { strCAMSPayMech = value; }
        }

        /// <summary>
        /// For Holding the MF Holding Mode
        /// </summary>
        private string strMFHoldingMode = string.Empty;
        public string MFHoldingMode
        {
            get { return strMFHoldingMode; }
            set { strMFHoldingMode = value; }
        }
        /// <summary>
        /// This is for maintaining the login id for which an update message is pending with ODIN.
        /// </summary>
        private string strEnteredBy = string.Empty;
        /// <summary>
        /// Mode of Operation - Use to check whether add/modify.
        /// </summary>
        private string strMode = string.Empty;
        /// <summary>
        /// This is for checking whether the entry is done via Service.
        /// </summary>
        public bool bStartsfromService = false;
        /// <summary>
        /// Date of Birth of the client
        /// </summary>
        private string strDOB = string.Empty;
        /// <summary>
        /// Gender of the client
        /// </summary>
        private string strGender = string.Empty;
        /// <summary>
        /// Father/Husband Name of the client
        /// </summary>
        private string strFatherHusbandName = string.Empty;
        /// <summary>
        /// PAN No. of the client
        /// </summary>
        private string strPANNo = string.Empty;

        private string strPdfPwd = string.Empty;
        /// <summary>
        /// Address Line 1 of the client.
        /// </summary>
        private string strAddressLine1 = string.Empty;
        /// <summary>
        /// Address Line 2 of the client.
        /// </summary>
        private string strAddressLine2 = string.Empty;
        /// <summary>
        /// Address Line 3 of the client.
        /// </summary>
        private string strAddressLine3 = string.Empty;
        /// <summary>
        /// State of the client.
        /// </summary>
        private string strState = string.Empty;
        /// <summary>
        /// City of the client
        /// </summary>
        private string strCity = string.Empty;
        /// <summary>
        /// State description of the client.
        /// </summary>
        private string strStateDesc = string.Empty;

        /// <summary>
        /// City description of the client.
        /// </summary>
        private string strCityDesc = string.Empty;
        /// <summary>
        /// Country of the client.
        /// </summary>
        private string strCountry = string.Empty;
        /// <summary>
        /// PIN Code of the client.
        /// </summary>
        private string strPINCode = string.Empty;
        /// <summary>
        /// Phone Number of the client.
        /// </summary>
        private byte[] byPhone = null;
        /// <summary>
        /// Mobile Number of the Client.
        /// </summary>
        private byte[] byMobileNo = null;
        /// <summary>
        /// FAX No of the client.
        /// </summary>
        private string strFax = string.Empty;
        /// <summary>
        /// Email Id of the client.
        /// </summary>
        private byte[] byEmailId = null;
        /// <summary>
        /// Occupation of the client.
        /// </summary>
        private string strOccupation = string.Empty;
        /// <summary>
        /// Tax status of the client.
        /// </summary>
        private string strTaxStatus = string.Empty;
        /// <summary>
        /// Occupation Description of the client
        /// </summary>
        private string strOccupationDesc = string.Empty;
        /// <summary>
        /// Tax status description of the client
        /// </summary>
        private string strTaxStatusDesc = string.Empty;
        /// <summary>
        /// Whether the KYC is completed or not.
        /// </summary>
        private bool bKYCCompleted = false;
        /// <summary>
        /// Whether Form60/61 is submitted or not.
        /// </summary>
        private bool bForm60Submitted = false;
        /// <summary>
        /// Whether the client is an ODIN User or not.
        /// </summary>
        private bool bOdinUser = false;
        /// <summary>
        /// Password Send Mode
        /// </summary>
        private int iPwdSendMode = 0;
        /// <summary>
        /// PTN - Used to link webadmin and ODIN/ManagerII.
        /// </summary>
        private string strPtn = string.Empty;
        // USED FOR MF-IPO ORDERS VALIDATION (PAN,AMOUNT)
        public bool bMFIPOOrdersValidationStatus = false;
        /// <summary>
        /// Activation GUID for Assigment Download.
        /// </summary>
        private string strActivationGUID = string.Empty;
        /// <summary>
        /// Request status for Assignment Activation.
        /// </summary>
        private string strRequestStatus = string.Empty;
        /// <summary>
        /// Date when the status got changed.
        /// </summary>
        private string strDate = string.Empty;
        /// <summary>
        /// Reason for the Activation status.
        /// </summary>
        private string strReason = string.Empty;
        /// <summary>
        /// Request status for MFDetails Status.
        /// </summary>
        private string strMFDetailsRequestStatus = string.Empty;
        /// <summary>
        /// Date when the status got changed.
        /// </summary>
        private string strMFDetailsDate = string.Empty;
        /// <summary>
        /// Reason for the Activation status.
        /// </summary>
        private string strMFDetailsReason = string.Empty;
        /// <summary>
        /// List to have the Bank Details.
        /// </summary>
        private List<UserBank> lstBankDetails = null;
        /// <summary>
        /// User Applicant Object which holds the Second Applicant Details of Mutual Fund.
        /// </summary>
        private UserApplicant objMFSecondApplicant = null;
        /// <summary>
        /// User Applicant Object which holds the Third Applicant Details of Mutual Fund.
        /// </summary>
        private UserApplicant objMFThirdApplicant = null;
        /// <summary>
        /// User Applicant Object which holds the Guardian Details of Mutual Fund.
        /// </summary>
        private UserApplicant objMFGuardian = null;
        /// <summary>
        /// User Applicant Object which holds the Nominee Details of Mutual Fund.
        /// </summary>
        private UserApplicant objMFNominee = null;        
        /// <summary>
        /// UserInfo Object to get the User related Information.
        /// </summary>
        private UserInfo objUserInfo = null;
        /// <summary>
        /// APPLICANT ID FOR MF GUARDIAN.
        /// </summary>
        private string strGuardianAppId = string.Empty;
        /// <summary>
        /// APPLICANT ID FOR MF NOMINEE.
        /// </summary>
        private string strNomineeAppId = string.Empty;
        /// <summary>
        /// APPLICANT ID FOR MF SECONDHOLDER.
        /// </summary>
        private string strSecondAppId = string.Empty;
        /// <summary>
        /// APPLICANT ID FOR MF THIRDHOLDER.
        /// </summary>
        private string strThirdAppId = string.Empty;
                
        private string strMFSubBrokerId = string.Empty;
        
        /// <summary>
        /// MF Exchange Allowed.
        /// </summary>
        public int MFExchangeAllowed
        {
            get;
            set;
        }

        public string BSEUCC
        {
            get;
            set;
        }


        public int BSETransactionMode
        {
            get;
            set;
        }
        public int BSEUCCMode
        {
            get;
            set;
        }
        public string NSEUCC
        {
            get;
            set;
        }
        public string NSEUCC2
        {
            get;
            set;
        }
        public string NSEUCC3
        {
            get;
            set;
        }
        /// <summary>
        /// Exchange Allowed Dictionary.
        /// </summary>
        private Dictionary<int, string> dcMFExchangeAllowed = null;
        /// <summary> Second Holder of the IPOs.
        /// </summary>
        private UserApplicant objIPOSecondHolder = null;
        /// <summary>
        /// Second Holder of the IPOs.
        /// </summary> 
        public UserApplicant IPOSecondHolder
        {
            get { return objIPOSecondHolder; }
            set { objIPOSecondHolder = value; }
        }
        /// <summary>
        /// Application Category.
        /// </summary>
        private string strApplicationCategory = string.Empty;
        /// <summary>
        /// Application Category.
        /// </summary> 
        public string ApplicationCategory
        {
            get { return strApplicationCategory; }
            set { strApplicationCategory = value; }
        }

        /// <summary>
        /// Client type.
        /// </summary>
        private string strClientType = string.Empty;
        /// <summary>
        /// Client Type.
        /// </summary> 
        public string ClientType
        {
            get { return strClientType; }
            set { strClientType = value; }
        }
        /// <summary>
        /// Basic Client details.
        /// </summary>
        private DataTable dtBasicDPDetails = null;
        /// <summary>
        /// Client Basic Details - dtBasicDPDetails
        /// </summary> 
        public DataTable BasicDPDetails
        {
            get { return dtBasicDPDetails; }
        }
        /// <summary>
        /// Client DP List.
        /// </summary>
        private List<IPODPDetails> lstClientDPList = null;
        /// <summary>
        /// Client Demat List.
        /// </summary>
        public List<IPODPDetails> ClientDPList
        {
            get { return lstClientDPList; }
            set { lstClientDPList = value; }
        }
        /// <summary>
        /// The IPO DP Client Details Object.
        /// </summary>
        private IPODPDetails objDPDetails = null;
        /// <summary>
        /// TokenId
        /// </summary>
        public string TokenId
        {
            get { return strTokenId; }
            set { strTokenId = value; }
        }

        /// <summary>
        /// The IPO UserApplicant Client's DP Details.
        /// </summary>
        private UserApplicant objDPUserApplicant = null;
        /// <summary>
        /// VendorId
        /// </summary>
        public int VendorId
        {
            get { return intVendorId; }
            set { intVendorId = value; }
        }
        /// <summary>
        /// 1 - Active, 2 - InActive
        /// </summary>
        public int AuthStatus
        {
            get { return intAuthStatus; }
            set { intAuthStatus = value; }
        }
        /// <summary>
        /// No of Authetication failures
        /// </summary>
        public int LoginAttempts
        {
            get { return intLoginAttempts; }
            set { intLoginAttempts = value; }
        }
        /// <summary>
        /// 1 - Inited, 2 - Assigned, -1 - BadState
        /// </summary>
        public int TokenState
        {
            get { return intTokenState; }
            set { intTokenState = value; }
        }
        private bool bLoginLevelStatus = false;
        /// <summary>
        /// true - On, false - Off
        /// </summary>
        public bool LoginLevelStatus
        {
            get { return bLoginLevelStatus; }
            set { bLoginLevelStatus = value; }
        }
        private bool bTransLevelStatus = false;
        /// <summary>
        /// true - On, false - Off
        /// </summary>
        public bool TransLevelStatus
        {
            get { return bTransLevelStatus; }
            set { bTransLevelStatus = value; }
        }
        /// <summary>
        /// New User Registration Id. - Assigned only when a new user trying to get logged in.
        /// </summary>
        private string strNewUserRegsId = string.Empty;
        /// <summary>
        /// New User Registration Id. - Assigned only when a new user trying to get logged in.
        /// </summary>
        public string NewUserRegistrationId
        {
            get { return strNewUserRegsId; }
            set { strNewUserRegsId = value; }
        }

        /// <summary>
        /// Client Manager Ip
        /// </summary>
        private string strManagerIp = string.Empty;
        /// <summary>
        /// Client Manager Ip
        /// </summary>
        public string ManagerIP
        {
            get { return strManagerIp; }
            set { strManagerIp = value; }
        }
        /// <summary>
        /// OdinDBConnection
        /// </summary>
        private string strOdinDBConnection = string.Empty;
        public string OdinDBConnection
        {
            get { return strOdinDBConnection; }
            set { strOdinDBConnection = value; }
        }
        public DataRow DataRowForPM { get; set; }

        // market risk report changes
        public string OdinSentStatus { get; set; }
        public string RiskScore { get; set; }
        public string RiskProfile { get; set; }
        public string RiskUpdateddatetime { get; set; }
        #endregion

        /// <summary>
        /// XMLDocument to create User Preferences.
        /// </summary>
        private XmlDocument xmlDoc = null;
        /// <summary>
        /// XMLRoot for XMLElement.
        /// </summary>
        private XmlNode xmlRoot = null;
        /// <summary>
        /// XMLElement to create the node.
        /// </summary>
        private XmlNode xmlNode = null;
        /// <summary>
        /// StringBuilder to form error message.
        /// </summary>
        private StringBuilder sbErrorReport = null;

        #region Constructor

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public User()
        {
        }

        /// <summary>
        /// This is to get the user details.
        /// </summary>
        /// <param name="strClientId"></param>
        /// <param name="strGroupId"></param>
        public User(string strClientId, string strGroupId)
        {
            // Loads all profile data from the database at construction time. A failure inside is
            // logged and thrown to the caller.
            GetUserDetails(strClientId, strGroupId);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// This is to retrieve the client details.
        /// </summary>
        /// <param name="_strClientId">Client Id.</param>
        /// <param name="_strGroupId">Group IIt can be any broker or any branch Id.</param>
        private void GetUserDetails(string _strClientId, string _strGroupId)
        {
            DataRowCollection drColl = null;
            DataTable dtData = new DataTable();
            try
            {
                Database dbWebadmin = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);
                // The procedure returns several result sets in a fixed order. 0 is the user row, 1
                // the applicants, 2 and 3 the DP list and its holders, 4 bank accounts, 5 ODIN
                // database details, 6 MF exchange codes, 7 additional MF details. Each block below
                // is guarded by the table count, so a shorter result only skips the later
                // sections.
                DataSet dsUserDetails = dbWebadmin.ExecuteDataSet("stp_WAGetUser", _strClientId.Trim(), _strGroupId.Trim());

                int iTotCount = dsUserDetails.Tables.Count;

                //Users Details Information
                if (iTotCount >= 1)
                {
                    dtData = dsUserDetails.Tables[0];
                    drColl = dtData.Rows;
                    GetUserDetails(drColl);
                }
                //Applicant Informations
                if (iTotCount >= 2)
                {
                    // All four applicant objects are created even when the table has no rows.
                    // Callers then see empty applicants instead of null whenever the second table
                    // was returned.
                    MFGuardian = new UserApplicant();
                    MFSecondApplicant = new UserApplicant();
                    MFThirdApplicant = new UserApplicant();
                    MFNominee = new UserApplicant();
                    dtData = dsUserDetails.Tables[1];
                    if (dtData.Rows.Count > 0)
                        GetApplicantDetails(dtData);
                }
                // IPO DP Details .
                if (iTotCount >= 4)
                {
                    // Needs both table 2 (DP accounts) and table 3 (their holders). That is why
                    // the guard is four tables rather than three.
                    dtData = dsUserDetails.Tables[2];
                    if (dtData.Rows.Count > 0)
                    {
                        // BasicDPDetails exposes this raw table as well as the parsed list, so
                        // both views come from the same rows.
                        dtBasicDPDetails = dtData;

                        DataRow basicRw = null;
                        DataRow[] arrMatchingRows;
                        DataRow drRow = null;

                        dtData = dsUserDetails.Tables[3];
                        lstClientDPList = new List<IPODPDetails>(); ;

                        for (int iIndex = 0; iIndex < dtBasicDPDetails.Rows.Count; iIndex++)
                        {
                            basicRw = dtBasicDPDetails.Rows[iIndex];
                            objDPDetails = new IPODPDetails();
                            objDPDetails.DPType = basicRw["sDPType"].ToString().Trim();
                            objDPDetails.DPId = basicRw[DBColDPId].ToString().Trim();
                            objDPDetails.ClientBeneficiaryId = basicRw[DBColDPClientBenId].ToString().Trim();
                            objDPDetails.HoldingType = basicRw[DBColDPHoldingType].ToString().Trim();
                            objDPDetails.DPRemark = basicRw[DBColDPRemark].ToString().Trim();
                            try
                            {
                                // A DBNull or a value that cannot convert to bool makes this
                                // throw. The catch treats that as "not the default DP".
                                objDPDetails.IsDefaultDP = Convert.ToBoolean(basicRw[DBColDPDefault]);
                            }
                            catch
                            {
                                objDPDetails.IsDefaultDP = false;
                            }

                            objDPDetails.ApplicantDetails = new List<UserApplicant>(); ;

                            // Holder rows are matched to a DP account on both DP id and
                            // beneficiary id. Apostrophes are doubled so the value stays a single
                            // literal in the DataTable filter; for example O'K becomes 'O''K'. An
                            // account with no matching holder rows keeps an empty ApplicantDetails
                            // list.
                            arrMatchingRows = dtData.Select("sDPId = '" + objDPDetails.DPId.Replace("'", "''") + "' AND sClientBeneficiaryId = '" + objDPDetails.ClientBeneficiaryId.Replace("'", "''") + "'");
                            for (int iJndex = 0; iJndex < arrMatchingRows.Length; iJndex++)
                            {
                                objDPUserApplicant = new UserApplicant();
                                drRow = arrMatchingRows[iJndex];

                                objDPUserApplicant.ApplicantCode = drRow["sApplicantCode"].ToString().Trim();
                                objDPUserApplicant.ApplicantFirstName = drRow["sFirstName"].ToString().Trim();
                                objDPUserApplicant.ApplicantLastName = drRow[DBColLastName].ToString().Trim();
                                objDPUserApplicant.ApplicantPANNo = drRow["sPANNo"].ToString().Trim();
                                objDPUserApplicant.ApplicantDOB = drRow[DBColDOB].ToString().Trim();
                                objDPUserApplicant.ApplicantAddress = drRow["sAddress"].ToString().Trim();
                                objDPUserApplicant.ApplicantRelation = drRow["sRelation"].ToString().Trim();

                                objDPDetails.ApplicantDetails.Add(objDPUserApplicant);
                            }
                            lstClientDPList.Add(objDPDetails);
                        }
                    }
                }
                //BankDetails
                if (iTotCount >= 5)
                {
                    dtData = dsUserDetails.Tables[4];
                    if (dtData.Rows.Count > 0)
                    {
                        drColl = dtData.Rows;
                        GetBankDetails(drColl);
                    }
                }

                // USER FOR ODIN INFORMATION.
                if (iTotCount >= 6)
                {
                    dtData = dsUserDetails.Tables[5];
                    if (dtData.Rows.Count > 0)
                    {
                        drColl = dtData.Rows;
                        GetODINDetails(drColl);
                    }
                }
                // MF UCC Details                
                if (iTotCount >= 7)
                {
                    // These fields are reset before reading. If table 6 exists but has no rows,
                    // they end up as 0 or empty instead of keeping values from an earlier load.
                    MFExchangeAllowed = 0;
                    BSEUCC = "";
                    BSETransactionMode = 0;
                    BSEUCCMode = 0;
                    NSEUCC = "";
                    NSEUCC2 = "";
                    NSEUCC3 = "";
                    dcMFExchangeAllowed = new Dictionary<int, string>();
                    dtData = dsUserDetails.Tables[6];
                    if (dtData.Rows.Count > 0)
                    {
                        GetMFExchangeAllowed(dtData);
                    }
                }
                //Recent KYC Modification Alert Dates  
                if (iTotCount >= 8)
                {
                    dtAdditionalMFDetails = dsUserDetails.Tables[7];
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("User.cs", "GetUserDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                throw;
            }
        }

        /// <summary>
        /// Reads only the first row, so the caller must ensure there is at least one. A DBNull in
        /// an integer column makes Convert.ToInt32 throw.
        /// </summary>
        private void GetMFExchangeAllowed(DataTable dtMFUCCDetails)
        {
            //R1012-EXCHANGE_ALLOWED
            MFExchangeAllowed = Convert.ToInt32(dtMFUCCDetails.Rows[0][DBColExchAllowed]);
            BSEUCC = Convert.ToString(dtMFUCCDetails.Rows[0][DBColBSEUCC]);
            BSETransactionMode = Convert.ToInt32(dtMFUCCDetails.Rows[0][DBColBSETransactionMode]);
            BSEUCCMode = Convert.ToInt32(dtMFUCCDetails.Rows[0]["nBSEUCCMode"]);
            NSEUCC = Convert.ToString(dtMFUCCDetails.Rows[0][DBColNSEUCC1]);
            NSEUCC2 = Convert.ToString(dtMFUCCDetails.Rows[0][DBColNSEUCC2]);
            NSEUCC3 = Convert.ToString(dtMFUCCDetails.Rows[0][DBColNSEUCC3]);
        }

        /// <summary>
        /// To retrieve the user's personal details.
        /// </summary>
        /// <param name="drColl">DataRowCollection - Required to fetch details from collection.</param>
        private void GetUserDetails(DataRowCollection drColl)
        {
            // Precondition: drColl has at least one row. Only row 0 is read, and any other rows
            // are ignored.
            int iMaskedValue = -1;
            UserId = drColl[0]["sLoginUserId"].ToString().Trim();
            GroupId = drColl[0]["sLoginGroupId"].ToString().Trim();
            UserUniqueId = drColl[0]["nWAUserId"].ToString();

            ODINGroupId = drColl[0]["sODINGroupId"].ToString();
            // Status must be a numeric string. A DBNull gives "" here, which makes Convert.ToInt32
            // throw, and that aborts the rest of the load.
            Status = Convert.ToInt32(drColl[0][DBColStatus].ToString());

            // market risk changes
            if (drColl[0][DBColScore] != null && Convert.ToString(drColl[0][DBColScore]) != String.Empty && Convert.ToString(drColl[0][DBColScore]) != "")
            {
                RiskScore = drColl[0][DBColScore].ToString();
            }
            else
            {
                RiskScore = "Not Available";
            }

            if (drColl[0][DBColRiskProfile] != null && Convert.ToString(drColl[0][DBColRiskProfile]) != String.Empty && Convert.ToString(drColl[0][DBColRiskProfile]) != "")
            {
                RiskProfile = drColl[0][DBColRiskProfile].ToString();
            }
            else
            {
                RiskProfile = "Not Available";
            }
            var strRiskUpdatedDateTime = drColl[0][DBColRiskdatetime].ToString();
            if (!string.IsNullOrEmpty(strRiskUpdatedDateTime))
            {
                RiskUpdateddatetime = drColl[0][DBColRiskdatetime].ToString();
            }
            else
            {
                RiskUpdateddatetime = "Not Available";
            }
            try
            {
                // Convert.ToBoolean on a string accepts only "True" or "False" (case-insensitive).
                // A value such as "1", or "" from DBNull, throws and falls back to false. The same
                // pattern is used for the KYC and Form 60 flags.
                LoginThroughOdin = Convert.ToBoolean(drColl[0]["bLoginThruODIN"].ToString());
            }
            catch
            {
                LoginThroughOdin = false;
            }
            try
            {
                OdinUser = Convert.ToBoolean(drColl[0]["bODINUser"].ToString());
            }
            catch
            {
                OdinUser = false;
            }
            Category = Convert.ToInt32(drColl[0]["nCategoryId"].ToString());
            Role = drColl[0]["nRoleId"].ToString();
            BrokerCode = drColl[0][DBColBrokerCode].ToString();
            SubBrokerCode = drColl[0][DBColSubBrokerCode].ToString();
            ManagerIP = drColl[0]["sManagerIP"].ToString();
            // OdinCategoryId and OdinCategory are both filled from the same nODINCategoryId
            // column.
            OdinCategoryId = drColl[0]["nODINCategoryId"].ToString(); // ODIN CALL - IMPORTANT           
            OdinCategory = drColl[0]["nODINCategoryId"].ToString(); // ODIN CALL - IMPORTANT
            // nProductAllowed is a bit mask of allowed products. GetProductsAllowed and
            // GetConfiguredProductsAllowed decode this kind of value.
            iMaskedValue = Convert.ToInt32(drColl[0]["nProductAllowed"].ToString());
            ProductsAllowed = iMaskedValue;
            FirstName = drColl[0]["sFName"].ToString();
            LastName = drColl[0]["sLName"].ToString();
            PANNo = drColl[0]["sPAN"].ToString();
            DateOfBirth = drColl[0][DBColDOB].ToString();
            Occupation = drColl[0][DBColOccupation].ToString();
            // Trimmed because IsNRI compares TaxStatus by exact string equality.
            TaxStatus = drColl[0]["sTaxStatusId"].ToString().Trim();
            OccupationDesc = drColl[0]["sOccupationDesc"].ToString();
            TaxStatusType = Convert.ToString(drColl[0]["sTaxStatusType"]); //RESIDENTAL H/R

            TaxStatusDesc = drColl[0]["sTaxStatusDesc"].ToString();
            FatherHusbandName = drColl[0]["sFHName"].ToString();
            AddressLine1 = drColl[0][DBColAddress1].ToString();
            AddressLine2 = drColl[0][DBColAddress2].ToString();
            AddressLine3 = drColl[0][DBColAddress3].ToString();
            City = drColl[0][DBColCity].ToString();
            State = drColl[0][DBColState].ToString();
            CityDesc = drColl[0]["sCityDesc"].ToString();
            StateDesc = drColl[0]["sStateDesc"].ToString();
            Country = drColl[0][DBColCountry].ToString();
            PINCode = drColl[0]["sPIN"].ToString();
            // The phone, mobile and e-mail columns hold byte arrays. A DBNull converts to "" and
            // skips the cast, leaving the field null. A byte array converts to its type name,
            // which is never empty, so a real value is always cast and stored.
            if (drColl[0]["sPhoneNo"] != null && Convert.ToString(drColl[0]["sPhoneNo"]) != String.Empty && Convert.ToString(drColl[0]["sPhoneNo"]) != "")
                Phone = (byte[])drColl[0]["sPhoneNo"];
            if (drColl[0][DBColMobileNo] != null && Convert.ToString(drColl[0][DBColMobileNo]) != String.Empty && Convert.ToString(drColl[0][DBColMobileNo]) != "")
                MobileNo = (byte[])drColl[0][DBColMobileNo];
            if (drColl[0][DBColEmail] != null && Convert.ToString(drColl[0][DBColEmail]) != String.Empty && Convert.ToString(drColl[0][DBColEmail]) != "")
                EMailId = (byte[])drColl[0][DBColEmail];
            Fax = drColl[0][DBColFax].ToString();
            try
            {
                IsKYCCompleted = Convert.ToBoolean(drColl[0]["bKYC"].ToString());
            }
            catch
            {
                IsKYCCompleted = false;
            }
            try
            {
                IsForm60Submitted = Convert.ToBoolean(drColl[0]["bForm60"].ToString());
            }
            catch
            {
                IsForm60Submitted = false;
            }
            PayMech = drColl[0]["sPAYMEC"].ToString();
            PayMechCode = drColl[0]["sPAYMECCode"].ToString();
            CAMSPayMech = drColl[0]["sCAMSPAYMEC"].ToString();
            MFSubBrokerId = drColl[0]["nWADealerId"].ToString();
            MFHoldingMode = drColl[0]["sHoldingMode"].ToString();
            ClientType = drColl[0][DBColClientTypeCode].ToString();
            try
            {
                // If the value cannot convert, PwdSendMode keeps its previous value, which is 0 on
                // a freshly constructed object.
                PwdSendMode = Convert.ToInt32(drColl[0]["nPasswordSendMode"]);
            }
            catch (Exception)
            {
            }

            Gender = drColl[0][DBColGender].ToString();

            // for OTP Login            
            TokenId = drColl[0][DBColTokenId].ToString();
            // Each TryParse writes 0 (or false for the bool fields) when parsing fails. Missing
            // values therefore reset these fields instead of keeping earlier ones.
            int.TryParse(drColl[0][DBColVendorId].ToString(), out intVendorId);
            int.TryParse(drColl[0][DBColAuthStatus].ToString(), out intAuthStatus);
            int.TryParse(drColl[0]["nLoginAttempts"].ToString(), out intLoginAttempts);
            int.TryParse(drColl[0]["nTokenState"].ToString(), out intTokenState);
            bool.TryParse(drColl[0]["bLoginLevelStatus"].ToString(), out bLoginLevelStatus);
            bool.TryParse(drColl[0]["bTransLevelStatus"].ToString(), out bTransLevelStatus);
            NewUserRegistrationId = drColl[0]["sNewUserRegsId"].ToString();

            // Called after the row has been read, so GetManagerVersion sees the fields set above.
            strManagerVersion = GetManagerVersion();

            bool.TryParse(drColl[0]["bMFIPOOrdersValidationStatus"].ToString(), out bMFIPOOrdersValidationStatus);
        }

        /// <summary>
        /// To retrieve the applicant details.
        /// </summary>
        /// <param name="dtApplicantDet">DataTable dtApplicantDet to identify the Primary, Second and Third Applicant.</param>
        private void GetApplicantDetails(DataTable dtApplicantDet)
        {
            DataRow[] drMFGuardian = null;
            DataRow[] drMFSecondApplicant = null;
            DataRow[] drMFThirdApplicant = null;
            DataRow[] drMFNominee = null;

            // Only the first row for each applicant code is used, so duplicate codes in the table
            // are ignored. When a code has no row, that applicant keeps the empty object created
            // by the caller.
            drMFGuardian = dtApplicantDet.Select("sApplicantCode='MF-G'");
            if (drMFGuardian != null && drMFGuardian.Length != 0)
            {
                MFGuardian.ApplicantFirstName = drMFGuardian[0]["sFirstName"].ToString();
                MFGuardian.ApplicantLastName = drMFGuardian[0][DBColLastName].ToString();
                MFGuardian.ApplicantPANNo = drMFGuardian[0]["sPANNo"].ToString();
                MFGuardian.ApplicantDOB = drMFGuardian[0][DBColDOB].ToString();
                try
                {
                    // A DBNull or a non-"True"/"False" value means Form 60 is treated as not
                    // submitted.
                    MFGuardian.IsApplicantForm60Submitted = Convert.ToBoolean(drMFGuardian[0]["bForm60"].ToString());
                }
                catch
                {
                    MFGuardian.IsApplicantForm60Submitted = false;
                }
                MFGuardian.ApplicantRelation = drMFGuardian[0]["sRelation"].ToString();
                MFGuardian.ApplicantAddress = drMFGuardian[0]["sAddress"].ToString();
            }

            drMFSecondApplicant = dtApplicantDet.Select("sApplicantCode='MF-2'");
            if (drMFSecondApplicant != null && drMFSecondApplicant.Length != 0)
            {
                MFSecondApplicant.ApplicantFirstName = drMFSecondApplicant[0]["sFirstName"].ToString();
                MFSecondApplicant.ApplicantLastName = drMFSecondApplicant[0][DBColLastName].ToString();
                MFSecondApplicant.ApplicantPANNo = drMFSecondApplicant[0]["sPANNo"].ToString();
                MFSecondApplicant.ApplicantDOB = drMFSecondApplicant[0][DBColDOB].ToString();
                try
                {
                    MFSecondApplicant.IsApplicantForm60Submitted = Convert.ToBoolean(drMFSecondApplicant[0]["bForm60"].ToString());
                }
                catch
                {
                    MFSecondApplicant.IsApplicantForm60Submitted = false;
                }
                MFSecondApplicant.ApplicantRelation = drMFSecondApplicant[0]["sRelation"].ToString();
                MFSecondApplicant.ApplicantAddress = drMFSecondApplicant[0]["sAddress"].ToString();
            }

            drMFThirdApplicant = dtApplicantDet.Select("sApplicantCode='MF-3'");
            if (drMFThirdApplicant != null && drMFThirdApplicant.Length != 0)
            {
                MFThirdApplicant.ApplicantFirstName = drMFThirdApplicant[0]["sFirstName"].ToString();
                MFThirdApplicant.ApplicantLastName = drMFThirdApplicant[0][DBColLastName].ToString();
                MFThirdApplicant.ApplicantPANNo = drMFThirdApplicant[0]["sPANNo"].ToString();
                MFThirdApplicant.ApplicantDOB = drMFThirdApplicant[0][DBColDOB].ToString();
                try
                {
                    MFThirdApplicant.IsApplicantForm60Submitted = Convert.ToBoolean(drMFThirdApplicant[0]["bForm60"].ToString());
                }
                catch
                {
                    MFThirdApplicant.IsApplicantForm60Submitted = false;
                }
                MFThirdApplicant.ApplicantRelation = drMFThirdApplicant[0]["sRelation"].ToString();
                MFThirdApplicant.ApplicantAddress = drMFThirdApplicant[0]["sAddress"].ToString();
            }

            drMFNominee = dtApplicantDet.Select("sApplicantCode='MF-N'");
            if (drMFNominee != null && drMFNominee.Length != 0)
            {
                MFNominee.ApplicantFirstName = drMFNominee[0]["sFirstName"].ToString();
                MFNominee.ApplicantLastName = drMFNominee[0][DBColLastName].ToString();
                MFNominee.ApplicantPANNo = drMFNominee[0]["sPANNo"].ToString();
                MFNominee.ApplicantDOB = drMFNominee[0][DBColDOB].ToString();
                try
                {
                    MFNominee.IsApplicantForm60Submitted = Convert.ToBoolean(drMFNominee[0]["bForm60"].ToString());
                }
                catch
                {
                    MFNominee.IsApplicantForm60Submitted = false;
                }
                MFNominee.ApplicantRelation = drMFNominee[0]["sRelation"].ToString();
                MFNominee.ApplicantAddress = drMFNominee[0]["sAddress"].ToString();
            }
        }

        /// <summary>
        /// To retrieve the user bank details.
        /// </summary>
        /// <param name="drColl">DataRowCollection to identify the previous saved bank details of the user.</param>
        private void GetBankDetails(DataRowCollection drColl)
        {
            UserBank objUserBank = null;

            // The list is rebuilt on every call, so earlier bank entries are discarded rather than
            // merged.
            BankDetails = new List<UserBank>();
            foreach (DataRow drRow in drColl)
            {
                objUserBank = new UserBank();
                objUserBank.BankId = drRow[DBColBankId].ToString();
                objUserBank.ProductType = drRow[DBColProductType].ToString();
                objUserBank.BranchName = drRow[DBColBankBranchName].ToString();
                objUserBank.BranchCity = drRow[DBColBankBranchCity].ToString();
                objUserBank.AccountNo = drRow[DBColBankAccountNo].ToString();
                objUserBank.IFSC = drRow[DBColBankIFSC].ToString();
                objUserBank.CustomerId = drRow[DBColBankCustomerId].ToString();
                objUserBank.AccountType = drRow[DBColBankAccountTypeId].ToString();
                try
                {
                    // A missing or unparseable default flag is read as false.
                    objUserBank.IsDefault = Convert.ToBoolean(drRow[DBColBankDefault].ToString());
                }
                catch
                {
                    objUserBank.IsDefault = false;
                }

                objUserBank.BankName = drRow["sBankName"].ToString();
                try
                {
                    objUserBank.IsWithdrawAllowed = Convert.ToBoolean(drRow[DBColWithdrawAllowed].ToString());
                }
                catch
                {
                    // Unlike the other flags, an unparseable withdraw flag defaults to true. A
                    // bank account with a DBNull in this column is therefore treated as
                    // withdrawal-allowed.
                    objUserBank.IsWithdrawAllowed = true;
                }

                BankDetails.Add(objUserBank);
            }
        }

        /// <summary>
        /// To retrieve the ODIN details.
        /// </summary>
        /// <param name="drColl">DataRowCollection to retrieve details.</param>
        private void GetODINDetails(DataRowCollection drColl)
        {
            string strDBIP = Convert.ToString(drColl[0]["sDBIP"]);
            string strDBName = Convert.ToString(drColl[0]["sDBName"]);
            string strDBLoginId = Convert.ToString(drColl[0]["sDBLoginId"]);
            string strDBPassword = Convert.ToString(drColl[0]["sDBPassword"]);

            // The stored password is decrypted before it is placed into the connection string that
            // UpdateOdinUserDetails-style callers may use.
            strDBPassword = GenericMethods.DecryptPassword(strDBPassword);

            OdinDBConnection = "Server=" + strDBIP + ";DataBase=" + strDBName + ";Uid=" + strDBLoginId + ";Pwd=" + strDBPassword;
        }

        /// <summary>
        /// To get the allowed products for the client.
        /// </summary>
        /// <param name="iMaskedValue">iMaskedValue to get the wise masked value of products.</param>
        /// <returns>List having the allowed products list for client.</returns>
        public static List<string> GetProductsAllowed(int iMaskedValue)
        {
            List<string> lstProducts = new List<string>();
            // Each bit adds one product id, in bit order. Example: mask 11 (1+2+8) gives
            // EQDELIVERY, EQ and OPTIONS. A mask of 0 or a negative value with none of these bits
            // set returns an empty list. Bits above 8 are ignored.
            if ((1 & iMaskedValue) == 1)
            {
                lstProducts.Add(((int)ConstantsPortfolio.ProductTypes.EQDELIVERY).ToString());
            }
            if ((2 & iMaskedValue) == 2)
            {
                lstProducts.Add(((int)ConstantsPortfolio.ProductTypes.EQ).ToString());
            }
            if ((4 & iMaskedValue) == 4)
            {
                lstProducts.Add(((int)ConstantsPortfolio.ProductTypes.FUTURES).ToString());
            }
            if ((8 & iMaskedValue) == 8)
            {
                lstProducts.Add(((int)ConstantsPortfolio.ProductTypes.OPTIONS).ToString());
            }
            return lstProducts;
        }

        /// <summary>
        /// To get allowed products list for the user based on the configuration.
        /// </summary>
        /// <param name="iMaskedValue">iMaskedValue to get the wise masked value of products.</param>
        /// <returns>List of allowed products for the user.</returns>
        public static List<string> GetConfiguredProductsAllowed(int iMaskedValue, bool bOdinUser, bool bLoginThroughOdin)
        {
            // This reads the same kind of mask as GetProductsAllowed but maps bits differently.
            // Bit 1 is not used, bit 4 maps to "3", and bit 8 maps to the combined
            // futures/options/currency product.
            List<string> lstProducts = new List<string>();

            //MUTUAL FUNDS             
            if (bOdinUser & bLoginThroughOdin)
            {
                lstProducts.Add(((int)ConstantsPortfolio.ProductTypes.MUTUALFUNDS).ToString());               
            }

            //IPO EQ
            if ((2 & iMaskedValue) == 2)
                lstProducts.Add(((int)ConstantsPortfolio.ProductTypes.EQ).ToString());

            //SLBM EQ
            if ((4 & iMaskedValue) == 4)
                lstProducts.Add("3");

            //FUTURE OPTIONS CURRENCY(F1,F2,O1,O2)  
            if ((8 & iMaskedValue) == 8)
            {
                lstProducts.Add(((int)ConstantsPortfolio.ProductTypes.OPTION_FUTURE_CURRENCY).ToString());
            }
            return lstProducts;
        }

        #endregion

        #region IUser Members

        /// <summary>
        /// To save user details.
        /// </summary>
        /// <param name="iMaskedValue">iMaskedValue to identify the bits sent from the client. Currently 2 bits are applicable (basic and personal - 4).</param>
        /// <returns>GenericResponse - IsSuccess, Messages, Token</returns>
        public GenericResponse SaveUserDetails(int iMaskedValue)
        {
            // Any exception in this method is rethrown to the caller after logging-free handling.
            // The cache and ODIN steps below do not run if the main save throws.
            GenericResponse objGenResp = new GenericResponse();
            try
            {
                objGenResp.Messages = new List<string>();
                #region Variable Declaration

                string strIncXML = string.Empty;

                string strBasicInfoXML = string.Empty;
                string strPersonalInfoXML = string.Empty;
                string strBankInfoXML = string.Empty;
                string strProductDetailsXML = string.Empty;
                string strPtnDetailsXML = string.Empty;
                string strSecondLevelAuthDetailsXML = string.Empty;

                #endregion

                Database dbWebadmin = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);


                #region Create XML
                // Mask bits select the XML sections to send. 2 is basic, 4 is personal, 8 is bank,
                // 16 is products, and 32 is second-level auth. Example: 6 sends basic and personal
                // only. Sections whose bit is clear stay empty strings and add nothing to the
                // document.
                if ((iMaskedValue & 2) == 2) { strBasicInfoXML = CreateBasicInfoXml(); }
                if ((iMaskedValue & 4) == 4) { strPersonalInfoXML = CreatePersonalInfoXml(); }
                if ((iMaskedValue & 8) == 8) { strBankInfoXML = CreateBankInfoXml(); }
                if ((iMaskedValue & 16) == 16) { strProductDetailsXML = CreateProductDetailsXml(); }
                // PTN details are always included, whatever the mask.
                strPtnDetailsXML = CreatePtnDetailsXml();
                // The second-level auth section needs both bit 32 and the configuration switch set
                // to "ON".
                if ((iMaskedValue & 32) == 32)
                {
                    //SE02
                    if (ConfigManager.CONST_SECONDLEVEL_AUTH_STATUS == "ON")
                        strSecondLevelAuthDetailsXML = CreateSecondLevelAuthDetailsXml();
                }

                #endregion

                // Attribute values are escaped with SecurityElement.Escape so that quotes, angle
                // brackets and ampersands in ids or mode do not break the XML.
                strIncXML = "<UserDetails ID=\"1\" ClientId=\"" + SecurityElement.Escape(UserId) + "\" GroupId=\"" + SecurityElement.Escape(GroupId) + "\" Status=\"" + iUserStatus.ToString() + "\" Mode=\"" + SecurityElement.Escape(strMode) + "\" NewUserRegsId=\"" + SecurityElement.Escape(strNewUserRegsId) + "\">";

                strIncXML = strIncXML + strBasicInfoXML + strPersonalInfoXML + strBankInfoXML + strProductDetailsXML + strPtnDetailsXML + strSecondLevelAuthDetailsXML;

                strIncXML = strIncXML + "</UserDetails>";

                // objGenResp is replaced by the result of the XML save. Everything after this
                // reads that result.
                objGenResp = SaveUserDetails(strIncXML, strEnteredBy);

                // Update ODIN DB
                if (bOdinUser || bLoginThroughOdin)
                {
                    // PTNs are not sent to ODIN DB
                    string strIncXMLODIN = "<UserDetails ID=\"1\" ClientId=\"" + SecurityElement.Escape(UserId) + "\" GroupId=\"" + SecurityElement.Escape(GroupId) + "\" Status=\"" + iUserStatus.ToString() + "\" Mode=\"" + SecurityElement.Escape(strMode) + "\" NewUserRegsId=\"" + SecurityElement.Escape(strNewUserRegsId) + "\">";
                    strIncXMLODIN = strIncXMLODIN + strBasicInfoXML + strPersonalInfoXML + "</UserDetails>";
                    UpdateOdinUserDetails(strIncXMLODIN);
                }

                if (objGenResp.ResponseDataset != null && objGenResp.ResponseDataset.Tables.Count > 0)
                {
                    string strMsg = string.Empty;
                    if (objGenResp.ResponseDataset.Tables[0].Rows.Count > 0)
                    {
                        // The first table reports how many records failed. "0" means success, and
                        // the message then depends on whether the mode was "M" (modify) or
                        // anything else (add).
                        if (objGenResp.ResponseDataset.Tables[0].Rows[0]["ErrorRecords"].ToString() == "0")
                        {
                            objGenResp.ResponseStatus = true;
                            if (this.strMode == "M")
                                strMsg = "User Details updated successfully";
                            else
                                strMsg = "User Details added successfully";
                        }
                        else
                        {
                            objGenResp.ResponseStatus = false;
                            // On failure, only the first error message from the second table is
                            // reported. If that table has no rows, the message stays empty.
                            if (objGenResp.ResponseDataset.Tables[1].Rows.Count > 0)
                                strMsg = objGenResp.ResponseDataset.Tables[1].Rows[0]["ErrorMessage"].ToString();
                        }
                    }
                    // Delete and update user data in cache
                    if (objGenResp.ResponseDataset.Tables.Count > 2 &&
                        objGenResp.ResponseDataset.Tables[2].Rows.Count > 0 &&
                        ConfigManager.USER_DATA_IN_REDIS_FLAG == "ON")
                    {
                        string redisKey = Redis.CommonMethod.GetHashKey("User");
                        string url = ConfigManager.CACHE_SERVICE_URL + "saveUserData";
                        NodeResponse objNodeResp = new NodeResponse();

                        string redisValue = Redis.CommonMethod.FillUserData(objGenResp.ResponseDataset.Tables[2], false);

                        // Nothing is posted when either the key or the serialized value is empty.
                        // That case is reported as a cache failure.
                        if (!string.IsNullOrWhiteSpace(redisKey) && !string.IsNullOrEmpty(redisValue))
                        {
                            JObject jObject = new JObject();
                            jObject.Add("key", redisKey);
                            jObject.Add("value", redisValue);
                            objNodeResp = RestClientHelper.Post<NodeResponse>(url, jObject, true, null);
                            if (objNodeResp != null && objNodeResp.isSuccess)
                            {
                                // Cache outcomes are appended to the save message. For example:
                                // "User Details updated successfully| User Updated in Redis".
                                strMsg = string.Join("|", strMsg, " User Updated in Redis");
                            }
                            else
                            {
                                strMsg = string.Join("|", strMsg, " User Updatation failed in Redis");
                            }
                        }
                        else
                        {
                            strMsg = string.Join("|", strMsg, " User Updatation failed in Redis");
                        }
                    }

                    // Exactly one combined message is added per save when a response dataset was
                    // returned. No message is added when the dataset is null or empty.
                    objGenResp.Messages.Add(strMsg);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return objGenResp;
        }

        /// <summary>
        /// To get user, product and bank details.
        /// </summary>
        /// <param name="strUserId">strUserId to get the user id which trying to retrieve the details.</param>
        /// <param name="strProductType">strProductType to assign the product type to get the available bank details of the user.</param>
        /// <param name="strBankName">strBankName to assign the Bank name for which the user has account.</param>
        /// <param name="strAccNo">strAccNo to assign the account number of the bank.only when searching a particular account.</param>
        /// <returns>GenericResponse - Client Details for the Particular Product Type.</returns>
        public GenericResponse GetUserProductBankDetails(string strUserId, string strProductType, string strBankName, string strAccNo)
        {
            GenericResponse objGenResp = new GenericResponse();
            objGenResp.Messages = new List<string>();

            Database dbWebadmin = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);
            // Returns the procedure's dataset unchanged. Filtering by product, bank name and
            // account number is left to the procedure.
            objGenResp.ResponseDataset = dbWebadmin.ExecuteDataSet("stp_WAGetUserProductBankDetails", strUserId, strProductType, strBankName, strAccNo);
            return objGenResp;
        }

        /// <summary>
        /// To update the ODIN database which has User Details.
        /// </summary>
        /// <param name="strUserDetailsXML">strUserDetailsXML to assign the user details to update the user details.</param>
        private void UpdateOdinUserDetails(string strUserDetailsXML)
        {
            // Update ODIN DB
            if (bOdinUser && !string.IsNullOrEmpty(UserInfo.OMConString))
            {
                Database dbOdin = DatabaseFactory.CreateDatabase(UserInfo.OMConString);

                try
                {
                    // A failure in the ODIN update is swallowed, so it never changes the response
                    // of the main save.
                    dbOdin.ExecuteNonQuery("stp_ODINUpdateUserDetails", strUserDetailsXML);
                }
                catch (Exception ex)
                {
                }
            }
        }

        #endregion
    }
}
