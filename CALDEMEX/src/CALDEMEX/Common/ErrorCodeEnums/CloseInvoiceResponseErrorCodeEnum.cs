/*
 * Close-invoice result codes; NoError is 0 and each later member counts up by one.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum CloseInvoiceResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        NoInvoice,
        UnableToGetSubscription,
        UnableToUpdateNumberOfSeats,
        UnableToUpdateSubscriptionStatus
    }
}
