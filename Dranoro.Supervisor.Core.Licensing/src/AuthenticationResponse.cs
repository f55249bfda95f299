/*
 * Carries the result of an authentication attempt as a response code plus an IsAuthenticated flag.
 * Instances come only from the static builders, because both constructors are private. Each
 * builder maps to one LicenseProviderResponseCode and forwards the caller's flag unchanged. Unlike
 * ActivateResponse, even the success builder takes the flag as an argument.
 */
namespace Dranoro.Supervisor.Core.Licensing
{
    public class AuthenticationResponse : LicenseProviderResponseBase
    {
        // ***** Properties *****
        public bool IsAuthenticated
        {
            get;
            private set;
        }

        // ***** Builder Methods *****
        public static AuthenticationResponse SuccessfulAuthentication(bool isAuthenticated)
        {
            // Calls the one-argument base constructor, so Details is DetailsDefaultValue. Passing
            // false yields a Success code with IsAuthenticated false, so check the flag and not
            // the code alone.
            return new AuthenticationResponse(isAuthenticated, LicenseProviderResponseCode.Success);
        }

        /// <summary>
        /// The remaining builders all take details and differ only in the code. For example,
        /// CannotConnectToServer(false, msg) gives ResponseCode CannotConnectToServer,
        /// IsAuthenticated false and Details msg.
        /// </summary>
        public static AuthenticationResponse UnrecognisedResponseCode(bool isAuthenticated, string details)
        {
            return new AuthenticationResponse(isAuthenticated, LicenseProviderResponseCode.UnrecognisedResponseCode, details);
        }

        public static AuthenticationResponse UnknownError(bool isAuthenticated, string details)
        {
            return new AuthenticationResponse(isAuthenticated, LicenseProviderResponseCode.UnknownError, details);
        }

        public static AuthenticationResponse CannotConnectToServer(bool isAuthenticated, string details)
        {
            return new AuthenticationResponse(isAuthenticated, LicenseProviderResponseCode.CannotConnectToServer, details);
        }

        /// <summary>
        /// AuthenticationError and AuthenticationFailed below map to two distinct enum members, and
        /// ListLicensesResponse uses both as well, so code that matches on the response code must
        /// handle each one.
        /// </summary>
        public static AuthenticationResponse AuthenticationError(bool isAuthenticated, string details)
        {
            return new AuthenticationResponse(isAuthenticated, LicenseProviderResponseCode.AuthenticationError, details);
        }

        public static AuthenticationResponse CannotStoreCredentials(bool isAuthenticated, string details)
        {
            return new AuthenticationResponse(isAuthenticated, LicenseProviderResponseCode.CannotStoreCredentials, details);
        }

        public static AuthenticationResponse UnexpectedResponse(bool isAuthenticated, string details)
        {
            return new AuthenticationResponse(isAuthenticated, LicenseProviderResponseCode.UnexpectedResponse, details);
        }

        public static AuthenticationResponse AuthenticationFailed(bool isAuthenticated, string details)
        {
            return new AuthenticationResponse(isAuthenticated, LicenseProviderResponseCode.AuthenticationFailed, details);
        }

        public static AuthenticationResponse AccountNotActivated(bool isAuthenticated, string details)
        {
            return new AuthenticationResponse(isAuthenticated, LicenseProviderResponseCode.AccountNotActivated, details);
        }

        public static AuthenticationResponse NoStoredCredentials(bool isAuthenticated, string details)
        {
            return new AuthenticationResponse(isAuthenticated, LicenseProviderResponseCode.NoStoredCredentials, details);
        }

        // ***** Constructors *****
        private AuthenticationResponse(bool isAuthenticated, LicenseProviderResponseCode responseCode)
            : base(responseCode)
        {
            this.IsAuthenticated = isAuthenticated;
        }

        /// <summary>
        /// Used by every builder except SuccessfulAuthentication; details are stored as passed.
        /// </summary>
        private AuthenticationResponse(bool isAuthenticated, LicenseProviderResponseCode responseCode, string details)
            : base(responseCode, details)
        {
            this.IsAuthenticated = isAuthenticated;
        }
    }
}
