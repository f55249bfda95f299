namespace CALDEMEX.Common.ErrorCodeEnums
{
    /// <summary>
    /// Cancel Subscription Webhook Response Error Codes
    /// </summary>
    public enum CancelSubscriptionWebhookResponseErrorCodeEnum
    {
        /// <summary>
        /// No Error occured
        /// </summary>
        NoError,

        /// <summary>
        /// There is no way to interpret the main error without checking this first
        /// </summary>
        UnhandledException,

        /// <summary>
        /// Error geting the subscription details from recurly
        /// </summary>
        ErrorGettingSubscription,

        /// <summary>
        /// Unable to update the subscription status
        /// </summary>
        UnableToUpdateSubscriptionStatus,

        /// <summary>
        /// License Not Found
        /// </summary>
        LicenseNotFound
    }
}
