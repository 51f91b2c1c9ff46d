/*
 * Holds one member's contact fields, saves them through a stored procedure in add or edit mode,
 * and loads them back by group ID, reporting the outcome in a GenericResponse whose message text
 * comes from MsgManager. The Database object is created on the first AddMember or GetMember call
 * and reused after that. AddMember sends whatever the fields hold at that moment, so set them
 * first. GetMember overwrites most fields from the first returned row.
 */
using System.Data;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.UserBL
{
    public class Member
    {
        #region Class Private Members
        /// <summary>
        /// Variable to store the connection string for Database 
        /// </summary>
        string strConnection = string.Empty;

        /// <summary>
        /// Declare Database Object 
        /// </summary>
        Database dbNetNetAdmin = null;

        /// <summary>
        /// These public fields are the same storage the properties below read and write, so setting
        /// either one changes both.
        /// </summary>
        public string strMemberCode = string.Empty;
        public string strMemberName = string.Empty;
        public string strSyndicateCode = string.Empty;
        public string strEmailID = string.Empty;
        public string strAddress1 = string.Empty;
        public string strAddress2 = string.Empty;
        public string strAddress3 = string.Empty;
        public string strPhoneNo1 = string.Empty;
        public string strPhoneNo2 = string.Empty;
        public string strFaxNo1 = string.Empty;
        public string strGroupID = string.Empty;

        public string MemberCode
        {
            set { strMemberCode = value; }
            get { return strMemberCode; }
        }
        public string MemberName
        {
            set { strMemberName = value; }
            get { return strMemberName; }
        }
        public string SyndicateCode
        {
            set { strSyndicateCode = value; }
            get { return strSyndicateCode; }
        }
        public string EmailID
        {
            set { strEmailID = value; }
            get { return strEmailID; }
        }
        public string Address1
        {
            set { strAddress1 = value; }
            get { return strAddress1; }
        }
        public string Address2
        {
            set { strAddress2 = value; }
            get { return strAddress2; }
        }
        public string Address3
        {
            set { strAddress3 = value; }
            get { return strAddress3; }
        }
        public string PhoneNo1
        {
            set { strPhoneNo1 = value; }
            get { return strPhoneNo1; }
        }
        public string PhoneNo2
        {
            set { strPhoneNo2 = value; }
            get { return strPhoneNo2; }
        }
        public string FaxNo1
        {
            set { strFaxNo1 = value; }
            get { return strFaxNo1; }
        }
        public string GroupID
        {
            set { strGroupID = value; }
            get { return strGroupID; }
        }
        #endregion
        /// <summary>
        /// Only keeps the connection string; nothing touches the database until AddMember or
        /// GetMember runs.
        /// </summary>
        public Member(string strConnString)
        {
            this.strConnection = strConnString;
        }
        public GenericResponse AddMember(string strMode)
        {

            GenericResponse resAddMember = new GenericResponse();
            resAddMember.Messages = new System.Collections.Generic.List<string>();
            // Created once per instance and shared by both methods.
            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            // Arguments are positional, so their order must match the procedure's parameter order.
            // Mode goes last, and the single scalar result is read as a status code.
            object objMemberExists = dbNetNetAdmin.ExecuteScalar("stp_WAInsertUpdateMemberDetails", new object[] { strGroupID, strMemberCode, strMemberName, strSyndicateCode, strEmailID, strAddress1, strAddress2, strAddress3, strPhoneNo1, strPhoneNo2, strFaxNo1, strMode });
            // In mode "A", 0 means success (IPO1) and -1 means failure (IPO7). Any other code
            // leaves ResponseStatus at its default with no message. A mode other than "A" or "E"
            // still runs the procedure but returns an empty response.
            if (strMode == "A")
            {
                // Convert.ToInt32 turns a null scalar into 0, so a procedure that returns nothing
                // counts as success here.
                if (System.Convert.ToInt32(objMemberExists) == 0)
                {
                    resAddMember.ResponseStatus = true;
                    resAddMember.Messages.Add(MsgManager.GetMsgCodeValue("IPO1"));
                }
                else if (System.Convert.ToInt32(objMemberExists) == -1)
                {
                    resAddMember.ResponseStatus = false;
                    resAddMember.Messages.Add(MsgManager.GetMsgCodeValue("IPO7"));
                }
            }
            else if (strMode == "E")
            {
                // Unlike add mode, edit mode treats every non-zero code, -1 included, as failure
                // (IPO4).
                if (System.Convert.ToInt32(objMemberExists) == 0)
                {
                    resAddMember.ResponseStatus = true;
                    resAddMember.Messages.Add(MsgManager.GetMsgCodeValue("IPO3"));
                }
                else
                {
                    resAddMember.ResponseStatus = false;
                    resAddMember.Messages.Add(MsgManager.GetMsgCodeValue("IPO4"));
                }
            }
            return resAddMember;
        }
        /// <summary>
        /// The parameter shadows the strGroupID field, so loading a member leaves GroupID
        /// unchanged.
        /// </summary>
        public GenericResponse GetMember(string strGroupID)
        {

            GenericResponse resGetMember = new GenericResponse();
            resGetMember.Messages = new System.Collections.Generic.List<string>();
            if (dbNetNetAdmin == null)
                dbNetNetAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            resGetMember.ResponseDataset = dbNetNetAdmin.ExecuteDataSet("stp_WAGetMemberMaster", new object[] { strGroupID });
            if (resGetMember.ResponseDataset != null)
            {
                // Expects the procedure to return at least one table; only the first is read.
                DataTable dtMemberDetails = resGetMember.ResponseDataset.Tables[0];
                if (dtMemberDetails.Rows.Count > 0)
                {
                    resGetMember.ResponseStatus = true;
                    // Only the first row fills the fields. Any extra rows stay available to the
                    // caller through ResponseDataset.
                    DataRow drMemberDetails = dtMemberDetails.Rows[0];
                    // Column names must match the procedure's result set exactly. ToString on a
                    // DBNull value gives an empty string, so null columns become "".
                    this.MemberCode = drMemberDetails["sMemberCode"].ToString();
                    this.MemberName = drMemberDetails["sMemberName"].ToString();
                    this.SyndicateCode = drMemberDetails["sSyndicateCode"].ToString();
                    this.EmailID = drMemberDetails["sEmailID"].ToString();
                    this.Address1 = drMemberDetails["sAddress1"].ToString();
                    this.Address2 = drMemberDetails["sAddress2"].ToString();
                    this.Address3 = drMemberDetails["sAddress3"].ToString();
                    this.PhoneNo1 = drMemberDetails["sPhone1"].ToString();
                    this.PhoneNo2 = drMemberDetails["sPhone2"].ToString();
                    this.FaxNo1 = drMemberDetails["sFaxNo"].ToString();
                }
                else
                    resGetMember.ResponseStatus = false;
            }
            else
                resGetMember.ResponseStatus = false;
            // ResponseDataset is returned even when ResponseStatus is false, for example when the
            // table has zero rows.
            return resGetMember;
        }
    }
}
