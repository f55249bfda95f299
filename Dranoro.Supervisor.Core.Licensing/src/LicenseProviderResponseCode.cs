/*
 * Lists the outcome codes a licensing response can carry, and the response classes choose among
 * them through their builders. Members take implicit values from 0 (Success) in declaration order,
 * so inserting or reordering members changes the number of every later one. It also means
 * default(LicenseProviderResponseCode) is Success.
 */
namespace Dranoro.Supervisor.Core.Licensing
{
    public enum LicenseProviderResponseCode
    {
        Success,
        UnrecognisedResponseCode,
        UnknownError,
        CannotConnectToServer,
        UnexpectedResponse,
        AuthenticationFailed,
        CannotStoreCredentials,
        LicenseExpired,
        LicenseNotExpired,
        LicenseUnavailable,
        LicenseInvalid,
        LicenseNotFound,
        LeaseExpired,
        UnsupportedEnvironment,
        AccessRevoked,
        MachineIdentificationFailed,
        LeaseCheckedInByAdministrator,
        UnableToSaveLicense,
        InvalidProductDetails,
        CommunicationsError,
        LeaseDetected,
        AuthenticationError,
        TrialCheckInFailed,
        TrialLicenseUsedPreviously,
        AccountNotActivated,
        LicenseDisabled,
        NoStoredCredentials,
        NoEndpoints
    }
}
