namespace CALDEMEX.Common.ErrorCodeEnums
{
    /// <summary>
    /// Add License Response Error Codes
    /// </summary>
    public enum AddLicenseResponseErrorCodeEnum
    {
        /// <summary>
        /// No Error occured
        /// </summary>
        NoError,

        /// <summary>
        /// An unhandled error occurred
        /// </summary>
        UnhandledException
    }
}
