namespace CALDEMEX.Common.ErrorCodeEnums
{
    /// <summary>
    ///     Check In Response Error Codes
    /// </summary>
    public enum CheckInResponseErrorCodeEnum
    {
        /// <summary>
        /// NoError is 0, so a default-initialised code reads as success. Add new codes at the end
        /// so that existing numeric values keep their meaning.
        /// </summary>
        NoError,
        /// <summary>
        ///     You cannot get the main error without checking this first
        /// </summary>
        UnhandledException,

        /// <summary>
        ///     The license cannot be checked in.
        /// </summary>
        LicenseCannotBeCheckedIn,

        /// <summary>
        /// The check out was not found
        /// </summary>
        CheckOutNotFound,

        /// <summary>
        ///  Not Logged In
        /// </summary>
        NotLoggedIn,

        /// <summary>
        /// No License Exists
        /// </summary>
        NoLicense,

        /// <summary>
        /// Authenticated user does not have privilege to check-in license
        /// </summary>
        UnauthorizedCheckIn,

        /// <summary>
        /// Internet Detection Failed
        /// </summary>
        InternetDetectionFailed,

        /// <summary>
        /// Invalid Response From CALDEMEX Service
        /// </summary>
        InvalidResponseFromCALDEMEXService
    }
}
