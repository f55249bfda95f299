/*
 * Expired license release result codes; NoError is 0 and CheckInFailed is 4.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum ReleaseExpiredLicenseResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        LicenseNotExpired,
        DeleteLicenseFailed,
        CheckInFailed,
    }
}
