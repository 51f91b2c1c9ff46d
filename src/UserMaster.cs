using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;
using System.Web;


namespace LORVETRO.UserBL
{
    /// <summary>
    /// Store and Retrieve the MFSS Master information.
    /// </summary>
    public static class UserMaster
    {
        /// <summary>
        /// Creates the Cache (Dataset) containing All Masters from the database
        /// </summary>
        /// <returns></returns>
        public static DataSet CreateMasterCache(int iCacheItemId)
        {
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.MF_CONN_STRING);
            // The cache item id is passed positionally to the stored procedure, which picks which
            // master list to return.
            return db.ExecuteDataSet("stp_MFGetMasters", iCacheItemId);
        }

        /// <summary>
        /// Returns a datatable containing the BankMaster stored in Cache.
        /// If Unavailable in the cache, Then Recreates the Cache from Database 
        /// and then returns the datatable
        /// </summary>
        /// <returns></returns>
        public static DataTable GetBankMasterFromCache()
        {
            DataTable dtBankMaster;
            // Check-then-add without a lock: two requests can both miss and both load from the
            // database, and the second Cache.Add leaves the first entry in place.
            if (HttpContext.Current.Cache["BankMaster"] == null)
            {
                // Id 5 selects the bank master; each getter in this class uses its own id, for
                // example 10 for account types and 2 for roles.
                DataSet dsMaster = AdminMaster.CreateMasterCache(5);
                // Only the first table of the returned DataSet is cached; any further tables are
                // dropped.
                AddCacheObject("BankMaster", dsMaster.Tables[0]);
            }
            // Read back from the cache rather than using the loaded table, so the caller gets
            // whichever entry the cache kept.
            dtBankMaster = (DataTable)HttpContext.Current.Cache["BankMaster"];
            return dtBankMaster;
        }

        /// <summary>
        /// Returns a datatable containing the Bank account type Master stored in Cache.
        /// If Unavailable in the cache, Then Recreates the Cache from Database 
        /// and then returns the datatable
        /// </summary>
        /// <returns></returns>
        public static DataTable GetAccTypeMasterFromCache()
        {
            DataTable dtAccTypeMaster;
            if (HttpContext.Current.Cache["BankAccTypeMaster"] == null)
            {
                DataSet dsMaster = AdminMaster.CreateMasterCache(10);
                AddCacheObject("BankAccTypeMaster", dsMaster.Tables[0]);
            }

            dtAccTypeMaster = (DataTable)HttpContext.Current.Cache["BankAccTypeMaster"];
            return dtAccTypeMaster;
        }

        
        /// <summary>
        /// Returns a datatable containing the Role Master stored in Cache.
        /// If Unavailable in the cache, Then Recreates the Cache from Database 
        /// and then returns the datatable
        /// </summary>
        /// <returns></returns>
        public static DataTable GetRoleMasterFromCache()
        {
            DataTable dtRoleMaster;
            if (HttpContext.Current.Cache["RoleMaster"] == null)
            {
                DataSet dsMaster = AdminMaster.CreateMasterCache(2);
                AddCacheObject("RoleMaster", dsMaster.Tables[0]);
            }
            dtRoleMaster = (DataTable)HttpContext.Current.Cache["RoleMaster"];
            return dtRoleMaster;
        }

        /// <summary>
        /// Returns a datatable containing the Status Master stored in Cache 
        /// (Type of Status of a Transaction).
        /// If Unavailable in the cache, Then Recreates the Cache from Database 
        /// and then returns the datatable
        /// </summary>
        /// <returns></returns>
        public static DataTable GetStatusMasterFromCache()
        {
            DataTable dtStatusMaster;
            if (HttpContext.Current.Cache["StatusMaster"] == null)
            {
                // Id 0 selects the status master; zero is a real id here, not an "all" marker.
                DataSet dsMaster = AdminMaster.CreateMasterCache(0);
                AddCacheObject("StatusMaster", dsMaster.Tables[0]);
            }
            dtStatusMaster = (DataTable)HttpContext.Current.Cache["StatusMaster"];
            return dtStatusMaster;
        }

        /// <summary>
        /// Returns a datatable containing the Client Type Master stored in Cache 
        /// (Type of Clients like Individual(Single)/Joint).
        /// If Unavailable in the cache, Then Recreates the Cache from Database 
        /// and then returns the datatable
        /// </summary>
        /// <returns></returns>
        public static DataTable GetClientTypeMasterFromCache()
        {
            DataTable dtClientTypeMaster;
            if (HttpContext.Current.Cache["ClientTypeMaster"] == null)
            {
                DataSet dsMaster = AdminMaster.CreateMasterCache(11);
                AddCacheObject("ClientTypeMaster", dsMaster.Tables[0]);
            }
            dtClientTypeMaster = (DataTable)HttpContext.Current.Cache["ClientTypeMaster"];
            return dtClientTypeMaster;
        }

        /// <summary>
        /// Returns a datatable containing the DP Master stored in Cache.
        /// If Unavailable in the cache, Then Recreates the Cache from Database 
        /// and then returns the datatable
        /// </summary>
        /// <returns></returns>
        public static DataTable GetDPMasterFromCache()
        {
            DataTable dtDPMaster;
            if (HttpContext.Current.Cache["DPMaster"] == null)
            {
                DataSet dsMaster = AdminMaster.CreateMasterCache(15);
                AddCacheObject("DPMaster", dsMaster.Tables[0]);
            }
            dtDPMaster = (DataTable)HttpContext.Current.Cache["DPMaster"];
            return dtDPMaster;
        }
        /// <summary>
        /// Adds a given object in the Cache with a High Priority
        /// </summary>
        /// <param name="strCacheName"></param>
        /// <param name="objCacheItem"></param>
        public static void AddCacheObject(string strCacheName, object objCacheItem)
        {
            // Cache.Add does not replace an existing key, so a second add under the same name
            // keeps the old item; call RemoveCacheObject first to refresh it.
            HttpContext.Current.Cache.Add(
                            strCacheName,
                            objCacheItem,
                            null,
                            System.Web.Caching.Cache.NoAbsoluteExpiration,
                            System.Web.Caching.Cache.NoSlidingExpiration,
                            System.Web.Caching.CacheItemPriority.High,
                            null);
        }

        /// <summary>
        /// Removes the specific object that is searched in the Cache
        /// </summary>
        /// <param name="strCacheName"></param>
        public static void RemoveCacheObject(string strCacheName)
        {
            // Removing a key that is absent is skipped.
            if (HttpContext.Current.Cache[strCacheName] != null)
            {
                HttpContext.Current.Cache.Remove(strCacheName);
            }
        }

    }
}
