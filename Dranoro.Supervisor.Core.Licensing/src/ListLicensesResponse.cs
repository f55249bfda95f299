/*
 * Result of listing licenses. The success builder stores the given licenses with default details,
 * and every failure builder stores a code and optional details with an empty license sequence.
 * Unlike the other responses, there is no boolean flag, so ResponseCode is the only success
 * signal. The constructors are private, so the builders are the only entry point.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dranoro.Supervisor.Core.Licensing
{
    public class ListLicensesResponse : LicenseProviderResponseBase
    {
        // ***** Properties *****
        public IEnumerable<ILicense> Licenses
        {
            get;
            private set;
        }

        // ***** Builder Methods *****
        public static ListLicensesResponse SuccessfulListLicenses(IEnumerable<ILicense> licenses)
        {
            // The sequence is stored as passed, without a copy or a check, so a lazy query passed
            // here is evaluated again each time Licenses is enumerated.
            return new ListLicensesResponse(LicenseProviderResponseCode.Success, licenses);
        }

        /// <summary>
        /// Failure builders default details to DetailsDefaultValue. For example, UnknownError()
        /// with no argument gives ResponseCode UnknownError, an empty Licenses, and a ToString of
        /// "ListLicensesResponse: UnknownError".
        /// </summary>
        public static ListLicensesResponse UnrecognisedResponseCode(string details = DetailsDefaultValue)
        {
            return new ListLicensesResponse(LicenseProviderResponseCode.UnrecognisedResponseCode, details);
        }

        public static ListLicensesResponse UnknownError(string details = DetailsDefaultValue)
        {
            return new ListLicensesResponse(LicenseProviderResponseCode.UnknownError, details);
        }

        public static ListLicensesResponse AuthenticationFailed(string details = DetailsDefaultValue)
        {
            return new ListLicensesResponse(LicenseProviderResponseCode.AuthenticationFailed, details);
        }

        public static ListLicensesResponse CannotConnectToServer(string details = DetailsDefaultValue)
        {
            return new ListLicensesResponse(LicenseProviderResponseCode.CannotConnectToServer, details);
        }

        public static ListLicensesResponse UnexpectedResponse(string details = DetailsDefaultValue)
        {
            return new ListLicensesResponse(LicenseProviderResponseCode.UnexpectedResponse, details);
        }

        public static ListLicensesResponse AuthenticationError(string details = DetailsDefaultValue)
        {
            return new ListLicensesResponse(LicenseProviderResponseCode.AuthenticationError, details);
        }

        // ***** Internal Constructors *****
        private ListLicensesResponse(LicenseProviderResponseCode responseCode, IEnumerable<ILicense> licenses)
            : base(responseCode)
        {
            this.Licenses = licenses;
        }

        private ListLicensesResponse(LicenseProviderResponseCode responseCode, string details)
            : base(responseCode, details) 
        {
            // An empty sequence rather than null lets callers enumerate Licenses without checking
            // the code first.
            this.Licenses = Enumerable.Empty<ILicense>();
        }
    }
}
