/*
 * License-with-add-ons lookup result codes; FailedToGetSubscription is 4.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum GetLicenseWithAddOnsResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        NoLicenseId,
        NoLicenseFound,
        FailedToGetSubscription
    }
}
