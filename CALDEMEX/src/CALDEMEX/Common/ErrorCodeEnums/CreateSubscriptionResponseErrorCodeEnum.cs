/*
 * Subscription creation result codes, numbered in declaration order from NoError at 0 through
 * FailedToUpdateSubscriptionAccount at 18. Adding a member anywhere but the end renumbers every
 * member after it.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum CreateSubscriptionResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        CannotFindCALDEMEXAccount,
        CannotFindLicenseDefinition,
        CannotFindSRMAccount,
        CannotFindSubscriptionPlan,
        UnableToCreateLicense,
        FailedToCreateSubscription,
        MoreThanOneLicenseExistsForLicenseDefiniton,
        InvalidSubscriptionIdOnExistingLicense,
        CannotFindSubscription,
        FailedToUpdateSubscription,
        CouponNotFound,
        UnableToRedeemCoupon,
        UnableToUpdateSubscriptionStatus,
        FailedToCreateSubscriptionAccount,
        FailedToCreateBillingDetails,
        UnableToPreviewSubscription,
        /// <summary>
        /// The trailing comma is allowed here and adds no member.
        /// </summary>
        FailedToUpdateSubscriptionAccount,
    }
}
