namespace CALDEMEX.Common.ErrorCodeEnums
{
    /// <summary>
    /// CRM List Products Response Error codes
    /// </summary>
    public enum CRMListProductsResponseErrorCodeEnum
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
