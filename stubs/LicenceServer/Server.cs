// Stand-in for the CALDEMEX licence web service, which can't be had here. A small HTTP server on
// 127.0.0.1 (port from the caller) answering the operations the client posts as JSON: sign-in
// accepts only the account it was started with; check-out, check-in and refresh are always
// refused, and the one licence it lists has no seat available. It never grants a licence.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LicenceServer
{
    public sealed class Server
    {
        private static readonly Guid ListedLicenseId = new Guid("00000000-0000-0000-0000-000000000001");

        private readonly HttpListener listener = new HttpListener();
        private readonly string userName;
        private readonly string password;
        private volatile bool signedIn;

        public Server(int port, string userName, string password)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            this.userName = userName;
            this.password = password;
        }

        /// <summary>
        /// Arguments: port, user name, password. Runs until Enter.
        /// </summary>
        public static void Main(string[] args)
        {
            Server server = new Server(int.Parse(args[0]), args[1], args[2]);
            server.Start();
            Console.WriteLine("Licence server stand-in on http://127.0.0.1:{0}/ - press Enter to stop.", args[0]);
            Console.ReadLine();
            server.Stop();
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }

                try
                {
                    Answer(context);
                }
                catch (Exception)
                {
                    context.Response.Abort();
                }
            }
        }

        /// <summary>
        /// The operation is the last segment of the path: the client posts to root/v1/Operation.
        /// </summary>
        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string operation = request.Url.Segments[request.Url.Segments.Length - 1];
            if (request.HttpMethod != "POST")
            {
                Reply(context, 404, null);
                return;
            }

            JObject body;
            try
            {
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = JObject.Parse(reader.ReadToEnd());
            }
            catch (JsonException)
            {
                Reply(context, 400, null);
                return;
            }
            object answer = Operate(operation, body);
            Reply(context, answer == null ? 404 : 200, answer == null ? null : JsonConvert.SerializeObject(answer));
        }

        /// <summary>
        /// Error codes are the values of the client's error enums of each operation; null for an
        /// unknown operation.
        /// </summary>
        private object Operate(string operation, JObject body)
        {
            switch (operation)
            {
                case "AuthenticateLogin":
                    signedIn = (string)body["UserName"] == userName && (string)body["Password"] == password;
                    if (signedIn)
                        return new { ErrorCode = 0, IsAuthenticated = true };
                    return new { ErrorCode = 5, Error = "Invalid user name or password.", IsAuthenticated = false };
                case "GetSessionInfo":
                    if (signedIn)
                        return new { ErrorCode = 0, UserName = userName };
                    return new { ErrorCode = 2, Error = "Not logged in." };
                case "Logoff":
                    signedIn = false;
                    return new { ErrorCode = 0, IsLoggedOff = true };
                case "ListLicenses":
                    if ((bool?)body["IncludeUnavailableLicenses"] != true)
                        return new { ErrorCode = 0, Licenses = new object[0] };
                    // LicenseType 1 is Floating, LicenseTermType 2 is Subscription.
                    return new { ErrorCode = 0, Licenses = new[] { new { Id = ListedLicenseId, LicenseDefinitionName = "Floating", NumberOfSeatsAvailable = 0, LicenseType = 1, LicenseTermType = 2, IsPerpetual = false, AutoCheckInDefault = false } } };
                case "CheckOut":
                    if ((Guid?)body["LicenseId"] == ListedLicenseId)
                        return new { ErrorCode = 2, Error = "No seats available." };
                    return new { ErrorCode = 4, Error = "No matching license." };
                case "CheckIn":
                    return new { ErrorCode = 3, Error = "Check out not found." };
                case "Refresh":
                    return new { ErrorCode = 5, Error = "No check out found." };
                case "CanAccessLicense":
                    return new { ErrorCode = 0, CanAccessLicense = false };
                default:
                    return null;
            }
        }

        private static void Reply(HttpListenerContext context, int status, string json)
        {
            context.Response.StatusCode = status;
            if (json != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(json);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            context.Response.Close();
        }
    }
}
