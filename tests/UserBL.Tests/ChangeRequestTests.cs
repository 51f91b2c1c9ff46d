/*
 * Tests a client's change request from saving, through the admin's decision, to the profile. User
 * methods cover contact changes and MF guardian/nominee changes, and UserNCTDetails covers typed
 * requests through an admin queue: holding mode (1), dividend (2), bank (3), nomination (4) and
 * contact (5). In each typed test the client saves through ClientRequest, PendingRequest finds the
 * row in the admin queue and Close passes it to the type's update method; the result is then
 * checked through new User(id, group) or SQL through WebAdmin. In the queue, status 0 is pending,
 * 1 approved and 2 rejected.
 */
using System.Data;
using System.Linq;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using Xunit;
using static UserBL.Tests.TestHost;

namespace UserBL.Tests
{
    /// <summary>
    /// Client change requests and their approval: User.ChangeRequests (personal/contact and MF guardian/nominee
    /// changes) and UserNCTDetails (change requests by type). Each test uses its own I9 client.
    /// </summary>
    public class ChangeRequestTests
    {
        public ChangeRequestTests()
        {
            // xUnit creates a new instance of the class for each test, so Init runs before every
            // test.
            TestHost.Init();
        }

        private const string SqlApplicant = "SELECT a.sFirstName FROM tbl_WAUserMFApplicants a JOIN tbl_WAUser u ON u.nWAUserId = a.nWAUserId " +
                                            "WHERE u.sLoginUserId = @p0 AND a.sApplicantCode = @p1";

        /// <summary>
        /// The admin's queue entry of a client's request of one type, with status (pending when 0).
        /// </summary>
        private static DataRow PendingRequest(string strClientId, int nTypeId, int nStatus = 0)
        {
            // The queue is read as ADMIN of group HO, filtered by the given type and status.
            UserNCTDetails objQueue = new UserNCTDetails(GenericConfigManager.WEBADMIN_CONN_STRING);
            objQueue.strUserId = "ADMIN";
            objQueue.strGroupId = "HO";
            objQueue.nNCTTypeId = nTypeId;
            objQueue.nNCTStatus = nStatus;
            DataSet dsQueue = objQueue.GetNCTPendingNCT("G1", true);
            // The last matching row for the client, or null when none matches; tests use null to
            // check that a request has left the pending list.
            return dsQueue.Tables[0].AsEnumerable().LastOrDefault(r => r["sUserId"].ToString() == strClientId);
        }

        /// <summary>
        /// The admin approves ('A') or rejects ('R') a pending request with the given update job.
        /// </summary>
        private static GenericResponse Close(DataRow drRequest, string strReqMode, System.Func<UserNCTDetails, GenericResponse> fnUpdate)
        {
            UserNCTDetails objAdmin = new UserNCTDetails(GenericConfigManager.WEBADMIN_CONN_STRING);
            // nNCTId and nNCTUserId from the queue row tell the update method which request to
            // close.
            objAdmin.nNCTId = System.Convert.ToInt32(drRequest["nNCTId"]);
            objAdmin.nNCTUserId = System.Convert.ToInt32(drRequest["nNCTUserId"]);
            // The reason follows the mode: "Verified" for "A", "Proof missing" for anything else,
            // which the nomination test reads back from the rejected row.
            objAdmin.strReason = strReqMode == "A" ? "Verified" : "Proof missing";
            objAdmin.strReqMode = strReqMode;
            objAdmin.strModifiedBy = "ADMIN";
            // Each request type has its own update method, so the caller passes it in, e.g.
            // UpdatePendingHoldingModeStatus.
            return fnUpdate(objAdmin);
        }

        /// <summary>
        /// A request object acting as the client in group G1, with the client as its own modifier.
        /// </summary>
        private static UserNCTDetails ClientRequest(string strClientId)
        {
            UserNCTDetails objNCT = new UserNCTDetails(GenericConfigManager.WEBADMIN_CONN_STRING);
            objNCT.strUserId = strClientId;
            objNCT.strGroupId = "G1";
            objNCT.strModifiedBy = strClientId;
            return objNCT;
        }

        [Fact]
        public void PersonalDetailsChange_PendingThenAccepted_ShowsInProfile()
        {
            User objClient = new User();
            objClient.UserId = "I9C01";
            objClient.GroupId = "G1";
            objClient.Occupation = "02";
            objClient.TaxStatus = "01";
            objClient.AddressLine1 = "New Line 1";
            objClient.AddressLine2 = "New Line 2";
            objClient.AddressLine3 = "";
            objClient.City = "Nashik";
            objClient.State = "Maharashtra";
            objClient.Country = "India";
            objClient.PINCode = "422001";
            // Phone, mobile and e-mail are stored compressed, so comparisons uncompress them.
            objClient.Phone = GenericMethods.Compress("0253123456");
            objClient.MobileNo = GenericMethods.Compress("9876500001");
            objClient.EMailId = GenericMethods.Compress("i9c01@example.com");
            objClient.Fax = "";
            objClient.Reason = "Moved";
            objClient.EnteredBy = "I9C01";
            // Only saves the request; the live profile keeps the old address until it is accepted.
            Assert.True(objClient.SaveModifiedMFDetails().ResponseStatus);

            User objRequest = new User();
            objRequest.UserId = "I9C01";
            objRequest.GroupId = "G1";
            Assert.True(objRequest.GetModifiedMFDetails().ResponseStatus);
            Assert.Equal("New Line 1", objRequest.AddressLine1);
            Assert.Equal("Service", objRequest.OccupationDesc);
            Assert.Equal("9876500001", GenericMethods.UnCompress(objRequest.MobileNo));
            Assert.Equal("Pending", objRequest.RequestStatus);
            DataTable dtPending = objRequest.GetModifyPendingUserList().ResponseDataset.Tables[0];
            Assert.Contains(dtPending.AsEnumerable(), r => r["sUserId"].ToString() == "I9C01" && r["sTabName"].ToString() == "Contact");
            // While the request is pending, the live profile still shows the old address.
            Assert.Equal("Old Line 1", new User("I9C01", "G1").AddressLine1);

            // Accepting the contact request and writing the NCT change row are separate calls,
            // made in this order.
            Assert.True(User.AcceptModifyPendingContactDetails("I9C01", "G1", "Verified", "ADMIN").ResponseStatus);
            Assert.True(User.InsertUpdateWAUserNCTChanges("I9C01", "G1", "ADMIN").ResponseStatus);

            Assert.Equal("New Line 1", WebAdmin("SELECT sAddress1 FROM tbl_WAUser WHERE sLoginUserId = @p0", "I9C01"));
            User objProfile = new User("I9C01", "G1");
            Assert.Equal("New Line 1", objProfile.AddressLine1);
            Assert.Equal("Nashik", objProfile.City);
            Assert.Equal("Service", objProfile.OccupationDesc);
            Assert.Equal("i9c01@example.com", GenericMethods.UnCompress(objProfile.EMailId));
            // The change row written by InsertUpdateWAUserNCTChanges has bSent 0.
            Assert.Equal(0, System.Convert.ToInt32(WebAdmin("SELECT bSent FROM tbl_WAUserNCTChanges c JOIN tbl_WAUser u ON u.nWAUserId = c.nWAUserId WHERE u.sLoginUserId = @p0", "I9C01")));
            objRequest.GetModifiedMFDetails();
            // Read again, the request now reports Accepted.
            Assert.Equal("Accepted", objRequest.RequestStatus);
        }

        [Fact]
        public void ClientWithoutPhoneOrEmail_FormCheckAndChangeRequestLoad()
        {
            // I9C08 has no phone or e-mail, so validation fails; the message may repeat, but it is
            // the only distinct one.
            GenericResponse objCheck = new User("I9C08", "G1").ValidateUserContactMFDetails();
            Assert.Equal(new[] { "Please provide valid details" }, objCheck.Messages.Distinct());

            User objClient = new User();
            objClient.UserId = "I9C08";
            objClient.GroupId = "G1";
            objClient.AddressLine1 = "New Line 1";
            objClient.EnteredBy = "I9C08";
            // A request carrying only an address is still saved and read back, with an empty
            // mobile number.
            Assert.True(objClient.SaveModifiedMFDetails().ResponseStatus);
            Assert.True(objClient.GetModifiedMFDetails().ResponseStatus);
            Assert.Equal("New Line 1", objClient.AddressLine1);
            Assert.Empty(objClient.MobileNo);
        }

        [Fact]
        public void MFDetailsChange_RejectedDoesNotShow_AcceptedDoes()
        {
            User objClient = new User();
            objClient.UserId = "I9C02";
            objClient.GroupId = "G1";
            objClient.EnteredBy = "I9C02";
            objClient.MFGuardian = new UserApplicant { ApplicantFirstName = "Guard", ApplicantLastName = "Ian", ApplicantPANNo = "GHIJK1234L", ApplicantDOB = "01/01/1970", ApplicantRelation = "Father", ApplicantAddress = "G & Co, Pune" };
            objClient.MFNominee = new UserApplicant { ApplicantFirstName = "New", ApplicantLastName = "Nominee", ApplicantPANNo = "", ApplicantDOB = "05/05/2010", ApplicantRelation = "Daughter", ApplicantAddress = "Pune" };
            Assert.True(objClient.ModifyUserDetails().ResponseStatus);
            // Guardian and nominee changes wait in the pending list under tab "MF".
            Assert.Contains(objClient.GetModifyPendingUserList().ResponseDataset.Tables[0].AsEnumerable(), r => r["sUserId"].ToString() == "I9C02" && r["sTabName"].ToString() == "MF");

            // Rejection records status and reason on the request; the profile keeps the old
            // nominee, and no applicant with code MF-G is written.
            Assert.True(User.RejectModifyPendingUserDetails("I9C02", "G1", "Proof missing", "MF", "ADMIN").ResponseStatus);
            User objRequest = new User();
            objRequest.UserId = "I9C02";
            objRequest.GroupId = "G1";
            objRequest.GetModifiedMFDetails();
            Assert.Equal("Rejected", objRequest.MFDetailsRequestStatus);
            Assert.Equal("Proof missing", objRequest.MFDetailsReason);
            Assert.Equal("Old", new User("I9C02", "G1").MFNominee.ApplicantFirstName);
            Assert.Null(WebAdmin(SqlApplicant, "I9C02", "MF-G"));

            // The same object submits again, and accepting this second request applies both the
            // guardian and the nominee.
            Assert.True(objClient.ModifyUserDetails().ResponseStatus);
            Assert.True(User.AcceptModifyPendingMFDetails("I9C02", "G1", "Verified", "ADMIN").ResponseStatus);
            User objProfile = new User("I9C02", "G1");
            Assert.Equal("New", objProfile.MFNominee.ApplicantFirstName);
            Assert.Equal("Daughter", objProfile.MFNominee.ApplicantRelation);
            Assert.Equal("Guard", objProfile.MFGuardian.ApplicantFirstName);
            Assert.Equal("G & Co, Pune", objProfile.MFGuardian.ApplicantAddress);
        }

        [Fact]
        public void AcceptOrReject_WithNothingPending_Fails()
        {
            // CLIENT01 has nothing pending: accept fails with the MF144 message, reject fails too,
            // and writing the change row for an unknown user fails.
            GenericResponse objAccept = User.AcceptModifyPendingContactDetails("CLIENT01", "G1", "Verified", "ADMIN");
            Assert.False(objAccept.ResponseStatus);
            Assert.Equal(MsgManager.GetMsgCodeValue("MF144"), objAccept.Messages.Single());
            Assert.False(User.RejectModifyPendingUserDetails("CLIENT01", "G1", "No", "MF", "ADMIN").ResponseStatus);
            Assert.False(User.InsertUpdateWAUserNCTChanges("NOSUCH", "G1", "ADMIN").ResponseStatus);
        }

        [Fact]
        public void HoldingModeRequest_Approved_ChangesModeAndHolders()
        {
            // The master table lists five request types.
            Assert.Equal(5, new UserNCTDetails(GenericConfigManager.WEBADMIN_CONN_STRING).GetMasterNCTTypes().Tables[0].Rows.Count);
            UserNCTDetails objNCT = ClientRequest("I9C03");
            Assert.True(objNCT.SaveHoldingMode(0, "JO", "Second", "Holder", "PQRST1234U", true, "", "", "", false).ResponseStatus);
            // The requested mode JO is readable from the saved request before any approval.
            Assert.Equal("JO", objNCT.GetNCTHoldingModeDetails().Tables[0].Rows[0]["sHoldingMode"]);

            DataRow drRequest = PendingRequest("I9C03", 1);
            Assert.NotNull(drRequest);
            // Approving the type-1 request applies the mode and the second applicant to the
            // profile.
            Assert.True(Close(drRequest, "A", o => o.UpdatePendingHoldingModeStatus()).ResponseStatus);

            User objProfile = new User("I9C03", "G1");
            Assert.Equal("JO", objProfile.MFHoldingMode);
            Assert.Equal("Second", objProfile.MFSecondApplicant.ApplicantFirstName);
            // After approval the request is gone from the status-0 list and shows under status 1.
            Assert.Null(PendingRequest("I9C03", 1));
            Assert.NotNull(PendingRequest("I9C03", 1, 1));
            // A request already approved cannot be closed again.
            Assert.False(Close(drRequest, "R", o => o.UpdatePendingHoldingModeStatus()).ResponseStatus);
        }

        [Fact]
        public void DefaultBankRequest_Approved_MovesDefault()
        {
            UserNCTDetails objNCT = ClientRequest("I9C04");
            // Requests ICIC as the default bank; one request row is saved.
            Assert.True(objNCT.SaveBankDefaultModeDetails("ICIC", "900000000042", 1, "0").ResponseStatus);
            Assert.Equal(1, objNCT.GetNCTBankDetails().Tables[0].Rows.Count);

            // Approving the type-3 request moves the default to ICIC.
            Assert.True(Close(PendingRequest("I9C04", 3), "A", o => o.UpdatePendingBankDetailStatus()).ResponseStatus);

            const string strSql = "SELECT b.sBankId FROM tbl_WAUserBankDetails b JOIN tbl_WAUser u ON u.nWAUserId = b.nWAUserId WHERE u.sLoginUserId = @p0 AND b.bDefault = 1";
            Assert.Equal("ICIC", WebAdmin(strSql, "I9C04"));
            // In table 1 of the bank details, ICIC is the single account marked default.
            Assert.Equal("ICIC", objNCT.GetNCTBankDetails().Tables[1].AsEnumerable().Single(r => System.Convert.ToBoolean(r["bDefault"]))["sBankId"]);
            Assert.Equal("ICIC", new User("I9C04", "G1").BankDetails.Single(b => b.IsDefault).BankId);
        }

        [Fact]
        public void NominationRequest_Rejected_KeepsOldNominee()
        {
            UserNCTDetails objNCT = ClientRequest("I9C05");
            Assert.True(objNCT.SaveNCTNominationDetails("Rita", "Nine", "Daughter", "", "06/06/2012", "Pune", "13/12/2026",
                                                        "Ravi", "Nine", "VWXYZ1234A", "01/01/1975", "Pune").ResponseStatus);
            Assert.Equal("Rita", objNCT.GetNCTNomineeDetails().Tables[0].Rows[0]["sNomFirstName"]);

            // Rejects the type-4 request; its reason is read back below from the status-2 row.
            Assert.True(Close(PendingRequest("I9C05", 4), "R", o => o.UpdatePendingNominationStatus()).ResponseStatus);

            User objProfile = new User("I9C05", "G1");
            Assert.Equal("Old", objProfile.MFNominee.ApplicantFirstName);
            // After rejection the guardian's first name is empty or null.
            Assert.Equal("", objProfile.MFGuardian.ApplicantFirstName ?? "");
            DataRow drRejected = PendingRequest("I9C05", 4, 2);
            Assert.Equal("Proof missing", drRejected["sReason"]);
        }

        [Fact]
        public void ContactRequest_Approved_ShowsInProfile()
        {
            UserNCTDetails objNCT = ClientRequest("I9C06");
            Assert.True(objNCT.SaveNCTContactDetails("Flat 6", "Road 6", "", "Nagpur", "Maharashtra", "0712123456", "440001",
                                                     "9876500006", "i9c06@example.com", "", "01").ResponseStatus);
            DataRow drSaved = objNCT.GetNCTContactDetails().Tables[0].Rows[0];
            // The saved mobile number is compressed bytes.
            Assert.Equal("9876500006", GenericMethods.UnCompress((byte[])drSaved["sMobileNo"]));

            // A client sees only its own requests in the queue.
            UserNCTDetails objOwn = ClientRequest("I9C06");
            objOwn.nNCTTypeId = 0;
            // With type 0 and the client's own id, every queue row returned belongs to I9C06.
            Assert.Equal("I9C06", objOwn.GetNCTPendingNCT("", false).Tables[0].AsEnumerable().Select(r => r["sUserId"].ToString()).Distinct().Single());

            // Approving the type-5 request writes the new city and address into tbl_WAUser.
            Assert.True(Close(PendingRequest("I9C06", 5), "A", o => o.UpdatePendingContactDetailStatus()).ResponseStatus);

            Assert.Equal("Nagpur", WebAdmin("SELECT sCity FROM tbl_WAUser WHERE sLoginUserId = @p0", "I9C06"));
            User objProfile = new User("I9C06", "G1");
            Assert.Equal("Flat 6", objProfile.AddressLine1);
            Assert.Equal("i9c06@example.com", GenericMethods.UnCompress(objProfile.EMailId));
        }

        [Fact]
        public void DividendRequest_Approved_SwitchesHoldingOption()
        {
            UserNCTDetails objNCT = ClientRequest("I9C07");
            // I9C07 has two unit holdings.
            Assert.Equal(2, objNCT.GetNCTUnitHoldings().Tables[0].Rows.Count);
            DataSet dsDetail = objNCT.GetUnitHodlingDetail(102, "AMC1", "AEF", "DP");
            Assert.Equal("F9070001", dsDetail.Tables[0].Rows[0]["sFolioNo"]);
            // Table 1 of the detail for scheme 102 lists scheme codes 101 and 103.
            Assert.Equal(new[] { 101, 103 }, dsDetail.Tables[1].AsEnumerable().Select(r => System.Convert.ToInt32(r["nModSchemeCode"])).ToArray());

            // Requests moving folio F9070001 from scheme 102 to 103; the detail's table 2 then
            // holds one row.
            Assert.True(objNCT.SaveNCTDividendDetails(103, 102, 1, "F9070001").ResponseStatus);
            Assert.Single(objNCT.GetUnitHodlingDetail(102, "AMC1", "AEF", "DP").Tables[2].Rows);

            Assert.True(Close(PendingRequest("I9C07", 2), "A", o => o.UpdatePendingDividendOption()).ResponseStatus);

            // After approval the folio's scheme code in tbl_WANCTUnitHoldings is 103.
            Assert.Equal(103, System.Convert.ToInt32(WebAdmin("SELECT h.nSchemeCode FROM tbl_WANCTUnitHoldings h JOIN tbl_WAUser u ON u.nWAUserId = h.nWAUserId WHERE u.sLoginUserId = @p0 AND h.sFolioNo = @p1", "I9C07", "F9070001")));
        }
    }
}
