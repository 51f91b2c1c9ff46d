/*
 * Runs the fund paths through FundUpload.SaveUploadedData, with tables of UserId, GroupId, Product
 * and Amount: upload ids 1 and 2 allocate, 4 and 5 withdraw. It also covers
 * FundUpload.SaveUploaded for bank template mapping, and the clsPGFundAllocation, User and
 * AdminUser helpers. Results are checked in the PG database and in the order-manager database
 * derived from the ODIN connection string. For ODIN withdrawals they are also checked in the MSMQ
 * queue at PGConfigManager.PG_MSMQ_PATH. Rejects come back in Tables[0] keyed by ClientId and are
 * read through Error. The tests depend on seeded users, balances and requests, and on ManagerIP
 * having a registered manager.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Messaging;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using Xunit;
using static UserBL.Tests.TestHost;

namespace UserBL.Tests
{
    /// <summary>
    /// Fund uploads, the PG allocation helper and the order manager's queue, balances, reports,
    /// funds views and RMS requests. Users I11OD1, I11OD2 (ODIN), I11NO1 and, for the reports, I11RP1.
    /// </summary>
    public class FundsTests
    {
        private const string ManagerIP = "10.11.0.1";

        public FundsTests()
        {
            TestHost.Init();
        }

        /// <summary>The order-manager database of the test users, next to the ODIN database.</summary>
        private static string ManagerConn
        {
            // Relies on the database name appearing as "ODIN;" in the connection string. Without
            // it the string comes back unchanged and the manager checks would read the ODIN
            // database.
            get { return GenericConfigManager.ODIN_CONN_STRING.Replace("ODIN;", "OMDB;"); }
        }

        /// <summary>
        /// Cells are positional, so each row array needs four values in the order UserId, GroupId,
        /// Product, Amount.
        /// </summary>
        private static DataTable Upload(params string[][] arrRows)
        {
            DataTable dtDetails = new DataTable();
            foreach (string strCol in new[] { "UserId", "GroupId", "Product", "Amount" })
                dtDetails.Columns.Add(strCol);
            foreach (string[] arrRow in arrRows)
                dtDetails.Rows.Add(arrRow);
            return dtDetails;
        }

        /// <summary>
        /// Empty table with the ClientId, GroupId and ErrorMessage columns, handed to each fund
        /// upload.
        /// </summary>
        private static DataTable Result()
        {
            DataTable dtResult = new DataTable();
            dtResult.Columns.Add("ClientId");
            dtResult.Columns.Add("GroupId");
            dtResult.Columns.Add("ErrorMessage");
            return dtResult;
        }

        /// <summary>
        /// Gives the reject message of the first row for a client, or null when the client has no
        /// reject row. A null result is how an accepted row is asserted.
        /// </summary>
        private static string Error(GenericResponse objResponse, string strClientId)
        {
            DataRow drRow = objResponse.ResponseDataset.Tables[0].Select("ClientId = '" + strClientId + "'").FirstOrDefault();
            return drRow == null ? null : drRow["ErrorMessage"].ToString();
        }

        [Fact]
        public void AllocationUpload_ODINUsers_BooksInPGAndManagerAndReportsRejectedRows()
        {
            AdminUser objAdmin = new AdminUser("ADMIN", "HO");
            // Both uploads below start in one second, so they share the batch key.
            while (DateTime.Now.Millisecond > 100)
                System.Threading.Thread.Sleep(10);
            // The wait above sleeps in 10 ms steps until the millisecond part is at most 100,
            // leaving about 900 ms of that second for both uploads. I11OD1's mf 250 is booked,
            // I11OD2's IPO row is refused by the manager, and I11ZZ is not a user.
            GenericResponse objResponse = FundUpload.SaveUploadedData("1", Upload(
                new[] { "I11OD1", "I11G", "mf", "250" },
                new[] { "I11OD2", "I11G", "IPO", "100" },
                new[] { "I11ZZ", "I11G", "MF", "10" }), objAdmin, Result(), ManagerConn, ManagerIP);

            Assert.Null(Error(objResponse, "I11OD1"));
            Assert.Equal("User does not exist", Error(objResponse, "I11ZZ"));
            // The manager's booking status comes back with the result.
            Assert.Equal("Client not found in the order manager", Error(objResponse, "I11OD2"));
            // The MF row lands on product code 8. A balance of 1250 after this 250 row implies
            // 1000 before it, and the manager holds 250 as FA rows.
            Assert.Equal(1250m, Convert.ToDecimal(Scalar(GenericConfigManager.PG_CONN_STRING, "SELECT nBalance FROM tbl_PGClientBalance WHERE sClientId = 'I11OD1' AND nProductCode = 8")));
            Assert.Equal(250m, Convert.ToDecimal(Scalar(ManagerConn, "SELECT SUM(nAmount) FROM tbl_OMFundAllocation WHERE sClientId = 'I11OD1' AND sTransType = 'FA'")));

            // A second upload by the same admin in that second books only its own row.
            FundUpload.SaveUploadedData("1", Upload(new[] { "I11OD1", "I11G", "MF", "20" }), objAdmin, Result(), ManagerConn, ManagerIP);
            // PG goes 1250 + 20 = 1270 and the manager 250 + 20 = 270. So the shared batch key did
            // not book the first upload's rows again.
            Assert.Equal(1270m, Convert.ToDecimal(Scalar(GenericConfigManager.PG_CONN_STRING, "SELECT nBalance FROM tbl_PGClientBalance WHERE sClientId = 'I11OD1' AND nProductCode = 8")));
            Assert.Equal(270m, Convert.ToDecimal(Scalar(ManagerConn, "SELECT SUM(nAmount) FROM tbl_OMFundAllocation WHERE sClientId = 'I11OD1' AND sTransType = 'FA'")));
        }

        [Fact]
        public void AllocationUpload_NonODINUser_BooksInPGAndReportsInvalidRow()
        {
            // No manager connection or IP is given for a non-ODIN user. IPO 300.50 books under
            // product code 7, and the MF row of -5 is rejected.
            GenericResponse objResponse = FundUpload.SaveUploadedData("2", Upload(
                new[] { "I11NO1", "I11G", "IPO", "300.50" },
                new[] { "I11NO1", "I11G", "MF", "-5" }), new AdminUser("ADMIN", "HO"), Result(), string.Empty, string.Empty);

            // The exact match, including " | ", shows the -5 row has only this one message.
            Assert.Equal("Amount can not be less than or equal zero | ", Error(objResponse, "I11NO1"));
            Assert.Equal(300.50m, Convert.ToDecimal(Scalar(GenericConfigManager.PG_CONN_STRING, "SELECT nBalance FROM tbl_PGClientBalance WHERE sClientId = 'I11NO1' AND nProductCode = 7")));
        }

        [Fact]
        public void WithdrawalUpload_ODINUser_SendsEachPeriodicityToTheManagersQueue()
        {
            // Upload id 4 withdraws with manager version 10.0.0.2. I11OD1 equity 1000 is accepted,
            // I11OD2 gets the PG10 message, and Commodity is not set up for withdrawal.
            GenericResponse objResponse = FundUpload.SaveUploadedData("4", Upload(
                new[] { "I11OD1", "I11G", "equity", "1000" },
                new[] { "I11OD2", "I11G", "Equity", "10" },
                new[] { "I11OD1", "I11G", "Commodity", "10" }), new AdminUser("ADMIN", "HO"), Result(), ManagerConn, ManagerIP, "10.0.0.2");

            // Select without a sort keeps insertion order, so the Commodity reject is written
            // before I11OD2's PG10 reject.
            DataRow[] arrErrors = objResponse.ResponseDataset.Tables[0].Select();
            Assert.Equal(2, arrErrors.Length);
            Assert.Equal("Product not configured for Fund withdrawal | ", arrErrors[0]["ErrorMessage"]);
            Assert.Equal("I11OD2", arrErrors[1]["ClientId"]);
            Assert.Equal(MsgManager.GetMsgCodeValue("PG10"), arrErrors[1]["ErrorMessage"]);
            // The accepted withdrawal is held in PG as pending P with the amount negated, 1000
            // becoming -1000. Its reference finds the matching row in the manager database.
            string strTxnRefNo = Convert.ToString(Scalar(GenericConfigManager.PG_CONN_STRING, "SELECT sTxnRefNo FROM tbl_PGFundWithdrawalRequest WHERE sClientId = 'I11OD1' AND sStatus = 'P' AND nAmount = -1000"));
            Assert.False(string.IsNullOrEmpty(strTxnRefNo));
            Assert.Equal("P", Scalar(ManagerConn, "SELECT sStatus FROM tbl_OMFundWithdrawalRequest WHERE sTxnRefNo = '" + strTxnRefNo + "'"));

            // Manager version 10.0.0.2 layout: dealer id @76, GW RMS no @144, amount @170.
            using (MessageQueue objQueue = new MessageQueue(PGConfigManager.PG_MSMQ_PATH))
            {
                // One withdrawal yields two messages, told apart by the suffixes _0 and _1 on the
                // GW RMS number.
                for (int i = 0; i < 2; i++)
                {
                    byte[] arrMessage = null;
                    // Receive removes each message it reads, so other messages are dropped until
                    // the expected GW RMS number turns up. If nothing arrives within five seconds,
                    // Receive throws and the test fails.
                    while (arrMessage == null)
                    {
                        MemoryStream msBody = new MemoryStream();
                        Stream stBody = objQueue.Receive(TimeSpan.FromSeconds(5)).BodyStream;
                        stBody.Position = 0;
                        stBody.CopyTo(msBody);
                        // The 26 bytes from offset 144 hold the GW RMS number padded with NUL
                        // bytes, which TrimEnd removes before comparing.
                        string strGWRmsNo = System.Text.Encoding.ASCII.GetString(msBody.ToArray(), 144, 26).TrimEnd('\0');
                        if (strGWRmsNo == "GW11_" + strTxnRefNo + "_" + i)
                            arrMessage = msBody.ToArray();
                    }
                    // Each message is a fixed 443-byte frame starting with the nine ASCII
                    // characters of ManagerIP.
                    Assert.Equal(443, arrMessage.Length);
                    Assert.Equal(ManagerIP, System.Text.Encoding.ASCII.GetString(arrMessage, 0, 9));
                    Assert.Equal("I11OD1", System.Text.Encoding.ASCII.GetString(arrMessage, 76, 6));
                    // The int at offset 114 counts from 1, so message i carries i + 1.
                    Assert.Equal(i + 1, BitConverter.ToInt32(arrMessage, 114));
                    // The amount is a double at offset 170, negated and scaled by 100, so a
                    // withdrawal of 1000 becomes -100000.
                    Assert.Equal(-100000d, BitConverter.ToDouble(arrMessage, 170));
                }
            }
        }

        [Fact]
        public void WithdrawalUpload_ManagerNotRunning_BooksNothing()
        {
            GenericResponse objResponse = FundUpload.SaveUploadedData("4", Upload(new[] { "I11OD1", "I11G", "Equity", "10" }),
                new AdminUser("ADMIN", "HO"), Result(), ManagerConn, "10.11.0.2", "10.0.0.2");

            // The refusal comes on a row with an empty ClientId, not per client, and no -10
            // request is stored.
            Assert.Equal("Service is not running. Please contact administrator", Error(objResponse, string.Empty));
            Assert.Equal(0L, Convert.ToInt64(Scalar(GenericConfigManager.PG_CONN_STRING, "SELECT COUNT(*) FROM tbl_PGFundWithdrawalRequest WHERE sClientId = 'I11OD1' AND nAmount = -10")));
        }

        [Fact]
        public void WithdrawalUpload_NonODINUser_MovesMutualFundBalance()
        {
            // Upload id 5 for a non-ODIN user allows only IPO and MF. The mf row is accepted and
            // the Equity row rejected.
            GenericResponse objResponse = FundUpload.SaveUploadedData("5", Upload(
                new[] { "I11NO1", "I11G", "mf", "500" },
                new[] { "I11NO1", "I11G", "Equity", "10" }), new AdminUser("ADMIN", "HO"), Result(), string.Empty, string.Empty);

            Assert.Equal("Product cannot be other than IPO/MF | ", Error(objResponse, "I11NO1"));
            // After the 500 row, the MF balance under product code 8 reads 1500.
            Assert.Equal(1500m, Convert.ToDecimal(Scalar(GenericConfigManager.PG_CONN_STRING, "SELECT nBalance FROM tbl_PGClientBalance WHERE sClientId = 'I11NO1' AND nProductCode = 8")));
        }

        [Fact]
        public void GetFundWithdrawConfig_GivesCutOffPerProduct()
        {
            // Cut-off times come back one row per product, as text, 15:30 for product 1.
            GenericResponse objResponse = FundUpload.GetFundWithdrawConfig();

            Assert.True(objResponse.ResponseStatus);
            Assert.Equal("15:30", objResponse.ResponseDataset.Tables[0].Select("sProductId = '1'")[0]["dtCutOffTime"]);
        }

        [Fact]
        public void BankMappingUpload_MapsTemplateAndReportsInvalidRow()
        {
            DataTable dtDetails = new DataTable();
            foreach (string strCol in new[] { "UserId", "GroupId", "TemplateId" })
                dtDetails.Columns.Add(strCol);
            // I11NO1 maps cleanly, I11OD1 fails on the hyphen in TPL-11, and I11ZZ is not a user.
            dtDetails.Rows.Add("I11NO1", "I11G", "TPL11");
            dtDetails.Rows.Add("I11OD1", "I11G", "TPL-11");
            dtDetails.Rows.Add("I11ZZ", "I11G", "TPL11");

            // Upload id 3 goes through SaveUploaded, which takes no result table and no manager
            // arguments.
            GenericResponse objResponse = FundUpload.SaveUploaded("3", dtDetails, new AdminUser("ADMIN", "HO"));

            Assert.Equal("Template Id should contain only alphanumeric characters | ", Error(objResponse, "I11OD1"));
            Assert.Equal("User does not exist", Error(objResponse, "I11ZZ"));
            // Only the valid row reaches tbl_WAUserBankTemplateMapping.
            Assert.Equal("TPL11", Scalar(GenericConfigManager.WEBADMIN_CONN_STRING, "SELECT m.sTemplateId FROM tbl_WAUserBankTemplateMapping m JOIN tbl_WAUser u ON u.nWAUserId = m.nWAUserId WHERE u.sLoginUserId = 'I11NO1'"));
        }

        [Fact]
        public void BankMappingUpload_TwoAdminsAtOnce_EachGetsItsOwnResult()
        {
            DataTable dtFirst = Sheet(new[] { "UserId", "GroupId", "TemplateId" },
                new[] { "UserId=I11OD1", "GroupId=I11G", "TemplateId=TPL11" },
                new[] { "UserId=I11RP1", "GroupId=I11G", "TemplateId=TPL-A" },
                new[] { "UserId=I11ZA", "GroupId=I11G", "TemplateId=TPL11" });
            DataTable dtSecond = Sheet(new[] { "UserId", "GroupId", "TemplateId" },
                new[] { "UserId=I11OD2", "GroupId=I11G", "TemplateId=TPL11" },
                new[] { "UserId=I11NO1", "GroupId=I11G", "TemplateId=TPL-B" },
                new[] { "UserId=I11ZB", "GroupId=I11G", "TemplateId=TPL11" });
            AdminUser objFirst = new AdminUser("ADMIN", "HO"), objSecond = new AdminUser("BRADMIN", "BR01");
            // The barrier holds each task until both arrive, so the two SaveUploaded calls for
            // different admins start together.
            System.Threading.Barrier objStart = new System.Threading.Barrier(2);

            var tskFirst = System.Threading.Tasks.Task.Run(() => { objStart.SignalAndWait(); return FundUpload.SaveUploaded("3", dtFirst, objFirst); });
            var tskSecond = System.Threading.Tasks.Task.Run(() => { objStart.SignalAndWait(); return FundUpload.SaveUploaded("3", dtSecond, objSecond); });

            // Each admin's report holds its own two rejected rows and none of the other's.
            Assert.Equal(new[] { "I11RP1", "I11ZA" }, tskFirst.Result.ResponseDataset.Tables[0].Select("", "ClientId").Select(r => r["ClientId"].ToString()));
            // Reading Result waits for each task. Sorted by ClientId, each admin sees only its own
            // two rejects: a hyphenated template and an unknown user.
            Assert.Equal(new[] { "I11NO1", "I11ZB" }, tskSecond.Result.ResponseDataset.Tables[0].Select("", "ClientId").Select(r => r["ClientId"].ToString()));
        }

        [Fact]
        public void PGFundAllocation_ReferenceRequestsAndStatusInPGAndManager()
        {
            clsPGFundAllocation objAllocation = new clsPGFundAllocation();
            // Today as a yyyyMMdd number, used as both ends of the request date range.
            long nToday = Convert.ToInt64(DateTime.Now.ToString("yyyyMMdd"));

            // New withdrawal references start with W.
            Assert.StartsWith("W", objAllocation.UniqueRefrenceNo(GenericConfigManager.PG_CONN_STRING));
            // The status for ManagerIP, read from the WebAdmin database, is "0".
            Assert.Equal("0", objAllocation.GetManagerStatus(GenericConfigManager.WEBADMIN_CONN_STRING, ManagerIP));
            // I11OD1's pending (P) requests for today must include the seeded W11SEED.
            DataTable dtRequests = objAllocation.GetFundWithdrawalRequests(GenericConfigManager.PG_CONN_STRING, "I11OD1", "I11G", nToday, nToday, "P", 1);
            Assert.Contains(dtRequests.Rows.Cast<DataRow>(), r => r["sTxnRefNo"].ToString() == "W11SEED");
            // Status R is set separately in PG and in the manager database. Each call returns
            // true, and both rows then read back as R.
            Assert.True(objAllocation.UpdateFundWithdrawalStatus(GenericConfigManager.PG_CONN_STRING, "I11OD1", "W11SEED", "R", 1));
            Assert.True(objAllocation.UpdateFundWithdrawalStatusInManager(ManagerConn, "I11OD1", "W11SEED", "R", 1));
            Assert.Equal("R", Scalar(GenericConfigManager.PG_CONN_STRING, "SELECT sStatus FROM tbl_PGFundWithdrawalRequest WHERE sTxnRefNo = 'W11SEED'"));
            Assert.Equal("R", Scalar(ManagerConn, "SELECT sStatus FROM tbl_OMFundWithdrawalRequest WHERE sTxnRefNo = 'W11SEED'"));
        }

        [Fact]
        public void BalanceAndLimits_UpdateThenRead()
        {
            string strODIN = GenericConfigManager.ODIN_CONN_STRING, strPG = GenericConfigManager.PG_CONN_STRING;

            // For product code 7, balance 450 and then limit 100 are written with mode O. The
            // balance is read back from both PG and ODIN.
            Assert.True(User.UpdateProductBalance(7, "I11OD1", 450, "I11G", strODIN, strPG, "O").ResponseStatus);
            Assert.True(User.UserLimitUpdate(7, "I11OD1", 100, "I11G", strODIN, strPG, "O").ResponseStatus);
            DataTable dtBalance = ((DataSet)User.GetProductBalance(7, "I11OD1", "A", "I11G", strPG).ResponseObject).Tables[0];
            Assert.Equal(450m, dtBalance.Rows[0]["nBalance"]);
            Assert.Equal(100m, dtBalance.Rows[0]["nLimit"]);
            Assert.Equal(450m, Convert.ToDecimal(Scalar(strODIN, "SELECT nBalance FROM tbl_ODINClientBalance WHERE sClientId = 'I11OD1' AND nProductCode = 7")));

            // AllUserLimitUpdate takes the product code as text. After it, the limit equals the
            // 450 balance in both PG and ODIN, up from 100.
            Assert.True(User.AllUserLimitUpdate("7", "I11OD1", strODIN, strPG).ResponseStatus);
            Assert.Equal(450m, Convert.ToDecimal(Scalar(strPG, "SELECT nLimit FROM tbl_PGClientBalance WHERE sClientId = 'I11OD1' AND nProductCode = 7")));
            Assert.Equal(450m, Convert.ToDecimal(Scalar(strODIN, "SELECT nLimit FROM tbl_ODINClientBalance WHERE sClientId = 'I11OD1' AND nProductCode = 7")));
        }

        [Fact]
        public void Reports_LedgerBalancesTransfersAndCSV()
        {
            string strPG = GenericConfigManager.PG_CONN_STRING, strToday = DateTime.Now.ToString("dd/MM/yyyy");

            // Asks for I11RP1's FT ledger entries above 100 for today, product 8, and expects the
            // seeded FT11001 as the first row.
            DataSet dsLedger = (DataSet)User.GetLedgerReport("I11RP1", "I11G", "FT", ">", 100, strToday, strToday, 8, strPG).ResponseObject;
            Assert.Equal("FT11001", dsLedger.Tables[0].Rows[0]["sTxnRefNo"]);
            // Type N returns the seeded UTR11001 as the first row.
            DataSet dsNEFT = (DataSet)User.GetNFTRTGSDetailsReport("I11RP1", "I11G", "N", strToday, strToday, strPG).ResponseObject;
            Assert.Equal("UTR11001", dsNEFT.Tables[0].Rows[0]["sUTRNo"]);
            // With bank HDFC, type FT, reference HDFC11001 and product 8, exactly one transfer
            // matches.
            DataSet dsTransfers = (DataSet)User.GetFundTransferReportDtls("I11RP1", "I11G", strToday, strToday, "HDFC", "FT", 0, "", "HDFC11001", "8", 0, strPG).ResponseObject;
            Assert.Equal(1, dsTransfers.Tables[0].Rows.Count);

            GenericResponse objBalances = User.GetBalanceDataForCSV(strPG);
            DataTable dtBalances = objBalances.ResponseDataset.Tables[0];
            // The CSV source has one column per product, and I11RP1 holds 2000 in MF.
            Assert.Equal(2000m, dtBalances.Select("sClientId = 'I11RP1'")[0]["MF"]);
            string strFile = Path.Combine(Path.GetTempPath(), "i11_balances.csv");
            User.ExportCSVFile(dtBalances.Select("sClientId = 'I11RP1'").CopyToDataTable(), strFile);
            Assert.Equal("I11G,I11RP1,150.00,2000.00", File.ReadAllLines(strFile)[1]);
        }

        [Fact]
        public void FundsViews_PeriodicitiesFundsSegmentsAndGroupCode()
        {
            string strODIN = GenericConfigManager.ODIN_CONN_STRING;

            // I11OD1 has two periodicities, matching the two queue messages per withdrawal.
            Assert.Equal(2, AdminUser.GetPeriodicites(strODIN, "I11OD1", "I11G").Rows.Count);
            // With last argument 1, the funds view totals 6000, with 1000 under Mutual Fund.
            DataTable dtFunds = AdminUser.GetFundsView(strODIN, "I11OD1", "I11G", 1);
            Assert.Equal(6000m, dtFunds.Rows[0]["Total"]);
            Assert.Equal(1000m, dtFunds.Rows[0]["Mutual Fund"]);
            Assert.Equal("Margin Used", AdminUser.GetAdvancedFundsView(strODIN, "I11OD1", "I11G", 1).Rows[1]["Description"]);
            // The non-ODIN view reads PG only. Its 2150 total equals 150 + 2000 from the CSV row.
            Assert.Equal(2150m, AdminUser.GetNonOdinUserFundsView(GenericConfigManager.PG_CONN_STRING, "I11RP1", "I11G").Rows[0]["Total"]);
            Assert.Equal("NSE Derivatives", AdminUser.GetSegmentForMarginReport(strODIN, "I11OD1", "I11G").Rows[1]["sSegmentName"]);
            Assert.Equal("GC11", AdminUser.GetGroupCode("I11OD1", "I11G", strODIN).Tables[0].Rows[0]["sGroupCode"]);
        }

        [Fact]
        public void RMSRequests_AnsweredByTheManagerAndMarginReportReportsTheQueueWrite()
        {
            string strODIN = GenericConfigManager.ODIN_CONN_STRING;
            // Local private queue whose name starts with the DB_PREFIX environment variable.
            string strQueue = @".\private$\" + Environment.GetEnvironmentVariable("DB_PREFIX") + "rmsqs";

            // Request type 3 is written to the queue, returning Y, and recorded once in
            // tbl_RMSRequest.
            Assert.Equal("Y", AdminUser.GenerateRMSQSRequest(strODIN, "I11OD1", "I11G", "DL11", "GC11", 3, strQueue, "9.1.0.5"));
            Assert.Equal(1L, Convert.ToInt64(Scalar(strODIN, "SELECT COUNT(*) FROM tbl_RMSRequest WHERE sUserId = 'I11OD1' AND nRequestType = 3")));

            // With the four-character dealer code DL11, the margin report request is written and
            // returns Y.
            Assert.Equal("Y", AdminUser.GenerateRMSQSReqForMarginReport(strODIN, "I11OD1", "I11G", "DL11", "GC11", strQueue, "9.1.0.5", 1, 3, 1));
            // A dealer code running past the 38-byte frame is not written.
            Assert.Equal("N", AdminUser.GenerateRMSQSReqForMarginReport(strODIN, "I11OD1", "I11G", "DEALERCODE1234", "GC11", strQueue, "9.1.0.5", 1, 3, 1));
        }
    }
}
