/*
 * Session info result codes; UnhandledError is 1 and NotLoggedIn is 2.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum GetSessionInfoResponseErrorCode
    {
        NoError,
        UnhandledError,
        NotLoggedIn
    }
}
