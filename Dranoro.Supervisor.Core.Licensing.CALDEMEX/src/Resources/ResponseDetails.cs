/*
 * Holds fixed English messages for licence store and server failures as constants.
 */
namespace Dranoro.Supervisor.Core.Licensing.CALDEMEX.Resources
{
    internal static class ResponseDetails
    {
        internal const string LicenseStoreFailure = "License store failure.";
        internal const string LicenseServerUnavailable = "License server unavailable.";
    }
}
