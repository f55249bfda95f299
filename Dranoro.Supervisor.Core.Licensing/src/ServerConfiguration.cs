/*
 * Inert IServerConfiguration shared through Default. It reports no server support, marks itself
 * read-only, returns an empty host and port, and ignores assignments.
 */
namespace Dranoro.Supervisor.Core.Licensing
{
    public sealed class ServerConfiguration : IServerConfiguration
    {
        public static IServerConfiguration Default
        {
            get
            {
                if (_default == null)
                {
                    _default = new ServerConfiguration();
                }

                return _default;
            }
        }
        
        private static ServerConfiguration _default = null;

        private ServerConfiguration() { }

        public bool IsSupported
        {
            get { return false; }
        }

        public bool IsReadOnly
        {
            // True here, which matches the setters below, since they discard any value.
            get { return true; }
        }

        public string LicenseServerHost
        {
            get { return string.Empty; }
            set { }
        }

        public string LicenseServerPort
        {
            get { return string.Empty; }
            set { }
        }
    }
}
