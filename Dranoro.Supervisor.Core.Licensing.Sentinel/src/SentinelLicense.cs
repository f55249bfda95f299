/*
 * Builds a dongle license from a Sentinel reading. The constructor copies expiry, version and
 * module flags from the device, validates them once against the given date and application
 * version, and stores the result. The public Validate returns that stored result from then on. The
 * parameterless constructor stores a fixed invalid response for a missing device instead.
 */
using System;
using Dranoro.Supervisor.Core.Licensing.Sentinel.Resources;

namespace Dranoro.Supervisor.Core.Licensing.Sentinel
{
    using Dranoro.Supervisor.Core.Licensing.Sentinel.SuperPro;

    internal class SentinelLicense : LicenseBase, ILicense
    {
        private readonly ValidateResponse _validationResponse;

        internal SentinelLicense()
        {
            _validationResponse = ValidateResponse.LicenseInvalid(false, Errors.NoSentinelDevice);
        }

        internal SentinelLicense(DateTime today, Version applicationVersion, Sentinel sentinel)
        {
            LicenseType = LicenseType.Dongle;
            TermType = LicenseTerm.Perpetual;
            // DateTime.MaxValue marks a dongle that never expires. It is mapped straight to
            // DateTimeOffset.MaxValue because converting it through the local offset can fall
            // outside DateTimeOffset's range.
            TermExpiry = sentinel.DongleExpiry == DateTime.MaxValue ? DateTimeOffset.MaxValue : new DateTimeOffset(sentinel.DongleExpiry);
            Version = sentinel.AnalysorVN > sentinel.VisorVN ? sentinel.AnalysorVN : sentinel.VisorVN;
            Expiry = TermExpiry;
            // This runs after Version and Expiry are assigned, because the version failure message
            // and the expiry check both read them.
            _validationResponse = Validate(today, applicationVersion);
            Exists = true;

            // Each flag set in the activation code adds its own module license, so one dongle can
            // enable several modules at once.
            if (((AppType) sentinel.ModuleActivationCode).HasFlag(AppType.ANALYSOR))
            {
                AddModuleLicense<AnalysorModuleLicense>();
            }

            if (((AppType) sentinel.ModuleActivationCode).HasFlag(AppType.VISOR))
            {
                AddModuleLicense<VisorModuleLicense>();
            }

            if (((AppType) sentinel.ModuleActivationCode).HasFlag(AppType.MAXIMISOR))
            {
                AddModuleLicense<MaximisorModuleLicense>();
            }

            if (((AppType) sentinel.ModuleActivationCode).HasFlag(AppType.STOPESIZOR))
            {
                AddModuleLicense<StopesizorModuleLicense>();
            }
        }

        #region ILicense Members

        /// <summary>
        /// The response is computed once, at construction. Later calls do not re-evaluate the date
        /// or the version.
        /// </summary>
        public override ValidateResponse Validate()
        {
            return _validationResponse;
        }

        /// <summary>
        /// Version is checked before expiry, so a dongle that fails both checks reports invalid
        /// rather than expired. Details holds the message from whichever check failed.
        /// </summary>
        private ValidateResponse Validate(DateTime today, Version applicationVersion)
        {
            if (!CheckVersion(applicationVersion))
            {
                return ValidateResponse.LicenseInvalid(false, Details);
            }

            if (!CheckExpiry(today))
            {
                return ValidateResponse.LicenseExpired(false, Details);
            }

            return ValidateResponse.SuccessfulValidation();
        }

        private bool CheckVersion(Version applicationVersion)
        {
            var versionOk = base.CheckVersion(applicationVersion);

            if (!versionOk)
            {
                Details = string.Format(Errors.VersionNotLicensed, applicationVersion, Version);
            }

            return versionOk;
        }

        private bool CheckExpiry(DateTime today)
        {
            // The comparison is strict: with Expiry on 15 March, a today of 15 March passes and 16
            // March counts as expired.
            var expired = today > Expiry;

            if (expired)
            {
                Details = Errors.DongleExpired;
            }

            return !expired; 
        }

        #endregion
    }
}
