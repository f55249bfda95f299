/*
 * Forced check-in result codes; NoError is 0 and UnauthorizedCheckIn is 3.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum ForceCheckInResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        SeatNotFound,
        UnauthorizedCheckIn
    }
}
