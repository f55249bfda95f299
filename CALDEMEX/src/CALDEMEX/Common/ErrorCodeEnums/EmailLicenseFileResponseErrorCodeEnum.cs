/*
 * Result codes for emailing a license file; EmailsAreDisabled is 2.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum EmailLicenseFileResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        EmailsAreDisabled
    }
}
