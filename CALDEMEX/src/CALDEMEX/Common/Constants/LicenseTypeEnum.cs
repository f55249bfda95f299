namespace CALDEMEX.Common.Constants
{
    /// <summary>
    /// License Types, indicates whether the license is Fixed or Floating
    /// </summary>
    public enum LicenseTypeEnum
    {
        /// <summary>
        /// License Type not set
        /// </summary>
        NotSet,

        /// <summary>
        /// Floating License, one license which can be checked out and back in again
        /// </summary>
        Floating,

        /// <summary>
        /// Fixed License, A set number of licenses available, number depends upon the number of allowed instances
        /// </summary>
        Fixed
    }

    /// <summary>
    /// Security related constants
    /// </summary>
    public static class SecurityConstants
    {
        /// <summary>
        /// The Standard User Role ID
        /// </summary>
        public const int StandardUserRoleId = 1;

        /// <summary>
        /// The Admin User Role ID
        /// </summary>
        public const int AdminUserRoleId = 2;

        /// <summary>
        /// The name of the Authorisation DataContext in the Web.Config file
        /// </summary>
        public const string AuthorisationDataContextConnectionString = "AuthorizationDataContext";

        /// <summary>
        /// Application Name
        /// </summary>
		public const string AppName = "CALDEMEX";

        /// <summary>
        /// A security option value related to email confirmation
        /// </summary>
		public const string EmailConfirmationPurpose = "EmailConfirmation";

        /// <summary>
        /// The is license controller security option
        /// </summary>
        public const string IsLicenseControllerSecurityOption = "userattribute://IsLicenseController";

        /// <summary>
        /// The Recurly Web hook security option
        /// </summary>
        public const string RecurlyWebhookSecurityOption = "webapimethod://Subscription/RecurlyWebhook";

        /// <summary>
        /// Public CSP Key
        /// </summary>
		public const string PublicCspBlob = "BgIAAACkAABSU0ExAAQAAAEAAQDfPd+sg8NFFX4/3JvVBYsafzL7Ognj56hpubbWOBLm9KtmcS2twhUaDJQ4jJ5Q06XE6F2HjNAQv/CV1Vv+PKOHqoWLHAVa9+Z61DuF2YIP+xy6Cm3RFXXpJLGyfJ8yaOBI7/q6LIB3FomcKPqSJ9B/Tu+P+etYGbR9x53UM/sXzQ==";   
    }
}
