/*
 * Holds a user's identity, broker and access attributes as plain read-write properties over
 * private fields, with no validation or other logic. Being abstract, it is used only through a
 * derived class. Every setter stores the value as given, so null can replace any of the non-null
 * defaults.
 */
using LORVETRO.ConstantsBL;

namespace LORVETRO.UserBL
{
    public abstract class BaseUser
    {
        /// <summary>
        /// All string fields start as empty strings rather than null, so a fresh instance reads as
        /// empty text until a setter runs.
        /// </summary>
        private string strUserUniqueId = string.Empty;
        private string strGroupId = string.Empty;
        private string strClientId = string.Empty;
        /// <summary>
        /// Starts at -1, unlike ProductsAllowed which starts at 0, so code that reads Category
        /// before it is assigned gets -1.
        /// </summary>
        private int iCategory = -1;
        private string strBrokerCode = string.Empty;
        private string strSubBrokerCode = string.Empty;
        private int iProductsAllowed = 0;
        private string strRole = string.Empty;
        private string strFirstName = string.Empty;
        private string strLastName = string.Empty;
        private string strPassword = string.Empty;
        private string strXPlazaGroupId = string.Empty;
        private bool bOdinUser = false;

        public string UserUniqueId
        {
            get { return strUserUniqueId; }
            set { strUserUniqueId = value; }
        }

        public string GroupId
        {
            get { return strGroupId; }
            set { strGroupId = value; }
        }

        /// <summary>
        /// UserId has no field of its own and is backed by strClientId; there is no separate user
        /// id field, so this property is the only way to reach that value.
        /// </summary>
        public string UserId
        {
            get { return strClientId; }
            set { strClientId = value; }
        }

        public int Category
        {
            get { return iCategory; }
            set { iCategory = value; }
        }

        public string BrokerCode
        {
            get { return strBrokerCode; }
            set { strBrokerCode = value; }
        }

        public string SubBrokerCode
        {
            get { return strSubBrokerCode; }
            set { strSubBrokerCode = value; }
        }

        public int ProductsAllowed
        {
            get { return iProductsAllowed; }
            set { iProductsAllowed = value; }
        }

        public string Role
        {
            get { return strRole; }
            set { strRole = value; }
        }

        public string FirstName
        {
            get { return strFirstName; }
            set { strFirstName = value; }
        }

        public string LastName
        {
            get { return strLastName; }
            set { strLastName = value; }
        }

        public string Password
        {
            get { return strPassword; }
            set { strPassword = value; }
        }

        public string XPlazaGroupId
        {
            get { return strXPlazaGroupId; }
            set { strXPlazaGroupId = value; }
        }

        public bool OdinUser
        {
            get { return bOdinUser; }
            set { bOdinUser = value; }
        }
    }
}
