/*
 * Result codes for the maximum product version download; NoVersions is 3.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum GetMaximumProductVersionDownloadResponseEnum
    {
        NoError,
        UnhandledException,
        LicenseNotFound,
        NoVersions
    }
}
