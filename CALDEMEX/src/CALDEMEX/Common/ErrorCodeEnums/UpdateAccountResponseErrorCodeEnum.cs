/*
 * Account update result codes; NoError is 0 and UnableToUpdatePassword is 3.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum UpdateAccountResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        UnableToUpdateEmail,
        UnableToUpdatePassword
    }
}
