/*
 * Invoice lookup result codes; NoError is 0 and UnableToGetInvoice is 4.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum GetInvoicesResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        InvoiceCountMismatch,
        UnableToGetLicenses,
        UnableToGetInvoice
    }
}
