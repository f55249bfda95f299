/*
 * Account-license relationship update result codes; UnableToUpdateSubscriptionAccount is 2.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum UpdateAccountLicenseRelationshipResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        UnableToUpdateSubscriptionAccount
    }
}
