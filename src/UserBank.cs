/*
 * Describes one bank account linked to a user as a plain mutable object with no database access.
 * Most properties read and write a private field that starts as an empty string or false, so unset
 * values read back empty rather than null. BankName is the exception: as an auto-property it
 * starts as null. Withdrawals start allowed, so a new account object permits them until a caller
 * turns IsWithdrawAllowed off.
 */
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.UserBL
{
    /// <summary>
    ///   UserBank Object.
    /// </summary>
    public class UserBank
    {
        /// <summary>
        /// Setters assign without checks, so null or untrimmed values pass straight through to
        /// whoever reads these properties.
        /// </summary>
        private string strBankId = string.Empty;
        /// <summary>
        /// Kept as free text; the summary on ProductType lists expected values, but the setter does
        /// not enforce them.
        /// </summary>
        private string strProductType = string.Empty;
        private string strBranchName = string.Empty;
        private string strBranchCity = string.Empty;
        /// <summary>
        /// Account number and IFSC are strings, so leading zeros survive, and no length or format
        /// check is made.
        /// </summary>
        private string strAccountNo = string.Empty;
        private string strCustomerId = string.Empty;
        private string strAccountType = string.Empty;
        private string strIFSC = string.Empty;
        /// <summary>
        /// This flag is the only marker of a default account, and nothing in this class stops
        /// several UserBank objects from all having IsDefault true.
        /// </summary>
        private bool bDefaultStatus = false;
        /// <summary>
        /// Unlike every other field, this one starts permissive: a new object allows withdrawals
        /// unless a caller explicitly sets IsWithdrawAllowed to false.
        /// </summary>
        private bool bIsWithdrawAllowed = true;

        /// <summary>
        /// Product Type - eBuz,eService_Offline,eService_Online.
        /// </summary>
        public string ProductType
        {
            get
            {
                return strProductType;
            }
            set
            {
                strProductType = value;
            }

        }

        /// <summary>
        /// Bank Id.
        /// </summary>
        public string BankId
        {
            get
            {
                return strBankId;
            }
            set
            {
                strBankId = value;
            }

        }

        /// <summary>
        /// Bank Name.
        /// </summary>
        public string BankName
        {
            // An auto-property with no initializer, so it reads null, not string.Empty, until set;
            // callers comparing or concatenating it should expect that.
            get; set;
        }

        /// <summary>
        /// Branch Name.
        /// </summary>
        public string BranchName
        {
            get
            {
                return strBranchName;
            }
            set
            {
                strBranchName = value;
            }

        }

        /// <summary>
        /// Branch City.
        /// </summary>
        public string BranchCity
        {
            get
            {
                return strBranchCity;
            }
            set
            {
                strBranchCity = value;
            }

        }

        /// <summary>
        /// Account No.
        /// </summary>
        public string AccountNo
        {
            get
            {
                return strAccountNo;
            }
            set
            {
                strAccountNo = value;
            }

        }

        /// <summary>
        /// Customer Id.
        /// </summary>
        public string CustomerId
        {
            get
            {
                return strCustomerId;
            }
            set
            {
                strCustomerId = value;
            }

        }

        /// <summary>
        /// Account Type Id.
        /// </summary>
        public string AccountType
        {
            get
            {
                return strAccountType;
            }
            set
            {
                strAccountType = value;
            }

        }

        /// <summary>
        /// Account IFSC.
        /// </summary>
        public string IFSC
        {
            get
            {
                return strIFSC;
            }
            set
            {
                strIFSC = value;
            }

        }

        /// <summary>
        /// Is Default.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return bDefaultStatus;
            }
            set
            {
                bDefaultStatus = value;
            }

        }


        /// <summary>
        /// Is withdraw allowed on bank account.
        /// </summary>
        public bool IsWithdrawAllowed
        {
            get
            {
                return bIsWithdrawAllowed;
            }
            set
            {
                bIsWithdrawAllowed = value;
            }

        }

    } 
}
