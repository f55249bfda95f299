/*
 * Subscription preview result codes in declaration order, from NoError at 0 to
 * UnableToGetExistingSubscriptions at 6.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum PreviewSubscriptionResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        PlanNotFound,
        CouponNotFound,
        AccountNotFound,
        ErrorCreatingPreview,
        UnableToGetExistingSubscriptions
    }
}
