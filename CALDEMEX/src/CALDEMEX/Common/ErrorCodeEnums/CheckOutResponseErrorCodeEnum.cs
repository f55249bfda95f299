/*
 * Result codes for a license check-out. Values follow declaration order, so NoError is 0 and the
 * default, and inserting a member shifts every later value.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum CheckOutResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        NoSeatsAvailable,
        LicenseExpired,
        NoMatchingLicense,
        NoCheckOutFound,
        LicenseAlreadyCheckedOut,
        NotLoggedIn,
        ExpiredCheckInFailed,
        ProductTrialLicenseUsedPreviously,
        InvalidTrialLength,
        AccountNotFound,
        InvalidSignature,
        InvalidProductInformation,
        InvalidVersion,
        UnauthorizedAccess,
        InternetDetectionFailed,
        LicenseDisabled,
        InvalidResponseFromCALDEMEXService,
        EmailNotConfirmed,
        /// <summary>
        /// UnableToSaveLicenseFile is the last member, at 20.
        /// </summary>
        UnableToSaveLicenseFile
    }
}
