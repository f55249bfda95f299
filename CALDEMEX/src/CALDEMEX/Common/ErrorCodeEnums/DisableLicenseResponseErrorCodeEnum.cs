/*
 * License disabling result codes; NoError is 0 and CannotForceCheckIn is 4.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum DisableLicenseResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        ErrorGettingLicense,
        ErrorGettingAccount,
        CannotForceCheckIn
    }
}
