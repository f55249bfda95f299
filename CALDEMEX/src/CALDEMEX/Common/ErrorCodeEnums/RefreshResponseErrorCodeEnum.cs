/*
 * Refresh result codes; NoError is 0 and NotLoggedIn is 2.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum RefreshResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,   
        NotLoggedIn
    }
}
