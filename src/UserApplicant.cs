/*
 * Holds one applicant's identity and contact details as a plain mutable object with no database
 * access. Each property reads and writes its own private field directly, with no validation,
 * trimming or parsing. Values such as the date of birth stay whatever string the caller set. A new
 * instance reports empty strings and a false Form 60 flag until callers assign values.
 */
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.UserBL
{
    /// <summary>
    ///   UserApplicant Object.
    /// </summary>
    public class UserApplicant
    {
        /// <summary>
        /// Backing fields start as string.Empty rather than null, so a new applicant can be read,
        /// compared or concatenated without null checks. A caller can still store null through any
        /// setter, since none of them check the value.
        /// </summary>
        private string strApplicantCode = string.Empty;
        private string strApplicantFirstName = string.Empty;
        private string strApplicantLastName = string.Empty;
        /// <summary>
        /// Date of birth is kept as free text; no format is imposed here, so any parsing belongs to
        /// whoever reads it.
        /// </summary>
        private string strApplicantDOB = string.Empty;
        private string strApplicantAddress = string.Empty;
        private string strApplicantRelation = string.Empty;
        private string strApplicantPANNo = string.Empty;
        /// <summary>
        /// An applicant counts as not having submitted Form 60 until a caller sets
        /// IsApplicantForm60Submitted.
        /// </summary>
        private bool bApplicantForm60Status = false;

        /// <summary>
        /// Applicant Id.
        /// </summary>
        public string ApplicantCode
        {
            get
            {
                return strApplicantCode;
            }
            set
            {
                strApplicantCode = value;
            }

        }

        /// <summary>
        /// Applicant First Name.
        /// </summary>
        public string ApplicantFirstName
        {
            get
            {
                return strApplicantFirstName;
            }
            set
            {
                strApplicantFirstName = value;
            }

        }

        /// <summary>
        /// Applicant Last Name.
        /// </summary>
        public string ApplicantLastName
        {
            get
            {
                return strApplicantLastName;
            }
            set
            {
                strApplicantLastName = value;
            }

        }

        /// <summary>
        /// Applicant Date Of Birth.
        /// </summary>
        public string ApplicantDOB
        {
            get
            {
                return strApplicantDOB;
            }
            set
            {
                strApplicantDOB = value;
            }

        }

        /// <summary>
        /// Applicant Address.
        /// </summary>
        public string ApplicantAddress
        {
            get
            {
                return strApplicantAddress;
            }
            set
            {
                strApplicantAddress = value;
            }
        }

        /// <summary>
        /// Applicant Holding Relation.
        /// </summary>
        public string ApplicantRelation
        {
            get
            {
                return strApplicantRelation;
            }
            set
            {
                strApplicantRelation = value;
            }

        }

        /// <summary>
        /// Applicant's PAN No.
        /// </summary>
        public string ApplicantPANNo
        {
            get
            {
                return strApplicantPANNo;
            }
            set
            {
                strApplicantPANNo = value;
            }

        }

        /// <summary>
        /// Applicant's Form 60 Status.
        /// </summary>
        public bool IsApplicantForm60Submitted
        {
            get
            {
                return bApplicantForm60Status;
            }
            set
            {
                bApplicantForm60Status = value;
            }
        }
    }
}
