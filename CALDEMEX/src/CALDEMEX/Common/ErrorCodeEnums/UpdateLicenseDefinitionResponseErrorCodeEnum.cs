/*
 * License definition update result codes; CantRemoveAddOn is 4 and CantRemoveTier is 5.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum UpdateLicenseDefinitionResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        InvalidProduct,
        NoNameSupplied,
        CantRemoveAddOn,
        CantRemoveTier
    }
}
