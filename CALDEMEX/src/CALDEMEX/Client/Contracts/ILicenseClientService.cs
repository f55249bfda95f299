/*
 * WCF service contract for license operations: check-out, check-in, validation, refresh, listing,
 * login, log-off and access checks. Every operation returns a plain object, and all but one take
 * one, so the concrete request and response types are settled outside this contract.
 */
using CALDEMEX.Common.Constants;

namespace CALDEMEX.Client.Contracts
{
    using System.ServiceModel;

    [ServiceContract]
    public interface ILicenseClientService
    {
        [OperationContract]
        object CheckOut(object request);

        [OperationContract]
        object CheckIn(object request);

        [OperationContract]
        object Validate(object request);

        [OperationContract]
        object Refresh(object request);

        [OperationContract]
        object ListLicenses(object request);

        [OperationContract]
        object AuthenticateLogin(object request);

        /// <summary>
        /// The only operation that takes no request argument.
        /// </summary>
        [OperationContract]
        object LogOff();

        [OperationContract]
        object CanAccessLicense(object request);
    }
}
