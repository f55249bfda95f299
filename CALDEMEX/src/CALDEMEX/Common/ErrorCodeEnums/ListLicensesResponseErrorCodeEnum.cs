/*
 * License listing result codes; NotLoggedIn is 3 and InvalidResponseFromCALDEMEXService is 5.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum ListLicensesResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        Unauthorised,
        NotLoggedIn,
        InternetDetectionFailed,
        InvalidResponseFromCALDEMEXService
    }
}
