/*
 * License creation result codes in declaration order, from NoError at 0 to UnableToCreateLicense
 * at 7.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum CreateLicenseResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        ErrorCreatingAccount,
        InvalidLicenseDefinition,
        NoAccountSpecified,
        InvalidSubscription,
        NoExpirationForSubscription,
        UnableToCreateLicense
    }
}
