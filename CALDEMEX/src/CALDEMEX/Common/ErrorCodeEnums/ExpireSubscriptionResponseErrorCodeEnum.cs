/*
 * Subscription expiry result codes; NoError is 0 and UnableToUpdateSubscriptionStatus is 4.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum ExpireSubscriptionResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        ErrorGettingSubscription,
        LicenseNotFound,
        UnableToUpdateSubscriptionStatus
    }
}
