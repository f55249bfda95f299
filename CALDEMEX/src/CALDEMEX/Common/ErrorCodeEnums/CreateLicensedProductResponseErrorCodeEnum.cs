/*
 * Licensed product creation result codes; InvalidCurrentVersionNumber is 2.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum CreateLicensedProductResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        InvalidCurrentVersionNumber
    }
}
