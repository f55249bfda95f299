/*
 * Trial license creation result codes; NoError is 0 and ErrorGettingLicenseDefinition is 5.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum CreateTrialLicenseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        ErrorGettingAccount,
        CantCreateTrialForLicenseType,
        UserHasTrialLicense,
        ErrorGettingLicenseDefinition
    }
}
