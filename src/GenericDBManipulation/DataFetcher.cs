using System;
using System.Data;
using System.Data.SqlClient;

namespace LORVETRO.GenericDBManipulation
{
    /// <summary>
    /// Runs T-SQL text on one open connection. Each call reports through iRetVal: 0 when it ran,
    /// -1 with the error text in strErrMsg when it failed.
    /// </summary>
    public class DataFetcher
    {
        private readonly SqlConnection objConnection;

        public DataFetcher(string strConnString)
        {
            objConnection = new SqlConnection(strConnString);
        }

        /// <summary>
        /// True while the connection is open.
        /// </summary>
        public bool IsConnected
        {
            get { return objConnection.State == ConnectionState.Open; }
        }

        /// <summary>
        /// The first result table of the query; iTimeout in seconds, 0 for the default.
        /// </summary>
        public DataTable ExecuteTable(string strQuery, ref int iRetVal, ref string strErrMsg, int iTimeout)
        {
            DataTable dtResult = new DataTable();
            Run(strQuery, ref iRetVal, ref strErrMsg, iTimeout, cmd => new SqlDataAdapter(cmd).Fill(dtResult));
            return dtResult;
        }

        public object ExecuteScalar(string strQuery, ref int iRetVal, ref string strErrMsg)
        {
            object objResult = null;
            Run(strQuery, ref iRetVal, ref strErrMsg, 0, cmd => objResult = cmd.ExecuteScalar());
            return objResult;
        }

        public int ExecuteQuery(string strQuery, ref int iRetVal, ref string strErrMsg)
        {
            int iRows = 0;
            Run(strQuery, ref iRetVal, ref strErrMsg, 0, cmd => iRows = cmd.ExecuteNonQuery());
            return iRows;
        }

        public void CloseConnection()
        {
            objConnection.Close();
        }

        private void Run(string strQuery, ref int iRetVal, ref string strErrMsg, int iTimeout, Action<SqlCommand> actRun)
        {
            try
            {
                if (!IsConnected)
                    objConnection.Open();
                using (SqlCommand objCommand = new SqlCommand(strQuery, objConnection))
                {
                    if (iTimeout > 0)
                        objCommand.CommandTimeout = iTimeout;
                    actRun(objCommand);
                }
                iRetVal = 0;
                strErrMsg = string.Empty;
            }
            catch (Exception ex)
            {
                iRetVal = -1;
                strErrMsg = ex.Message;
            }
        }
    }
}
