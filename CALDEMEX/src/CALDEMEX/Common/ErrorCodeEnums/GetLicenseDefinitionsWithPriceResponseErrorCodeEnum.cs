/*
 * Priced license definitions lookup result codes; CannotGetSubscriptionPlan is 3.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum GetLicenseDefinitionsWithPriceResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        CannotGetLicenseDefinitions,
        CannotGetSubscriptionPlan
    }
}
