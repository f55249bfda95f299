// Licensing example: starts the licence service stand-in on 127.0.0.1, asks the CALDEMEX provider
// for a licence (start, sign in, list, check out: refused) and the Sentinel provider for its key
// (none attached), printing each answer.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Dranoro.Supervisor.Core.Licensing;
using Dranoro.Supervisor.Core.Licensing.CALDEMEX;
using Dranoro.Supervisor.Core.Licensing.Sentinel;

namespace LicensingExample
{
    internal static class Program
    {
        private const string UserName = "user";
        private const string Password = "secret";

        private static void Main()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            LicenceServer.Server server = new LicenceServer.Server(port, UserName, Password);
            server.Start();
            try
            {
                // No outside name resolves here, so the client's network detection is skipped
                // (the switch is shared by every client in the process).
                ((CALDEMEX.Client.ILicenseManagement)new CALDEMEX.Client.LicenseManagement()).BypassNetworkDetection = true;
                Version version = new Version(3, 2);

                ILicenseProvider caldemex = new MiveLornseProvider(version, new Uri("http://127.0.0.1:" + port + "/"));
                Console.WriteLine(caldemex.FriendlyName + " start: " + caldemex.Initialise());
                caldemex.AuthenticationConfig.Username = UserName;
                caldemex.AuthenticationConfig.Password = Password;
                Console.WriteLine(caldemex.FriendlyName + " sign in: " + caldemex.Authenticate());
                ListLicensesResponse list = caldemex.ListLicenses();
                Console.WriteLine(caldemex.FriendlyName + " licences: " + list);
                foreach (ILicense licence in list.Licenses)
                {
                    Console.WriteLine("  " + licence.Name + ", " + licence.LicenseType + ", " + licence.TermType);
                }
                caldemex.LeaseConfig.SelectedLicense = list.Licenses.First();
                Console.WriteLine(caldemex.FriendlyName + " check out: " + caldemex.CheckOut());

                ILicenseProvider sentinel = new SentinelLicenseProvider(version);
                Console.WriteLine(sentinel.FriendlyName + " start: " + sentinel.Initialise().ToString().TrimEnd());
                Console.WriteLine(sentinel.FriendlyName + " licence: " + sentinel.CurrentLicense.Validate());
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
