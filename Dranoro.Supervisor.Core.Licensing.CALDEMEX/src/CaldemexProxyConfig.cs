/*
 * Holds proxy settings for reaching the CALDEMEX service. The constructor starts with the default
 * proxy type, no authentication and empty credentials, while ServerUri stays null and
 * UseStoredCredentials false until set.
 */
using System;

namespace Dranoro.Supervisor.Core.Licensing.CALDEMEX
{
    class CaldemexProxyConfig : IProxyConfiguration
    {
        public CaldemexProxyConfig()
        {
            this.Type = ProxyType.Default;
            this.RequiresAuthentication = false;
            this.Username = string.Empty;
            this.Password = string.Empty;
        }

        #region IProxyConfiguration Members

        public ProxyType Type { get; set; }

        public Uri ServerUri { get; set; }

        public bool RequiresAuthentication { get; set; }

        public bool UseStoredCredentials { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        #endregion
    }
}
