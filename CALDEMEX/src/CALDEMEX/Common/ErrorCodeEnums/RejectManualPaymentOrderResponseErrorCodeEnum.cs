/*
 * Manual payment order rejection result codes; OrderNotFound is 3.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum RejectManualPaymentOrderResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        LicenseControllerNotFound,
        OrderNotFound
    }
}
