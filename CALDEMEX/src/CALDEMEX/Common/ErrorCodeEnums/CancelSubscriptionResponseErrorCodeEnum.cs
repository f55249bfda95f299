namespace CALDEMEX.Common.ErrorCodeEnums
{
    /// <summary>
    /// Cancel Subscription Response Codes
    /// </summary>
    public enum CancelSubscriptionResponseErrorCodeEnum
    {
        /// <summary>
        /// All good operation succeeded
        /// </summary>
        NoError,

        /// <summary>
        /// You cannot get the main error without checking this first
        /// </summary>
        UnhandledException,

        /// <summary>
        /// The license was not found
        /// </summary>
        LicenseNotFound,

        /// <summary>
        /// The subscription details could not be found
        /// </summary>
        FailedToGetSubscription,

        /// <summary>
        /// Unable to cancel subscription in Recurly
        /// </summary>
        FailedToCancelSubscription,

        /// <summary>
        /// Invalid Account
        /// </summary>
        InvalidAccount
    }
}
