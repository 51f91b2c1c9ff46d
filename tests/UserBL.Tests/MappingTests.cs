/*
 * Checks dealer–user mappings against the WebAdmin database that TestHost.Init sets up. A helper
 * builds the table that SaveUserDealerMappings takes, and the first test reads the saved links
 * back from the dealer side, the client side, GetConnectedUsers and the dealer's mapped retail
 * users. It then saves again to show that a save replaces the dealer's users. The second test
 * checks IsValidMappedUser and the result codes of ValidateClientIdAndProductAllowed against the
 * mapped retail users of the ADMIN login.
 */
using System.Data;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using Xunit;
using static UserBL.Tests.TestHost;

namespace UserBL.Tests
{
    /// <summary>
    /// Dealer–user mappings and mapped-user checks. The dealer is I8DLR.
    /// </summary>
    public class MappingTests
    {
        public MappingTests()
        {
            // xUnit creates a new instance for each test, so Init runs before every test in the
            // class.
            TestHost.Init();
        }

        /// <summary>
        /// Looks up the numeric nWAUserId for a login id, because the mapping getters below take
        /// this id and not the login id.
        /// </summary>
        private static int WAUserId(string strUserId)
        {
            return System.Convert.ToInt32(WebAdmin("SELECT nWAUserId FROM tbl_WAUser WHERE sLoginUserId = '" + strUserId + "'"));
        }

        /// <summary>
        /// Builds one row per user id, each tied to dealer I8DLR, group G1 and entered by ADMIN,
        /// all under the same transaction id. With no user ids the table still has its five columns
        /// but no rows.
        /// </summary>
        private static DataTable Mappings(string strTransactionId, params string[] arrUserIds)
        {
            DataTable dt = new DataTable();
            foreach (string strColumn in new[] { "sTransactionId", "sUserId", "sDealerId", "sGroupId", "sEnteredBy" })
                dt.Columns.Add(strColumn);
            foreach (string strUserId in arrUserIds)
                dt.Rows.Add(strTransactionId, strUserId, "I8DLR", "G1", "ADMIN");
            return dt;
        }

        [Fact]
        public void SavedMapping_ReadsBackFromBothSides()
        {
            string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;
            // The same 32 is passed again to GetConnectedUsers for the dealer, while the lookup
            // from the client side passes 8.
            Assert.True(User.SaveUserDealerMappings(strConn, Mappings("I8T1", "CLIENT01", "MFCLIENT"), 32).ResponseStatus);
            int nDealer = WAUserId("I8DLR"), nClient = WAUserId("CLIENT01");

            DataTable dtUsers = User.GetDealerUserMappings(strConn, nDealer.ToString(), "M").ResponseDataset.Tables[0];
            // Row order is checked as well: CLIENT01 must come first, then MFCLIENT.
            Assert.Equal(new object[] { "CLIENT01", "MFCLIENT" }, new[] { dtUsers.Rows[0]["sLoginUserId"], dtUsers.Rows[1]["sLoginUserId"] });
            DataTable dtDealers = User.GetUserDealerMappings(strConn, nClient).ResponseDataset.Tables[0];
            Assert.Equal("I8DLR", ((DataRow)Assert.Single(dtDealers.Rows))["sLoginUserId"]);
            // From the dealer side both mapped clients are connected; from the client side the
            // first connected user is the dealer.
            Assert.Equal(2, User.GetConnectedUsers(nDealer.ToString(), 32, strConn).ResponseDataset.Tables[0].Rows.Count);
            Assert.Equal("I8DLR", User.GetConnectedUsers(nClient.ToString(), 8, strConn).ResponseDataset.Tables[0].Rows[0]["sLoginUserId"]);
            // The signed-in dealer's mapped retail users are the clients mapped to it.
            Assert.Equal(2, AdminUser.GetAllMappedRetailUsers("I8DLR", "HO").Rows.Count);
            // "0" is the passing code here; the failing codes are traced in the second test.
            Assert.Equal("0", User.ValidateClientIdAndProductAllowed("CLIENT01", "G1", 2, AdminUser.GetAllMappedRetailUsersWithStatus("I8DLR", "HO")));

            // Saving again replaces the dealer's users.
            User.SaveUserDealerMappings(strConn, Mappings("I8T2", "MFCLIENT"), 32);
            // After the second save only MFCLIENT is still mapped, and CLIENT01 has lost its only
            // dealer, so its side reads empty.
            Assert.Equal("MFCLIENT", ((DataRow)Assert.Single(User.GetDealerUserMappings(strConn, nDealer.ToString(), "M").ResponseDataset.Tables[0].Rows))["sLoginUserId"]);
            Assert.Empty(User.GetUserDealerMappings(strConn, nClient).ResponseDataset.Tables[0].Rows);
        }

        [Fact]
        public void MappedUserChecks_OnTheAdminsMappedRetailUsers()
        {
            AdminUser objAdmin = new AdminUser("ADMIN", "HO");
            DataTable dtMapped = AdminUser.GetAllMappedRetailUsers("ADMIN", "HO");
            Assert.True(User.IsValidMappedUser(objAdmin, dtMapped, "I8M01", "BR01", "1", "10.8.8.1"));
            Assert.True(User.IsValidMappedUser(objAdmin, dtMapped, "I8M01", "BR01", "", ""));
            Assert.False(User.IsValidMappedUser(objAdmin, dtMapped, "I8M01", "BR01", "0", ""));
            Assert.False(User.IsValidMappedUser(objAdmin, dtMapped, "I8M01", "BR01", "1", "10.0.0.9"));
            // A group outside the admin's branches, and a deleted user, are not valid.
            Assert.False(User.IsValidMappedUser(objAdmin, dtMapped, "CLIENT01", "G1", "", ""));
            Assert.False(User.IsValidMappedUser(objAdmin, dtMapped, "I8M02", "BR01", "", ""));

            DataTable dtAll = AdminUser.GetAllMappedRetailUsersWithStatus("ADMIN", "HO");
            // The codes are: "0" when I8M01 has product 2, "-2" when it does not have product 4,
            // "-3" for the deleted I8M02, and "-1" for a client id that is not in the table.
            Assert.Equal("0", User.ValidateClientIdAndProductAllowed("I8M01", "BR01", 2, dtAll));
            Assert.Equal("-2", User.ValidateClientIdAndProductAllowed("I8M01", "BR01", 4, dtAll));
            Assert.Equal("-3", User.ValidateClientIdAndProductAllowed("I8M02", "BR01", 2, dtAll));
            Assert.Equal("-1", User.ValidateClientIdAndProductAllowed("NOSUCH", "BR01", 2, dtAll));
        }
    }
}
