/*
 * Subscription renewal result codes; NoError is 0 and LicenseNotFound is 3.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum RenewSubscriptionResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        ErrorGettingSubscription,
        LicenseNotFound
    }
}
