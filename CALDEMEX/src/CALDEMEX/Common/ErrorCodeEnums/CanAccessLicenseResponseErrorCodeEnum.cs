namespace CALDEMEX.Common.ErrorCodeEnums
{
    /// <summary>
    /// Can Access License Response Error codes
    /// </summary>
    public enum CanAccessLicenseResponseErrorCodeEnum
    {
        /// <summary>
        /// No Error occured
        /// </summary>
        NoError,

        /// <summary>
        /// An unhandled error occurred
        /// </summary>
        UnhandledException,

        /// <summary>
        /// Invalid Credentials
        /// </summary>
        InvalidCredentials,

        /// <summary>
        ///  Not Connected
        /// </summary>
        NotConnected,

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
