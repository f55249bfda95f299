/*
 * Inert IProxyConfiguration reached through Default. Every getter returns a fixed value (the
 * Default proxy type, a null server address, false flags and empty credentials), and every setter
 * discards its value, so settings written here are lost.
 */
using System;

namespace Dranoro.Supervisor.Core.Licensing
{
    public sealed class ProxyConfiguration : IProxyConfiguration
    {
        // ### IProxyConfiguration Implementation ###
        public static IProxyConfiguration Default
        {
            // Creates the one instance on the first read and hands back the same object after
            // that; the private constructor blocks other instances.
            get
            {
                if (_default == null)
                {
                    _default = new ProxyConfiguration();
                }

                return _default;
            }
        }

        public ProxyType Type
        {
            get { return ProxyType.Default; }
            set { }
        }

        public Uri ServerUri
        {
            get
            {
                // Returns null, not an empty Uri, so callers must check before using it.
                return null;
            }
            set { }
        }

        public bool RequiresAuthentication
        {
            get { return false; }
            set { }
        }

        public bool UseStoredCredentials
        {
            get
            {
                return false;
            }
            set { }
        }

        public string Username
        {
            get { return string.Empty; }
            set { }
        }

        public string Password
        {
            get { return string.Empty; }
            set { }
        }

        // ### Constructors ###
        private ProxyConfiguration() { }

        // ### Members ###
        private static ProxyConfiguration _default = null;
    }
}
