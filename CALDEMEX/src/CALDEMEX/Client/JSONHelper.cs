/*
 * Posts request objects as JSON to a versioned web API and turns failures into caller-chosen error
 * codes instead of exceptions. PostApiRequest builds the URL from the shared endpoint address,
 * checks reachability by DNS unless bypassed, posts through one cached HttpClient, waits up to
 * TimeOut, and reads and deserializes the body with Json.NET. The proxy settings decide how that
 * client is built, and setting a new proxy verifies it with a session-info request. Separate
 * helpers convert objects to and from JSON with DataContractJsonSerializer.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using CALDEMEX.Client.Contracts.RequestTypes;
using CALDEMEX.Client.Contracts.ResponseTypes;
using CALDEMEX.Common.Services;
using CALDEMEX.Common.ErrorCodeEnums;
using Newtonsoft.Json;


namespace CALDEMEX.Client
{
    /// <summary>
    /// Shared static state: one HttpClient built from the proxy configuration that is current when
    /// it is first used.
    /// </summary>
    internal sealed class JSONHelper
    {
        /// <summary>
        /// Shared by every request; built on first use and cleared only by ResetHttpClient.
        /// </summary>
        private static HttpClient httpClient;
        /// <summary>
        /// When true, IsInternetAvailable skips the DNS lookup and reports true.
        /// </summary>
        private static bool bypassNetworkDetection;
        private static string webApiEndPointAddress;
        private static int timeOut;
        /// <summary>
        /// Read only when the HttpClient is built, so it decides that client's handler.
        /// </summary>
        private static ProxyConfiguration currentProxyConfiguration;

        static JSONHelper()
        {
            // Milliseconds.
            timeOut = 15000;
        }

        /// <summary>
        /// The caller must give JSON whose root is an object that matches T's data contract.
        /// </summary>
        public static T DeserializeJson<T>(string json) where T : new()
        {
            // Encoded as UTF-8 to match the UTF-8-reading serializer.
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            MemoryStream memoryStream = new MemoryStream();
            using (StreamWriter streamWriter = new StreamWriter(memoryStream))
            {
                memoryStream.Write(bytes, 0, bytes.Length);
                // This instance only supplies the runtime type for the serializer; ReadObject
                // creates the returned object itself.
                T result = Activator.CreateInstance<T>();
                DataContractJsonSerializer dataContractJsonSerializer = new DataContractJsonSerializer(result.GetType());
                // Writing left the position at the end, so it is rewound before the serializer
                // reads.
                memoryStream.Position = 0L;
                return (T)((object)dataContractJsonSerializer.ReadObject(memoryStream));
            }
        }
        /// <summary>
        /// The serializer writes UTF-8, which the StreamReader reads by default.
        /// </summary>
        public static string SerializeJson(object value)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                new DataContractJsonSerializer(value.GetType()).WriteObject(memoryStream, value);
                // Rewound so the reader starts at the first written byte rather than at the end.
                memoryStream.Position = 0L;
                using (StreamReader streamReader = new StreamReader(memoryStream))
                    return streamReader.ReadToEnd();
            }
        }

        private static HttpClient HttpClientInstance
        {
            get
            {
                // The client is created lazily and cached. A later proxy change takes effect only
                // after ResetHttpClient.
                if (httpClient == null)
                {
                    // A custom handler is used only for a configuration that does not use the
                    // default proxy server; it also enables a fresh cookie container for this
                    // client.
                    if (currentProxyConfiguration != null && !currentProxyConfiguration.UseDefaultProxyServer)
                    {
                        httpClient = new HttpClient(new HttpClientHandler
                        {
                            CookieContainer = new CookieContainer(),
                            UseCookies = true,
                            UseDefaultCredentials = false,
                            Proxy = currentProxyConfiguration.CreateWebProxy(),
                            UseProxy = true
                        });
                    }
                    else
                    {
                        
                        // With no configuration, or one using the default proxy server, a plain
                        // HttpClient with default handler settings is used.
                        httpClient = new HttpClient();

                    }
                }
                return httpClient;
            }
        }
        internal static bool BypassNetworkDetection
        {
            get
            {
                return bypassNetworkDetection;
            }
            set
            {
                bypassNetworkDetection = value;
            }
        }
        internal static string WebApiEndPointAddress
        {
            get
            {
                return webApiEndPointAddress;
            }
            set
            {
                webApiEndPointAddress = value;
            }
        }
        internal static U PostApiRequest<T, U, V>(
            string endpoint_Version,
            string userType,
            T request, V defaultErrorCode,
            V errorCodeBase_Error_Client_InternetUnreachable,
            V errorCodeBase_Error_Server_InvalidResponse
          ) where T : BaseRequest where U : BaseResponse<V>, new()
        {
            // For example, endpoint_Version "1" and userType "GetSessionInfo" give the endpoint
            // address followed by "/v1/GetSessionInfo".
            string url = string.Format("{0}/v{1}/{2}", WebApiEndPointAddress, endpoint_Version, userType);
            // Unless network detection is bypassed, a test host name that does not resolve returns
            // the unreachable error code here.
            if (!IsInternetAvailable())
            {
                // The unreachable case returns a new U with a message and the caller's unreachable
                // code; no request is sent.
                U result = Activator.CreateInstance<U>();
                result.Error = "Internet connection could not be detected.";
                result.ErrorCode = errorCodeBase_Error_Client_InternetUnreachable;
                return result;
            }
            Task<HttpResponseMessage> task = null;
            try
            {
                task = HttpClientInstance.PostAsJsonAsync<T>(url, request);
                // If the wait times out, task.Result below blocks until the request completes
                // anyway.
                task.Wait(TimeOut);
                // Any status other than 200 counts as an error, including other 2xx codes such as
                // 201.
                if (task.Result != null && task.Result.StatusCode != HttpStatusCode.OK)
                {
                    U result = Activator.CreateInstance<U>();
                    // For example, a 404 reply gives the message ending "HTTP StatusCode (404)
                    // NotFound".
                    result.Error = "Unexpected result from the CALDEMEX Server. HTTP StatusCode (" + (int)task.Result.StatusCode + ") " + task.Result.StatusCode;
                    result.ErrorCode = errorCodeBase_Error_Server_InvalidResponse;
                    return result;
                }
            }
            catch (Exception ex)
            {
                // Faults, including those wrapped in AggregateException, are returned as an error
                // code with the nested messages instead of being thrown.
                string exceptionMessage = GetExceptionMessage(ex);
                U result = Activator.CreateInstance<U>();
                result.Error = exceptionMessage;
                result.ErrorCode = errorCodeBase_Error_Server_InvalidResponse;
                return result;
            }
            string msg;
            // Reached only after a 200 response, and the body is read to the end before it is
            // parsed.
            using (Task<Stream> t = task.Result.Content.ReadAsStreamAsync())
            {
                t.Wait();
                msg = new StreamReader(t.Result).ReadToEnd();
            }
            // We always expecting objects being returned (not object[]) so deserialize object only
            object deserializedBaseResponse = JsonConvert.DeserializeObject(msg, typeof(U));
            // A body of "null" deserializes to null, so callers can get null back.
            return (U)deserializedBaseResponse;
        }
        /// <summary>
        /// Walks the chain of inner exceptions recursively, nesting each message in parentheses.
        /// </summary>
        internal static string GetExceptionMessage(Exception exception)
        {
            if (exception.InnerException == null)
            {
                return exception.Message;
            }
            // Example: outer "A" with inner "B" gives "A (B)".
            return exception.Message + " (" + GetExceptionMessage(exception.InnerException) + ")";
        }

        internal static bool IsInternetAvailable()
        {
            // Short-circuits, so the DNS lookup runs only when detection is not bypassed.
            return BypassNetworkDetection || CanResolveTestHost();
        }
        private static bool CanResolveTestHost()
        {
            try
            {
                // Reachability is judged only by whether this public host name resolves; no
                // connection is opened.
                IPAddress[] addresses = Dns.GetHostAddresses("www.google.com");
                // Throws when no address is returned; the catch then returns false.
                if (addresses[0].ToString().Length > 6)
                {
                    return true;
                }
                return false;
            }
            catch
            {
              

                // Any DNS failure is reported as no internet rather than thrown.
                return false;
            }
        }
        internal static void ResetHttpClient()
        {
            // The next use of HttpClientInstance builds a new client from the proxy configuration
            // current at that time.
            httpClient = null;
        }
        /// <summary>
        /// Milliseconds, passed to the wait on each post; 15000 unless changed.
        /// </summary>
        public static int TimeOut
        {
            get
            {
                return timeOut;
            }
            set
            {
                timeOut = value;
            }
        }
        private static void VerifyProxyConnection()
        {
            GetSessionInfoRequest request = new GetSessionInfoRequest();
            // The response is discarded, so the proxy setter fails only when an exception escapes
            // PostApiRequest, such as one from reading or parsing the body; error codes in a
            // returned response do not make it fail.
            PostApiRequest<GetSessionInfoRequest, GetSessionInfoResponse, CheckLoginResponseErrorCodeEnum>("1", "GetSessionInfo", request, CheckLoginResponseErrorCodeEnum.NotLoggedIn, CheckLoginResponseErrorCodeEnum.InternetDetectionFailed, CheckLoginResponseErrorCodeEnum.InvalidResponseFromCALDEMEXService);

        }
        public static ProxyConfiguration ProxyConfiguration
        {
            get
            {
                return currentProxyConfiguration;
            }
            set
            {
                // The new configuration is applied before it is verified, because the verification
                // request goes through it. On failure the previous one is restored and the error
                // is thrown as an ArgumentException.
                ProxyConfiguration previous = currentProxyConfiguration;
                try
                {
                    // A null value leaves the current configuration unchanged.
                    if (value != null)
                    {
                        currentProxyConfiguration = value;
                        VerifyProxyConnection();
                        // Credentials are stored only after verification succeeded; if saving
                        // throws, the previous configuration is restored like any other failure.
                        if (value.Credentials != null && value.Credentials.StoreCredentials)
                        {
                            value.Credentials.SaveCredentials(value.Url);
                        }
                    }
                }
                catch (Exception ex)
                {
                    currentProxyConfiguration = previous;
                    throw new ArgumentException("There was an error verifying the proxy configuration. " + GetExceptionMessage(ex));
                }
            }
        }
    }
}
