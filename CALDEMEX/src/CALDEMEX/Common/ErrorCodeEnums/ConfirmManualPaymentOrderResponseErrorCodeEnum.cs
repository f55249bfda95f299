/*
 * Result codes for confirming a manual payment order; NoError is 0, the default.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum ConfirmManualPaymentOrderResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        OrderNotFound,
        LicenseControllerNotFound,
        ErrorCreatingSubscription,
        CouponNotFound
    }
}
