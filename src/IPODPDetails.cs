using LORVETRO.GenericBL;
using System.Collections.Generic;

namespace LORVETRO.UserBL
{
    /// <summary>
    /// Plain holder for one depository account entry of an applicant. It does no validation, so
    /// callers must fill and check the values themselves.
    /// </summary>
    public class IPODPDetails
    {
        #region Class Private Members

        //Variable to store DPType
        string strDPType = string.Empty;

        //Variable to store DP ID
        string strDPId = string.Empty;

        //Variable to store DP Name
        string strDPName = string.Empty;

        //Variable to store beneficiary \ client id
        string strClientBeneficiaryId = string.Empty;

        //Variable to store holding type
        string strHoldingType = string.Empty;

        //Variable to store value whether dp is default dp or not
        bool bIsDefaultDP = false;

        //Variable to store list of applicant details
        List<UserApplicant> lstApplicantDetails = null;

        //Variable to store dp remarks
        string strDPRemark = string.Empty;

        

        #endregion

        #region Properties

        /// <summary>
        /// Property to set/get DPType
        /// </summary>
        public string DPType
        {
            set { strDPType = value; }
            get { return strDPType; }
        }

        /// <summary>
        /// Property to set/get DPId
        /// </summary>
        public string DPId
        {
            set { strDPId = value; }
            get { return strDPId; }
        }

        /// <summary>
        /// Property to set/get DPName
        /// </summary>
        public string DPName
        {
            set { strDPName = value; }
            get { return strDPName; }
        }

        /// <summary>
        /// Property to set/get ClientBeneficiaryId
        /// </summary>
        public string ClientBeneficiaryId
        {
            set { strClientBeneficiaryId = value; }
            get { return strClientBeneficiaryId; }
        }

        /// <summary>
        /// Property to set/get HoldingType
        /// </summary>
        public string HoldingType
        {
            set { strHoldingType = value; }
            get { return strHoldingType; }
        }

        /// <summary>
        /// Property to set/get IsDefaultDP
        /// </summary>
        public bool IsDefaultDP
        {
            // This defaults to false. A new entry is therefore not the default account unless a
            // caller sets this flag.
            set { bIsDefaultDP = value; }
            get { return bIsDefaultDP; }
        }

        /// <summary>
        /// Property to set/get ApplicantDetails
        /// </summary>
        public List<UserApplicant> ApplicantDetails
        {
            // The setter keeps the caller's list reference, so later changes to that list show
            // through this property.
            set { lstApplicantDetails = value; }
            get { return lstApplicantDetails; }
        }

        /// <summary>
        /// Property to set/get DPRemark
        /// </summary>
        public string DPRemark
        {
            set { strDPRemark = value; }
            get { return strDPRemark; }
        }

        #endregion
    }
}
