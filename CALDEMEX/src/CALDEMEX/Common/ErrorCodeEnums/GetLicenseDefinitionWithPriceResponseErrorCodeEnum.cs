/*
 * Result codes for fetching a priced license definition, numbered from NoError at 0 to
 * ErrorGettingSubscriptionPlan at 6.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum GetLicenseDefinitionWithPriceResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        CannotGetLicenseDefinition,
        UnableToFindAccount,
        ErrorWhileLookingUpExistingLicense,
        ErrorGettingExistingSubscription,
        ErrorGettingSubscriptionPlan
    }
}
