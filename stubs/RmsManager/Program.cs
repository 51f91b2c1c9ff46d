// Stand-in for the ODIN RMS manager: reads the RMS recalculation requests that
// AdminUser.GenerateRMSQSRequest writes to its queue (the 97- or 99-byte frame) and records each
// request's transaction as done (nTransactionTypeId 1) in tbl_RMSRequest of the ODIN database,
// where stp_GetTransactionTypeId looks. It recalculates nothing. Other frames (the 38-byte margin
// report request) are read and dropped.
// Usage (under mono, MONO_MESSAGING_PROVIDER set to the RabbitMQ provider):
//   RmsManager.exe [queue path] [ODIN connection string]
// defaults: .\private$\rmsqs and the ODIN database through the SQL Server stand-in.
using System;
using System.Data.SqlClient;
using System.IO;
using System.Messaging;
using System.Text;

namespace RmsManager
{
    static class Program
    {
        static void Main(string[] args)
        {
            string strQueuePath = args.Length > 0 ? args[0] : @".\private$\rmsqs";
            string strConn = args.Length > 1 ? args[1] : "Data Source=127.0.0.1,14330;Initial Catalog=ODIN;User ID=sa;Password=standin;";
            Console.WriteLine("RMS manager stand-in reading " + strQueuePath);
            using (MessageQueue objQueue = new MessageQueue(strQueuePath))
            {
                while (true)
                {
                    byte[] arrFrame;
                    try
                    {
                        Message objMessage = objQueue.Receive(TimeSpan.FromSeconds(5));
                        MemoryStream msBody = new MemoryStream();
                        objMessage.BodyStream.Position = 0;
                        objMessage.BodyStream.CopyTo(msBody);
                        arrFrame = msBody.ToArray();
                    }
                    catch (MessageQueueException)
                    {
                        continue; // nothing arrived within the timeout
                    }
                    try
                    {
                        Record(strConn, arrFrame);
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine(ex);
                    }
                }
            }
        }

        /// <summary>The 99-byte frame has every field after the message code 2 bytes later than the 97-byte one.</summary>
        static void Record(string strConn, byte[] arrFrame)
        {
            if (arrFrame.Length != 97 && arrFrame.Length != 99)
                return;
            int iShift = arrFrame.Length == 99 ? 2 : 0;
            string strUserId = Text(arrFrame, 30 + iShift, 16);
            string strGroupId = Text(arrFrame, 52 + iShift, 16);
            int iRequestType = BitConverter.ToInt32(arrFrame, 68 + iShift);
            string strTranId = Text(arrFrame, 72 + iShift, arrFrame.Length - 72 - iShift);
            using (SqlConnection objConn = new SqlConnection(strConn))
            using (SqlCommand objCmd = new SqlCommand("REPLACE INTO tbl_RMSRequest (sTransactionId, sUserId, sGroupId, nRequestType, nTransactionTypeId) VALUES (@sTransactionId, @sUserId, @sGroupId, @nRequestType, 1)", objConn))
            {
                objCmd.Parameters.AddWithValue("@sTransactionId", strTranId);
                objCmd.Parameters.AddWithValue("@sUserId", strUserId);
                objCmd.Parameters.AddWithValue("@sGroupId", strGroupId);
                objCmd.Parameters.AddWithValue("@nRequestType", iRequestType);
                objConn.Open();
                objCmd.ExecuteNonQuery();
            }
            Console.WriteLine("answered " + strTranId);
        }

        static string Text(byte[] arrFrame, int iOffset, int iLength)
        {
            return Encoding.ASCII.GetString(arrFrame, iOffset, iLength).Split('\0')[0].Trim();
        }
    }
}
