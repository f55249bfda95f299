/*
 * Reports whether a provider finished initialising. Each static builder fixes one
 * LicenseProviderResponseCode and passes the caller's IsInitialised flag through unchanged,
 * because both constructors are private. The success builder stores the default details, while the
 * failure builders store the given text.
 */
namespace Dranoro.Supervisor.Core.Licensing
{
    public class InitialisationResponse : LicenseProviderResponseBase
    {
        // ***** Properties *****
        public bool IsInitialised
        {
            get;
            private set;
        }

        // ***** Builder Methods *****
        public static InitialisationResponse SuccessfulInitialisation(bool isInitialised)
        {
            // The flag is not forced to true, so a Success result with IsInitialised false is
            // possible; read both values.
            return new InitialisationResponse(isInitialised, LicenseProviderResponseCode.Success);
        }

        public static InitialisationResponse UnrecognisedResponseCode(bool isInitialised, string details)
        {
            return new InitialisationResponse(isInitialised, LicenseProviderResponseCode.UnrecognisedResponseCode, details);
        }

        public static InitialisationResponse UnknownError(bool isInitialised, string details)
        {
            return new InitialisationResponse(isInitialised, LicenseProviderResponseCode.UnknownError, details);
        }

        public static InitialisationResponse CannotConnectToServer(
            bool isInitialised, 
            string details)
        {
            return new InitialisationResponse(isInitialised, LicenseProviderResponseCode.CannotConnectToServer, details);
        }

        public static InitialisationResponse UnexpectedResponse(bool isInitialised, string details)
        {
            return new InitialisationResponse(isInitialised, LicenseProviderResponseCode.UnexpectedResponse, details);
        }

        /// <summary>
        /// The builder name differs from its code: it returns UnableToSaveLicense, the same code
        /// that ActivateResponse.UnableToSaveLicense and ValidateResponse.UnableToSaveLicense use.
        /// </summary>
        public static InitialisationResponse LicenseStoreFailure(bool isInitialised, string details)
        {
            return new InitialisationResponse(isInitialised, LicenseProviderResponseCode.UnableToSaveLicense, details);
        }

        // ***** Constructors *****
        private InitialisationResponse(bool isInitialised, LicenseProviderResponseCode responseCode)
            : base(responseCode)
        {
            this.IsInitialised = isInitialised;
        }

        private InitialisationResponse(bool isInitialised, LicenseProviderResponseCode responseCode, string details)
            : base(responseCode, details)
        {
            // Shared by every builder except SuccessfulInitialisation.
            this.IsInitialised = isInitialised;
        }
    }
}
