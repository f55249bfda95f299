/*
 * Holds proxy settings and their credentials, and builds a WebProxy from them. The Credentials
 * setter on ProxyConfiguration copies the current Url into the credentials as their store target.
 * SaveCredentials and UseStoredCredentials then hand that target to ns135.CredentialStore. Url
 * must therefore be set before Credentials is assigned, as the constructor does in each branch
 * that sets both.
 */
using System;
using System.Net;
using Microsoft.Win32;

namespace CALDEMEX.Client
{
    public class ProxyConfigurationCredentials
    {
        private bool useDefaultCredentials;
        /// <summary>
        /// Set only by ProxyConfiguration.Credentials, to the Url at the moment of assignment; a
        /// later change to Url does not update it.
        /// </summary>
        private string credentialStoreTarget;
        private bool storeCredentials;
        private string userName;
        private string password;
        private bool useStoredCredentials;

        /// <summary>
        /// Gets or sets a value indicating the if the default credentials are used.
        /// </summary>
        /// <value>
        /// <c>true</c> if it uses the current thread's user's default credentials otherwise, <c>false</c>.
        /// </value>
        public bool UseDefaultCredentials
        {
            get { return useDefaultCredentials; }
            set
            {
                useDefaultCredentials = value;
            }
        }
        internal string CrentialStoreTarget
        {
            get { return credentialStoreTarget; }
            set
            {
                credentialStoreTarget = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the proxy credentials should be stored.
        /// </summary>
        /// <value>
        /// 	<c>true</c> to save the credentials otherwise, <c>false</c>.
        /// </value>
        public bool StoreCredentials
        {
            get { return storeCredentials; }
            set
            {
                storeCredentials = value;
            }
        }
        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
            }
        }
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
            }
        }

        /// <summary>
        /// When explicit credentials are marked for storing and a target exists, the user name and
        /// password are passed to the store and method_2 is called. In every other case, including
        /// default credentials or an empty target, method_3 runs only when method_5 returns true.
        /// </summary>
        internal void SaveCredentials(string url)
        {
            ns135.CredentialStore store = new ns135.CredentialStore();
            store.Target = CrentialStoreTarget;
            if (!UseDefaultCredentials && StoreCredentials && !string.IsNullOrEmpty(CrentialStoreTarget))
            {
                store.Username = UserName;
                store.Password = Password;
                store.method_2();
                return;
            }
            if (store.method_5())
            {
                store.method_3();
            }
        }

        public bool UseStoredCredentials
        {
            get { return useStoredCredentials; }
            set
            {
                // Setting true loads Username and Password from the store for CrentialStoreTarget
                // through method_4 and overwrites any values already held. The target must be set
                // first, so this object has to be assigned to ProxyConfiguration.Credentials
                // beforehand. Setting false only clears the flag and keeps the current user name
                // and password.
                if (value)
                {
                    ns135.CredentialStore store = new ns135.CredentialStore();
                    store.Target = CrentialStoreTarget;
                    store.method_4();
                    UserName = store.Username;
                    Password = store.Password;
                }
                useStoredCredentials = value;
            }
        }
    }
    public class ProxyConfiguration
    {
        private bool useDefaultProxyServer;
        private string url;
        private ProxyConfigurationCredentials credentials;
        public ProxyConfiguration()
        {
        }
        /// <summary>
        /// The flags are checked in the order useDefaultProxy, useDefaultCredentials,
        /// useStoredProxyCredentials, and the first true one decides; the remaining arguments are
        /// then ignored. With useDefaultProxy, Url and Credentials stay null.
        /// </summary>
        public ProxyConfiguration(bool useDefaultProxy, string proxyUrl, bool useDefaultCredentials, bool useStoredProxyCredentials, string username, string password, bool storeCredentials)
        {
            if (useDefaultProxy)
            {
                this.UseDefaultProxyServer = true;
                return;
            }
            if (useDefaultCredentials)
            {
                this.Url = proxyUrl;
                this.UseDefaultProxyServer = false;
                this.Credentials = new ProxyConfigurationCredentials
                {
                    UseDefaultCredentials = true
                };
                return;
            }
            if (useStoredProxyCredentials)
            {
                this.Url = proxyUrl;
                this.UseDefaultProxyServer = false;
                // Credentials is assigned before UseStoredCredentials is set, because that setter
                // reads the store target which this assignment fills in from Url.
                this.Credentials = new ProxyConfigurationCredentials();
                this.Credentials.UseStoredCredentials = true;
                return;
            }
            this.Url = proxyUrl;
            this.UseDefaultProxyServer = false;
            this.Credentials = new ProxyConfigurationCredentials
            {
                UseDefaultCredentials = false,
                UserName = username,
                Password = password,
                StoreCredentials = storeCredentials
            };
        }
        public bool UseDefaultProxyServer
        {
            get
            {
                return this.useDefaultProxyServer;
            }
            set
            {
                this.useDefaultProxyServer = value;
            }
        }
        public string Url
        {
            get
            {
                return this.url;
            }
            set
            {
                this.url = value;
            }
        }
        public ProxyConfigurationCredentials Credentials
        {
            get
            {
                return this.credentials;
            }
            set
            {
                if (value != null)
                {
                    value.CrentialStoreTarget = this.Url;
                }
                this.credentials = value;
            }
        }
        /// <summary>
        /// Url must hold an absolute URI, since the Uri constructor throws on null or malformed
        /// text.
        /// </summary>
        internal WebProxy CreateWebProxy()
        {
            WebProxy webProxy = new WebProxy();
            webProxy.Address = new Uri(this.Url);
            // With no Credentials the proxy gets none. UseDefaultCredentials selects the current
            // user's credentials; otherwise the held user name and password are used.
            if (this.Credentials != null)
            {
                if (!this.Credentials.UseDefaultCredentials)
                {
                    webProxy.Credentials = new NetworkCredential
                    {
                        UserName = this.Credentials.UserName,
                        Password = this.Credentials.Password
                    };
                }
                else
                {
                    webProxy.UseDefaultCredentials = true;
                }
            }
            return webProxy;
        }
    }

}
