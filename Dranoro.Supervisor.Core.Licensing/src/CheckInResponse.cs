/*
 * Represents the result of checking a license back in as one LicenseProviderResponseCode,
 * optionally with a details string, held by LicenseProviderResponseBase. Both constructors are
 * private, so instances come only from the static factories, each fixing one code. Callers can
 * test IsCheckedIn instead of comparing codes.
 */
namespace Dranoro.Supervisor.Core.Licensing
{
    public class CheckInResponse : LicenseProviderResponseBase
    {
        /// <summary>
        /// True only for Success; every other code, including LicenseNotExpired, reads as not
        /// checked in.
        /// </summary>
        public bool IsCheckedIn
        {
            get { return ResponseCode == LicenseProviderResponseCode.Success; }
        }

        /// <summary>
        /// Built without details, through the single-argument constructor.
        /// </summary>
        public static CheckInResponse SuccessfulCheckIn()
        {
            return new CheckInResponse(LicenseProviderResponseCode.Success);
        }

        /// <summary>
        /// Unlike the check-out factories, these failure factories give details no default, so
        /// every caller must pass a string.
        /// </summary>
        public static CheckInResponse UnknownError(string details)
        {
            return new CheckInResponse(LicenseProviderResponseCode.UnknownError, details);
        }

        public static CheckInResponse CannotConnectToServer(string details)
        {
            return new CheckInResponse(LicenseProviderResponseCode.CannotConnectToServer, details);
        }

        public static CheckInResponse UnexpectedResponse(string details)
        {
            return new CheckInResponse(LicenseProviderResponseCode.UnexpectedResponse, details);
        }

        public static CheckInResponse AuthenticationFailed(string details)
        {
            return new CheckInResponse(LicenseProviderResponseCode.AuthenticationFailed, details);
        }

        public static CheckInResponse LicenseNotExpired(string details)
        {
            return new CheckInResponse(LicenseProviderResponseCode.LicenseNotExpired, details);
        }

        public static CheckInResponse LicenseInvalid(string details)
        {
            return new CheckInResponse(LicenseProviderResponseCode.LicenseInvalid, details);
        }

        public static CheckInResponse UnrecognisedResponseCode(string details)
        {
            return new CheckInResponse(LicenseProviderResponseCode.UnrecognisedResponseCode, details);
        }

        public static CheckInResponse AuthenticationError(string details)
        {
            return new CheckInResponse(LicenseProviderResponseCode.AuthenticationError, details);
        }


        /// <summary>
        /// Private, so a code can only be chosen through the factories above.
        /// </summary>
        private CheckInResponse(LicenseProviderResponseCode responseCode) : base(responseCode)
        {
        }

        private CheckInResponse(LicenseProviderResponseCode responseCode, string details) : base(responseCode, details)
        {
        }
    }
}
