/*
 * Manual payment order creation result codes; PurchaserNotFound is 3.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum CreateManualPaymentOrderResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        LicenseDefinitionNotFoud,
        PurchaserNotFound
    }
}
