/*
 * New invoice result codes; InvoiceAlreadyExists is 3 and NoAccountFound is 5.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum NewInvoiceResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        NoInvoice,
        InvoiceAlreadyExists,
        NoLicenseFound,
        NoAccountFound
    }
}
