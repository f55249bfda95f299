using System;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace ScientificComputing.Tests.Caldemex
{
    /// <summary>
    /// The licence service stand-in on a free loopback port, for all the licensing tests. The
    /// client's endpoint, HTTP client, bypass, proxy, fingerprint and stored credentials are
    /// static, so the collection runs alone and in order.
    /// </summary>
    public sealed class LicenceServerFixture : IDisposable
    {
        public const string UserName = "user";
        public const string Password = "secret";

        private readonly LicenceServer.Server server;

        public LicenceServerFixture()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new LicenceServer.Server(Port, UserName, Password);
            server.Start();
        }

        public int Port { get; }

        public string Address => "http://127.0.0.1:" + Port + "/";

        public void Dispose() => server.Stop();
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class LicenceServerCollection : ICollectionFixture<LicenceServerFixture>
    {
        public const string Name = "Licence server";
    }
}
