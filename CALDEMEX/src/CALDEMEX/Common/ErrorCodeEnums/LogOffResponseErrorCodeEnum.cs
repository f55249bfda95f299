/*
 * Log-off result codes; NotLoggedIn is 2 and InvalidResponseFromCALDEMEXService is 4.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum LogOffResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,        
        NotLoggedIn,
        InternetDetectionFailed,
        InvalidResponseFromCALDEMEXService
    }
}
