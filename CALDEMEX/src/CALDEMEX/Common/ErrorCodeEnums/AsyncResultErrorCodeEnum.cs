namespace CALDEMEX.Common.ErrorCodeEnums
{
    /// <summary>
    /// Async Result Error Codes
    /// </summary>
    public enum AsyncResultErrorCodeEnum
    {
        /// <summary>
        /// No Error occured
        /// </summary>
        NoError,

        /// <summary>
        /// Unhandled Exception
        /// </summary>
        UnhandledException,

        /// <summary>
        /// The account already exists
        /// </summary>
        AccountAlreadyExists,

        /// <summary>
        /// Unable to create CRM contact
        /// </summary>
        UnableToCreateCRMContact
    }
}
