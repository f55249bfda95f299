/*
 * Result of validating a license, as returned by ILicense.Validate: a LicenseProviderResponseCode,
 * optional details and an IsValid flag, all fixed at construction. Instances come only from the
 * static builders, because both constructors are private. The two success builders set IsValid to
 * true, while every failure builder takes the flag from the caller, so a LicenseExpired result can
 * still carry IsValid true if true is passed. LicenseBase and its NullLicense use
 * UnknownError(false, ...) when no real license is present.
 */
namespace Dranoro.Supervisor.Core.Licensing
{
    public class ValidateResponse : LicenseProviderResponseBase
    {
        // ***** Properties *****
        public bool IsValid
        {
            // Read together with ResponseCode, because these builders let a non-success code come
            // with true.
            get;
            private set;
        }

        // ***** Builder Methods *****
        public static ValidateResponse SuccessfulValidation()
        {
            // Uses the one-argument base constructor, so Details is DetailsDefaultValue and
            // ToString gives "ValidateResponse: Success".
            return new ValidateResponse(true, LicenseProviderResponseCode.Success);
        }

        public static ValidateResponse SuccessfulValidation(string details)
        {
            // Keeps the given details, which ToString appends when they are non-empty.
            return new ValidateResponse(true, LicenseProviderResponseCode.Success, details);
        }

        /// <summary>
        /// The failure builders from here on differ only in the code. isValid and details are
        /// stored unchanged, so LeaseExpired(false, d) yields ResponseCode LeaseExpired, IsValid
        /// false and Details d.
        /// </summary>
        public static ValidateResponse UnknownError(bool isValid, string details)
        {
            return new ValidateResponse(isValid, LicenseProviderResponseCode.UnknownError, details);
        }

        public static ValidateResponse UnrecognisedResponseCode(bool isValid, string details)
        {
            return new ValidateResponse(isValid, LicenseProviderResponseCode.UnrecognisedResponseCode, details);
        }

        public static ValidateResponse UnexpectedResponse(bool isValid, string details)
        {
            return new ValidateResponse(isValid, LicenseProviderResponseCode.UnexpectedResponse, details);
        }

        public static ValidateResponse LicenseExpired(bool isValid, string details)
        {
            return new ValidateResponse(isValid, LicenseProviderResponseCode.LicenseExpired, details);
        }

        public static ValidateResponse LicenseInvalid(bool isValid, string details)
        {
            return new ValidateResponse(isValid, LicenseProviderResponseCode.LicenseInvalid, details);
        }

        public static ValidateResponse LicenseNotFound(bool isValid, string details)
        {
            return new ValidateResponse(isValid, LicenseProviderResponseCode.LicenseNotFound, details);
        }

        public static ValidateResponse LeaseExpired(bool isValid, string details)
        {
            return new ValidateResponse(isValid, LicenseProviderResponseCode.LeaseExpired, details);
        }

        public static ValidateResponse UnsupportedEnvironment(bool isValid, string details)
        {
            return new ValidateResponse(isValid, LicenseProviderResponseCode.UnsupportedEnvironment, details);
        }

        public static ValidateResponse AccessRevoked(bool isValid, string details)
        {
            return new ValidateResponse(isValid, LicenseProviderResponseCode.AccessRevoked, details);
        }

        public static ValidateResponse MachineIdentificationFailed(bool isValid, string details)
        {
            return new ValidateResponse(isValid, LicenseProviderResponseCode.MachineIdentificationFailed, details);
        }

        public static ValidateResponse LeaseCheckedInByAdministrator(bool isValid, string details)
        {
            return new ValidateResponse(isValid, LicenseProviderResponseCode.LeaseCheckedInByAdministrator, details);
        }

        /// <summary>
        /// Uses the same UnableToSaveLicense code as InitialisationResponse.LicenseStoreFailure and
        /// ActivateResponse.UnableToSaveLicense; only the response type tells them apart.
        /// </summary>
        public static ValidateResponse UnableToSaveLicense(bool isValid, string details)
        {
            return new ValidateResponse(isValid, LicenseProviderResponseCode.UnableToSaveLicense, details);
        }

        public static ValidateResponse InvalidProductDetails(bool isValid, string details)
        {
            return new ValidateResponse(isValid, LicenseProviderResponseCode.InvalidProductDetails, details);
        }

        public static ValidateResponse CommunicationsError(bool isValid, string details)
        {
            return new ValidateResponse(isValid, LicenseProviderResponseCode.CommunicationsError, details);
        }

        // ***** Constructors *****    
        private ValidateResponse(bool isValid, LicenseProviderResponseCode code)
            : base(code)
        {
            this.IsValid = isValid;
        }

        /// <summary>
        /// Used by every builder except the parameterless SuccessfulValidation, and details are
        /// stored as passed.
        /// </summary>
        private ValidateResponse(bool isValid, LicenseProviderResponseCode code, string details) 
            : base(code, details)
        {
            this.IsValid = isValid;
        }
    }
}
