using System;
using System.IO;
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
    }
}
