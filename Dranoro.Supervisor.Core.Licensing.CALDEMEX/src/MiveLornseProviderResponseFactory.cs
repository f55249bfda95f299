/*
 * Translates each CALDEMEX client response into the matching Supervisor response object. Every
 * Create method switches on the response's ErrorCode and calls one named factory on the Supervisor
 * type. In places several service codes fold into one result, and any code without a case goes to
 * UnrecognisedResponseCode. The detail text comes from the support helpers: activate and validate
 * responses add the nested refresh response, and all others give the error text and code name. A
 * successful licence listing wraps each item in a License bound to the given provider and sorts
 * them. No state is kept, so calls can come in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CALDEMEX.Client.Contracts.ResponseTypes;
using CALDEMEX.Common.ErrorCodeEnums;
using CALDEMEX.Common.Services;
using LicenseType = Dranoro.Supervisor.Core.Licensing.LicenseType;
using CaldemexValidateResponse = CALDEMEX.Client.Contracts.ResponseTypes.ValidateResponse;
using CaldemexCheckOutResponse = CALDEMEX.Client.Contracts.ResponseTypes.CheckOutResponse;
using CaldemexCheckInResponse = CALDEMEX.Client.Contracts.ResponseTypes.CheckInResponse;
using CaldemexListLicensesResponse = CALDEMEX.Client.Contracts.ResponseTypes.ListLicensesResponse;

namespace Dranoro.Supervisor.Core.Licensing.CALDEMEX
{
    /// <summary>
    /// Class that knows how to create the Supervisor response objects from CALDEMEX specific 
    ///  responses.
    /// </summary>
    internal class MiveLornseProviderResponseFactory
    {
        /// <summary>
        /// Private, so no instance can be made from outside; every member is static and there are
        /// no fields, so the Create methods share nothing and need no set-up call first.
        /// </summary>
        private MiveLornseProviderResponseFactory()
        {
        }

        #region Responses

        /// <summary>
        /// Convert CALDEMEX activation response into Supervisor activate response.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        internal static ActivateResponse CreateActivateResponse(CaldemexValidateResponse response)
        {
            // Every case, default included, assigns ret, so it is never left at its initial null;
            // a null response throws NullReferenceException as soon as ErrorCode is read, here and
            // in each Create method below.
            ActivateResponse ret = null;
            // The cases match CreateValidateResponse one for one and differ only in building an
            // ActivateResponse; a service code added to one switch maps differently from the other
            // until it is added to both.
            switch (response.ErrorCode)
            {
                // Success passes only the detail string; unlike every other case in this switch,
                // IsValid is not forwarded.
                case ValidateResponseErrorCodeEnum.NoError:
                    ret = ActivateResponse.SuccessfulActivation(CreateCaldemexValidateResponseString(response));
                    break;

                // From here on each case forwards response.IsValid unchanged beside the detail
                // string, so the result carries the service's own validity flag, not one derived
                // from the code.
                case ValidateResponseErrorCodeEnum.NoLicense:
                    ret = ActivateResponse.LicenseNotFound(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                case ValidateResponseErrorCodeEnum.LicenseExpired:
                    ret = ActivateResponse.LicenseExpired(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                case ValidateResponseErrorCodeEnum.LeaseExpired:
                    ret = ActivateResponse.LeaseExpired(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                case ValidateResponseErrorCodeEnum.LeaseCheckedInByAdministrator:
                    ret = ActivateResponse.LeaseCheckedInByAdministrator(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                case ValidateResponseErrorCodeEnum.LicenseAccessRevoked:
                    ret = ActivateResponse.AccessRevoked(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                case ValidateResponseErrorCodeEnum.MachineIdentificationFailed:
                    ret = ActivateResponse.MachineIdentificationFailed(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                case ValidateResponseErrorCodeEnum.InvalidProductOrVersion:
                    ret = ActivateResponse.InvalidProductDetails(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                // A failed refresh is reported as a communications error; the refresh's own code
                // and text still reach the detail string when RefreshResponse is set.
                case ValidateResponseErrorCodeEnum.RefreshFailed:
                    ret = ActivateResponse.CommunicationsError(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                // The three integrity codes fall through to one LicenseInvalid result; which one
                // occurred survives only in the detail string, for example "... (TimeTampering)",
                // or just "TimeTampering" when there is no error text.
                case ValidateResponseErrorCodeEnum.CorruptLicenseFile:
                case ValidateResponseErrorCodeEnum.CreatedAndModifiedDateMismatch:
                case ValidateResponseErrorCodeEnum.TimeTampering:
                    ret = ActivateResponse.LicenseInvalid(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                // Machine identification that failed because of the environment maps to
                // UnsupportedEnvironment, kept apart from the plain MachineIdentificationFailed
                // case.
                case ValidateResponseErrorCodeEnum.MachineIdentificationFailedInvalidEnvironment:
                    ret = ActivateResponse.UnsupportedEnvironment(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                case ValidateResponseErrorCodeEnum.UnhandledException:
                    ret = ActivateResponse.UnknownError(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                case ValidateResponseErrorCodeEnum.UnableToSaveLicenseFile:
                    ret = ActivateResponse.UnableToSaveLicense(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                // Any code without a case lands here; an enum value with no named member prints as
                // its number in the detail string, because enum ToString falls back to digits.
                default:
                    // Hmmm... Not good.
                    ret = ActivateResponse.UnrecognisedResponseCode(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Create response that encapsulates a CALDEMEX validate response in order to convert to the proper supervisor response.
        /// </summary>
        /// <param name="response">The CALDEMEX validate response that needs to be converted.</param>
        /// <returns>A validate response for the supervisor.</returns>
        internal static ValidateResponse CreateValidateResponse(CaldemexValidateResponse response)
        {
            ValidateResponse ret = null;

            // Same mapping as CreateActivateResponse, but it builds a ValidateResponse, and the
            // detail string again includes any refresh response.
            switch (response.ErrorCode)
            {
                // Success passes only the detail string, while the failure cases below forward
                // IsValid alongside it.
                case ValidateResponseErrorCodeEnum.NoError:
                    ret = ValidateResponse.SuccessfulValidation(CreateCaldemexValidateResponseString(response));
                    break;

                case ValidateResponseErrorCodeEnum.NoLicense:
                    ret = ValidateResponse.LicenseNotFound(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                case ValidateResponseErrorCodeEnum.LicenseExpired:
                    ret = ValidateResponse.LicenseExpired(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                case ValidateResponseErrorCodeEnum.LeaseExpired:
                    ret = ValidateResponse.LeaseExpired(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                case ValidateResponseErrorCodeEnum.LeaseCheckedInByAdministrator:
                    ret = ValidateResponse.LeaseCheckedInByAdministrator(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                case ValidateResponseErrorCodeEnum.LicenseAccessRevoked:
                    ret = ValidateResponse.AccessRevoked(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                case ValidateResponseErrorCodeEnum.MachineIdentificationFailed:
                    ret = ValidateResponse.MachineIdentificationFailed(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                case ValidateResponseErrorCodeEnum.InvalidProductOrVersion:
                    ret = ValidateResponse.InvalidProductDetails(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                // RefreshFailed is reported as a communications error here as well.
                case ValidateResponseErrorCodeEnum.RefreshFailed:
                    ret = ValidateResponse.CommunicationsError(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                // A corrupt file, mismatched file dates and time tampering are all reported as an
                // invalid licence.
                case ValidateResponseErrorCodeEnum.CorruptLicenseFile:
                case ValidateResponseErrorCodeEnum.CreatedAndModifiedDateMismatch:
                case ValidateResponseErrorCodeEnum.TimeTampering:
                    ret = ValidateResponse.LicenseInvalid(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                // Environment-related identification failure maps to UnsupportedEnvironment,
                // separate from MachineIdentificationFailed.
                case ValidateResponseErrorCodeEnum.MachineIdentificationFailedInvalidEnvironment:
                    ret = ValidateResponse.UnsupportedEnvironment(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                case ValidateResponseErrorCodeEnum.UnhandledException:
                    ret = ValidateResponse.UnknownError(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                case ValidateResponseErrorCodeEnum.UnableToSaveLicenseFile:
                    ret = ValidateResponse.UnableToSaveLicense(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;

                // Any other value, whether an unlisted member or a number outside the enum, ends
                // here with its code text in the detail string.
                default:
                    // Hmmm... Not good.
                    ret = ValidateResponse.UnrecognisedResponseCode(response.IsValid, CreateCaldemexValidateResponseString(response));
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Convert CALDEMEX check out response into Supervisor check out response.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        internal static CheckOutResponse CreateCheckOutResponse(CaldemexCheckOutResponse response)
        {
            // Check-out codes carry no validity flag, so each failure factory takes only the
            // detail string, which here is the error text and code with no refresh part.
            CheckOutResponse ret = null;
            switch (response.ErrorCode)
            {
                // Success takes no argument, so any Error text the service sent along with NoError
                // is dropped.
                case CheckOutResponseErrorCodeEnum.NoError:
                    ret = CheckOutResponse.SuccessfulCheckOut();
                    break;

                case CheckOutResponseErrorCodeEnum.UnhandledException:
                    ret = CheckOutResponse.UnknownError(CreateCaldemexResponseErrorString(response));
                    break;

                // Failed internet detection maps to CannotConnectToServer and an invalid service
                // reply to UnexpectedResponse; the same pair of mappings recurs in the
                // authentication, listing and check-in conversions.
                case CheckOutResponseErrorCodeEnum.InternetDetectionFailed:
                    ret = CheckOutResponse.CannotConnectToServer(CreateCaldemexResponseErrorString(response));
                    break;

                case CheckOutResponseErrorCodeEnum.InvalidResponseFromCALDEMEXService:
                    ret = CheckOutResponse.UnexpectedResponse(CreateCaldemexResponseErrorString(response));
                    break;

                // Not being logged in, unauthorised access and a missing account are all reported to
                // callers as one authentication error.
                case CheckOutResponseErrorCodeEnum.NotLoggedIn:
                case CheckOutResponseErrorCodeEnum.UnauthorizedAccess:
                case CheckOutResponseErrorCodeEnum.AccountNotFound:
                    ret = CheckOutResponse.AuthenticationError(CreateCaldemexResponseErrorString(response));
                    break;

                // ExpiredCheckInFailed is the service's own name. It maps to the product's trial
                // check-in failure.
                case CheckOutResponseErrorCodeEnum.ExpiredCheckInFailed:
                    ret = CheckOutResponse.TrialCheckInFailed(CreateCaldemexResponseErrorString(response));
                    break;

                case CheckOutResponseErrorCodeEnum.LicenseExpired:
                    ret = CheckOutResponse.LicenseExpired(CreateCaldemexResponseErrorString(response));
                    break;

                case CheckOutResponseErrorCodeEnum.ProductTrialLicenseUsedPreviously:
                    ret = CheckOutResponse.TrialLicenseUsedPreviously(CreateCaldemexResponseErrorString(response));
                    break;

                // A licence that is already checked out is reported as LeaseDetected.
                case CheckOutResponseErrorCodeEnum.LicenseAlreadyCheckedOut:
                    ret = CheckOutResponse.LeaseDetected(CreateCaldemexResponseErrorString(response));
                    break;

                // No matching licence and no check-out found both fall through to LicenseNotFound;
                // only the detail string keeps which one it was.
                case CheckOutResponseErrorCodeEnum.NoMatchingLicense:
                case CheckOutResponseErrorCodeEnum.NoCheckOutFound:
                    ret = CheckOutResponse.LicenseNotFound(CreateCaldemexResponseErrorString(response));
                    break;

                // No free seats gives LicenseUnavailable, a result distinct from LicenseNotFound
                // and LicenseDisabled.
                case CheckOutResponseErrorCodeEnum.NoSeatsAvailable:
                    ret = CheckOutResponse.LicenseUnavailable(CreateCaldemexResponseErrorString(response));
                    break;

                case CheckOutResponseErrorCodeEnum.LicenseDisabled:
                    ret = CheckOutResponse.LicenseDisabled(CreateCaldemexResponseErrorString(response));
                    break;

                // An unconfirmed email maps to AccountNotActivated, the same result
                // CreateAuthenticationResponse gives for its EmailNotConfirmed code.
                case CheckOutResponseErrorCodeEnum.EmailNotConfirmed:
                    ret = CheckOutResponse.AccountNotActivated(CreateCaldemexResponseErrorString(response));
                    break;

                // An invalid signature and an invalid trial length share one result.
                case CheckOutResponseErrorCodeEnum.InvalidSignature:
                case CheckOutResponseErrorCodeEnum.InvalidTrialLength:
                    ret = CheckOutResponse.LicenseInvalid(CreateCaldemexResponseErrorString(response));
                    break;

                // Invalid product information and an invalid version are reported as invalid product
                // details.
                case CheckOutResponseErrorCodeEnum.InvalidProductInformation:
                case CheckOutResponseErrorCodeEnum.InvalidVersion:
                    ret = CheckOutResponse.InvalidProductDetails(CreateCaldemexResponseErrorString(response));
                    break;

                // A licence file that could not be saved maps to UnableToSaveLicense, as in the
                // activate and validate conversions.
                case CheckOutResponseErrorCodeEnum.UnableToSaveLicenseFile:
                    ret = CheckOutResponse.UnableToSaveLicense(CreateCaldemexResponseErrorString(response));
                    break;

                // Any check-out code not named above ends here; its name or number is kept in the
                // detail string.
                default:
                    // Hmmm... Not good.
                    ret = CheckOutResponse.UnrecognisedResponseCode(CreateCaldemexResponseErrorString(response));
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Convert CALDEMEX authentication response into Supervisor authentication response.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        internal static AuthenticationResponse CreateAuthenticationResponse(AuthenticateLoginResponse caldemexResponse)
        {
            // Each case here, success included, forwards IsAuthenticated unchanged; only NoError
            // omits the detail string.
            AuthenticationResponse ret = null;
            switch (caldemexResponse.ErrorCode)
            {
                // Credentials that could not be saved map to CannotStoreCredentials, with
                // IsAuthenticated passed on exactly as the service set it.
                case AuthenticateLoginResponseErrorCodeEnum.CredentialsCouldNotBeSaved:
                    ret = AuthenticationResponse.CannotStoreCredentials(caldemexResponse.IsAuthenticated, CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                // Wrong credentials give AuthenticationFailed, while NotLoggedIn below gives
                // AuthenticationError; the two remain separate results.
                case AuthenticateLoginResponseErrorCodeEnum.InvalidCredentials:
                    ret = AuthenticationResponse.AuthenticationFailed(caldemexResponse.IsAuthenticated, CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                case AuthenticateLoginResponseErrorCodeEnum.EmailNotConfirmed:
                    ret = AuthenticationResponse.AccountNotActivated(caldemexResponse.IsAuthenticated, CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                // With no stored credentials the result is NoStoredCredentials, separate from the
                // wrong-credentials case.
                case AuthenticateLoginResponseErrorCodeEnum.NoCredentialsStored:
                    ret = AuthenticationResponse.NoStoredCredentials(caldemexResponse.IsAuthenticated, CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                case AuthenticateLoginResponseErrorCodeEnum.NotLoggedIn:
                    ret = AuthenticationResponse.AuthenticationError(caldemexResponse.IsAuthenticated, CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                // NoError sits after failure cases; in a switch the order of cases does not change
                // which one matches.
                case AuthenticateLoginResponseErrorCodeEnum.NoError:
                    ret = AuthenticationResponse.SuccessfulAuthentication(caldemexResponse.IsAuthenticated);
                    break;

                case AuthenticateLoginResponseErrorCodeEnum.UnhandledException:
                    ret = AuthenticationResponse.UnknownError(caldemexResponse.IsAuthenticated, CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                case AuthenticateLoginResponseErrorCodeEnum.InternetDetectionFailed:
                    ret = AuthenticationResponse.CannotConnectToServer(caldemexResponse.IsAuthenticated, CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                case AuthenticateLoginResponseErrorCodeEnum.InvalidResponseFromCALDEMEXService:
                    ret = AuthenticationResponse.UnexpectedResponse(caldemexResponse.IsAuthenticated, CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                // Any other code ends here, still carrying IsAuthenticated as reported.
                default:
                    // Hmmm... Not good.
                    ret = AuthenticationResponse.UnrecognisedResponseCode(caldemexResponse.IsAuthenticated, CreateCaldemexResponseErrorString(caldemexResponse));
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Convert CALDEMEX list license response into Supervisor list license response.
        /// </summary>
        /// <param name="licenseProvider"></param>
        /// <param name="caldemexResponse"></param>
        /// <returns></returns>
        internal static ListLicensesResponse CreateListLicensesResponse(MiveLornseProvider licenseProvider, CaldemexListLicensesResponse caldemexResponse)
        {
            // Only NoError builds licences; every other code gives a response built from the error
            // string alone.
            ListLicensesResponse ret = null;
            switch (caldemexResponse.ErrorCode)
            {
                // Each License is bound to licenseProvider, so its Exists and Validate go through
                // that provider. If NoError arrives with a null Licenses, BuildLicenseList throws
                // ArgumentNullException, because Enumerable.Select rejects a null source when the
                // query is built.
                case ListLicensesResponseErrorCodeEnum.NoError:
                    ret = ListLicensesResponse.SuccessfulListLicenses(BuildLicenseList(licenseProvider, caldemexResponse.Licenses));
                    break;

                case ListLicensesResponseErrorCodeEnum.UnhandledException:
                    ret = ListLicensesResponse.UnknownError(CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                // Unauthorised access and not being logged in both become an authentication error.
                // They are kept as two separate cases.
                case ListLicensesResponseErrorCodeEnum.Unauthorised:
                    ret = ListLicensesResponse.AuthenticationError(CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                case ListLicensesResponseErrorCodeEnum.NotLoggedIn:
                    ret = ListLicensesResponse.AuthenticationError(CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                case ListLicensesResponseErrorCodeEnum.InternetDetectionFailed:
                    ret = ListLicensesResponse.CannotConnectToServer(CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                case ListLicensesResponseErrorCodeEnum.InvalidResponseFromCALDEMEXService:
                    ret = ListLicensesResponse.UnexpectedResponse(CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                // Any other listing code ends here with its code text in the detail string.
                default:
                    // Hmmm... Not good.
                    ret = ListLicensesResponse.UnrecognisedResponseCode(CreateCaldemexResponseErrorString(caldemexResponse));
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Convert CALDEMEX check in response into Supervisor check in response.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        internal static CheckInResponse CreateCheckInResponse(CaldemexCheckInResponse caldemexResponse)
        {
            // Unauthorised check-in, check-out not found, a licence that cannot be checked in and
            // no licence all become an invalid-licence result for callers.
            CheckInResponse ret = null;
            // NoError gives SuccessfulCheckIn with no detail string; all other cases pass the
            // error text and code.
            switch (caldemexResponse.ErrorCode)
            {
                case CheckInResponseErrorCodeEnum.NoError:
                    ret = CheckInResponse.SuccessfulCheckIn();
                    break;

                case CheckInResponseErrorCodeEnum.UnhandledException:
                    ret = CheckInResponse.UnknownError(CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                case CheckInResponseErrorCodeEnum.UnauthorizedCheckIn:
                case CheckInResponseErrorCodeEnum.CheckOutNotFound:
                case CheckInResponseErrorCodeEnum.LicenseCannotBeCheckedIn:
                case CheckInResponseErrorCodeEnum.NoLicense:
                    ret = CheckInResponse.LicenseInvalid(CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                // Not being logged in is reported as an authentication error.
                case CheckInResponseErrorCodeEnum.NotLoggedIn:
                    ret = CheckInResponse.AuthenticationError(CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                case CheckInResponseErrorCodeEnum.InternetDetectionFailed:
                    ret = CheckInResponse.CannotConnectToServer(CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                case CheckInResponseErrorCodeEnum.InvalidResponseFromCALDEMEXService:
                    ret = CheckInResponse.UnexpectedResponse(CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                // Any check-in code not named above ends here.
                default:
                    // Hmmm... Not good.
                    ret = CheckInResponse.UnrecognisedResponseCode(CreateCaldemexResponseErrorString(caldemexResponse));
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Convert CALDEMEX release expired license response into Supervisor check in response.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        internal static CheckInResponse CreateCheckInResponse(ReleaseExpiredLicenseResponse caldemexResponse)
        {
            // This overload is chosen by argument type: releasing an expired licence is reported
            // through the same CheckInResponse type as an ordinary check-in.
            CheckInResponse ret = null;
            switch (caldemexResponse.ErrorCode)
            {
                // Success gives the plain SuccessfulCheckIn result, with no detail string.
                case ReleaseExpiredLicenseResponseErrorCodeEnum.NoError:
                    ret = CheckInResponse.SuccessfulCheckIn();
                    break;

                // A licence that has not expired keeps its own LicenseNotExpired result instead of
                // falling into LicenseInvalid.
                case ReleaseExpiredLicenseResponseErrorCodeEnum.LicenseNotExpired:
                    ret = CheckInResponse.LicenseNotExpired(CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                // A failed delete and a failed check-in are reported the same way.
                case ReleaseExpiredLicenseResponseErrorCodeEnum.DeleteLicenseFailed:
                case ReleaseExpiredLicenseResponseErrorCodeEnum.CheckInFailed:
                    ret = CheckInResponse.LicenseInvalid(CreateCaldemexResponseErrorString(caldemexResponse));
                    break;
                 
                case ReleaseExpiredLicenseResponseErrorCodeEnum.UnhandledException:
                    ret = CheckInResponse.UnknownError(CreateCaldemexResponseErrorString(caldemexResponse));
                    break;

                // Only five codes have cases in this switch; any other value lands here.
                default:
                    // Hmmm... Not good.
                    ret = CheckInResponse.UnrecognisedResponseCode(CreateCaldemexResponseErrorString(caldemexResponse));
                    break;
            }

            return ret;
        }

        #endregion Responses


        #region Support

        /// <summary>
        /// Create a string containing all of the validation response details.
        /// </summary>
        /// <param name="response">The CALDEMEX validate response object.</param>
        /// <returns>A string containing details about the response.</returns>
        private static string CreateCaldemexValidateResponseString(CaldemexValidateResponse response)
        {
            // Starts from the top-level error string and appends the refresh part after it; for
            // example, Error "Lease over", ErrorCode LeaseExpired and a RefreshResponse with empty
            // Error and code C give "Lease over (LeaseExpired) [Refresh response: C]".
            var caldemexResponseString = new StringBuilder(CreateCaldemexResponseErrorString(response));

            // If there's a refresh associated with the license, then log the details of it too.
            if (response.RefreshResponse != null)
            {
                // The refresh part is formatted by the same helper, so it is either "text (code)"
                // or the code name alone.
                caldemexResponseString.Append(" [Refresh response: ").Append(CreateCaldemexResponseErrorString(response.RefreshResponse)).Append("]");
            }

            return caldemexResponseString.ToString();
        }

        /// <summary>
        /// Build the response error string (and the error code) from the specified CALDEMEX response.
        /// </summary>
        /// <typeparam name="E">The type of the CALDEMEX error code enum.</typeparam>
        /// <param name="response">The CALDEMEX response object.</param>
        /// <returns>A string representing the error (provided by CALDEMEX).</returns>
        private static string CreateCaldemexResponseErrorString<E>(BaseResponse<E> response)
        {
            // When the service gives error text, the code follows it in brackets, as in "Timed out
            // (InternetDetectionFailed)". Null or empty text leaves only the code name.
            return (!String.IsNullOrEmpty(response.Error)) ? String.Format("{0} ({1})", response.Error, response.ErrorCode)
                                                           : response.ErrorCode.ToString();
        }

        #endregion Support

        #region Local / Support Methods

        /// <summary>
        /// Build the list of licenses.
        /// </summary>
        /// <param name="miveLornseItems">The list of CALDEMEX license items.</param>
        /// <returns>Return an enumerator, which contain all the licenses assigned to the workstation readers.</returns>
        private static IEnumerable<License> BuildLicenseList(MiveLornseProvider provider, IEnumerable<ListLicenseItem> miveLornseItems)
        {
            // Builds one License per item, sorts by Name, then sorts again by LicenseType.
            // Enumerable.OrderBy is stable, so the result is grouped by LicenseType with names in
            // order inside each group. Name already holds the seat count, so two items of one
            // definition compare by that text, and "Pro (10 available)" sorts before "Pro (9
            // available)". The query is lazy, so the License objects are created anew each time
            // the result is enumerated, not when this method returns.
            return (from slic in miveLornseItems
                    select new License(provider, slic)
                    into l
                    orderby l.Name
                    select l).OrderBy(l => l.LicenseType);
        }

        #endregion Local Methods
    }
}
