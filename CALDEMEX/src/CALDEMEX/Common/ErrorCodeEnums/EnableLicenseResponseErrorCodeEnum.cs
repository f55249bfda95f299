/*
 * License enabling result codes; NoError is 0 and ErrorGettingLicense is 2.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum EnableLicenseResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        ErrorGettingLicense
    }
}
