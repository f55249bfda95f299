namespace CALDEMEX.Common.ErrorCodeEnums
{
    /// <summary>
    /// Cancel Subscription Add On Response Error Codes
    /// </summary>
    public enum CancelSubscriptionAddOnResponseErrorCodeEnum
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
        /// Unable to cancel subscription add on in Recurly
        /// </summary>
        FailedToCancelSubscriptionAddOn,

        /// <summary>
        /// Invalid Account
        /// </summary>
        InvalidAccount,

        /// <summary>
        /// Failed to update subscription
        /// </summary>
        FailedToUpdateSubscription,

        /// <summary>
        /// License Add On not found
        /// </summary>
        LicenseAddOnNotFound
    }
}
