/*
 * Reads the host's configuration once into a single name-to-value table and hands it out through
 * typed accessors: text, on/off flags, integers with a default, and comma-separated lists. Each
 * manager class fills its static properties from those accessors when the class is first
 * initialized. A setting that is missing or cannot be parsed falls back to null, false, a given
 * default or an empty list. The properties all have setters, so the host can replace a value
 * later, but the table itself is never reloaded.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// The host's settings, read once: connection strings by name from connectionStrings,
    /// anything else from appSettings. The managers' values may be set by the host after.
    /// </summary>
    internal static class Settings
    {
        /// <summary>
        /// Filled once, when the class is initialized, so later edits to the configuration are not
        /// seen until the process restarts.
        /// </summary>
        private static readonly Dictionary<string, string> dicSettings = Load();

        private static Dictionary<string, string> Load()
        {
            // Uses the default key comparer, so lookups by name are case-sensitive.
            Dictionary<string, string> dicValues = new Dictionary<string, string>();
            // App settings go in first.
            foreach (string strKey in ConfigurationManager.AppSettings.AllKeys)
                dicValues[strKey] = ConfigurationManager.AppSettings[strKey];
            // Connection strings go in second, so one that shares a name with an app setting
            // overwrites that app setting's value.
            foreach (ConnectionStringSettings objConn in ConfigurationManager.ConnectionStrings)
                dicValues[objConn.Name] = objConn.ConnectionString;
            return dicValues;
        }

        internal static string Get(string strName)
        {
            string strValue;
            // A name that is not present gives null rather than an exception, and every typed
            // accessor below builds on this.
            return dicSettings.TryGetValue(strName, out strValue) ? strValue : null;
        }

        internal static bool GetBool(string strName)
        {
            string strValue = Get(strName);
            // Only "ON" or "true" count as true, in any letter case and with surrounding spaces
            // ignored. For example, " on " is true, while "1", "yes" or a missing setting are
            // false.
            return strValue != null && (strValue.Trim().Equals("ON", StringComparison.OrdinalIgnoreCase) || strValue.Trim().Equals("true", StringComparison.OrdinalIgnoreCase));
        }

        internal static int GetInt(string strName, int iDefault)
        {
            int iValue;
            // A missing setting gives null and int.TryParse rejects it, so the default is
            // returned. For example, an unset USERLIST_MAX_RECORDS, or one set to "abc", yields
            // 1000.
            return int.TryParse(Get(strName), out iValue) ? iValue : iDefault;
        }

        internal static Dictionary<string, string> GetList(string strName)
        {
            // "10.1, 10.2,,10.1" becomes the keys "10.1" and "10.2": empty entries are dropped,
            // each entry is trimmed, and Distinct removes repeats before ToDictionary, which would
            // throw on a duplicate key. Each key maps to itself, so callers use the result as a
            // set for lookups.
            return (Get(strName) ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim()).Distinct().ToDictionary(s => s, s => s);
        }
    }

    /// <summary>
    /// Settings shared by every part of the web admin.
    /// </summary>
    public static class GenericConfigManager
    {
        /// <summary>
        /// Set when GenericConfigManager is first initialized; a missing connection string stays
        /// null.
        /// </summary>
        public static string WEBADMIN_CONN_STRING { get; set; } = Settings.Get("WEBADMIN_CONN_STRING");
        public static string PG_CONN_STRING { get; set; } = Settings.Get("PG_CONN_STRING");
        public static string ODIN_CONN_STRING { get; set; } = Settings.Get("ODIN_CONN_STRING");
        public static string MF_CONN_STRING { get; set; } = Settings.Get("MF_CONN_STRING");
        /// <summary>
        /// When true, ErrorLog writes the whole stack trace of an exception.
        /// </summary>
        public static bool EXCEPTION_STACKTRACE_STATUS { get; set; } = Settings.GetBool("EXCEPTION_STACKTRACE_STATUS");
        public static bool IS_SSO_ENABLED { get; set; } = Settings.GetBool("IS_SSO_ENABLED");
        public static bool IS_SSO_UPDATE_FROM_WEBADMIN { get; set; } = Settings.GetBool("IS_SSO_UPDATE_FROM_WEBADMIN");
        /// <summary>
        /// Base URL of the SSO gateway.
        /// </summary>
        public static string SSO_HOST_IP_ADDRESS { get; set; } = Settings.Get("SSO_HOST_IP_ADDRESS");
        /// <summary>
        /// Falls back to "OFF" when unset, whereas most text settings here stay null.
        /// </summary>
        public static string SINGLEINTERFACE_ACTIVE_STATUS { get; set; } = Settings.Get("SINGLEINTERFACE_ACTIVE_STATUS") ?? "OFF";
        public static string VALIDATE_IPO_MF_ORDERS { get; set; } = Settings.Get("VALIDATE_IPO_MF_ORDERS");
        public static string EBUZZ_WA_USER_PREFIX_NEW_USER_REGS { get; set; } = Settings.Get("EBUZZ_WA_USER_PREFIX_NEW_USER_REGS");
        /// <summary>
        /// Manager versions (comma-separated in the setting) that take the longer RMS frame.
        /// </summary>
        public static Dictionary<string, string> MANAGER_VERSION_INTEGRATED_10X_LIST { get; set; } = Settings.GetList("MANAGER_VERSION_INTEGRATED_10X_LIST");
        /// <summary>
        /// Manager versions (comma-separated in the setting) from 10.x on.
        /// </summary>
        public static Dictionary<string, string> MANAGER_VERSION_10XPLUS_LIST { get; set; } = Settings.GetList("MANAGER_VERSION_10XPLUS_LIST");
    }

    /// <summary>
    /// Settings of the web admin's features and the servers it reaches.
    /// </summary>
    public static class ConfigManager
    {
        public static string XPLAZA_ACTIVE_STATUS { get; set; } = Settings.Get("XPLAZA_ACTIVE_STATUS");
        public static string RMS_MESSAGE_CODE { get; set; } = Settings.Get("RMS_MESSAGE_CODE");
        public static string RMS_DBPOLL_COUNT { get; set; } = Settings.Get("RMS_DBPOLL_COUNT");
        /// <summary>
        /// Defaults to "OFF" when the setting is absent.
        /// </summary>
        public static string USER_DATA_IN_REDIS_FLAG { get; set; } = Settings.Get("USER_DATA_IN_REDIS_FLAG") ?? "OFF";
        /// <summary>
        /// Base URL of the cache service, ending with "/".
        /// </summary>
        public static string CACHE_SERVICE_URL { get; set; } = Settings.Get("CACHE_SERVICE_URL");
        public static string NETNETADMIN_SCHEDULER_API_URL { get; set; } = Settings.Get("NETNETADMIN_SCHEDULER_API_URL");
        public static string NETNETADMIN_REST_API_LOGGING { get; set; } = Settings.Get("NETNETADMIN_REST_API_LOGGING");
        public static string TENANTID { get; set; } = Settings.Get("TENANTID");
        public static string DISALLOW_WITHDRAWAL_FROM_ODIN { get; set; } = Settings.Get("DISALLOW_WITHDRAWAL_FROM_ODIN");
        public static string IFSC { get; set; } = Settings.Get("IFSC");
        public static string CONST_SECONDLEVEL_AUTH_STATUS { get; set; } = Settings.Get("CONST_SECONDLEVEL_AUTH_STATUS");
        public static string PRODUCTTYPE_EXTENDEDEXPORT { get; set; } = Settings.Get("PRODUCTTYPE_EXTENDEDEXPORT");
        public static string APP_MPIN_EXPIRY_DAYS { get; set; } = Settings.Get("APP_MPIN_EXPIRY_DAYS");
        public static string BANNED_SCRIP_POPUP { get; set; } = Settings.Get("BANNED_SCRIP_POPUP");
        /// <summary>
        /// Falls back to an empty string rather than null, so callers can test its length without a
        /// null check; the same holds for the next property.
        /// </summary>
        public static string RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_PERCENTAGE { get; set; } = Settings.Get("RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_PERCENTAGE") ?? string.Empty;
        public static string RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_ABSOLUTE { get; set; } = Settings.Get("RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_ABSOLUTE") ?? string.Empty;
        public static string VTS_ACTIVATION { get; set; } = Settings.Get("VTS_ACTIVATION");
        public static string VTS_USER_ACTIVATION_LINK { get; set; } = Settings.Get("VTS_USER_ACTIVATION_LINK");
        public static string VTS_USER_DETAILS_URL { get; set; } = Settings.Get("VTS_USER_DETAILS_URL");
        public static string VTS_MANAGER_IP { get; set; } = Settings.Get("VTS_MANAGER_IP");
        /// <summary>
        /// Base URL of the SMS/mail gateway.
        /// </summary>
        public static string EBUZZ_GATEWAY_URL { get; set; } = Settings.Get("EBUZZ_GATEWAY_URL");
    }

    /// <summary>
    /// Settings of the admin screens.
    /// </summary>
    public static class AdminConfigManager
    {
        public static string CLIENTID_AUTOGENERATION_FLAG { get; set; } = Settings.Get("CLIENTID_AUTOGENERATION_FLAG") ?? "OFF";
        /// <summary>
        /// Unset or non-numeric values become 0.
        /// </summary>
        public static int BRANCH_LOCATOR_CONFIG { get; set; } = Settings.GetInt("BRANCH_LOCATOR_CONFIG", 0);
        /// <summary>
        /// Unset or non-numeric values become 1000.
        /// </summary>
        public static int USERLIST_MAX_RECORDS { get; set; } = Settings.GetInt("USERLIST_MAX_RECORDS", 1000);
        public static string NO_OF_SUPERADMIN_ALLOWED { get; set; } = Settings.Get("NO_OF_SUPERADMIN_ALLOWED");
    }

    /// <summary>
    /// Settings of the payment gateway.
    /// </summary>
    public static class PGConfigManager
    {
        public static string PRODUCTWISE_FUND_WITHDRAWAL_CUTOFF { get; set; } = Settings.Get("PRODUCTWISE_FUND_WITHDRAWAL_CUTOFF");
        public static string FUND_WITHDRAWAL_TOTAL_AMT_VIA_UPLOAD { get; set; } = Settings.Get("FUND_WITHDRAWAL_TOTAL_AMT_VIA_UPLOAD");
        public static string PG_FUNDALLOC_MSGCODE { get; set; } = Settings.Get("PG_FUNDALLOC_MSGCODE");
        /// <summary>
        /// Path of the order manager's queue for fund allocations.
        /// </summary>
        public static string PG_MSMQ_PATH { get; set; } = Settings.Get("PG_MSMQ_PATH");
    }

    /// <summary>
    /// Settings of the mutual-fund screens.
    /// </summary>
    public static class MFConfigManager
    {
        /// <summary>
        /// Both of these mutual-fund switches default to "OFF" when unset.
        /// </summary>
        public static string MF_FRANKLIN_OLD { get; set; } = Settings.Get("MF_FRANKLIN_OLD") ?? "OFF";
        public static string MF_KARVY_OLD { get; set; } = Settings.Get("MF_KARVY_OLD") ?? "OFF";
        /// <summary>
        /// False unless the setting reads "ON" or "true".
        /// </summary>
        public static bool IS_ONLY_RTA_DIRECT_TRANSFER_MODE { get; set; } = Settings.GetBool("IS_ONLY_RTA_DIRECT_TRANSFER_MODE");
    }
}
