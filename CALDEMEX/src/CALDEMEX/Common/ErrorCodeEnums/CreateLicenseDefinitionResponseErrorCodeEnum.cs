/*
 * License definition creation result codes; NoNameSupplied is 3.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum CreateLicenseDefinitionResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        InvalidProduct,
        NoNameSupplied
    }
}
