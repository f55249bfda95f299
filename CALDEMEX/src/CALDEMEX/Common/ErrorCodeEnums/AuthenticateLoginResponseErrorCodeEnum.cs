namespace CALDEMEX.Common.ErrorCodeEnums
{
    /// <summary>
    /// Authenticate Login Response Error codes
    /// </summary>
    public enum AuthenticateLoginResponseErrorCodeEnum
    {
        /// <summary>
        /// No Error Occurred
        /// </summary>
        NoError,

        /// <summary>
        /// Unhandled Exception
        /// </summary>
        UnhandledException,

        /// <summary>
        /// Email has not been confirmed
        /// </summary>
        EmailNotConfirmed,

        /// <summary>
        /// No credentials stored
        /// </summary>
        NoCredentialsStored,

        /// <summary>
        /// Credentials could not be saved
        /// </summary>
        CredentialsCouldNotBeSaved,

        /// <summary>
        /// Invalid Credentials
        /// </summary>
        InvalidCredentials,

        /// <summary>
        /// Not Logged In
        /// </summary>
        NotLoggedIn,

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
