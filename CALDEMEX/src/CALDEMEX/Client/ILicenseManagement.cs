using CALDEMEX.Client.Contracts.ResponseTypes;
using CALDEMEX.Client.StorageProviders;

namespace CALDEMEX.Client
{
    using System;

    using System.IO;

    using System.Collections.Generic;

    using CALDEMEX.Client.Contracts.RequestTypes;

    /// <summary>
    /// Client contract for login, license listing and online or offline check-out and check-in.
    /// Calls made through this interface get the optional-argument defaults declared here, whatever
    /// an implementing class declares.
    /// </summary>
    public interface ILicenseManagement
    {
        #region Configuration

        /// <summary>
        /// WebApiEndPoint root. http://mydomain/myprojectpath/api/ etc
        /// </summary>
        string WebApiEndPointRoot { get; set; }

        /// <summary>
        /// Storage provider for loading and saving the license credentials/details
        /// </summary>
        ILicenseStorageProvider StorageProvider { get; set; }

        /// <summary>
        /// Read-only, unlike the other configuration members, so callers cannot replace it.
        /// </summary>
        ProductInformation ProductInformation { get; }
        #endregion

        #region Login

        /// <summary>
        ///     Gets the name of the logged in user.
        /// </summary>
        /// <returns>User name of CALDEMEX user</returns>
        string GetLoggedInUserName();

        /// <summary>
        ///     Gets a value indicating whether this instance is logged in.
        /// </summary>
        bool IsLoggedIn { get; }

        /// <summary>
        ///     Logs off this instance.
        /// </summary>
        /// <returns></returns>
        LogOffResponse LogOff();

        /// <summary>
        ///     Gracefully ends the users session.
        /// </summary>
        /// <returns></returns>
        CheckInResponse SessionEnd();

        /// <summary>
        ///     Authenticates the login information held in the datastore assuming that it has already been loaded
        /// </summary>
        /// <returns></returns>
        AuthenticateLoginResponse AuthenticateLogin();

        /// <summary>
        /// Takes the credentials directly, where the parameterless overload uses credentials
        /// already loaded from the store.
        /// </summary>
        AuthenticateLoginResponse AuthenticateLogin(string username, string password, bool storeCredentials);
        #endregion

        #region Licensing
        /// <summary>
        ///     Gets a value indicating whether [has local license].
        /// </summary>
        bool HasLocalLicense { get; }

        /// <summary>
        ///     Validates this instance.
        /// </summary>
        /// <returns></returns>
        ValidateResponse Validate();

        /// <summary>
        ///     Can the license be checked in?
        /// </summary>
        /// <returns></returns>
        bool CanCheckIn();

        /// <summary>
        ///     Checks the license in.
        /// </summary>
        /// <returns></returns>
        CheckInResponse CheckIn();

        /// <summary>
        /// Checks a license out offline from the given file or file contents.
        /// </summary>
        /// <returns></returns>
        ValidateResponse OfflineCheckOut(FileInfo file);
        /// <summary>
        /// Takes the file's text itself, for callers that hold the contents rather than a FileInfo.
        /// </summary>
        ValidateResponse OfflineCheckOut(string fileContents);

        /// <summary>
        ///     Checks the product out.
        /// </summary>
        /// <param name="licenseId">The license id.</param>
        /// <returns></returns>
        CheckOutResponse CheckOut(Guid licenseId, bool autoCheckInOnSessionEnd = false);

        /// <summary>
        ///     List all available licenses for this instance.
        /// </summary>
        /// <returns>list of licenses</returns>
        ListLicensesResponse ListLicenses(bool includeUnavailableLicenses = true);
        #endregion

        #region properties

        /// <summary>
        ///  Determines whether the [has stored credentials].
        /// </summary>
        bool HasStoredCredentials { get; }

        /// <summary>
        ///     Returns Hash identifier for this computer
        /// </summary>
        string MachineIdentifierHash { get; }

        /// <summary>
        ///     Returns the first available licence item item
        /// </summary>
        /// <returns></returns>
        ListLicenseItem FirstAvailableLicense(IEnumerable<ListLicenseItem> enumerable, bool onlyIfOneAvailable = true);
        /// <summary>
        /// Works like the overload above but without a caller-supplied list; onlyIfOneAvailable
        /// defaults to true here too.
        /// </summary>
        ListLicenseItem FirstAvailableLicense(bool onlyIfOneAvailable = true);

        /// <summary>
        ///     Gets/sets a value indicating whether [bypass network detection].
        ///     Network detection will generate a number of network calls that can
        ///     delay the response time of each call.  Setting this flag to ture will bypass
        ///     this call
        /// </summary>
        bool BypassNetworkDetection { get; set; }

        #endregion

        #region current state
        /// <summary>
        /// Separate from GetLoggedInUserName, which returns the logged-in user rather than the
        /// stored one.
        /// </summary>
        string GetStoredUsername();
        ListLicenseItem CurrentLicense { get; }
        #region connectivity

        /// <summary>
        ///     Gets a value indicating whether this instance is connected to internet.
        /// </summary>
        bool IsConnectedToInternet { get; }
        #endregion connectivity

        /// <summary>
        /// Read-only here; CheckOut takes a parameter of the same name, which defaults to false.
        /// </summary>
        bool AutoCheckInOnSessionEnd { get; }
        #endregion current state

        int OperationTimeOut { get; set; }

        ProxyConfiguration ProxyConfiguration { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [work offline].
        /// </summary>
        bool WorkOffline { get; set; }

        ReleaseExpiredLicenseResponse ReleaseExpiredLicense();

        /// <summary>
        /// The only operation in this interface that takes a request object.
        /// </summary>
        CanAccessLicenseResponse CanAccessLicense(CanAccessLicenseRequest request);
    }

}
