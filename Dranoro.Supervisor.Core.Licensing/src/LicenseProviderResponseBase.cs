/*
 * Holds the response code and optional details shared by every licensing response type. Both are
 * set once in a constructor, and ToString formats them for display.
 */
namespace Dranoro.Supervisor.Core.Licensing
{
    public abstract class LicenseProviderResponseBase
    {
        public const string DetailsDefaultValue = "";

        // ***** Properties *****
        public LicenseProviderResponseCode ResponseCode
        {
            get;
            private set;
        }

        public string Details
        {
            get;
            private set;
        }

        // ***** Constructors *****
        public LicenseProviderResponseBase(LicenseProviderResponseCode responseCode) 
            : this(responseCode, DetailsDefaultValue) { }

        /// <summary>
        /// Details are stored as passed, including null; the one-argument constructor substitutes
        /// DetailsDefaultValue.
        /// </summary>
        public LicenseProviderResponseBase(LicenseProviderResponseCode responseCode, string details)
        {
            this.ResponseCode = responseCode;
            this.Details = details;
        }

        // ***** Overrides *****
        public override string ToString()
        {
            // Uses the runtime type name. An ActivateResponse with LicenseExpired and details "x"
            // prints "ActivateResponse: LicenseExpired: x", and null or empty details drop the
            // last part.
            string result = string.Format("{0}: {1}", GetType().Name, ResponseCode.ToString());
            if (!string.IsNullOrEmpty(Details))
            {
                result = string.Format("{0}: {1}", result, Details.ToString());
            }
            return result;
        }
    }
}
