/*
 * License provider creation result codes; ProviderExists is 3.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum CreateLicenseProviderResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        NoNameCodeSupplied,
        ProviderExists
    }
}
