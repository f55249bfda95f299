/*
 * Contract for the proxy settings a provider uses: a ProxyType, the proxy server address, flags
 * for proxy authentication and for using stored credentials, and a username and password.
 * ProxyConfiguration is the inert default.
 */
using System;

namespace Dranoro.Supervisor.Core.Licensing
{
    public interface IProxyConfiguration
    { 
        // ***** Properties ***** 
        ProxyType Type
        {
            get;
            set;
        }

        Uri ServerUri
        {
            get;
            set;
        }

        bool RequiresAuthentication
        {
            get;
            set;
        }

        bool UseStoredCredentials
        {
            get;
            set;
        }

        string Username
        {
            get;
            set;
        }

        string Password
        {
            get;
            set;
        }
    }
}
