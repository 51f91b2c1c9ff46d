using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Where a user's data lives: the web admin database and, for ODIN users, the order-manager
    /// and OdinConnect profile databases named in the user's ODIN database details.
    /// </summary>
    public class UserInfo
    {
        private string strOMConString;
        private string strOCProfileDBConString;
        private bool bLoaded;

        /// <summary>
        /// A user's connection details; strWEBADMINConString defaults to the configured web admin
        /// database.
        /// </summary>
        public UserInfo(string strUserId, string strGroupId, string strSingleInterfaceStatus, string strWEBADMINConString = null)
        {
            UserId = strUserId;
            GroupId = strGroupId;
            SingleInterfaceStatus = strSingleInterfaceStatus;
            WEBADMINConString = strWEBADMINConString ?? GenericConfigManager.WEBADMIN_CONN_STRING;
        }

        public string UserId { get; private set; }

        public string GroupId { get; private set; }

        /// <summary>
        /// "ON" when the user signs in through the single (ODIN) interface.
        /// </summary>
        public string SingleInterfaceStatus { get; private set; }

        public string WEBADMINConString { get; private set; }

        /// <summary>
        /// The user's order-manager database; empty for a user without ODIN details.
        /// </summary>
        public string OMConString
        {
            get { LoadODINDetails(); return strOMConString; }
        }

        /// <summary>
        /// The user's OdinConnect profile database; empty for a user without ODIN details.
        /// </summary>
        public string OCProfileDBConString
        {
            get { LoadODINDetails(); return strOCProfileDBConString; }
        }

        /// <summary>
        /// Reads the user's ODIN database details (stp_WAGetUserODINDBDetails) once.
        /// </summary>
        private void LoadODINDetails()
        {
            if (bLoaded)
                return;
            bLoaded = true;
            strOMConString = string.Empty;
            strOCProfileDBConString = string.Empty;
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(WEBADMINConString, true);
                DataSet dsDetails = objDB.ExecuteDataSet("stp_WAGetUserODINDBDetails", UserId, GroupId);
                if (dsDetails != null && dsDetails.Tables.Count > 0 && dsDetails.Tables[0].Rows.Count > 0)
                {
                    DataRow drDetails = dsDetails.Tables[0].Rows[0];
                    string strServer = "Server=" + drDetails["sDBIP"] + ";Uid=" + drDetails["sDBLoginId"] + ";Pwd=" + GenericMethods.DecryptPassword(Convert.ToString(drDetails["sDBPassword"]));
                    strOMConString = strServer + ";DataBase=" + drDetails["sDBName"];
                    strOCProfileDBConString = strServer + ";DataBase=" + drDetails["sOCProfileDBName"];
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("UserInfo.cs", "LoadODINDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
        }
    }
}
