/*
 * Supplies licensing from a hardware dongle, caching a good result for three minutes.
 * RetrieveLicense backs CurrentLicense, ListLicenses and Initialise. When the cache is stale, it
 * resets the message buffer and runs a fixed sequence of steps: find the dongle, read its serial
 * number, query it, check its response, then check its expiry. A failing step appends a message,
 * releases the shared sentinel and makes RetrieveLicense return LicenseBase.Default. Callers
 * compare against Default and report the accumulated messages. The configuration members, module
 * lookups, activation and check-out return fixed defaults or successes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dranoro.Supervisor.Core.Licensing.Sentinel.Resources;

namespace Dranoro.Supervisor.Core.Licensing.Sentinel
{
    using Dranoro.Supervisor.Core.Licensing.Sentinel.SuperPro;

    public sealed class SentinelLicenseProvider : ILicenseProvider
    {
        /// <summary>
        /// This format prints uppercase hexadecimal padded to at least four digits, so a serial of
        /// 42 shows as 002A.
        /// </summary>
        private const string SerialNumberFormatString = "X4";
        private const double CacheTimeoutMinutes = 3;

        private readonly Version _applicationVersion;
        private StringBuilder _details;
        /// <summary>
        /// This holds the tick count of the last successful retrieval. It starts at 0, so the
        /// elapsed time on the first call is huge and the dongle is always queried.
        /// </summary>
        private long _lastCheck;
        /// <summary>
        /// Only CacheLicense assigns this, so only successful licenses are cached. A failure is not
        /// cached, and the dongle is probed again on the next call.
        /// </summary>
        private ILicense _cachedLicense;

        public SentinelLicenseProvider(Version applicationVersion)
        {
            _applicationVersion = applicationVersion;
        }

        public bool Release()
        {
            Sentinel.ReleaseSentinel();
            return true;
        }

        public IServerConfiguration ServerConfig
        {
            get { return ServerConfiguration.Default; }
        }

        public IProxyConfiguration ProxyConfig
        {
            get { return ProxyConfiguration.Default; }
        }

        public IAuthenticationConfiguration AuthenticationConfig
        {
            get { return AuthenticationConfiguration.Default; }
        }

        public ILeaseConfiguration LeaseConfig
        {
            get { return LeaseConfiguration.Default; }
        }

        public IActivationConfiguration ActivationConfig
        {
            get { return ActivationConfiguration.Default; }
        }

        public ISupportConfiguration SupportConfig
        {
            get { return SupportConfiguration.Default; }
        }

        public ILicense CurrentLicense
        {
            get { return RetrieveLicense(); }
        }

        public string FriendlyName
        {
            get { return Names.SentinelFriendlyName; }
        }

        public bool IsUserSelectable
        {
            get { return true; }
        }

        public bool IsAuthenticated
        {
            get { return false; }
        }

        public string Status { get; private set; }

        #region Obsolete Stuff

        public IEnumerable<IModuleLicense> GetModuleLicenses()
        {
            return new List<IModuleLicense>();
        }

        public IModuleLicense GetLicense<T>() where T : IModuleLicense
        {
            return new NoModuleLicense();
        }

        public ActivateResponse Activate()
        {
            return ActivateResponse.SuccessfulActivation();
        }

        #endregion

        #region Checkout and Checkin

        public bool CanCheckOut()
        {
            return true;
        }

        public CheckOutResponse CheckOut()
        {
            return CheckOutResponse.SuccessfulCheckOut();
        }

        public bool CanCheckIn()
        {
            return false;
        }

        /// <summary>
        /// Check-in releases the dongle through Release and always reports success.
        /// </summary>
        public CheckInResponse CheckIn()
        {
            Release();
            return CheckInResponse.SuccessfulCheckIn();
        }

        /// <summary>
        ///     Functionally identical to the standard check in, used to clear the state of the
        ///     license provider when the license it retrieved is invalid due to an expiration.
        ///     Overrides the current license information
        /// </summary>
        public CheckInResponse CheckInExpiredLicense()
        {
            // For the sentinel provider, this needs to return a successful check-in
            return CheckInResponse.SuccessfulCheckIn();
        }

        #endregion

        #region License Retrieval

        /// <summary>
        /// On success the list holds the one dongle license. The _details buffer is non-null on
        /// failure, because a Default result can only come from an uncached attempt, which first
        /// rebuilt the buffer.
        /// </summary>
        public ListLicensesResponse ListLicenses()
        {
            var license = RetrieveLicense();

            if (license != LicenseBase.Default)
            {
                return ListLicensesResponse.SuccessfulListLicenses(new[] {license});
            }
            else
            {
                return ListLicensesResponse.UnknownError(_details.ToString());
            }
        }

        #endregion

        #region Authentication

        public AuthenticationResponse Authenticate()
        {
            // Dongle licensing does not have user authentication
            return AuthenticationResponse.SuccessfulAuthentication(true);
        }

        public bool CanAuthenticate()
        {
            return true;
        }

        #endregion

        #region Initialisation

        public InitialisationResponse Initialise()
        {
            // The same success test as ListLicenses applies here. The failure text is whatever the
            // dongle steps appended during this retrieval.
            if (RetrieveLicense() != LicenseBase.Default)
            {
                return InitialisationResponse.SuccessfulInitialisation(true);
            }
            else
            {
                return InitialisationResponse.UnknownError(false, _details.ToString());
            }
        }

        private ILicense RetrieveLicense()
        {
            if (UseCachedLicense())
            {
                return _cachedLicense;
            }

            // The buffer is rebuilt here before any step runs, so messages from earlier attempts
            // do not accumulate.
            var sentinel = InitialiseDongle();

            if (!FindDongle(sentinel))
            {
                return LicenseBase.Default;
            }

            // A serial-number failure is only recorded; it does not stop the sequence. Later
            // failure messages still format SerialNumber into their text.
            RetrieveSerialNumber(sentinel);

            if (!QueryDongle(sentinel))
            {
                return LicenseBase.Default;
            }

            if (!CheckResponse(sentinel))
            {
                return LicenseBase.Default;
            }

            // This check passes on the expiry day itself, because it tests for a date strictly
            // before today. A never-expiring dongle decodes to DateTime.MaxValue and always
            // passes.
            if (!CheckExpiry(sentinel))
            {
                return LicenseBase.Default;
            }

            // DateTime.Today is passed in, so the license's own expiry validation uses the same
            // date as the check above.
            return CacheLicense(new SentinelLicense(DateTime.Today, _applicationVersion, sentinel));
        }
        #endregion

        #region Dongle License Check

        private Sentinel InitialiseDongle()
        {
            _details = new StringBuilder();

            return Sentinel.GetSentinel(true);
        }

        private bool FindDongle(Sentinel dongle)
        {
            if (!dongle.Find())
            {
                _details.AppendLine(Errors.DongleNotFound);
                // Each failing step releases the shared sentinel before returning. A successful
                // retrieval leaves it held until Release or CheckIn runs.
                Sentinel.ReleaseSentinel();
                return false;
            }

            return true;
        }

        private void RetrieveSerialNumber(Sentinel dongle)
        {
            if (!dongle.RetrieveSerialNumber())
            {
                _details.AppendLine(Errors.CannotRetrieveSerialNumber);
            }
        }

        private bool QueryDongle(Sentinel dongle)
        {
            if (!dongle.Query())
            {
                _details.AppendLine(string.Format(Errors.DongleNotFoundWithKey, dongle.SerialNumber.ToString(SerialNumberFormatString)));
                Sentinel.ReleaseSentinel();
                return false;
            }

            return true;
        }

        private bool CheckResponse(Sentinel dongle)
        {
            // A response of zero or below counts as failure.
            if (dongle.CheckResponse() <= 0)
            {
                _details.AppendLine(string.Format(Errors.DongleResponseFailed, dongle.SerialNumber.ToString(SerialNumberFormatString)));
                Sentinel.ReleaseSentinel();
                return false;
            }

            return true;
        }

        private bool CheckExpiry(Sentinel sentinel)
        {
            if (sentinel.DongleExpiry < DateTime.Today)
            {
                _details.AppendLine(string.Format(Errors.DongleExpired, sentinel.SerialNumber.ToString(SerialNumberFormatString), sentinel.DongleExpiry));
                Sentinel.ReleaseSentinel();
                return false;
            }

            return true;
        }
        #endregion

        #region License Caching

        private bool UseCachedLicense() 
        {
            // For example, if the last success was at 10:00, a call at 10:02 gives 2 minutes,
            // which is under 3, so the cache is used. A call at 10:03 queries the dongle again.
            return TimeSpan.FromTicks(DateTime.Now.Ticks - _lastCheck).TotalMinutes < CacheTimeoutMinutes;
        }

        private ILicense CacheLicense(SentinelLicense license)
        {
            _lastCheck = DateTime.Now.Ticks;
            _cachedLicense = license;

            return _cachedLicense;
        }

        #endregion
    }
}
