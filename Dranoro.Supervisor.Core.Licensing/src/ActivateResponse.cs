/*
 * Builds immutable results of a license activation attempt: each static builder pairs one
 * LicenseProviderResponseCode with an IsActivated flag and passes the code and any details to
 * LicenseProviderResponseBase. Both constructors are private, so the builders are the only way to
 * create an instance. Only the two success builders fix IsActivated to true. Every failure builder
 * takes the flag from the caller, so a failure code can still report an activated state.
 */
namespace Dranoro.Supervisor.Core.Licensing
{
    public class ActivateResponse : LicenseProviderResponseBase
    {
        // ***** Properties *****
        public bool IsActivated
        {
            // Set once by the private constructors, and the private setter keeps it read-only to
            // callers. Read it together with ResponseCode, because a non-success code may come
            // with true here.
            get;
            private set;
        }

        // ***** Builder Methods *****
        public static ActivateResponse SuccessfulActivation()
        {
            // Uses the one-argument base constructor, so Details becomes DetailsDefaultValue and
            // ToString prints only the type and code, as in "ActivateResponse: Success".
            return new ActivateResponse(true, LicenseProviderResponseCode.Success);
        }

        /// <summary>
        /// Same as above but keeps the given details, which ToString appends when they are
        /// non-empty, as in "ActivateResponse: Success: text".
        /// </summary>
        public static ActivateResponse SuccessfulActivation(string details)
        {
            return new ActivateResponse(true, LicenseProviderResponseCode.Success, details);
        }

        /// <summary>
        /// The failure builders from here down differ only in the code they pass. isActivated and
        /// details go through unchanged, so the caller must supply the activation state to report
        /// alongside the failure.
        /// </summary>
        public static ActivateResponse UnknownError(bool isActivated, string details)
        {
            return new ActivateResponse(isActivated, LicenseProviderResponseCode.UnknownError, details);
        }

        public static ActivateResponse UnrecognisedResponseCode(bool isActivated, string details)
        {
            return new ActivateResponse(isActivated, LicenseProviderResponseCode.UnrecognisedResponseCode, details);
        }

        public static ActivateResponse UnexpectedResponse(bool isActivated, string details)
        {
            return new ActivateResponse(isActivated, LicenseProviderResponseCode.UnexpectedResponse, details);
        }

        public static ActivateResponse LicenseExpired(bool isActivated, string details)
        {
            return new ActivateResponse(isActivated, LicenseProviderResponseCode.LicenseExpired, details);
        }

        public static ActivateResponse LicenseInvalid(bool isActivated, string details)
        {
            return new ActivateResponse(isActivated, LicenseProviderResponseCode.LicenseInvalid, details);
        }

        public static ActivateResponse LeaseExpired(bool isActivated, string details)
        {
            return new ActivateResponse(isActivated, LicenseProviderResponseCode.LeaseExpired, details);
        }

        public static ActivateResponse LicenseNotFound(bool isActivated, string details)
        {
            return new ActivateResponse(isActivated, LicenseProviderResponseCode.LicenseNotFound, details);
        }

        public static ActivateResponse LeaseCheckedInByAdministrator(bool isActivated, string details)
        {
            return new ActivateResponse(isActivated, LicenseProviderResponseCode.LeaseCheckedInByAdministrator, details);
        }

        public static ActivateResponse AccessRevoked(bool isActivated, string details)
        {
            return new ActivateResponse(isActivated, LicenseProviderResponseCode.AccessRevoked, details);
        }

        public static ActivateResponse MachineIdentificationFailed(bool isActivated, string details)
        {
            return new ActivateResponse(isActivated, LicenseProviderResponseCode.MachineIdentificationFailed, details);
        }

        public static ActivateResponse InvalidProductDetails(bool isActivated, string details)
        {
            return new ActivateResponse(isActivated, LicenseProviderResponseCode.InvalidProductDetails, details);
        }

        public static ActivateResponse CommunicationsError(bool isActivated, string details)
        {
            return new ActivateResponse(isActivated, LicenseProviderResponseCode.CommunicationsError, details);
        }

        public static ActivateResponse UnsupportedEnvironment(bool isActivated, string details)
        {
            return new ActivateResponse(isActivated, LicenseProviderResponseCode.UnsupportedEnvironment, details);
        }

        /// <summary>
        /// Uses the same UnableToSaveLicense code that InitialisationResponse.LicenseStoreFailure
        /// returns, so the code alone does not show which operation failed; only the response type
        /// does.
        /// </summary>
        public static ActivateResponse UnableToSaveLicense(bool isActivated, string details)
        {
            return new ActivateResponse(isActivated, LicenseProviderResponseCode.UnableToSaveLicense, details);
        }

        // ***** Constructors *****
        private ActivateResponse(bool isActivated, LicenseProviderResponseCode code)
            : base(code)
        {
            this.IsActivated = isActivated;
        }

        /// <summary>
        /// The three-argument form used by every builder except the parameterless
        /// SuccessfulActivation. Details are stored as passed, including null, which ToString then
        /// leaves out.
        /// </summary>
        private ActivateResponse(bool isActivated, LicenseProviderResponseCode code, string details)
            : base(code, details)
        {
            this.IsActivated = isActivated;
        }
    }
}
