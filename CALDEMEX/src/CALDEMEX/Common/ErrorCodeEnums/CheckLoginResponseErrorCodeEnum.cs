/*
 * Result codes for a login check; NoError is 0 and the default.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum CheckLoginResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        NotLoggedIn,
        InternetDetectionFailed,
        InvalidResponseFromCALDEMEXService
    }
}
