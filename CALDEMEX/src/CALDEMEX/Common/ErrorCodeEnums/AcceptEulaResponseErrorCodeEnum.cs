namespace CALDEMEX.Common.ErrorCodeEnums
{
    /// <summary>
    /// Accept End User License Agreement Response
    /// </summary>
    public enum AcceptEulaResponseErrorCodeEnum
    {
        /// <summary>
        /// All good operation succeeded
        /// </summary>
        NoError,

        /// <summary>
        /// You cannot get the main error without checking this first
        /// </summary>
        UnhandledException
    }
}
