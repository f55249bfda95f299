/*
 * Coupon lookup result codes; NoError is 0 and CouponNotFound is 2.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum GetCouponResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        CouponNotFound
    }
}
