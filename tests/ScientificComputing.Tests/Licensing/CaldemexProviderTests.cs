/*
 * Runs MiveLornseProvider against the shared licence server fixture and checks how it turns the
 * client's results into its own response codes and details. In every case asserted here, the
 * details text ends with the client's error code in brackets. Each test points XDG_DATA_HOME at a
 * fresh temporary folder, so the provider's Supervisor folder is isolated; Dispose restores the
 * variable and deletes the folder. Most tests call Initialise first, and listing, check-out and
 * check-in also need a sign-in through the provider's AuthenticationConfig.
 */
using System;
using System.IO;
using System.Linq;
using CALDEMEX.Client;
using Dranoro.Supervisor.Core.Licensing;
using Dranoro.Supervisor.Core.Licensing.CALDEMEX;
using ScientificComputing.Tests.Caldemex;
using Xunit;

namespace ScientificComputing.Tests.Licensing
{
    /// <summary>
    /// The CALDEMEX provider's jobs against the licence service stand-in, network detection
    /// bypassed, its licence folder under a temporary XDG_DATA_HOME. No licence is ever granted.
    /// </summary>
    [Collection(LicenceServerCollection.Name)]
    public sealed class CaldemexProviderTests : IDisposable
    {
        /// <summary>
        /// Unique for each test, so files left behind by one test cannot feed another.
        /// </summary>
        private readonly string dataHome = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// Captured before the constructor overwrites it, so Dispose can restore it; restoring null
        /// removes the variable.
        /// </summary>
        private readonly string previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly MiveLornseProvider provider;

        public CaldemexProviderTests(LicenceServerFixture server)
        {
            // Set before the provider is built, so its folder is created under dataHome. The
            // network bypass is then set through a separate LicenseManagement instance before the
            // provider exists.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            ((ILicenseManagement)new LicenseManagement()).BypassNetworkDetection = true;
            provider = new MiveLornseProvider(new Version(3, 2), new Uri(server.Address));
        }

        public void Dispose()
        {
            // Restores the earlier value even when it was unset.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previousDataHome);
            // Tests that never call Initialise leave no folder, hence the existence check.
            if (Directory.Exists(dataHome))
                Directory.Delete(dataHome, true);
        }

        private AuthenticationResponse SignIn(string password)
        {
            // Sets all three fields on each call, so a password left from an earlier call is
            // overwritten.
            provider.AuthenticationConfig.Username = LicenceServerFixture.UserName;
            provider.AuthenticationConfig.Password = password;
            provider.AuthenticationConfig.RememberCredentials = false;
            return provider.Authenticate();
        }

        private void StartAndSignIn()
        {
            // Initialise must succeed before sign-in. Both steps are asserted separately, so a
            // failure shows which step broke.
            Assert.True(provider.Initialise().IsInitialised);
            Assert.True(SignIn(LicenceServerFixture.Password).IsAuthenticated);
        }

        [Fact]
        public void Initialise_MakesTheLicenceFolderAndKnowsThisMachine()
        {
            InitialisationResponse response = provider.Initialise();
            Assert.Equal(LicenseProviderResponseCode.Success, response.ResponseCode);
            Assert.True(response.IsInitialised);
            Assert.True(Directory.Exists(Path.Combine(dataHome, "Supervisor")));
            // ActivationToken is the machine hash, the same value a plain LicenseManagement
            // reports.
            Assert.Equal(((ILicenseManagement)new LicenseManagement()).MachineIdentifierHash, provider.ActivationConfig.ActivationToken);
        }

        [Fact]
        public void Authenticate_SignsInAndClearsThePassword_WrongPasswordIsKept()
        {
            provider.Initialise();

            // A refused sign-in leaves the typed password in the config, while a successful one
            // empties it.
            AuthenticationResponse refused = SignIn("bad");
            Assert.Equal(LicenseProviderResponseCode.AuthenticationFailed, refused.ResponseCode);
            Assert.Equal("Invalid user name or password. (InvalidCredentials)", refused.Details);
            Assert.False(refused.IsAuthenticated);
            Assert.Equal("bad", provider.AuthenticationConfig.Password);

            AuthenticationResponse signedIn = SignIn(LicenceServerFixture.Password);
            Assert.Equal(LicenseProviderResponseCode.Success, signedIn.ResponseCode);
            Assert.True(provider.IsAuthenticated);
            Assert.Equal("", provider.AuthenticationConfig.Password);
        }

        [Fact]
        public void ListLicenses_DescribesTheListedLicence()
        {
            StartAndSignIn();

            // The provider describes the listed licence through its own ILicense. The name carries
            // the available seat count, and the licence is not user-selectable here. TermExpiry is
            // MaxValue even though Expires is true, the modules are Visor then Analysor, and
            // Exists is false because nothing is held.
            ListLicensesResponse response = provider.ListLicenses();
            Assert.Equal(LicenseProviderResponseCode.Success, response.ResponseCode);
            ILicense licence = Assert.Single(response.Licenses);
            Assert.Equal("Floating (0 available)", licence.Name);
            Assert.False(licence.IsUserSelectable);
            Assert.Equal(LicenseType.Floating, licence.LicenseType);
            Assert.Equal(LicenseTerm.Subscription, licence.TermType);
            Assert.True(licence.Expires);
            Assert.Equal(DateTimeOffset.MaxValue, licence.TermExpiry);
            Assert.Equal(new[] { typeof(VisorModuleLicense), typeof(AnalysorModuleLicense) }, licence.LicensedModules.Select(m => m.GetType()));
            Assert.False(licence.Exists);
        }

        [Fact]
        public void CheckOut_SelectedLicence_IsRefused()
        {
            StartAndSignIn();
            // Selecting the listed licence is enough for CanCheckOut to say yes. The server still
            // refuses for lack of seats, and nothing is stored.
            provider.LeaseConfig.SelectedLicense = provider.ListLicenses().Licenses.Single();

            Assert.True(provider.CanCheckOut());
            CheckOutResponse response = provider.CheckOut();
            Assert.Equal(LicenseProviderResponseCode.LicenseUnavailable, response.ResponseCode);
            Assert.Equal("No seats available. (NoSeatsAvailable)", response.Details);
            Assert.False(provider.CurrentLicense.Exists);
        }

        [Fact]
        public void Activate_SelfMadeLicenceFile_IsNotAuthentic()
        {
            provider.Initialise();
            // The key is the XML of a licence built for the provider's own activation token, so
            // only the signature check refuses it.
            provider.ActivationConfig.ActivationKey = LicenseManagementTests.SelfMadeLicence(provider.ActivationConfig.ActivationToken).ToXml();

            ActivateResponse response = provider.Activate();
            Assert.Equal(LicenseProviderResponseCode.LicenseInvalid, response.ResponseCode);
            Assert.Equal("Unable to verify the authenticity of this license. (CorruptLicenseFile)", response.Details);
            Assert.False(response.IsActivated);
            Assert.False(provider.CurrentLicense.Exists);
        }

        [Fact]
        public void Validate_SignedInWithoutALicence_IsNotFound()
        {
            StartAndSignIn();

            // CurrentLicense is an object even with nothing stored, so Validate can be called
            // through it.
            ValidateResponse response = provider.CurrentLicense.Validate();
            Assert.Equal(LicenseProviderResponseCode.LicenseNotFound, response.ResponseCode);
            Assert.Equal("Product has no license file, connect to CALDEMEX and retrieve a license. (NoLicense)", response.Details);
            Assert.False(response.IsValid);
        }

        [Fact]
        public void CheckIn_AndRelease_WithoutALicence()
        {
            StartAndSignIn();

            // With nothing held, check-in reports LicenseInvalid, expired check-in reports
            // LicenseNotExpired and CanCheckIn is false, yet Release still returns true.
            CheckInResponse checkIn = provider.CheckIn();
            Assert.Equal(LicenseProviderResponseCode.LicenseInvalid, checkIn.ResponseCode);
            Assert.Equal("Product has no license file to CheckIn. (NoLicense)", checkIn.Details);
            Assert.Equal(LicenseProviderResponseCode.LicenseNotExpired, provider.CheckInExpiredLicense().ResponseCode);
            Assert.False(provider.CanCheckIn());
            Assert.True(provider.Release());
        }
    }
}
