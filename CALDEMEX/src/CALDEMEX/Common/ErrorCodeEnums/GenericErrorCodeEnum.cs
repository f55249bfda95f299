/*
 * Two-value result enum marked obsolete, so any reference to it is flagged at build time.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    [System.ObsoleteAttribute]
    public enum GenericErrorCodeEnum
    {
        NoError,
        UnhandledException,
    }
}
