/*
 * Result codes for creating an account-license relationship; MaxUsersReached is 2.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum CreateAccountLicenseRelationshipResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        MaxUsersReached
    }
}
