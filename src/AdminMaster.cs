using LORVETRO.GenericBL;
using LORVETRO.GenericDBManipulation;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Data;

namespace LORVETRO.UserBL
{
	/// <summary>
	/// Each loader returns null on failure, so callers must check for null before caching the
	/// result.
	/// </summary>
	public class AdminMaster
	{
		public static DataSet CreateMasterCache(int iCacheItemId)
		{
			DataSet result = null;
			try
			{
				Database database = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
				try
				{
					// A failed stored-procedure call is passed to the outer catch, which logs it.
					result = database.ExecuteDataSet("stp_WAGetAdminMasters", new object[]
					{
						iCacheItemId
					});
				}
				catch
				{
					result = null;
					throw;
				}
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog("AdminMaster", "CreateMasterCache", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
			}
			return result;
		}
		public static DataSet CreateProductMasterCache()
		{
			DataSet result = null;
			try
			{
				Database database = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true);
				try
				{
					// Passes an empty string as the only procedure parameter.
					result = database.ExecuteDataSet("stp_GetProducts", new object[]
					{
						""
					});
				}
				catch
				{
					result = null;
					throw;
				}
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog("AdminMaster", "CreateProductMasterCache", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
			}
			return result;
		}
		public static DataSet CreateEQScripsMasterCache()
		{
			DataSet result = null;
			try
			{
				Database database = DatabaseFactory.CreateDatabase(GenericConfigManager.ODIN_CONN_STRING, true);
				// There is no inner catch here; a failed procedure call is logged below and the
				// method returns null, as in the other two loaders.
				result = database.ExecuteDataSet("stp_ODINGetScripMasterForCollatral", new object[]
				{
					null,
					"",
					""
				});
			}
			catch (Exception ex)
			{
				ErrorLog.WriteLog("AdminMaster", "CreateEQScripsMasterCache", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
			}
			return result;
		}
	}
}
