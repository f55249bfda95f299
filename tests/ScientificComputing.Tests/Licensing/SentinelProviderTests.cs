/*
 * Drives the dongle license provider with no key attached and checks that each query fails softly
 * with UnknownError and readable details, while releasing and checking in still succeed.
 */
using System;
using Dranoro.Supervisor.Core.Licensing;
using Dranoro.Supervisor.Core.Licensing.Sentinel;
using Xunit;

namespace ScientificComputing.Tests.Licensing
{
    /// <summary>
    /// The dongle provider with no key attached (the key vendor's wrapper stand-in finds none).
    /// </summary>
    public sealed class SentinelProviderTests
    {
        /// <summary>
        /// Built for version 3.2. xUnit creates a new class instance for each fact, so every test
        /// starts from a fresh, uninitialised provider.
        /// </summary>
        private readonly SentinelLicenseProvider provider = new SentinelLicenseProvider(new Version(3, 2));

        [Fact]
        public void NoKey_NoLicence()
        {
            InitialisationResponse start = provider.Initialise();
            Assert.Equal(LicenseProviderResponseCode.UnknownError, start.ResponseCode);
            Assert.False(start.IsInitialised);
            Assert.Equal("Dongle not found." + Environment.NewLine, start.Details);

            // Even with no key, CurrentLicense is an object rather than null. Its Exists is false,
            // and its validation reports a NullLicense.
            ILicense licence = provider.CurrentLicense;
            Assert.False(licence.Exists);
            ValidateResponse validation = licence.Validate();
            Assert.Equal(LicenseProviderResponseCode.UnknownError, validation.ResponseCode);
            Assert.Equal("NullLicense is not a valid license", validation.Details);

            ListLicensesResponse list = provider.ListLicenses();
            Assert.Equal(LicenseProviderResponseCode.UnknownError, list.ResponseCode);
            Assert.Empty(list.Licenses);
        }

        [Fact]
        public void Release_AndCheckIn_Succeed()
        {
            Assert.True(provider.Release());
            Assert.Equal(LicenseProviderResponseCode.Success, provider.CheckIn().ResponseCode);
        }
    }
}
