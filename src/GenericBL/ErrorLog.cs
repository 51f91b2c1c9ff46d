using System;
using System.IO;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Appends errors to the day's log file in the folder that the ERROR_LOG_PATH setting names
    /// (the temp folder when unset).
    /// </summary>
    public static class ErrorLog
    {
        private static readonly object objLock = new object();

        /// <summary>
        /// Logs a message.
        /// </summary>
        public static void WriteLog(string strFileName, string strMethodName, string strMessage)
        {
            try
            {
                string strFolder = Settings.Get("ERROR_LOG_PATH");
                if (string.IsNullOrEmpty(strFolder))
                    strFolder = Path.GetTempPath();
                Directory.CreateDirectory(strFolder);
                string strPath = Path.Combine(strFolder, "UserBL_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
                lock (objLock)
                {
                    File.AppendAllText(strPath, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}: {3}{4}", DateTime.Now, strFileName, strMethodName, strMessage, Environment.NewLine));
                }
            }
            catch (Exception)
            {
                // Logging must never break the caller.
            }
        }

        /// <summary>
        /// Logs an exception, with its stack trace when bStackTrace is true.
        /// </summary>
        public static void WriteLog(string strFileName, string strMethodName, bool bStackTrace, Exception ex)
        {
            WriteLog(strFileName, strMethodName, ex == null ? string.Empty : (bStackTrace ? ex.ToString() : ex.Message));
        }
    }
}
