/*
 * Subscription webhook update result codes, numbered from NoError at 0 to
 * UnableToUpdateNumberOfSeats at 7.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum UpdateSubscriptionWebhookResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        LicenseNotFound,
        ErrorGettingSubscription,
        LicenseDefinitionNotFound,
        ProductDoesNotMatch,
        AttemptToUpdateNonSubscription,
        UnableToUpdateNumberOfSeats
    }
}
