/*
 * Purchase order update result codes for manual payment orders; ErrorUpdatingPurchaseOrder is 4.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum UpdateManualPaymentOrderPurchaseOrderErrorCodeEnum
    {
        NoError,
        UnhandledException,
        ManualPaymentOrderNotFound,
        PurcahseOrderNotValid,
        ErrorUpdatingPurchaseOrder
    }
}
