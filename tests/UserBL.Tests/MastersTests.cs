/*
 * Exercises the master-data loaders and the web cache that holds them, using the WebAdmin
 * connection after TestHost.Init. The AdminMaster and UserMaster builders are checked for content.
 * The UserMaster getters are checked to fill HttpContext.Current.Cache once and then serve the
 * same object. The forgot-password and fund-transfer settings are listed, saved and read back, and
 * a forgot-password save must drop its cached list. The offline fund-transfer check and the Member
 * add, edit and read cycle end the class.
 */
using System.Data;
using System.Linq;
using System.Web;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;

namespace UserBL.Tests
{
    /// <summary>
    /// Master data and its web cache, forgot-password and fund-transfer settings, the offline
    /// fund-transfer check and the IPO member master.
    /// </summary>
    public class MastersTests
    {
        public MastersTests()
        {
            TestHost.Init();
        }

        /// <summary>
        /// Runs a parameterless stored procedure on the WebAdmin connection and returns its first
        /// table, so saved values can be read without going through the class under test.
        /// </summary>
        private static DataTable Read(string strProcedure)
        {
            return DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet(strProcedure).Tables[0];
        }

        [Fact]
        public void AdminMaster_CreateMasterCache_GivesEachMaster()
        {
            // Each listed cache id must give a first table with rows; the assertion message names
            // the id that failed.
            foreach (int iId in new[] { 0, 2, 5, 10, 11, 15 })
                Assert.True(AdminMaster.CreateMasterCache(iId).Tables[0].Rows.Count > 0, "master " + iId);

            DataTable dtCity = AdminMaster.CreateMasterCache((int)GenericMethods.CacheID.CityState).Tables[0];
            // Single throws if Pune is missing or appears twice, so the city rows must be unique
            // by description.
            DataRow drPune = dtCity.Select("sCityDesc = 'Pune'").Single();
            Assert.Equal("PUN", drPune["sCityCode"]);
            Assert.Equal("MH", drPune["sStateMappingCode"]);
            // An id with no master, such as 99, gives null rather than an empty set.
            Assert.Null(AdminMaster.CreateMasterCache(99));
        }

        [Fact]
        public void ProductAndScripMasters_ComeFromPGAndODIN()
        {
            DataTable dtProducts = AdminMaster.CreateProductMasterCache().Tables[0];
            Assert.Equal("MUTUAL FUND", dtProducts.Select("sProductId = '8'").Single()["sProductName"]);

            DataTable dtScrips = AdminMaster.CreateEQScripsMasterCache().Tables[0];
            // The symbols are compared as a sequence, so they must also come back in this order.
            Assert.Equal(new[] { "HDFCBANK", "RELIANCE", "TCS" }, dtScrips.Rows.Cast<DataRow>().Select(dr => (string)dr["sSymbol"]));
        }

        [Fact]
        public void UserMaster_GettersLoadOnceIntoTheWebCache()
        {
            // Removing the keys first makes each getter below read the database and fill the
            // cache, instead of reusing a table left by another test.
            string[] arrKeys = { "BankMaster", "BankAccTypeMaster", "RoleMaster", "StatusMaster", "ClientTypeMaster", "DPMaster" };
            foreach (string strKey in arrKeys)
                UserMaster.RemoveCacheObject(strKey);

            DataTable dtBank = UserMaster.GetBankMasterFromCache();
            Assert.Contains("HDFC Bank", dtBank.Rows.Cast<DataRow>().Select(dr => (string)dr["sBankName"]));
            Assert.Equal(4, UserMaster.GetAccTypeMasterFromCache().Rows.Count);
            Assert.Equal(4, UserMaster.GetRoleMasterFromCache().Rows.Count);
            Assert.Equal(4, UserMaster.GetStatusMasterFromCache().Rows.Count);
            Assert.Equal(3, UserMaster.GetClientTypeMasterFromCache().Rows.Count);
            Assert.Equal(2, UserMaster.GetDPMasterFromCache().Rows.Count);
            // Every getter must have stored a DataTable under its own key.
            foreach (string strKey in arrKeys)
                Assert.IsType<DataTable>(HttpContext.Current.Cache[strKey]);
            // The second call is served by the cache: the same table comes back.
            Assert.Same(dtBank, UserMaster.GetBankMasterFromCache());
        }

        [Fact]
        public void UserMaster_CreateMasterCache_ReadsMFMasters()
        {
            DataTable dtAMCs = UserMaster.CreateMasterCache(1).Tables[0];
            Assert.Equal(new[] { "HDFCMF", "SBIMF" }, dtAMCs.Rows.Cast<DataRow>().Select(dr => (string)dr["sCode"]));
        }

        [Fact]
        public void AddAndRemoveCacheObject_AddKeepsTheFirstItem()
        {
            // Clearing the key first lets the first add below be the one that stays.
            UserMaster.RemoveCacheObject("I3Item");
            UserMaster.AddCacheObject("I3Item", "first");
            // A second add under an existing key leaves the first value in place.
            UserMaster.AddCacheObject("I3Item", "second");
            Assert.Equal("first", HttpContext.Current.Cache["I3Item"]);
            UserMaster.RemoveCacheObject("I3Item");
            Assert.Null(HttpContext.Current.Cache["I3Item"]);
        }

        [Fact]
        public void ForgotPwdSettings_ListsCachedAndSavesChange()
        {
            Assert.Equal(4, ForgotPwdSettings.GetForgotPasswordParamMasterList().ResponseDataset.Tables[0].Rows.Count);
            UserMaster.RemoveCacheObject("ForgotPwdParams");
            // With the cached list dropped, this call reads the database and stores its dataset
            // under ForgotPwdParams; Assert.Same shows that the cache holds that very object.
            GenericResponse objList = ForgotPwdSettings.GetForgotPasswordParamList();
            Assert.True(objList.ResponseStatus);
            Assert.Same(objList.ResponseDataset, HttpContext.Current.Cache["ForgotPwdParams"]);

            ForgotPwdSettings objSettings = new ForgotPwdSettings
            {
                Parameter1 = 2, DisplayName1 = "PAN", Parameter2 = 3, DisplayName2 = "Mobile No", Parameter3 = 0, DisplayName3 = "",
                SecretQuStatus = "ON", DisplayNameSec = "Secret question", CaptchaStatus = "OFF", AllowedChar = "@#", EnteredBy = "I3ADMIN"
            };
            // Updates the settings from the properties set above, with EnteredBy recorded on the
            // saved row.
            GenericResponse objSave = objSettings.UpdateForgotPwdParams();
            Assert.True(objSave.ResponseStatus);
            Assert.Equal("Settings Saved Sucessfully", objSave.Messages.Single());

            // The save drops the cached list: the next read gives the saved settings.
            Assert.Null(HttpContext.Current.Cache["ForgotPwdParams"]);
            // The fresh read goes to the database again, and row 0 holds the values saved above.
            DataRow drSaved = ForgotPwdSettings.GetForgotPasswordParamList().ResponseDataset.Tables[0].Rows[0];
            Assert.Equal("PAN", drSaved["sDisplayName1"]);
            Assert.Equal("Secret question", drSaved["sDisplayNameSec"]);
            Assert.Equal("I3ADMIN", drSaved["sEnteredBy"]);
        }

        [Fact]
        public void FundTransferSettings_ListsAndSavesChange()
        {
            Assert.Equal(3, FundTransferSettings.GetFundTransferParamMasterList().ResponseDataset.Tables[0].Rows.Count);
            Assert.Equal("Email Id", FundTransferSettings.GetFundTransferParamList().ResponseDataset.Tables[0].Rows[0]["sDisplayName1"]);

            FundTransferSettings objSettings = new FundTransferSettings
            {
                Parameter1 = 3, DisplayName1 = "PAN", Parameter2 = 2, DisplayName2 = "Mobile No", Disclaimer = "I3 disclaimer", EnteredBy = "I3ADMIN"
            };
            Assert.True(objSettings.UpdateFundTransParams().ResponseStatus);
            // Reads the saved row straight from stp_WAGetFundTransParams, so the check does not
            // depend on FundTransferSettings' own getter.
            DataRow drSaved = Read("stp_WAGetFundTransParams").Rows[0];
            Assert.Equal(3, drSaved["nParameter1"]);
            Assert.Equal("I3 disclaimer", drSaved["sDisclaimer"]);
        }

        [Fact]
        public void OfflineFundTransRequest_MatchesStoredCompressedDetails()
        {
            // The email, mobile and PAN must all match the details held for I3U01 in G1; on a
            // match the response has a single empty message.
            GenericResponse objOk = FundTransferSettings.OfflineFundTransRequest("I3U01", "G1", "i3u01@example.com", "9876500301", "DEFGH4567J");
            Assert.True(objOk.ResponseStatus);
            Assert.Equal("", objOk.Messages.Single());

            // Changing only the email is enough to fail the check.
            GenericResponse objBad = FundTransferSettings.OfflineFundTransRequest("I3U01", "G1", "other@example.com", "9876500301", "DEFGH4567J");
            Assert.False(objBad.ResponseStatus);
            Assert.Equal("Invalid details provided", objBad.Messages.Single());
        }

        [Fact]
        public void Member_AddGetEditAndDuplicate()
        {
            Member objMember = new Member(GenericConfigManager.WEBADMIN_CONN_STRING)
            {
                GroupID = "I3G", MemberCode = "I3M01", MemberName = "Syndicate One", SyndicateCode = "SYN1", EmailID = "m1@example.com",
                Address1 = "Street 1", PhoneNo1 = "0221234567", FaxNo1 = "0227654321"
            };
            // Mode "A" adds the member; on success the message is the text of code IPO1.
            GenericResponse objAdd = objMember.AddMember("A");
            Assert.True(objAdd.ResponseStatus);
            Assert.Equal(MsgManager.GetMsgCodeValue("IPO1"), objAdd.Messages.Single());

            // A separate instance, loaded by group id, shows that the values came from the
            // database and not from objMember.
            Member objRead = new Member(GenericConfigManager.WEBADMIN_CONN_STRING);
            Assert.True(objRead.GetMember("I3G").ResponseStatus);
            Assert.Equal("Syndicate One", objRead.MemberName);
            Assert.Equal("0227654321", objRead.FaxNo1);

            objMember.MemberName = "Syndicate Renamed";
            // Mode "E" edits the member with this code, and success gives IPO3.
            Assert.Equal(MsgManager.GetMsgCodeValue("IPO3"), objMember.AddMember("E").Messages.Single());
            objRead.GetMember("I3G");
            Assert.Equal("Syndicate Renamed", objRead.MemberName);

            // Adding a code that already exists fails with a fixed message.
            GenericResponse objDuplicate = objMember.AddMember("A");
            Assert.False(objDuplicate.ResponseStatus);
            Assert.Equal("Member code already exists", objDuplicate.Messages.Single());

            objMember.MemberCode = "I3M99";
            // Editing with a member code that has no stored member gives IPO4 instead of IPO3.
            Assert.Equal(MsgManager.GetMsgCodeValue("IPO4"), objMember.AddMember("E").Messages.Single());
        }
    }
}
