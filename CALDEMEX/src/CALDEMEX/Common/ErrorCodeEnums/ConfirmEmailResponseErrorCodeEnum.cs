/*
 * Email-confirmation result codes: NoError is 0 and UnhandledException is 1.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum ConfirmEmailResponseErrorCodeEnum
    {
        NoError,
        UnhandledException
    }
}
