/*
 * Licensed product version creation result codes; VersionExists is 3.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum CreateLicensedProductVersionResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        NoVersionSupplied,
        VersionExists
    }
}
