/*
 * Represents the result of checking a license out: one LicenseProviderResponseCode plus an
 * optional details string, held by LicenseProviderResponseBase. Both constructors are private, so
 * the static factories, one per code, are the only way to build it. Unlike the check-in result it
 * has no boolean shortcut, so callers read the code from the base to tell success from failure. It
 * also covers outcomes that the check-in factories do not, such as expired, unavailable, disabled
 * or leased licenses and trial-license cases.
 */
namespace Dranoro.Supervisor.Core.Licensing
{
    public class CheckOutResponse : LicenseProviderResponseBase
    {
        /// <summary>
        /// Success carries no details, as it uses the single-argument constructor.
        /// </summary>
        public static CheckOutResponse SuccessfulCheckOut()
        {
            return new CheckOutResponse(LicenseProviderResponseCode.Success);
        }

        /// <summary>
        /// Every failure factory here defaults details to an empty string, so a bare call such as
        /// LicenseExpired() still goes through the two-argument constructor with that empty string.
        /// </summary>
        public static CheckOutResponse UnrecognisedResponseCode(string details = "")
        {
            return new CheckOutResponse(LicenseProviderResponseCode.UnrecognisedResponseCode, details);
        }

        public static CheckOutResponse UnknownError(string details = "")
        {
            return new CheckOutResponse(LicenseProviderResponseCode.UnknownError, details);
        }

        public static CheckOutResponse LicenseInvalid(string details = "")
        {
            return new CheckOutResponse(LicenseProviderResponseCode.LicenseInvalid, details);
        }

        /// <summary>
        /// The check-out counterpart of LicenseNotExpired on the check-in side; both are distinct
        /// members of the shared code enum.
        /// </summary>
        public static CheckOutResponse LicenseExpired(string details = "")
        {
            return new CheckOutResponse(LicenseProviderResponseCode.LicenseExpired, details);
        }

        public static CheckOutResponse LicenseUnavailable(string details = "")
        {
            return new CheckOutResponse(LicenseProviderResponseCode.LicenseUnavailable, details);
        }

        public static CheckOutResponse AuthenticationFailed(string details = "")
        {
            return new CheckOutResponse(LicenseProviderResponseCode.AuthenticationFailed, details);
        }

        public static CheckOutResponse UnexpectedResponse(string details = "")
        {
            return new CheckOutResponse(LicenseProviderResponseCode.UnexpectedResponse, details);
        }

        public static CheckOutResponse CannotConnectToServer(string details = "")
        {
            return new CheckOutResponse(LicenseProviderResponseCode.CannotConnectToServer, details);
        }

        /// <summary>
        /// LeaseDetected, TrialCheckInFailed and TrialLicenseUsedPreviously have no factory on the
        /// check-in side, so only a check-out can report them.
        /// </summary>
        public static CheckOutResponse LeaseDetected(string details = "")
        {
            return new CheckOutResponse(LicenseProviderResponseCode.LeaseDetected, details);
        }

        public static CheckOutResponse TrialCheckInFailed(string details = "")
        {
            return new CheckOutResponse(LicenseProviderResponseCode.TrialCheckInFailed, details);
        }

        public static CheckOutResponse AuthenticationError(string details = "")
        {
            return new CheckOutResponse(LicenseProviderResponseCode.AuthenticationError, details);
        }

        public static CheckOutResponse TrialLicenseUsedPreviously(string details = "")
        {
            return new CheckOutResponse(LicenseProviderResponseCode.TrialLicenseUsedPreviously, details);
        }

        public static CheckOutResponse LicenseNotFound(string details = "")
        {
            return new CheckOutResponse(LicenseProviderResponseCode.LicenseNotFound, details);
        }

        public static CheckOutResponse AccountNotActivated(string details = "")
        {
            return new CheckOutResponse(LicenseProviderResponseCode.AccountNotActivated, details);
        }

        public static CheckOutResponse LicenseDisabled(string details = "")
        {
            return new CheckOutResponse(LicenseProviderResponseCode.LicenseDisabled, details);
        }

        public static CheckOutResponse InvalidProductDetails(string details = "")
        {
            return new CheckOutResponse( LicenseProviderResponseCode.InvalidProductDetails, details );
        }

        public static CheckOutResponse UnableToSaveLicense(string details = "")
        {
            return new CheckOutResponse(LicenseProviderResponseCode.UnableToSaveLicense, details);
        }


        /// <summary>
        /// Private, as in the check-in class, which keeps the factories as the only way to choose a
        /// code.
        /// </summary>
        private CheckOutResponse(LicenseProviderResponseCode responseCode) : base(responseCode)
        {
        }

        private CheckOutResponse(LicenseProviderResponseCode responseCode, string details) : base(responseCode, details)
        {
        }
    }
}
