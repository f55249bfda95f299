namespace CALDEMEX.Common.ErrorCodeEnums
{
    /// <summary>
    /// Add Subscription Add On Response
    /// </summary>
    public enum AddSubscriptionAddOnResponseErrorCodeEnum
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
        /// License does not exist
        /// </summary>
        NoLicense,

        /// <summary>
        /// CALDEMEX Account does not exist
        /// </summary>
        NoCaldemexAccount,

        /// <summary>
        /// No CALDEMEX account license exists
        /// </summary>
        NoAccountLicense,

        /// <summary>
        /// Cannot Manage Add Ons
        /// </summary>
        CannotManageAddOns,

        /// <summary>
        /// No Add On Definition
        /// </summary>
        NoAddOnDefinition,

        /// <summary>
        /// Cannot find subscription plan
        /// </summary>
        CannotFindSubscriptionPlan,

        /// <summary>
        /// Cannot find subscription plan add on
        /// </summary>
        CannotFindSubscriptionPlanAddOn,


        /// <summary>
        /// Failed To Update Subscription
        /// </summary>
        FailedToUpdateSubscription
    }
}
