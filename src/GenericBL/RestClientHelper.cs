/*
 * Sends JSON requests over HTTP through one shared HttpClient and turns each reply body into a
 * typed object with Json.NET. The blocking Get and Post wrap the async methods, and every request
 * ends in SendAsync, which reads the body, logs it when the NETNETADMIN_REST_API_LOGGING setting
 * is "ON", and deserializes it. Failures surface differently by entry point: Get logs and returns
 * the default of T, Post rethrows unless asked to log, and CacheServiceGetAsync wraps the error in
 * a NodeResponse.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// The cache service's answer.
    /// </summary>
    public class NodeResponse
    {
        public bool isSuccess { get; set; }

        /// <summary>
        /// "e-404" when the cache does not hold the user.
        /// </summary>
        public string code { get; set; }

        public string message { get; set; }

        public object data { get; set; }
    }

    /// <summary>
    /// JSON over HTTP to the web admin's services.
    /// </summary>
    public static class RestClientHelper
    {
        /// <summary>
        /// All requests share this one client; a request that runs past 30 seconds throws, and the
        /// caller's handling decides the result.
        /// </summary>
        private static readonly HttpClient objClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Reads from the URL; a failed request is logged and the default of T comes back.
        /// </summary>
        public static T Get<T>(string strURL)
        {
            try
            {
                // Running the async call on a pool thread lets GetResult block without waiting on
                // the caller's synchronization context, and GetResult rethrows the original
                // exception rather than an AggregateException.
                return Task.Run(() => GetAsync<T>(strURL)).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("RestClientHelper.cs", "Get", "Failed request to " + strURL + " " + ex.Message);
                return default(T);
            }
        }

        /// <summary>
        /// Posts the body; a failed request is logged when bWriteFailedRequestInDB is true, and
        /// the default of T comes back.
        /// </summary>
        public static T Post<T>(string strURL, JObject objBody, bool bWriteFailedRequestInDB = false, Dictionary<string, string> dicHeaders = null)
        {
            // With bWriteFailedRequestInDB false, any exception from the request reaches this
            // method's caller.
            return Task.Run(() => PostAsync<T>(strURL, objBody, bWriteFailedRequestInDB, dicHeaders)).GetAwaiter().GetResult();
        }

        public static async Task<T> PostAsync<T>(string strURL, JObject objBody, bool bWriteFailedRequestInDB, Dictionary<string, string> dicHeaders = null)
        {
            using (HttpRequestMessage objRequest = new HttpRequestMessage(HttpMethod.Post, strURL))
            {
                // A null body is sent as the empty JSON object "{}".
                objRequest.Content = new StringContent(objBody == null ? "{}" : objBody.ToString(Formatting.None), Encoding.UTF8, "application/json");
                if (dicHeaders != null)
                {
                    foreach (KeyValuePair<string, string> kvHeader in dicHeaders)
                        objRequest.Headers.TryAddWithoutValidation(kvHeader.Key, kvHeader.Value);
                }
                try
                {
                    return await SendAsync<T>(objRequest).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // The bare throw keeps the original stack trace.
                    if (!bWriteFailedRequestInDB)
                        throw;
                    // The request body is read back from the content so that the log shows what
                    // was sent; the entry goes to the ErrorLog file.
                    ErrorLog.WriteLog("RestClientHelper.cs", "PostAsync", "Failed request to " + strURL + ": " + objRequest.Content.ReadAsStringAsync().Result + " " + ex.Message);
                    return default(T);
                }
            }
        }

        /// <summary>
        /// Reads from the cache service; a failure comes back as an unsuccessful NodeResponse.
        /// </summary>
        public static async Task<NodeResponse> CacheServiceGetAsync(string strURL)
        {
            try
            {
                return await GetAsync<NodeResponse>(strURL).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The code "e-500" sets a thrown request apart from the service's own "e-404"
                // answer.
                return new NodeResponse { isSuccess = false, code = "e-500", message = ex.Message };
            }
        }

        private static async Task<T> GetAsync<T>(string strURL)
        {
            using (HttpRequestMessage objRequest = new HttpRequestMessage(HttpMethod.Get, strURL))
            {
                return await SendAsync<T>(objRequest).ConfigureAwait(false);
            }
        }

        private static async Task<T> SendAsync<T>(HttpRequestMessage objRequest)
        {
            using (HttpResponseMessage objResponse = await objClient.SendAsync(objRequest).ConfigureAwait(false))
            {
                string strBody = await objResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                // The status code is not checked here: an error body is deserialized like any
                // other, and JSON that does not parse throws to the caller.
                if (ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON")
                    ErrorLog.WriteLog("RestClientHelper.cs", "SendAsync", objRequest.RequestUri + " " + (int)objResponse.StatusCode + " " + strBody);
                return JsonConvert.DeserializeObject<T>(strBody);
            }
        }
    }
}
