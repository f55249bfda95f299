/*
 * Drives the licence client through sign-in, listing, check-out, offline check-out, validation,
 * check-in and machine identification against the shared licence server fixture. xUnit builds a
 * new instance for each test, so each test gets a new client whose file storage sits at its own
 * temporary path, deleted in Dispose. SelfMadeLicence and Store together put a licence straight
 * into storage, so tests can start from a held licence without a check-out. Those licences are
 * signed with a throwaway RSA key, so the tests pin down the refusal paths and whether the client
 * keeps or deletes the stored file afterwards. The static SelfMadeLicence overload is also used by
 * the provider tests, which pass in their own machine hash.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using CALDEMEX.Client;
using CALDEMEX.Client.Contracts.RequestTypes;
using CALDEMEX.Client.Contracts.ResponseTypes;
using CALDEMEX.Client.StorageProviders;
using CALDEMEX.Common.Constants;
using CALDEMEX.Common.ErrorCodeEnums;
using Xunit;

namespace ScientificComputing.Tests.Caldemex
{
    /// <summary>
    /// The client's jobs against the licence service stand-in, network detection bypassed.
    /// Licences can only be self-made here, so every one fails the signature check.
    /// </summary>
    [Collection(LicenceServerCollection.Name)]
    public sealed class LicenseManagementTests : IDisposable
    {
        /// <summary>
        /// Error text the client returns when a licence's signature does not verify; the offline
        /// check-out and validation tests compare against it.
        /// </summary>
        private const string Unverifiable = "Unable to verify the authenticity of this license.";
        /// <summary>
        /// Fixed check-out id written into each self-made licence, so CurrentLicense can be matched
        /// back to it.
        /// </summary>
        private static readonly Guid SelfMadeId = new Guid("11111111-2222-3333-4444-555555555555");

        private readonly LicenceServerFixture server;
        /// <summary>
        /// A fresh GUID file name for each test instance keeps one test's stored licence from
        /// reaching another; Dispose deletes it.
        /// </summary>
        private readonly string licencePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lic");
        private readonly ILicenseStorageProvider storage = new LicenseStorageProviderFile();
        private readonly ILicenseManagement client;

        /// <summary>
        /// Storage is initialised with its path before it is handed to the client. The API address
        /// is the fixture address with "api" appended directly, with no separator added.
        /// </summary>
        public LicenseManagementTests(LicenceServerFixture server)
        {
            this.server = server;
            storage.Initialise(licencePath);
            client = new LicenseManagement("SPV", "3.2", server.Address + "api", storage);
            // With this set the client counts as connected, as
            // IsConnectedToInternet_WithBypass_UnlessWorkingOffline shows.
            client.BypassNetworkDetection = true;
        }

        /// <summary>
        /// File.Delete does not throw for a missing file, so tests that never stored a licence
        /// clean up without error.
        /// </summary>
        public void Dispose() => File.Delete(licencePath);

        /// <summary>
        /// Uses the fixture's credentials without remembering them, and fails the test at once if
        /// sign-in is refused.
        /// </summary>
        private void SignIn() => Assert.True(client.AuthenticateLogin(LicenceServerFixture.UserName, LicenceServerFixture.Password, false).IsAuthenticated);

        /// <summary>
        /// Uses this client's own machine hash, so the licence names the machine the client
        /// reports.
        /// </summary>
        private LicenseFile SelfMadeLicence() => SelfMadeLicence(client.MachineIdentifierHash);

        /// <summary>
        /// A floating licence for the machine, signed with a key of its own, not the service's.
        /// </summary>
        internal static LicenseFile SelfMadeLicence(string machineIdentifierHash)
        {
            // Product code and version match the client's constructor arguments;
            // CurrentLicense_DescribesTheHeldLicence reads "3.2" back as MaximumVersion.
            CheckOutDetails details = new CheckOutDetails
            {
                CheckOutId = SelfMadeId,
                LicenseType = LicenseTypeEnum.Floating,
                MachineIdentifierHash = machineIdentifierHash,
                ProductCode = "SPV",
                ProductVersion = "3.2",
                NextRefreshRequiredAfterUTC = DateTime.UtcNow.AddDays(1)
            };
            // A new 1024-bit RSA key is generated on each call and disposed afterwards, so the
            // signature does not come from the service's key.
            using (MemoryStream stream = new MemoryStream())
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
            {
                // The bytes signed are the DataContractSerializer XML of the details, as left in
                // the stream after writing.
                new DataContractSerializer(typeof(CheckOutDetails)).WriteObject(stream, details);
                // SignData with "SHA256" hashes with SHA-256 and signs with PKCS#1 v1.5; the
                // signature is stored as Base64.
                return new LicenseFile(details, Convert.ToBase64String(rsa.SignData(stream.ToArray(), "SHA256")), true);
            }
        }

        /// <summary>
        /// Stores the licence as the client does: its XML, UTF-8, gzip-compressed.
        /// </summary>
        private void Store(LicenseFile licence)
        {
            // The licence's own ToXml text is what gets stored, not the serializer output used for
            // signing.
            byte[] xml = Encoding.UTF8.GetBytes(licence.ToXml());
            using (MemoryStream output = new MemoryStream())
            {
                // The GZipStream is disposed before output.ToArray, because disposing flushes its
                // final block and footer; reading inside the using would give truncated data.
                using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
                    gzip.Write(xml, 0, xml.Length);
                // SaveLicenseKey reports failure as false, so the assert stops the test here
                // instead of letting the failure show up later as a missing licence.
                Assert.True(storage.SaveLicenseKey(output.ToArray()));
            }
        }

        [Fact]
        public void SignIn_Session_SignOut_AndSignInAgainWithStoredCredentials()
        {
            // Passing true to remember the credentials is what lets the parameterless
            // AuthenticateLogin succeed after LogOff.
            AuthenticateLoginResponse signIn = client.AuthenticateLogin("user", "secret", true);
            Assert.Equal(AuthenticateLoginResponseErrorCodeEnum.NoError, signIn.ErrorCode);
            Assert.True(signIn.IsAuthenticated);
            Assert.True(client.IsLoggedIn);
            Assert.Equal("user", client.GetLoggedInUserName());
            Assert.True(client.HasStoredCredentials);
            Assert.Equal("user", client.GetStoredUsername());

            Assert.True(client.LogOff().IsLoggedOff);
            Assert.False(client.IsLoggedIn);

            // The parameterless overload signs in with the stored credentials, which LogOff left
            // in place.
            Assert.Equal(AuthenticateLoginResponseErrorCodeEnum.NoError, client.AuthenticateLogin().ErrorCode);
            Assert.True(client.IsLoggedIn);
        }

        [Fact]
        public void SignIn_WrongPassword_IsRefusedAndForgetsStoredCredentials()
        {
            client.AuthenticateLogin("user", "secret", true);

            // The failed sign-in clears the credentials stored by the successful one before it, so
            // a later sign-in from stored credentials reports NoCredentialsStored.
            AuthenticateLoginResponse response = client.AuthenticateLogin("user", "wrong", false);
            Assert.Equal(AuthenticateLoginResponseErrorCodeEnum.InvalidCredentials, response.ErrorCode);
            Assert.False(response.IsAuthenticated);
            Assert.False(client.IsLoggedIn);
            Assert.False(client.HasStoredCredentials);
            Assert.Equal(AuthenticateLoginResponseErrorCodeEnum.NoCredentialsStored, client.AuthenticateLogin().ErrorCode);
        }

        [Fact]
        public void ListLicenses_ShowsTheFullLicenceOnlyWhenUnavailableOnesAreIncluded()
        {
            SignIn();

            // Passing true includes licences with no free seats. The fixture's only licence has 0
            // available, so it shows up only in this call.
            ListLicensesResponse all = client.ListLicenses(true);
            Assert.Equal(ListLicensesResponseErrorCodeEnum.NoError, all.ErrorCode);
            ListLicenseItem item = Assert.Single(all.Licenses);
            Assert.Equal(new Guid("00000000-0000-0000-0000-000000000001"), item.Id);
            Assert.Equal("Floating", item.LicenseDefinitionName);
            Assert.Equal(0, item.NumberOfSeatsAvailable);
            Assert.Equal(LicenseTypeEnum.Floating, item.LicenseType);

            // With unavailable licences excluded the list is empty, and FirstAvailableLicense
            // finds nothing.
            Assert.Empty(client.ListLicenses(false).Licenses);
            Assert.Null(client.FirstAvailableLicense(true));
        }

        [Fact]
        public void ListLicenses_SignedOut_IsNotLoggedIn()
        {
            // LogOff on a client that never signed in. The list call then reports NotLoggedIn with
            // a null list, not an empty one.
            client.LogOff();

            ListLicensesResponse response = client.ListLicenses(true);
            Assert.Equal(ListLicensesResponseErrorCodeEnum.NotLoggedIn, response.ErrorCode);
            Assert.Null(response.Licenses);
        }

        [Fact]
        public void CheckOut_IsRefused_AndNotTriedWhileALicenceIsHeld()
        {
            SignIn();

            // Checking out the listed licence fails for lack of seats and stores nothing locally;
            // an unknown id gives NoMatchingLicense instead.
            CheckOutResponse listed = client.CheckOut(new Guid("00000000-0000-0000-0000-000000000001"), false);
            Assert.Equal(CheckOutResponseErrorCodeEnum.NoSeatsAvailable, listed.ErrorCode);
            Assert.Equal("No seats available.", listed.Error);
            Assert.False(client.HasLocalLicense);
            Assert.Equal(CheckOutResponseErrorCodeEnum.NoMatchingLicense, client.CheckOut(Guid.NewGuid(), false).ErrorCode);

            // Once a licence is held, check-out is refused before the id is looked at: a random id
            // now gives LicenseAlreadyCheckedOut, not NoMatchingLicense.
            Store(SelfMadeLicence());
            Assert.Equal(CheckOutResponseErrorCodeEnum.LicenseAlreadyCheckedOut, client.CheckOut(Guid.NewGuid(), false).ErrorCode);
        }

        [Fact]
        public void OfflineCheckOut_SelfMadeFile_IsNotAuthenticAndNotStored()
        {
            // XML of a licence for this machine. Both the text and the file overload refuse it,
            // and neither writes it to storage.
            string xml = SelfMadeLicence().ToXml();

            ValidateResponse fromText = client.OfflineCheckOut(xml);
            Assert.Equal(ValidateResponseErrorCodeEnum.CorruptLicenseFile, fromText.ErrorCode);
            Assert.Equal(Unverifiable, fromText.Error);
            Assert.False(fromText.IsValid);
            Assert.False(client.HasLocalLicense);

            string file = licencePath + ".xml";
            // Written as UTF-16 with a byte-order mark. The file overload still gets as far as the
            // signature check, since the error is the authenticity message and not the
            // corrupt-file one.
            File.WriteAllText(file, xml, Encoding.Unicode);
            try
            {
                ValidateResponse fromFile = client.OfflineCheckOut(new FileInfo(file));
                Assert.Equal(ValidateResponseErrorCodeEnum.CorruptLicenseFile, fromFile.ErrorCode);
                Assert.Equal(Unverifiable, fromFile.Error);
            }
            finally
            {
                // The extra file beside the licence path is deleted even when an assert fails,
                // because Dispose removes only licencePath.
                File.Delete(file);
            }
            Assert.False(client.HasLocalLicense);
        }

        [Fact]
        public void OfflineCheckOut_NotALicenceFile_IsCorrupt()
        {
            // Text that is not licence XML fails earlier than the signature check, with the
            // corrupt-file message, although both cases share the CorruptLicenseFile code.
            ValidateResponse response = client.OfflineCheckOut("garbage");
            Assert.Equal(ValidateResponseErrorCodeEnum.CorruptLicenseFile, response.ErrorCode);
            Assert.Equal("The license file appears to be corrupt.", response.Error);
        }

        [Fact]
        public void Validate_NoLicence_ThenSelfMadeLicenceIsRemoved_SignedOutAndSignedIn()
        {
            // An empty store validates as NoLicense.
            ValidateResponse none = client.Validate();
            Assert.Equal(ValidateResponseErrorCodeEnum.NoLicense, none.ErrorCode);
            Assert.False(none.IsValid);

            // While signed out, the stored self-made licence fails verification and is deleted
            // from storage.
            client.LogOff();
            Store(SelfMadeLicence());
            ValidateResponse signedOut = client.Validate();
            Assert.Equal(ValidateResponseErrorCodeEnum.CorruptLicenseFile, signedOut.ErrorCode);
            Assert.Equal(Unverifiable, signedOut.Error);
            Assert.False(client.HasLocalLicense);

            // The refresh refused for want of a session switched the client offline.
            Store(SelfMadeLicence());
            // WorkOffline is reset by hand after signing in, so that Validate reaches the server
            // again.
            SignIn();
            client.WorkOffline = false;
            // Online, the server reports the self-made check-out as checked in by an
            // administrator, and the client removes the stored licence.
            Assert.Equal(ValidateResponseErrorCodeEnum.LeaseCheckedInByAdministrator, client.Validate().ErrorCode);
            Assert.False(client.HasLocalLicense);
        }

        [Fact]
        public void CheckIn_NoLicence_ThenHeldFloatingLicenceIsRefusedAndKept()
        {
            // With nothing stored, both CheckIn and CanCheckIn refuse.
            CheckInResponse none = client.CheckIn();
            Assert.Equal(CheckInResponseErrorCodeEnum.NoLicense, none.ErrorCode);
            Assert.Equal("Product has no license file to CheckIn.", none.Error);
            Assert.False(client.CanCheckIn());

            Store(SelfMadeLicence());
            SignIn();
            // With a floating licence held and a session open, CanCheckIn says yes, yet the server
            // does not know the self-made check-out id.
            Assert.True(client.CanCheckIn());
            CheckInResponse refused = client.CheckIn();
            Assert.Equal(CheckInResponseErrorCodeEnum.CheckOutNotFound, refused.ErrorCode);
            Assert.Equal("Check out not found.", refused.Error);
            // SessionEnd tries the same check-in and gets the same error. Unlike failed
            // validation, a refused check-in keeps the stored licence.
            Assert.Equal(CheckInResponseErrorCodeEnum.CheckOutNotFound, client.SessionEnd().ErrorCode);
            Assert.True(client.HasLocalLicense);
        }

        [Fact]
        public void ReleaseExpiredLicense_NoLicence_IsNotExpired()
        {
            // With no licence there is nothing expired, so release reports LicenseNotExpired
            // rather than a missing-licence code.
            ReleaseExpiredLicenseResponse response = client.ReleaseExpiredLicense();
            Assert.Equal(ReleaseExpiredLicenseResponseErrorCodeEnum.LicenseNotExpired, response.ErrorCode);
            Assert.Equal("This license has not expired.", response.Error);
        }

        [Fact]
        public void CurrentLicense_DescribesTheHeldLicence()
        {
            // CurrentLicense is null until a licence is stored.
            Assert.Null(client.CurrentLicense);

            // The licence is read back from storage without any validation call, so its fields
            // come from the self-made details.
            Store(SelfMadeLicence());
            Assert.True(client.HasLocalLicense);
            Assert.Equal(SelfMadeId, client.CurrentLicense.Id);
            Assert.Equal(LicenseTypeEnum.Floating, client.CurrentLicense.LicenseType);
            Assert.Equal("3.2", client.CurrentLicense.MaximumVersion);
            // AutoCheckInOnSessionEnd reads true while this floating licence is held.
            Assert.True(client.AutoCheckInOnSessionEnd);
        }

        [Fact]
        public void MachineIdentifierHash_IsSha256OfThisMachinesCpuBiosBoardAndUuid()
        {
            // Rebuilds the machine hash from WMI through System.Management. When the computer
            // system's manufacturer contains "Microsoft", the BIOS section is the literal
            // "UnsupportedOnPlatform" instead of the BIOS manufacturer plus serial.
            string bios = Wmi("Win32_ComputerSystem", "Manufacturer").Contains("Microsoft")
                ? "UnsupportedOnPlatform" : Wmi("Win32_BIOS", "Manufacturer") + Wmi("Win32_BIOS", "SerialNumber");
            // Each section begins with a newline and a label. The processor Name is used only when
            // Manufacturer is null, because Wmi returns the first non-null of the names it is
            // given.
            string raw = "\nCPU >> " + Wmi("Win32_Processor", "Manufacturer", "Name") + Wmi("Win32_Processor", "MaxClockSpeed")
                + "\nBIOS >> " + bios
                + "\nBASE >> " + Wmi("Win32_BaseBoard", "Manufacturer") + Wmi("Win32_BaseBoard", "Name") + Wmi("Win32_BaseBoard", "SerialNumber")
                + "\nUUID >> " + Wmi("Win32_ComputerSystemProduct", "UUID");
            using (SHA256 sha = SHA256.Create())
            {
                // The text is hashed as ASCII, so any non-ASCII character becomes '?' first. The
                // 32-byte hash is written as 64 lowercase hex digits.
                string expected = string.Concat(sha.ComputeHash(Encoding.ASCII.GetBytes(raw)).Select(b => b.ToString("x2")));
                Assert.Equal(expected, client.MachineIdentifierHash);
            }
        }

        /// <summary>
        /// The first of the named properties that the first instance (by object path) has.
        /// </summary>
        private static string Wmi(string className, params string[] propertyNames)
        {
            // Instances are ordered by ToString, which is the object path. This keeps the choice
            // of "first" stable when a class has several instances, such as several processors.
            ManagementObject first = new ManagementClass(className).GetInstances().Cast<ManagementObject>().OrderBy(o => o.ToString()).FirstOrDefault();
            // Returns an empty string when the class has no instances or when every named property
            // is null.
            return first == null ? "" : propertyNames.Select(name => first[name]).FirstOrDefault(value => value != null)?.ToString() ?? "";
        }

        [Fact]
        public void CanAccessLicense_IsAnsweredNo()
        {
            // An empty request is answered with NoError and access false.
            CanAccessLicenseResponse response = client.CanAccessLicense(new CanAccessLicenseRequest());
            Assert.Equal(CanAccessLicenseResponseErrorCodeEnum.NoError, response.ErrorCode);
            Assert.False(response.CanAccessLicense);
        }

        [Fact]
        public void IsConnectedToInternet_WithBypass_UnlessWorkingOffline()
        {
            // The bypass makes the client count as connected; setting WorkOffline turns that off.
            Assert.True(client.IsConnectedToInternet);
            client.WorkOffline = true;
            Assert.False(client.IsConnectedToInternet);
        }

        [Fact]
        public void ProxyConfiguration_StoresCredentialsThatALaterConfigurationReads()
        {
            try
            {
                // Setting the client's configuration with the last flag true saves "pu"/"pp". A
                // new configuration built with the fourth flag true and no credentials reads them
                // back, so the saved credentials outlive the object that set them.
                client.ProxyConfiguration = new ProxyConfiguration(false, server.Address, false, false, "pu", "pp", true);
                ProxyConfigurationCredentials stored = new ProxyConfiguration(false, server.Address, false, true, null, null, false).Credentials;
                Assert.Equal("pu", stored.UserName);
                Assert.Equal("pp", stored.Password);
            }
            finally
            {
                // Restores a default-proxy configuration so later tests in the collection do not
                // inherit the proxy set here.
                client.ProxyConfiguration = new ProxyConfiguration { UseDefaultProxyServer = true };
            }
        }

        [Fact]
        public void ProductInformation_ComparesMajorMinorOfTheSameProductOnly()
        {
            ProductInformation spv31 = new ProductInformation { ProductCode = "SPV", Version = new Version(3, 1) };
            ProductInformation spv32 = new ProductInformation { ProductCode = "SPV", Version = new Version(3, 2) };
            ProductInformation spv329 = new ProductInformation { ProductCode = "SPV", Version = new Version(3, 2, 9) };
            ProductInformation xyz32 = new ProductInformation { ProductCode = "XYZ", Version = new Version(3, 2) };

            // Only major and minor count, so 3.2.9 is not greater than 3.2. Between different
            // product codes, < holds in both directions.
            Assert.True(spv31 < spv32);
            Assert.False(spv329 > spv32);
            Assert.True(xyz32 < spv32);
            Assert.True(spv32 < xyz32);
        }
    }
}
