/*
 * Loads and saves the forgot-password configuration kept in the web admin database through stored
 * procedures. Instances carry the eleven values to save, and UpdateForgotPwdParams sends them in
 * one call. The two static readers wrap whatever dataset their procedure returns in a
 * GenericResponse. The current-settings reader keeps its result in the ASP.NET application cache,
 * which a successful save evicts. No method here catches database errors, so they reach the
 * caller.
 */
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Caching;

namespace LORVETRO.UserBL
{
    public class ForgotPwdSettings 
    {
        #region Variables
        /// <summary>
        /// Backing fields for the values written by UpdateForgotPwdParams. They have no
        /// initializers, so the strings are null and the ints are 0 until set.
        /// </summary>
        private int _nParameter1;
        private int _nParameter2;
        private int _nParameter3;
        private string _sDisplayName1;
        private string _sDisplayName2;
        private string _sDisplayName3;
        private string _sSecretQuStatus;
        private string _sDisplayNameSec;
        private string _sCaptchaStatus;
        private string _sAllowedChar;
        private string _sEnteredBy;

        #endregion

        #region Properties
        public int Parameter1
        {
            get { return _nParameter1; }
            set { _nParameter1 = value; }
        }

        public int Parameter2
        {
            get { return _nParameter2; }
            set { _nParameter2 = value; }
        }

        public int Parameter3
        {
            get { return _nParameter3; }
            set { _nParameter3 = value; }
        }

        public string DisplayName1
        {
            get { return _sDisplayName1; }
            set { _sDisplayName1 = value; }
        }

        public string DisplayName2
        {
            get { return _sDisplayName2; }
            set { _sDisplayName2 = value; }
        }

        public string DisplayName3
        {
            get { return _sDisplayName3; }
            set { _sDisplayName3 = value; }
        }

        public string SecretQuStatus
        {
            get { return _sSecretQuStatus; }
            set { _sSecretQuStatus = value; }
        }

        public string DisplayNameSec
        {
            get { return _sDisplayNameSec; }
            set { _sDisplayNameSec = value; }
        }

        public string CaptchaStatus
        {
            get { return _sCaptchaStatus; }
            set { _sCaptchaStatus = value; }
        }

        public string AllowedChar
        {
            get { return _sAllowedChar; }
            set { _sAllowedChar = value; }
        }

        public string EnteredBy
        {
            get { return _sEnteredBy; }
            set { _sEnteredBy = value; }

        }
        #endregion

        /// <summary>
        /// Runs stp_WAGetForgotPwdParamsMaster with no arguments and never touches the cache, so
        /// every call reaches the database. ResponseStatus is false only when the returned dataset
        /// is null, and Messages stays empty.
        /// </summary>
        public static GenericResponse GetForgotPasswordParamMasterList()
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            Database dbConn = null;
            dbConn = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);

            objResponse.ResponseDataset = dbConn.ExecuteDataSet("stp_WAGetForgotPwdParamsMaster");
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
            }
            else
                objResponse.ResponseStatus = true;
            return objResponse;
        }



        /// <summary>
        /// Parameters are cached in the application cache under "ForgotPwdParams" with no
        /// expiration; UpdateForgotPwdParams removes the entry when it saves, so the next call reads
        /// the database again. This method needs a live HttpContext.
        /// </summary>
        public static GenericResponse GetForgotPasswordParamList()
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            DataSet dsCached = new DataSet();
            bool fromDB = true;

            // The cache is read twice, once to test and once to fetch, and the item may be removed
            // between the two reads, so the fetched value is checked again before it is used.
            if (HttpContext.Current.Cache["ForgotPwdParams"] != null)
            {
                dsCached = (DataSet)HttpContext.Current.Cache["ForgotPwdParams"];
                if (dsCached != null)
                    fromDB = false;

            }
            if (fromDB)
            {
                Database dbConn = null;
                dbConn = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);

                // Cache.Add does not replace an entry that already exists. When two requests miss
                // at once, the dataset added first stays cached, and the later one is only
                // returned to its own caller.
                dsCached = dbConn.ExecuteDataSet("stp_WAGetForgotPwdParams");

                // Store the record in the cache
                HttpContext.Current.Cache.Add("ForgotPwdParams", dsCached, null,
                    Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, CacheItemPriority.Normal, null);
            }

            // ResponseDataset is the same instance held in the cache, so a caller that changes its
            // tables changes what later cached reads return.
            objResponse.ResponseDataset = dsCached;
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
            }
            else
                objResponse.ResponseStatus = true;
            return objResponse;
        }


        /// <summary>
        /// The argument order must match the parameters of stp_WAUpdateForgotPwdParams. A
        /// successful save removes the cached "ForgotPwdParams" entry.
        /// </summary>
        public GenericResponse UpdateForgotPwdParams()
        {
            GenericResponse objResponse = new GenericResponse();
            Database dbConn = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            objResponse.Messages = new List<string>();

            string sMsg = string.Empty;
            // Enterprise Library binds these values to the procedure's parameters by position. The
            // interleaved order fixes each value's meaning: each parameter number followed by its
            // display name, then the status and text fields, then EnteredBy.
            int nRowAffected = dbConn.ExecuteNonQuery("stp_WAUpdateForgotPwdParams", _nParameter1, _sDisplayName1, _nParameter2, _sDisplayName2,
                _nParameter3, _sDisplayName3, _sSecretQuStatus, _sDisplayNameSec, _sCaptchaStatus, _sAllowedChar, _sEnteredBy);
            // Only a positive row count counts as saved. Zero rows gives ResponseStatus false with
            // the text of message code WA5, and the cached settings stay in place.
            if (nRowAffected > 0)
            {
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add("Settings Saved Sucessfully");
                // HttpRuntime.Cache is the same application cache that GetForgotPasswordParamList
                // reads through HttpContext.Current.Cache, so this removal reaches it, even where
                // no request context exists.
                HttpRuntime.Cache.Remove("ForgotPwdParams");
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            return objResponse;
        }

    }
}
