using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Web;
using LORVETRO.GenericBL;
using Xunit;

// The tests share one database and the web host's context: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UserBL.Tests
{
    /// <summary>
    /// Does the web host's part: an HttpContext whose cache works outside a web server.
    /// </summary>
    public static class TestHost
    {
        private static readonly object objLock = new object();

        public static void Init()
        {
            lock (objLock)
            {
                if (AppDomain.CurrentDomain.GetData(".appVPath") == null)
                {
                    // The settings are read from the test's config before the web host's context
                    // takes the configuration over.
                    string strRead = GenericConfigManager.WEBADMIN_CONN_STRING;
                    AppDomain.CurrentDomain.SetData(".appVPath", "/");
                    AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
                }
                string strPrefix = Environment.GetEnvironmentVariable("DB_PREFIX");
                if (!string.IsNullOrEmpty(strPrefix) && !GenericConfigManager.WEBADMIN_CONN_STRING.Contains("Catalog=" + strPrefix))
                {
                    GenericConfigManager.WEBADMIN_CONN_STRING = GenericConfigManager.WEBADMIN_CONN_STRING.Replace("Catalog=", "Catalog=" + strPrefix);
                    GenericConfigManager.PG_CONN_STRING = GenericConfigManager.PG_CONN_STRING.Replace("Catalog=", "Catalog=" + strPrefix);
                    GenericConfigManager.ODIN_CONN_STRING = GenericConfigManager.ODIN_CONN_STRING.Replace("Catalog=", "Catalog=" + strPrefix);
                    GenericConfigManager.MF_CONN_STRING = GenericConfigManager.MF_CONN_STRING.Replace("Catalog=", "Catalog=" + strPrefix);
                }
                if (HttpContext.Current == null)
                    HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
            }
        }

        /// <summary>
        /// The first cell of what SQL text gives on a database (null when it gives no row); the values
        /// are bound as @p0, @p1, ... (null as DBNull).
        /// </summary>
        public static object Scalar(string strConnString, string strSql, params object[] arrValues)
        {
            using (SqlConnection objConn = new SqlConnection(strConnString))
            using (SqlCommand objCmd = new SqlCommand(strSql, objConn))
            {
                for (int i = 0; i < arrValues.Length; i++)
                    objCmd.Parameters.AddWithValue("@p" + i, arrValues[i] ?? DBNull.Value);
                objConn.Open();
                return objCmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Scalar on the web admin database.
        /// </summary>
        public static object WebAdmin(string strSql, params object[] arrValues)
        {
            return Scalar(GenericConfigManager.WEBADMIN_CONN_STRING, strSql, arrValues);
        }

        /// <summary>
        /// The rows SQL text gives on a database.
        /// </summary>
        public static DataTable Query(string strConnString, string strSql)
        {
            using (SqlConnection objConn = new SqlConnection(strConnString))
            using (SqlDataAdapter objAdapter = new SqlDataAdapter(strSql, objConn))
            {
                DataTable dt = new DataTable();
                objAdapter.Fill(dt);
                return dt;
            }
        }

        /// <summary>
        /// A sheet of string columns; each row is "column=value" pairs, the other cells empty.
        /// </summary>
        public static DataTable Sheet(string[] arrColumns, params string[][] arrRows)
        {
            DataTable dtSheet = new DataTable();
            foreach (string strColumn in arrColumns)
                dtSheet.Columns.Add(strColumn, typeof(string));
            foreach (string[] arrPairs in arrRows)
            {
                DataRow dr = dtSheet.NewRow();
                foreach (DataColumn dc in dtSheet.Columns)
                    dr[dc] = "";
                foreach (string strPair in arrPairs)
                {
                    int iAt = strPair.IndexOf('=');
                    dr[strPair.Substring(0, iAt)] = strPair.Substring(iAt + 1);
                }
                dtSheet.Rows.Add(dr);
            }
            return dtSheet;
        }

        /// <summary>
        /// The error message of the result row of a client (null if the client has none).
        /// </summary>
        public static string ErrorOf(GenericResponse objResponse, string strClientId)
        {
            foreach (DataRow dr in objResponse.ResponseDataset.Tables[0].Rows)
                if (Convert.ToString(dr[0]) == strClientId)
                    return Convert.ToString(dr["ErrorMessage"]);
            return null;
        }

        /// <summary>
        /// What the HTTP stand-in (stubs/HttpServices) answers at a path, e.g. "sso/requests".
        /// </summary>
        public static string StandIn(string strPath)
        {
            using (WebClient objClient = new WebClient())
                return objClient.DownloadString("http://127.0.0.1:18080/" + strPath);
        }
    }
}
