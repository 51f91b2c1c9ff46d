// Stand-in for Enterprise Library's Data Access Block (Microsoft.Practices.EnterpriseLibrary.Data),
// which no package registry serves. It holds only the members the library calls and runs every
// stored procedure for real through System.Data.SqlClient, values passed by position.
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    /// <summary>
    /// Makes a Database for a connection string.
    /// </summary>
    public static class DatabaseFactory
    {
        public static Database CreateDatabase(string strConnectionString)
        {
            return new SqlDatabase(strConnectionString);
        }

        /// <summary>
        /// bIsConnectionString is always true here: the argument is the connection string itself.
        /// </summary>
        public static Database CreateDatabase(string strConnectionString, bool bIsConnectionString)
        {
            return new SqlDatabase(strConnectionString);
        }
    }

    /// <summary>
    /// Runs stored procedures on one database.
    /// </summary>
    public abstract class Database
    {
        protected Database(string strConnectionString)
        {
            ConnectionString = strConnectionString;
        }

        public string ConnectionString { get; private set; }

        /// <summary>
        /// A stored-procedure command with the values assigned to its parameters by position.
        /// </summary>
        public abstract DbCommand GetStoredProcCommand(string strProcedure, params object[] arrValues);

        protected abstract DbConnection CreateConnection();

        protected abstract DbDataAdapter CreateDataAdapter(DbCommand objCommand);

        public DataSet ExecuteDataSet(string strProcedure, params object[] arrValues)
        {
            using (DbCommand objCommand = GetStoredProcCommand(strProcedure, arrValues))
            {
                return ExecuteDataSet(objCommand);
            }
        }

        public DataSet ExecuteDataSet(DbCommand objCommand)
        {
            DataSet dsResult = new DataSet();
            Run(objCommand, cmd => CreateDataAdapter(cmd).Fill(dsResult));
            return dsResult;
        }

        public int ExecuteNonQuery(string strProcedure, params object[] arrValues)
        {
            using (DbCommand objCommand = GetStoredProcCommand(strProcedure, arrValues))
            {
                return ExecuteNonQuery(objCommand);
            }
        }

        public int ExecuteNonQuery(DbCommand objCommand)
        {
            int iRows = 0;
            Run(objCommand, cmd => iRows = cmd.ExecuteNonQuery());
            return iRows;
        }

        public object ExecuteScalar(string strProcedure, params object[] arrValues)
        {
            using (DbCommand objCommand = GetStoredProcCommand(strProcedure, arrValues))
            {
                return ExecuteScalar(objCommand);
            }
        }

        public object ExecuteScalar(DbCommand objCommand)
        {
            object objResult = null;
            Run(objCommand, cmd => objResult = cmd.ExecuteScalar());
            return objResult;
        }

        private void Run(DbCommand objCommand, Action<DbCommand> actRun)
        {
            using (DbConnection objConnection = CreateConnection())
            {
                objConnection.Open();
                objCommand.Connection = objConnection;
                actRun(objCommand);
            }
        }
    }

    /// <summary>
    /// A SQL Server database reached through System.Data.SqlClient.
    /// </summary>
    public class SqlDatabase : Database
    {
        public SqlDatabase(string strConnectionString) : base(strConnectionString)
        {
        }

        public override DbCommand GetStoredProcCommand(string strProcedure, params object[] arrValues)
        {
            SqlCommand objCommand = new SqlCommand(strProcedure) { CommandType = CommandType.StoredProcedure };
            foreach (object objValue in arrValues ?? new object[0])
            {
                // Unnamed parameters go by position; a char goes as a one-character string.
                object objSent = objValue is char ? objValue.ToString() : (objValue ?? DBNull.Value);
                objCommand.Parameters.Add(new SqlParameter { Value = objSent });
            }
            return objCommand;
        }

        protected override DbConnection CreateConnection()
        {
            return new SqlConnection(ConnectionString);
        }

        protected override DbDataAdapter CreateDataAdapter(DbCommand objCommand)
        {
            return new SqlDataAdapter((SqlCommand)objCommand);
        }
    }
}
