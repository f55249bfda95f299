/*
 * Wraps the CALDEMEX licence manager behind ILicenseProvider and holds config objects for server,
 * proxy, authentication, lease, activation and support, which callers edit and which this class
 * pushes into the manager or fills back from it. The public constructor points the manager at the
 * endpoint, product code, version and local licence store. Initialise should then run: it creates
 * the store folder, loads any local licence, copies stored credentials, applies the proxy and
 * detects offline mode. Checkout, activation, check-in, validation, listing and authentication go
 * through the manager, and the response factory converts each raw result.
 */
using System;
using Dranoro.Supervisor.Core.Licensing.CALDEMEX.Resources;
using CALDEMEX.Client;
using Dranoro.Supervisor.Core.Licensing;
using CALDEMEX.Client.Contracts.ResponseTypes;

namespace Dranoro.Supervisor.Core.Licensing.CALDEMEX
{
    using ProxyConfiguration = global::CALDEMEX.Client.ProxyConfiguration;

    /// <summary>
    /// Adapts the CALDEMEX client licence manager to ILicenseProvider; after each call that can change
    /// the held licence, LeaseConfig.SelectedLicense is rebuilt.
    /// </summary>
    public sealed class MiveLornseProvider : ILicenseProvider
    {
        #region Private variable(s) and constant value(s)

        private const int RefreshIntervalInMinsDefault = 10;

        private IServerConfiguration _serverConfig = new CaldemexServerConfig();
        private IProxyConfiguration _proxyConfig = new CaldemexProxyConfig();
        private IAuthenticationConfiguration _authenticationConfig = new CaldemexAuthenticationConfig();
        private ILeaseConfiguration _leaseConfig = new CaldemexLeaseConfig();
        private ISupportConfiguration _supportConfig = new CaldemexSupportConfig();
        /// <summary>
        /// Created with the provider, so the .lic path is fixed at construction; the public
        /// constructor hands it to the manager as storage provider, and Initialise uses it to
        /// create the folder.
        /// </summary>
        private LocalLicenseStore _licenseStore = new LocalLicenseStore();

        /// <summary>
        /// Set only by the public constructor, from the manager's machine identifier hash; the
        /// internal constructor leaves it null.
        /// </summary>
        private IActivationConfiguration _activationConfig;

        private ILicenseManagement _licenseManager;

        #endregion

        #region Public properties

        public string FriendlyName { get { return Names.CaldemexFriendlyName; } }

        #endregion

        #region Constructor(s)

        /// <summary>
        /// The endpoint's AbsoluteUri feeds both the manager's web API root and the server config
        /// host, so the two hold the same string. The activation config is built last, from the
        /// machine identifier hash of the manager set up here.
        /// </summary>
        public MiveLornseProvider(Version applicationVersion, Uri caldemexEndpoint)
        {
            _licenseManager = new LicenseManagement();
            _licenseManager.WebApiEndPointRoot = caldemexEndpoint.AbsoluteUri;
            _serverConfig.LicenseServerHost = caldemexEndpoint.AbsoluteUri;
            _licenseManager.ProductInformation.ProductCode = SupervisorProductInformation.ProductCode;
            _licenseManager.ProductInformation.Version = applicationVersion;
            _licenseManager.StorageProvider = _licenseStore;
            _activationConfig = new CaldemexActivationConfig(_licenseManager.MachineIdentifierHash);
        }

        /// <summary>
        /// Takes the given manager as it is, without setting endpoint, product, version or store,
        /// and only copies its stored credentials into the authentication config.
        /// </summary>
        internal MiveLornseProvider(ILicenseManagement licenseManager)
        {
            _licenseManager = licenseManager;
            SetAuthenticationConfigFromLicenseManager();
        }

        #endregion

        #region Internal properties

        internal bool HasLocalLicense { get { return _licenseManager.HasLocalLicense; } }

        private bool IsOffline { get { return _licenseManager.WorkOffline; } }

        #endregion

        #region ILicenseProvider Members and Properties

        public bool IsUserSelectable { get { return true; } }

        public bool IsAuthenticated { get { return _licenseManager.IsLoggedIn; } }

        public string Status { get; private set; }

        public ILicense CurrentLicense { get { return LeaseConfig.SelectedLicense; } }

        public IServerConfiguration ServerConfig { get { return _serverConfig; } }

        public IProxyConfiguration ProxyConfig { get { return _proxyConfig; } }

        public IAuthenticationConfiguration AuthenticationConfig { get { return _authenticationConfig; } }

        public ILeaseConfiguration LeaseConfig { get { return _leaseConfig; } }

        public IActivationConfiguration ActivationConfig { get { return _activationConfig; } }

        public ISupportConfiguration SupportConfig { get { return _supportConfig; } }

        public bool CanCheckOut()
        {
            // Checkout is offered only when no licence is held locally and a user is logged in.
            return !_licenseManager.HasLocalLicense && _licenseManager.IsLoggedIn;
        }

        public CheckOutResponse CheckOut()
        {
            License selectedLicense = CurrentLicense as License;
            Guid licenseId = selectedLicense.Id;

            // The id of the selected licence decides what the manager checks out, and the lease
            // config's AutomaticCheckIn flag is passed along.
            global::CALDEMEX.Client.Contracts.ResponseTypes.CheckOutResponse caldemexResponse = _licenseManager.CheckOut(licenseId, LeaseConfig.AutomaticCheckIn);

            UpdateSelectedLicense();
            return MiveLornseProviderResponseFactory.CreateCheckOutResponse(caldemexResponse);
        }

        public ActivateResponse Activate()
        {
            // Activation is an offline checkout keyed by the activation key set in
            // ActivationConfig; the validate result it returns is mapped to an activate response.
            global::CALDEMEX.Client.Contracts.ResponseTypes.ValidateResponse validateResponse = _licenseManager.OfflineCheckOut(_activationConfig.ActivationKey);

            UpdateSelectedLicense();
            return MiveLornseProviderResponseFactory.CreateActivateResponse(validateResponse);
        }

        public bool CanCheckIn()
        {
            return _licenseManager.CanCheckIn();
        }

        public CheckInResponse CheckIn()
        {
            global::CALDEMEX.Client.Contracts.ResponseTypes.CheckInResponse checkInResponse = _licenseManager.CheckIn();

            UpdateSelectedLicense();
            return MiveLornseProviderResponseFactory.CreateCheckInResponse(checkInResponse);
        }

        public CheckInResponse CheckInExpiredLicense()
        {
            // Releasing an expired licence is reported through the same check-in response type
            // that CheckIn returns.
            global::CALDEMEX.Client.Contracts.ResponseTypes.ReleaseExpiredLicenseResponse checkInResponse = _licenseManager.ReleaseExpiredLicense();

            UpdateSelectedLicense();
            return MiveLornseProviderResponseFactory.CreateCheckInResponse(checkInResponse);
        }

        public ListLicensesResponse ListLicenses()
        {
            // The licence list is only converted and returned; nothing is stored, and the selected
            // licence is left unchanged.
            global::CALDEMEX.Client.Contracts.ResponseTypes.ListLicensesResponse listLicenseResponse = _licenseManager.ListLicenses(true);

            return MiveLornseProviderResponseFactory.CreateListLicensesResponse(this, listLicenseResponse);
        }

        public bool CanAuthenticate()
        {
            // Authentication is offered only when the manager reports an internet connection.
            return _licenseManager.IsConnectedToInternet;
        }

        public AuthenticationResponse Authenticate()
        {
            // Stored credentials are reused when CanAuthenticateWithoutCredentials allows it;
            // otherwise the username, password and remember flag from AuthenticationConfig are
            // sent. The config is then adjusted from the response before the licence is rebuilt.
            AuthenticationResponse response = CanAuthenticateWithoutCredentials() ? AuthenticateInternal() : AuthenticateInternal(AuthenticationConfig);
            UpdateAuthenticationConfiguration(response);
            UpdateSelectedLicense();
            return response;
        }

        public InitialisationResponse Initialise()
        {
            // If the store folder is missing and cannot be created, initialisation stops here with
            // a failure response and none of the later steps run.
            if (!InitialiseStorage())
            {
                return InitialisationResponse.LicenseStoreFailure(false, ResponseDetails.LicenseStoreFailure);
            }

            if (_licenseManager.HasLocalLicense)
            {
                UpdateSelectedLicense();
            }

            // The proxy is applied to the manager before the offline check, and proxy credentials
            // are copied back only when the manager is online.
            SetAuthenticationConfigFromLicenseManager();
            ConfigureProxyAsRequired();
            UpdateOfflineStatus();

            // Offline returns a cannot-connect response carrying true, unlike the false of the
            // store failure, and skips reading proxy credentials back.
            if (IsOffline)
            {
                return InitialisationResponse.CannotConnectToServer(true, ResponseDetails.LicenseServerUnavailable);
            }

            UpdateProxyConfiguration();
            return InitialisationResponse.SuccessfulInitialisation(true);
        }

        public bool Release()
        {
            // Each state with nothing to give back counts as a successful release: no manager, no
            // local licence or no logged-in user. Only otherwise is the session ended, and success
            // then means its error code is NoError.
            if (_licenseManager == null)
            {
                return true;
            }

            if (!_licenseManager.HasLocalLicense)
            {
                return true;
            }

            if (!_licenseManager.IsLoggedIn)
            {
                return true;
            }

            return _licenseManager.SessionEnd().ErrorCode == global::CALDEMEX.Common.ErrorCodeEnums.CheckInResponseErrorCodeEnum.NoError;
        }

        #endregion

        internal ValidateResponse Validate()
        {
            global::CALDEMEX.Client.Contracts.ResponseTypes.ValidateResponse caldemexResponse = _licenseManager.Validate();

            UpdateSelectedLicense();
            return MiveLornseProviderResponseFactory.CreateValidateResponse(caldemexResponse);
        }

        private bool CanAuthenticateWithoutCredentials()
        {
            // Stored credentials are used only if they exist and RememberCredentials is on. A
            // session logged in as someone other than AuthenticationConfig.Username is logged off
            // first: logged in as A with B entered gives LogOff and false, so a login with the
            // entered details follows.
            if (!_licenseManager.HasStoredCredentials)
            {
                return false;
            }

            if (!AuthenticationConfig.RememberCredentials)
            {
                return false;
            }

            if (_licenseManager.IsLoggedIn && _licenseManager.GetLoggedInUserName() != AuthenticationConfig.Username)
            {
                _licenseManager.LogOff();
                return false;
            }

            return true;
        }

        private void SetAuthenticationConfigFromLicenseManager()
        {
            // The password is always blanked, even when credentials are stored; only the stored
            // username and the remember flag come from the manager.
            if (!_licenseManager.HasStoredCredentials)
            {
                _authenticationConfig.Username = string.Empty;
                _authenticationConfig.Password = string.Empty;
                _authenticationConfig.RememberCredentials = false;
            }
            else
            {
                _authenticationConfig.Username = _licenseManager.GetStoredUsername();
                _authenticationConfig.Password = string.Empty;
                _authenticationConfig.RememberCredentials = true;
            }
        }

        private bool InitialiseStorage()
        {
            return _licenseStore.InitialiseStore();
        }

        private AuthenticationResponse AuthenticateInternal()
        {
            return MiveLornseProviderResponseFactory.CreateAuthenticationResponse(_licenseManager.AuthenticateLogin());
        }

        private AuthenticationResponse AuthenticateInternal(IAuthenticationConfiguration config)
        {
            return MiveLornseProviderResponseFactory.CreateAuthenticationResponse(_licenseManager.AuthenticateLogin(config.Username, config.Password, config.RememberCredentials));
        }

        private void UpdateAuthenticationConfiguration(AuthenticationResponse response)
        {
            // The password is cleared after every result except AuthenticationFailed, so only a
            // failed attempt leaves it in place.
            if (response.ResponseCode != LicenseProviderResponseCode.AuthenticationFailed)
            {
                AuthenticationConfig.Password = string.Empty;
            }

            if (!response.IsAuthenticated)
            {
                return;
            }

            // A successful login that reports NoEndpoints turns the remember flag off.
            if (response.ResponseCode == LicenseProviderResponseCode.NoEndpoints)
            {
                AuthenticationConfig.RememberCredentials = false;
            }
        }

        private void UpdateProxyConfiguration()
        {
            // Proxy credentials are read back from the manager only for a non-default proxy that
            // needs authentication, and are then marked as stored.
            if (ProxyConfig.Type == ProxyType.Default)
            {
                return;
            }

            if (!ProxyConfig.RequiresAuthentication)
            {
                return;
            }

            ProxyConfig.Username = _licenseManager.ProxyConfiguration.Credentials.UserName;
            ProxyConfig.Password = _licenseManager.ProxyConfiguration.Credentials.Password;
            ProxyConfig.UseStoredCredentials = true;
        }

        private void UpdateSelectedLicense()
        {
            License license;

            // If building a License from the manager's current licence throws for any reason, an
            // empty License bound to this provider is selected instead, so SelectedLicense is
            // replaced after every call.
            try
            {
                license = new License(this, _licenseManager.CurrentLicense);
            }
            catch
            {
                license = new License(this);
            }

            _leaseConfig.SelectedLicense = license;
        }

        private void UpdateOfflineStatus()
        {
            // WorkOffline is reset to false before IsConnectedToInternet is read, then set to its
            // negation: connected gives false, not connected gives true.
            _licenseManager.WorkOffline = false;
            _licenseManager.WorkOffline = !_licenseManager.IsConnectedToInternet;
        }

        private ProxyConfiguration CreateProxyConfig()
        {
            return new ProxyConfiguration { UseDefaultProxyServer = true };
        }

        private ProxyConfiguration CreateProxyConfig(Uri host)
        {
            bool useDefaultProxyServer = false;
            bool useDefaultCredentials = false;
            string userName = string.Empty;
            string password = string.Empty;
            bool useStoredProxyCredentials = false;
            // A custom proxy without authentication uses an explicit host, no default server, no
            // default credentials, and neither stored nor typed credentials.
            return new ProxyConfiguration(useDefaultProxyServer, host.AbsoluteUri, useDefaultCredentials, useStoredProxyCredentials, userName, password, false);
        }

        private ProxyConfiguration CreateProxyConfig(Uri host, string username, string password, bool useStoredCredentials)
        {
            bool useDefaultProxyServer = false;
            // With stored credentials, username and password are sent blank and the
            // stored-credentials flag is set; otherwise the typed username and password are passed
            // and that flag stays false.
            if (useStoredCredentials)
            {
                return new ProxyConfiguration(useDefaultProxyServer, host.AbsoluteUri, false, true, string.Empty, string.Empty, false);
            }
            return new ProxyConfiguration(useDefaultProxyServer, host.AbsoluteUri, false, false, username, password, true);
        }

        private void ConfigureProxyAsRequired()
        {
            IProxyConfiguration proxyConfig = ProxyConfig;
            // Without a server URI, the system default proxy is used whatever Type says.
            if (proxyConfig.ServerUri == null)
            {
                _licenseManager.ProxyConfiguration = CreateProxyConfig();
                return;
            }

            switch (proxyConfig.Type)
            {
                case ProxyType.Default:
                    _licenseManager.ProxyConfiguration = CreateProxyConfig();
                    break;

                case ProxyType.Custom:
                    // A custom proxy is built with credentials only when RequiresAuthentication is
                    // set; otherwise only its host is used.
                    _licenseManager.ProxyConfiguration = proxyConfig.RequiresAuthentication ? CreateProxyConfig(proxyConfig.ServerUri, proxyConfig.Username, proxyConfig.Password, proxyConfig.UseStoredCredentials) : CreateProxyConfig(proxyConfig.ServerUri);
                    break;

                // Any type other than Custom falls back to the system default proxy.
                default:
                    _licenseManager.ProxyConfiguration = CreateProxyConfig();
                    break;
            }
        }
    }
}
