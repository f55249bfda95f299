/*
 * License lookup result codes; NoLicenseId is 2 and NoLicenseFound is 3.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum GetLicenseResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        NoLicenseId,
        NoLicenseFound
    }
}
