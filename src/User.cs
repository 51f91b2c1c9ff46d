/*
 * Holds the database column names and CSV upload header names used by the User class, all as
 * compile-time string constants grouped under the table or sheet named in each section comment. It
 * also holds per-instance state fields and public accessors over user profile data. Several
 * constants in different groups carry identical text, so matching a value does not show which
 * group it came from. Every property here passes straight through to a backing field with no
 * validation, conversion or null check. The mutable fields start at their language defaults (null
 * for tables and strings, zero for numbers) until something assigns them.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace LORVETRO.UserBL
{
    public partial class User : BaseUser
    {
        #region constants

        /// <summary>
        /// Fixed at 500 and not settable per instance or per call, so a different limit means
        /// editing this value.
        /// </summary>
        private const int iMaxRowSingleRun = 500;
        /// <summary>
        /// Sits inside the constants region but is a mutable instance field, not a constant. It is
        /// null until assigned, so any reader must allow for no table being present; its column
        /// layout is not defined here.
        /// </summary>
        private DataTable dtUploadResult;
        /// <summary>
        /// Also null until assigned, and separate for each User object; nothing in this file gives
        /// it columns or rows.
        /// </summary>
        private DataTable dtAdditionalMFDetails;
        /// <summary>
        /// Null until assigned. This field and the four int fields after it belong to each User
        /// instance, not to the class.
        /// </summary>
        private string strTokenId;
        /// <summary>
        /// Starts at zero, so by value alone an unset vendor cannot be told apart from a vendor
        /// whose id really is 0.
        /// </summary>
        private int intVendorId;
        private int intAuthStatus;
        /// <summary>
        /// Plain int starting at zero; nothing in these declarations bounds or resets it.
        /// </summary>
        private int intLoginAttempts;
        private int intTokenState;
        #region DB Constants
        // two common for diffrenet tables
        private const string DBColTransactionId = "sTransactionId";
        /// <summary>
        /// sTransactionId and sUserId are declared once here, and no per-table group below declares
        /// either text again.
        /// </summary>
        private const string DBColUserId      = "sUserId";

        // Constant for Usermaster
        private const string DBColGroupId     = "sGroupId";
        /// <summary>
        /// cMode begins with c, like the three allowed columns below, while most other column texts
        /// begin with s, n, b or dt. The prefix is part of the name and must be kept.
        /// </summary>
        private const string DBColMode = "cMode";
        private const string DBColEnteredBy = "sEnteredBy"; 
        /// <summary>
        /// nStatus is a different column from nMCTStatus further down, even though the CSV headers
        /// for both read "Status".
        /// </summary>
        private const string DBColStatus      = "nStatus";
        /// <summary>
        /// sMobile is a different text from sMobileNo, declared further down as DBColMobileNo. Pick
        /// between the two by value, not by their similar identifiers.
        /// </summary>
        private const string DBColMobile = "sMobile";
        private const string DBColEmail      = "sEmail";
        /// <summary>
        /// These three drop the "Col" part that their neighbours carry, so a search for DBCol will
        /// not find them.
        /// </summary>
        private const string DBMFAllowed     = "cMFAllowed";
        private const string DBIPOAllowed    = "cIPOAllowed";
        private const string DBBondAllowed   = "cBondAllowed";
        private const string DBColDefaultProduct     = "nDefaultProduct";
        private const string DBColProductType        = "sProductType";
        private const string DBColProductTypeDesc    = "sProductTypeDesc";
        private const string DBColOnlineOption       = "sOnlineOption";
        /// <summary>
        /// ONLINE has no numeric partner among the C_V_ values. ONLINEP, ONLINEB and ONLINEPB line
        /// up by suffix with 3, 6 and 9.
        /// </summary>
        private const string C_S_ONLINE              = "ONLINE";
        private const string C_S_ONLINEP             = "ONLINEP";
        private const string C_S_ONLINEB             = "ONLINEB";
        private const string C_S_ONLINEPB            = "ONLINEPB";
        private const int C_V_ONLINEP                = 3;
        private const int C_V_ONLINEB                = 6;
        /// <summary>
        /// 9 equals C_V_ONLINEP (3) plus C_V_ONLINEB (6), in step with the PB suffix joining the P
        /// and B names. Nothing enforces that sum, so it holds only if all three are edited
        /// together.
        /// </summary>
        private const int C_V_ONLINEPB               = 9;
        private const string DBColScore              = "nScore";
        private const string DBColRiskProfile        = "sRiskProfile";
        /// <summary>
        /// Shares the dt prefix with dtNetDateJ1 and the other NetDate columns. Its CSV partner by
        /// name is the header "Risk Profile last updated Time".
        /// </summary>
        private const string DBColRiskdatetime       = "dtDateTime";
        /// <summary>
        /// Same text, nAction, as DBColUserUploadAction, DBColBankAction and DBColAction. All four
        /// aliases resolve to one column name, whichever table the row comes from.
        /// </summary>
        private const string DBColBankUploadAction   = "nAction";
        private const string DBColOperationType      = "nOperationType";
        private const string DBColSendingMode        = "nSendingMode";
        private const string DBColCategory            = "nCategory";

        // Constants for TUserRoleMap
        private const string DBColRoleName     = "sRoleName";

        // Constants for TUserBrokerMap
        private const string DBColBrokerCode   = "sBrokerCode";
        /// <summary>
        /// The column text is sSubBrokerCodeMF and its CSV partner by name reads "Sub-Broker code
        /// for MF". The plain sBrokerCode column pairs with the header "Sub-Broker Code", so the
        /// two headers differ only by the MF suffix and the case of "code".
        /// </summary>
        private const string DBColSubBrokerCode = "sSubBrokerCodeMF";
        /// <summary>
        /// nProductAllowed is declared a second time further down as DBColProdAllow, with identical
        /// text.
        /// </summary>
        private const string DBColProductAllowed = "nProductAllowed";

        // Constant for TUserPersonalInfo
        private const string DBColFirstName    = "sFirstName";
        /// <summary>
        /// The personal-info column texts match their identifiers closely. The exception is
        /// DBColClientName further down, which reuses sFirstName.
        /// </summary>
        private const string DBColLastName     = "sLastName";
        private const string DBColDOB         = "sDOB";
        private const string DBColGender      = "sGender";
        private const string DBColFatherHusbandName  = "sFatherHusbandName";
        /// <summary>
        /// sPANCardNo is the holder's own PAN column. The second applicant, third applicant,
        /// guardian and DP holders each have their own PAN column texts below.
        /// </summary>
        private const string DBColPANCardNo   = "sPANCardNo";
        private const string DBColAddress1    = "sAddress1";
        private const string DBColAddress2    = "sAddress2";
        private const string DBColAddress3   = "sAddress3";
        private const string DBColCity     = "sCity";
        private const string DBColState     = "sState";
        private const string DBColCountry    = "sCountry";
        private const string DBColPincode     = "sPincode";
        private const string DBColPhone   = "sPhone";
        private const string DBColFax     = "sFax";
        private const string DBColOccupation  = "sOccupation";
        private const string DBColTaxStatus   = "sTaxStatus";
        /// <summary>
        /// nKYCCompleted and nForm60Submitted carry the n prefix, while IsKYCCompleted and
        /// IsForm60Submitted below are bool. The accessors in this file do no conversion between
        /// the two.
        /// </summary>
        private const string DBColKYCCompleted  = "nKYCCompleted";
        private const string DBColForm60Submitted     = "nForm60Submitted";
        /// <summary>
        /// The second applicant, third applicant, guardian and nominee are each flattened into
        /// separate columns here. The MF properties below expose the same people as UserApplicant
        /// objects.
        /// </summary>
        private const string DBColMF2ndAppFirstName   = "sMF2ndAppFirstName";
        private const string DBColMF2ndAppLastName    = "sMF2ndAppLastName";
        private const string DBColMF2ndAppPANNo   = "sMF2ndAppPANNo";
        private const string DBColMF2ndApplForm60Status    = "nMF2ndApplForm60Status";
        private const string DBColMF3rdAppFirstName    = "sMF3rdAppFirstName";
        private const string DBColMF3rdAppLastName    = "sMF3rdAppLastName";
        private const string DBColMF3rdAppPANNo    = "sMF3rdAppPANNo";
        private const string DBColMF3rdApplForm60Status    = "nMF3rdApplForm60Status";
        private const string DBColMFGuardianFirstName    = "sMFGuardianFirstName";
        private const string DBColMFGuardianLastName    = "sMFGuardianLastName";
        private const string DBColMFGuardianPANNo    = "sMFGuardianPANNo";
        private const string DBColMFGuardianDOB    = "sMFGuardianDOB";
        private const string DBColMFGuardianForm60Status    = "nMFGuardianForm60Status";
        /// <summary>
        /// Guardian and nominee each have a single address column, unlike the three-line address
        /// used for the main holder.
        /// </summary>
        private const string DBColMFGuardianAddress    = "sMFGuardianAddress";
        private const string DBColMFNomineeFirstName    = "sMFNomineeFirstName";
        private const string DBColMFNomineeLastName    = "sMFNomineeLastName";
        private const string DBColMFNomineeDOB    = "sMFNomineeDOB";
        private const string DBColMFNomineeRelation    = "sMFNomineeRelation";
        private const string DBColMFNomineeAddress    = "sMFNomineeAddress";
        private const string DBColMFKarvyPaymentMode    = "sMFKarvyPaymentMode";
        private const string DBColMFKarvyPaymentCode    = "sMFKarvyPaymentCode";
        private const string DBColMFCAMSPaymentMode     = "sMFCAMSPaymentMode";
        private const string DBColAppCategoryCode       = "nAppCategoryCode";
        private const string DBColClientTypeCode        = "sClientTypeCode";
        private const string DBColCommunicationMode     = "nCommunicationMode";
        private const string DBColMFHoldingMode = "sMFHoldingMode";
        // Constants for TUserDPInfo
        private const string DBColDPId                  = "sDPId";
        /// <summary>
        /// The DP column texts omit the DP that the identifiers carry: DBColDPGuardianFName is
        /// sGuardianFirstName. That keeps them distinct from the MF guardian texts such as
        /// sMFGuardianFirstName.
        /// </summary>
        private const string DBColDPClientBenId         = "sClientBeneficiaryId";
        private const string DBColDPHoldingType         = "sHoldingType";
        /// <summary>
        /// bDefaultDP is a different text from bDefault in the bank group, although both begin with
        /// b.
        /// </summary>
        private const string DBColDPDefault             = "bDefaultDP";
        private const string DBColDPGuardianFName       = "sGuardianFirstName";
        private const string DBColDPGuardianLName       = "sGuardianLastName";
        private const string DBColDPGuardianDOB         = "sGuardianDOB";
        private const string DBColDPGuardianPANNo       = "sGuardianPANNo";
        /// <summary>
        /// The guardian and holder address columns in this group have no header in the CSV DP
        /// group. That group stops at first name, last name, DOB and PAN for each person, plus
        /// Remark.
        /// </summary>
        private const string DBColDPGuardianAdd         = "sGuardianAddress";
        private const string DBColDP1stHolderFName      = "sFirstHolderFirstName";
        private const string DBColDP1stHolderLName      = "sFirstHolderLastName";
        private const string DBColDP1stHolderDOB        = "sFirstHolderDOB";
        private const string DBColDP1stHolderPANNo      = "sFirstHolderPANNo";
        private const string DBColDP1stHolderAdd        = "sFirstHolderAddress";
        private const string DBColDP2ndHolderFName      = "sSecondHolderFirstName";
        private const string DBColDP2ndHolderLName      = "sSecondHolderLastName";
        private const string DBColDP2ndHolderDOB        = "sSecondHolderDOB";
        private const string DBColDP2ndHolderPANNo      = "sSecondHolderPANNo";
        private const string DBColDP2ndHolderAdd        = "sSecondHolderAddress";
        private const string DBColDP3rdHolderFName      = "sThirdHolderFirstName";
        private const string DBColDP3rdHolderLName      = "sThirdHolderLastName";
        private const string DBColDP3rdHolderDOB        = "sThirdHolderDOB";
        private const string DBColDP3rdHolderPANNo      = "sThirdHolderPANNo";
        private const string DBColDP3rdHolderAdd        = "sThirdHolderAddress";
        /// <summary>
        /// sRemark appears only here, and its CSV partner is the header "Remark".
        /// </summary>
        private const string DBColDPRemark              = "sRemark";

        // Constants for TRetailUser
        private const string DBColDealerId     = "sDealerId";
        private const string DBColUserUploadAction     = "nAction";

        // Constant for Tuserbankmap
        private const string DBColBankId        = "sBankId";
        private const string DBColBankBranchName        = "sBankBranchName";
        private const string DBColBankBranchCity        = "sBankBranchCity";
        /// <summary>
        /// The column text is sAccountNo; the identifier's "Bank" does not appear in the stored
        /// name.
        /// </summary>
        private const string DBColBankAccountNo         = "sAccountNo";
        private const string DBColBankIFSC              = "sIFSC";
        private const string DBColBankCustomerId        = "sCustomerId";
        private const string DBColBankAccountTypeId     = "nAccountTypeId";
        /// <summary>
        /// bDefault and bWithdrawAllowed pair with the headers "Default" and "Allow Fund
        /// Withdrawal".
        /// </summary>
        private const string DBColBankDefault           = "bDefault";
        private const string DBColWithdrawAllowed       = "bWithdrawAllowed";
        private const string DBColBankAction            = "nAction";
        
        /// <summary>
        /// The first three names line up with the strTokenId, intVendorId and intAuthStatus fields
        /// only by name; no code here copies between them.
        /// </summary>
        private const string DBColTokenId      = "sTokenId";
        private const string DBColVendorId     = "nVendorId";
        private const string DBColAuthStatus   = "nAuthStatus";
        /// <summary>
        /// The two level-status columns pair with the CSV headers "LoginLevel" and
        /// "TransactionLevel".
        /// </summary>
        private const string DBColLoginLevelStatus    = "nLoginLevelStatus";
        private const string DBColTransactionLevelStatus   = "nTransLevelStatus";

        /// <summary>
        /// These message-category columns pair with headers that include "Status" and "Action".
        /// Both words are also used as headers elsewhere in this class.
        /// </summary>
        private const string DBColMsgCatTemplateName   = "sMsgCatTemplateName";
        private const string DBColChannelName      = "sChannelName";
        private const string DBColMCTStatus     = "nMCTStatus";
        private const string DBColAction     = "nAction";

        /// <summary>
        /// The alternate address columns have distinct column texts. Their CSV headers, though,
        /// reuse "State", "Country" and "Pincode" as the primary address group does.
        /// </summary>
        private const string DBColAlternateAddress1      = "sAlternateAddress1";
        private const string DBColAlternateAddress2      = "sAlternateAddress2";
        private const string DBColAlternateAddress3      = "sAlternateAddress3";
        private const string DBColAlternateCity          = "sAlternateCity"; 
        private const string DBColAlternateState         = "sAlternateState";
        private const string DBColAlternateCountry       = "sAlternateCountry";
        private const string DBColAlternatePincode       = "sAlternatePincode";

        /// <summary>
        /// Five reserved columns, with headers Reserved1 to Reserved5 of the same numbering.
        /// </summary>
        private const string DBColReserved1     = "sReserved1";
        private const string DBColReserved2     = "sReserved2";
        private const string DBColReserved3     = "sReserved3";
        private const string DBColReserved4     = "sReserved4";
        private const string DBColReserved5     = "sReserved5";

        /// <summary>
        /// Birth place, birth country and tax residence come in three numbered sets. The financial
        /// status, net worth, net date and PEP groups further down use suffixes 1, 2, 3 and G.
        /// </summary>
        private const string DBColPlaceBirth1   = "sPlaceBirth1";
        private const string DBColCountryBirth1 = "sCountryBirth1";
        private const string DBColTaxRes1       = "sTaxRes1";
        private const string DBColTaxResID1     = "sTaxResID1";
        private const string DBColPlaceBirth2   = "sPlaceBirth2";
        private const string DBColCountryBirth2 = "sCountryBirth2";
        private const string DBColTaxRes2       = "sTaxRes2";
        private const string DBColTaxResID2     = "sTaxResID2";
        private const string DBColPlaceBirth3   = "sPlaceBirth3";
        private const string DBColCountryBirth3 = "sCountryBirth3";
        private const string DBColTaxRes3       = "sTaxRes3";
        private const string DBColTaxResID3     = "sTaxResID3";
        private const string DBColFormType      = "sFormType";
        private const string DBColCHA4STA       = "sCHA4STA";
        private const string DBColSCFlag        = "sSCFlag";
        private const string DBColNIGOFlag      = "sNIGOFlag";
        private const string DBColMobileNo      = "sMobileNo";
        private const string DBColFinStatus1    = "sFinStatus1";
        private const string DBColNetWorth1     = "sNetWorth1";
        /// <summary>
        /// This and the other NetDate columns use the dt prefix, while net worth, financial status
        /// and PEP stay s-prefixed.
        /// </summary>
        private const string DBColNetDateJ1     = "dtNetDateJ1";
        private const string DBColPEP1          = "sPEP1";
        private const string DBColFinStatus2    = "sFinStatus2";
        private const string DBColNetWorth2     = "sNetWorth2";
        private const string DBColNetDateJ2     = "dtNetDateJ2";
        private const string DBColPEP2          = "sPEP2";
        /// <summary>
        /// OCCCOD columns exist for suffixes 2, 3 and G only; suffix 1 has none.
        /// </summary>
        private const string DBColOCCCOD2       = "sOCCCOD2";
        private const string DBColFinStatus3    = "sFinStatus3";
        private const string DBColNetWorth3     = "sNetWorth3";
        private const string DBColNetDateJ3     = "dtNetDateJ3";
        private const string DBColPEP3          = "sPEP3";
        private const string DBColOCCCOD3       = "sOCCCOD3";
        private const string DBColFinStatusG    = "sFinStatusG";
        private const string DBColNetWorthG     = "sNetWorthG";
        private const string DBColNetDateG      = "dtNetDateG";
        private const string DBColPEPg          = "sPEPg";
        private const string DBColOCCCODG       = "sOCCCODG";
        private const string DBColForexMCS      = "sForexMCS";
        private const string DBColGameGable     = "sGameGable";
        private const string DBColLSMLPA        = "sLSMLPA";
        private const string DBColEmailACST     = "sEmailACST";
        /// <summary>
        /// PAN-exemption, exemption-category and KRA-exemption-number columns repeat for FH, JH1,
        /// JH2 and G, giving four sets of three.
        /// </summary>
        private const string DBColFHPANExempt = "sFHPANExempt";
        private const string DBColFHExemptCat = "sFHExemptCat";
        private const string DBColFHKRAExemptNo = "sFHKRAExemptNo";
        private const string DBColJH1PANExempt = "sJH1PANExempt";
        private const string DBColJH1ExemptCat = "sJH1ExemptCat";
        private const string DBColJH1KRAExemptNo = "sJH1KRAExemptNo";
        private const string DBColJH2PANExempt = "sJH2PANExempt";
        private const string DBColJH2ExemptCat = "sJH2ExemptCat";
        private const string DBColJH2KRAExemptNo = "sJH2KRAExemptNo";
        private const string DBColGPANExempt = "sGPANExempt";
        private const string DBColGExemptCat = "sGExemptCat";
        private const string DBColGKRAExemptNo = "sGKRAExemptNo";
        private const string DBColBankMandateProof = "sBankMandateProof";

        /// <summary>
        /// The CKYC reference columns carry the n prefix, unlike the s-prefixed exemption columns
        /// just above.
        /// </summary>
        private const string DBColFHCKYCRefNo = "nFHCKYCRefNo";
        private const string DBColJH1CKYCRefNo = "nJH1CKYCRefNo";
        private const string DBColJH2CKYCRefNo = "nJH2CKYCRefNo";
        private const string DBColGCKYCRefNo = "nGCKYCRefNo";
        /// <summary>
        /// The joint-holder DOB columns are dt-prefixed, whereas the main holder's sDOB is
        /// s-prefixed.
        /// </summary>
        private const string DBColJH1DOB = "dtJH1DOB";
        private const string DBColJH2DOB = "dtJH2DOB";

        /// <summary>
        /// Reuses sFirstName, the same text as DBColFirstName, so both aliases name one column. Its
        /// CSV header "Client Name" differs from "First Name".
        /// </summary>
        private const string DBColClientName = "sFirstName";
        private const string DBColBSEUCC = "sBSEUCC";
        private const string DBColBSETransactionMode = "nBSETransactionMode";

        private const string DBColNSEUCC1 = "sNSEUCC";
        private const string DBColNSEUCC2 = "sNSEUCCSecondHolder";
        private const string DBColNSEUCC3 = "sNSEUCCThirdHolder";
        
        
        /// <summary>
        /// Same text as DBColProductAllowed; either alias gives nProductAllowed.
        /// </summary>
        private const string DBColProdAllow = "nProductAllowed";
        /// <summary>
        /// Its CSV partner by name is the header "Mode Allowed", not an "Exchange"-worded header.
        /// </summary>
        private const string DBColExchAllowed = "nExchangeAllowed";
        private const string DBColSegmentName = "sSegmentName";
        /// <summary>
        /// nMarketSegmentId pairs by name with the CSV header "SegmentId", and sSegmentName pairs
        /// with "SegmentName".
        /// </summary>
        private const string DBColMarketSegmentId = "nMarketSegmentId";
        private const string DBColSymbol = "sSymbol";
        private const string DBColInternalCode = "nInternalCode";
        private const string DBColVendorName = "sVendorName";
        private const string DBColVendorCode = "sVendorCode";
        #endregion

        #region CSV Constants

        /// <summary>
        /// Header values keep spaces, hyphens, slashes and mixed case exactly as written. A match
        /// against upload headers works on these exact strings unless the comparing code ignores
        /// case.
        /// </summary>
        private const string CSVColUserId = "User Id";
        private const string CSVColGroupId = "Group Id";
        /// <summary>
        /// "Status" is also the value of CSVColMCTStatus, so the user and message-category uploads
        /// share this header text.
        /// </summary>
        private const string CSVColStatus = "Status";
        private const string CSVColScore     = "Risk Score";
        private const string CSVColRiskProfile   = "Risk Profile";
        /// <summary>
        /// The whole sentence-like text is the header, spaces included.
        /// </summary>
        private const string CSVColRiskDatetime = "Risk Profile last updated Time";

        private const string CSVColClientId = "Client Id";
        /// <summary>
        /// "Products Allowed" is separate from "Mode Allowed" and from the three "... Allowed"
        /// product headers below.
        /// </summary>
        private const string CSVColProductsAllowed = "Products Allowed";
        /// <summary>
        /// "MF Allowed" is the value of three constants: this one, CSVColMFAllowedId and
        /// CSVColMFAllow. "IPO Allowed" and "Bond Allowed" each appear twice.
        /// </summary>
        private const	string CSVColMFAllowed = "MF Allowed";
        private const string CSVColIPOAllowed = "IPO Allowed";
        private const string CSVColBondAllowed = "Bond Allowed";
        private const string CSVColFirstName = "First Name";
        private const string CSVColLastName = "Last Name";
        /// <summary>
        /// The slash is part of the header, so a file must carry "DateOfBirth/Incorporation date"
        /// as one column title.
        /// </summary>
        private const string CSVColDateOfBirth = "DateOfBirth/Incorporation date";
        private const string CSVColGender = "Gender";
        private const string CSVColPANCardNo = "PANCardNo";
        private const string CSVColAddress1 = "Address 1";
        private const string CSVColAddress2 = "Address 2";
        private const string CSVColAddress3 = "Address 3";
        private const string CSVColCity = "City";
        /// <summary>
        /// "State" here and "Pincode" on the next lines are reused for CSVColAlternateState and
        /// CSVColAlternatePincode.
        /// </summary>
        private const string CSVColState = "State";
        private const string CSVColPincode = "Pincode";
        private const string CSVColPhone = "Phone";
        private const string CSVColMobile = "Mobile";
        private const string CSVColFax = "Fax";
        private const string CSVColEmail = "Email";
        private const string CSVColCommunicationMode = "Communication Mode";
        private const string CSVColRoleName = "Role";
        /// <summary>
        /// Although the identifier says BrokerCode, the header reads "Sub-Broker Code". It differs
        /// from the next header only by " for MF" and the case of "code".
        /// </summary>
        private const string CSVColBrokerCode = "Sub-Broker Code";
        private const string CSVColSubBrokerCode = "Sub-Broker code for MF";

        private const string CSVColFatherHusbandName = "FatherHusbandName";
        private const string CSVColOccupation = "Occupation";
        private const string CSVColTaxStatus = "TaxStatus";
        private const string CSVColKYCCompleted = "KYCCompleted";
        private const string CSVColForm60Submitted = "Form60Submitted";
        private const string CSVColMF2ndAppFirstName = "MF2ndAppFirstName";
        private const string CSVColMF2ndAppLastName = "MF2ndAppLastName";
        private const string CSVColMF2ndAppPANNo = "MF2ndAppPANNo";
        private const string CSVColMF2ndApplForm60Status = "MF2ndApplForm60Status";
        private const string CSVColMF3rdAppFirstName = "MF3rdAppFirstName";
        private const string CSVColMF3rdAppLastName = "MF3rdAppLastName";
        private const string CSVColMF3rdAppPANNo = "MF3rdAppPANNo";
        private const string CSVColMF3rdApplForm60Status = "MF3rdApplForm60Status";
        private const string CSVColMFGuardianFirstName = "MFGuardianFirstName";
        private const string CSVColMFGuardianLastName = "MFGuardianLastName";
        private const string CSVColMFGuardianPANNo = "MFGuardianPANNo";
        private const string CSVColMFGuardianDOB = "MFGuardianDOB";
        private const string CSVColMFGuardianForm60Status = "MFGuardianForm60Status";
        private const string CSVColMFGuardianAddress = "MFGuardianAddress";
        private const string CSVColMFNomineeFirstName = "MFNomineeFirstName";
        private const string CSVColMFNomineeLastName = "MFNomineeLastName";
        private const string CSVColMFNomineeDOB = "MFNomineeDOB";
        private const string CSVColMFNomineeRelation = "MFNomineeRelation";
        private const string CSVColMFNomineeAddress = "MFNomineeAddress";
        private const string CSVColMFKarvyPaymentMode = "MFKarvyPaymentMode";
        private const string CSVColMFKarvyPaymentCode = "MFKarvyPaymentCode";
        /// <summary>
        /// The header MFOtherRTAsPaymentMode does not follow its constant's name, so search by
        /// value when matching upload files.
        /// </summary>
        private const string CSVColMFCAMSPaymentMode = "MFOtherRTAsPaymentMode";
        private const string CSVColClientType = "ClientType";
        private const string CSVColMFHoldingMode    = "MFHoldingMode";
        // CSV column Constants for TUserDPInfo
        private const string CSVColDPId             = "DP Id";
        private const string CSVColDPClientBeneId   = "Client Beneficiary Id";
        private const string CSVColDPHoldingType    = "Holding Type";
        private const string CSVColDPDefault        = "Default DP";
        private const string CSVColDPGuardianFName  = "Guardian First Name";
        private const string CSVColDPGuardianLName  = "Guardian Last Name";
        private const string CSVColDPGuardianDOB    = "Guardian DOB";
        /// <summary>
        /// The DP person headers end in "PAN", not "PANNo" as in the MF group.
        /// </summary>
        private const string CSVColDPGuardianPAN    = "Guardian PAN";
        private const string CSVColDP1stHolderFName = "First Holder First Name";
        private const string CSVColDP1stHolderLName = "First Holder Last Name";
        private const string CSVColDP1stHolderDOB   = "First Holder DOB";
        private const string CSVColDP1stHolderPAN   = "First Holder PAN";
        private const string CSVColDP2ndHolderFName = "Second Holder First Name";
        private const string CSVColDP2ndHolderLName = "Second Holder Last Name";
        private const string CSVColDP2ndHolderDOB   = "Second Holder DOB";
        private const string CSVColDP2ndHolderPAN   = "Second Holder PAN";
        private const string CSVColDP3rdHolderFName = "Third Holder First Name";
        private const string CSVColDP3rdHolderLName = "Third Holder Last Name";
        private const string CSVColDP3rdHolderDOB   = "Third Holder DOB";
        private const string CSVColDP3rdHolderPAN   = "Third Holder PAN";
        private const string CSVColDPRemark         = "Remark";

        // CSV column Constants for TRetailUserMap
        private const string CSVColRetailUserId = "RetailUser Id";
        private const string CSVColDealerId = "Dealer Id";
        private const string CSVColMFDefault = "MF default";
        private const string CSVColIPODefault = "IPO default";
        /// <summary>
        /// "Action" is shared with CSVColBankAction and CSVColAction.
        /// </summary>
        private const string CSVColUserUploadAction = "Action";

        // CSV column Constants for TUserBankMap
        private const string CSVColBankGroupId = "NonTrading Group Id";
        private const string CSVColBankId = "Bank Id";
        private const string CSVColBankBranchName = "Branch Name";
        private const string CSVColBankBranchCity = "Branch City";
        private const string CSVColBankAccountNo = "Account No";
        private const string CSVColBankIFSC = "IFSC";
        private const string CSVColBankCustomerId = "Customer Id";
        private const string CSVColBankAccountType = "Account Type";
        private const string CSVColBankDefault = "Default";
        /// <summary>
        /// The "PG Product Code" header pairs by name with the sProductType column.
        /// </summary>
        private const string CSVColProductType = "PG Product Code";
        private const string CSVColBankAction = "Action";
        private const string CSVColAllowWithdrawal = "Allow Fund Withdrawal";

        // CSV Columns for validation
        private const string CSVColContactEmailId = "Email Id";
        private const string CSVColContactMobileId = "Mobile No";
        private const string CSVColMFAllowedId = "MF Allowed";
        private const string CSVColIPOAllowedId = "IPO Allowed";
        private const string CSVColBondAllowedId = "Bond Allowed";
        /// <summary>
        /// "Token" and "Vendor" pair by name with the sTokenId and nVendorId columns.
        /// </summary>
        private const string CSVColToken = "Token";
        private const string CSVColVendor = "Vendor";
        private const string CSVColApplicationAllowed = "ApplicationAllowed";
        private const string CSVColLoginLevelStatus = "LoginLevel";
        private const string CSVColTransLevelStatus = "TransactionLevel";


        // CSV columns for TUserMsgCatTemplateMap
        private const string CSVColMsgCatTemplateName = "Message Category Template Name";
        private const string CSVColChannelName  = "Channel Name";
        private const string CSVColMCTStatus    = "Status";
        private const string CSVColAction       = "Action";

        private const string CSVColAlternateAddress1  = "Alternate address 1";
        private const string CSVColAlternateAddress2  = "Alternate address 2";
        private const string CSVColAlternateAddress3  = "Alternate address 3";
        /// <summary>
        /// "city" is lower case and differs from CSVColCity's "City" only by case, so whether the
        /// two count as one header depends on how the reader compares names.
        /// </summary>
        private const string CSVColAlternateCity  = "city";
        /// <summary>
        /// Identical to CSVColState, so an upload with both primary and alternate state cannot
        /// carry them under separate headers with these names.
        /// </summary>
        private const string CSVColAlternateState     = "State";
        private const string CSVColAlternateCountry   = "Country";
        private const string CSVColAlternatePincode   = "Pincode";

        private const string CSVColReserved1           = "Reserved1";
        private const string CSVColReserved2           = "Reserved2";
        private const string CSVColReserved3           = "Reserved3";
        private const string CSVColReserved4           = "Reserved4";
        private const string CSVColReserved5           = "Reserved5";

        /// <summary>
        /// This block uses upper snake-case headers such as "TAX_RESID1", in contrast to the spaced
        /// and camel-case headers elsewhere.
        /// </summary>
        private const string CSVColPlaceBirth1         = "PLACE_BIRTH1";
        private const string CSVColCountryBirth1       = "COUNTRY_BIRTH1";
        private const string CSVColTaxRes1             = "TAX_RES1";
        private const string CSVColTaxResID1           = "TAX_RESID1";
        private const string CSVColPlaceBirth2         = "PLACE_BIRTH2";
        private const string CSVColCountryBirth2       = "COUNTRY_BIRTH2";
        private const string CSVColTaxRes2             = "TAX_RES2";
        private const string CSVColTaxResID2           = "TAX_RESID2";
        private const string CSVColPlaceBirth3         = "PLACE_BIRTH3";
        private const string CSVColCountryBirth3       = "COUNTRY_BIRTH3";
        private const string CSVColTaxRes3             = "TAX_RES3";
        private const string CSVColTaxResID3           = "TAX_RESID3";
        private const string CSVColFormType            = "FORM_TYPE";
        private const string CSVColCHA4STA             = "CHA_4_STA";
        private const string CSVColSCFlag              = "SC_FLAG";
        private const string CSVColNIGOFlag            = "NIGO_FLAG";
        private const string CSVColFinStatus1          = "Fin_status1";
        private const string CSVColNetWorth1           = "Net_worth1";
        private const string CSVColNetDateJ1           = "NETDATE_J1";
        private const string CSVColPEP1                = "PEP1";
        private const string CSVColFinStatus2          = "Fin_status2";
        private const string CSVColNetWorth2           = "Net_worth2";
        private const string CSVColNetDateJ2           = "NETDATE_J2";
        private const string CSVColPEP2                = "PEP2";
        private const string CSVColOCCCOD2             = "OCC_COD2";
        private const string CSVColFinStatus3          = "Fin_status3";
        private const string CSVColNetWorth3           = "Net_worth3";
        private const string CSVColNetDateJ3           = "NETDATE_J3";
        private const string CSVColPEP3                = "PEP3";
        private const string CSVColOCCCOD3             = "OCC_COD3";
        private const string CSVColFinStatusG          = "Fin_statusG";
        private const string CSVColNetWorthG           = "Net_worthG";
        private const string CSVColNetDateG            = "NETDATE_G";
        private const string CSVColPEPg                = "PEPg";
        private const string CSVColOCCCODG             = "OCC_CODG";
        private const string CSVColForexMCS            = "Forex_MCS";
        private const string CSVColGameGable           = "GAME_GABLE";
        private const string CSVColLSMLPA              = "LS_ML_PA";
        private const string CSVColEmailACST           = "EMAIL_ACST";
        /// <summary>
        /// The exemption headers follow the column texts without the leading s, for example
        /// "FHPANExempt" for sFHPANExempt.
        /// </summary>
        private const string CSVColFHPANExempt = "FHPANExempt";
        private const string CSVColFHExemptCat = "FHExemptCat";
        private const string CSVColFHKRAExemptNo = "FHKRAExemptNo";
        private const string CSVColJH1PANExempt = "JH1PANExempt";
        private const string CSVColJH1ExemptCat = "JH1ExemptCat";
        private const string CSVColJH1KRAExemptNo = "JH1KRAExemptNo";
        private const string CSVColJH2PANExempt = "JH2PANExempt";
        private const string CSVColJH2ExemptCat = "JH2ExemptCat";
        private const string CSVColJH2KRAExemptNo = "JH2KRAExemptNo";
        private const string CSVColGPANExempt = "GPANExempt";
        private const string CSVColGExemptCat = "GExemptCat";
        private const string CSVColGKRAExemptNo = "GKRAExemptNo";
        private const string CSVColBankMandateProof = "BankMandateProof";
        /// <summary>
        /// The CKYC headers likewise drop the column's n prefix, and the JH DOB headers drop dt.
        /// </summary>
        private const string CSVColFHCKYCRefNo = "FHCKYCRefNo";
        private const string CSVColJH1CKYCRefNo = "JH1CKYCRefNo";
        private const string CSVColJH2CKYCRefNo = "JH2CKYCRefNo";
        private const string CSVColGCKYCRefNo = "GCKYCRefNo";
        private const string CSVColJH1DOB = "JH1DOB";
        private const string CSVColJH2DOB = "JH2DOB";

        /// <summary>
        /// "Client Name" pairs by name with DBColClientName, which is stored under sFirstName.
        /// </summary>
        private const string CSVColClientName = "Client Name";
        private const string CSVColBSEUCC = "BSE UCC";
        private const string CSVColBSETransactionMode = "BSE Transaction Mode";

        private const string CSVColNSEUCC1 = "NSE UCC1";
        private const string CSVColNSEUCC2 = "NSE UCC2";
        private const string CSVColNSEUCC3 = "NSE UCC3";

        private const string CSVColMFAllow = "MF Allowed";
        /// <summary>
        /// "Mode Allowed" pairs by name with nExchangeAllowed.
        /// </summary>
        private const string CSVColExchAllowed = "Mode Allowed";
        /// <summary>
        /// "Operation Type" and "Sending Mode" pair by name with nOperationType and nSendingMode.
        /// </summary>
        private const string CSVColOperationType = "Operation Type";
        private const string CSVColSendingMode = "Sending Mode";
        private const string CSVColSegmentName = "SegmentName";
        private const string CSVColSegmentId = "SegmentId";
        /// <summary>
        /// "Name" and "Code" are generic headers, separate from "VendorName" and "VendorCode" just
        /// below.
        /// </summary>
        private const string CSVColName = "Name";
        private const string CSVColCode = "Code";
        private const string CSVColVendorName = "VendorName";
        private const string CSVColVendorCode = "VendorCode";
        #endregion

        #region Public Properties
        /// <summary>
        /// Each property below reads and writes one backing field directly. No value is checked,
        /// trimmed or converted, so null or empty input is stored as given.
        /// </summary>
        public string ManagerVersion { get { return strManagerVersion; } set { strManagerVersion = value; } }
        public string ActivationGUID { get { return strActivationGUID; } set { strActivationGUID = value; } }
        public string IncrementalId { get { return strIncrementalId; } set { strIncrementalId = value; } }
        public string OdinCategoryId{get{return strOdinCategoryId;} set{strOdinCategoryId=value;}}
        public string OdinCategory{get{return strOdinCategory;} set{strOdinCategory=value;}}
        public string ODINGroupId { get { return strODINGroupId; } set { strODINGroupId = value; } }
        /// <summary>
        /// Exposes the int status field, which pairs by name with the nStatus column.
        /// </summary>
        public int Status { get { return iUserStatus; } set { iUserStatus = value; } }
        public bool LoginThroughOdin { get { return bLoginThroughOdin; } set { bLoginThroughOdin = value; } }
        public bool OdinUser { get { return bOdinUser; } set { bOdinUser = value; } }
        public string EnteredBy { get { return strEnteredBy; } set { strEnteredBy = value; } }
        public string Mode { get { return strMode; } set { strMode = value; } }
        /// <summary>
        /// Held as a string, so no date parsing or format checking happens when it is set or read.
        /// </summary>
        public string DateOfBirth { get { return strDOB; } set { strDOB = value; } }
        public string Gender { get { return strGender; } set { strGender = value; } }
        public string FatherHusbandName { get { return strFatherHusbandName; } set { strFatherHusbandName = value; } }
        public string PANNo { get { return strPANNo; } set { strPANNo = value; } }
        public string PdfPwd { get { return strPdfPwd; } set { strPdfPwd = value; } }
        public string AddressLine1 { get { return strAddressLine1; } set { strAddressLine1 = value; } }
        public string AddressLine2 { get { return strAddressLine2; } set { strAddressLine2 = value; } }
        public string AddressLine3 { get { return strAddressLine3; } set { strAddressLine3 = value; } }

        /// <summary>
        /// The Desc properties sit beside State and City as separate fields, and setting one does
        /// not update the other.
        /// </summary>
        public string StateDesc { get { return strStateDesc; } set { strStateDesc = value; } }
        public string CityDesc { get { return strCityDesc; } set { strCityDesc = value; } }

        public string State { get { return strState; } set { strState = value; } }
        public string City { get { return strCity; } set { strCity = value; } }
        public string Country { get { return strCountry; } set { strCountry = value; } }
        public string PINCode { get { return strPINCode; } set { strPINCode = value; } }
        /// <summary>
        /// Returns the stored array reference itself, so a caller that changes an element changes
        /// this object's data. The setter likewise keeps the caller's array, not a copy. MobileNo
        /// and EMailId work the same way.
        /// </summary>
        public byte[] Phone { get { return byPhone; } set { byPhone = value; } }
        public byte[] MobileNo { get { return byMobileNo; } set { byMobileNo = value; } }
        public byte[] EMailId { get { return byEmailId; } set { byEmailId = value; } }
        public string Fax { get { return strFax; } set { strFax = value; } }
        public string Occupation { get { return strOccupation; } set { strOccupation = value; } }
        public string TaxStatus { get { return strTaxStatus; } set { strTaxStatus = value; } }
        public string OccupationDesc { get { return strOccupationDesc; } set { strOccupationDesc = value; } }
        public string TaxStatusDesc { get { return strTaxStatusDesc; } set { strTaxStatusDesc = value; } }
        /// <summary>
        /// An auto-property, unlike its neighbours: it has a compiler-made backing field and starts
        /// as null.
        /// </summary>
        public string TaxStatusType { get; set; }
        /// <summary>
        /// A bool here, while the matching column text nKYCCompleted is n-prefixed.
        /// </summary>
        public bool IsKYCCompleted { get { return bKYCCompleted; } set { bKYCCompleted = value; } }
        public bool IsForm60Submitted { get { return bForm60Submitted; } set { bForm60Submitted = value; } }
        /// <summary>
        /// The int has no range check; any value can be assigned.
        /// </summary>
        public int PwdSendMode { get { return iPwdSendMode; } set { iPwdSendMode = value; } }
        public string PTN { get { return strPtn; } set { strPtn = value; } }
        public string RequestStatus { get { return strRequestStatus; } set { strRequestStatus = value; } }
        public string Date { get { return strDate; } set { strDate = value; } }
        public string Reason { get { return strReason; } set { strReason = value; } }
        public string MFDetailsRequestStatus { get { return strMFDetailsRequestStatus; } set { strMFDetailsRequestStatus = value; } }
        public string MFDetailsDate { get { return strMFDetailsDate; } set { strMFDetailsDate = value; } }
        public string MFDetailsReason { get { return strMFDetailsReason; } set { strMFDetailsReason = value; } }
        public string MFSubBrokerId { get { return strMFSubBrokerId; } set { strMFSubBrokerId = value; } }
        /// <summary>
        /// The getter hands back the live dictionary, so callers adding or removing entries change
        /// what this object holds.
        /// </summary>
        public Dictionary<int, string> MFAllowedExchanges { get { return dcMFExchangeAllowed; } set { dcMFExchangeAllowed = value; } }

        /// <summary>
        /// Returns the list reference itself; edits through it affect this User directly.
        /// </summary>
        public List<UserBank> BankDetails { get { return lstBankDetails; } set { lstBankDetails = value; } }
        /// <summary>
        /// The four applicant properties each hold a UserApplicant reference for the flattened MF
        /// columns above, with no copying on get or set.
        /// </summary>
        public UserApplicant MFSecondApplicant { get { return objMFSecondApplicant; } set { objMFSecondApplicant = value; } }
        public UserApplicant MFThirdApplicant { get { return objMFThirdApplicant; } set { objMFThirdApplicant = value; } }
        public UserApplicant MFGuardian { get { return objMFGuardian; } set { objMFGuardian = value; } }
        public UserApplicant MFNominee { get { return objMFNominee; } set { objMFNominee = value; } }

        #region Failures
        /// <summary>
        /// long counters that start at zero. The Failures region is nested inside Public
        /// Properties, which is inside the constants region, and regions do not change compilation.
        /// </summary>
        private long iAdditionFailedInPriliminaryCheck;
        private long iDeletionFailedInPriliminaryCheck;
        private long iOthersFailedInPriliminaryCheck;
        #endregion
        #endregion

        #endregion
    }
}
