/*
 * License validation result codes, numbered in declaration order from NoError at 0 to
 * UnableToSaveLicenseFile at 14. Because NoError is 0, it is also the value of any unset field of
 * this type.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum ValidateResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        NoLicense,
        RefreshFailed,
        MachineIdentificationFailed,
        LicenseExpired,
        TimeTampering,
        LeaseExpired,
        InvalidProductOrVersion,
        CorruptLicenseFile,
        CreatedAndModifiedDateMismatch,
        LeaseCheckedInByAdministrator,
        LicenseAccessRevoked,
        MachineIdentificationFailedInvalidEnvironment,
        UnableToSaveLicenseFile
    }
}
