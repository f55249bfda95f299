/*
 * Holds the Sentinel dongle error messages as constants. Those containing {0} or {1} are composite
 * format strings, and string.Format fills them in placeholder order.
 */
namespace Dranoro.Supervisor.Core.Licensing.Sentinel.Resources
{
    internal static class Errors
    {
        internal const string DongleNotFound = "Dongle not found.";
        internal const string CannotRetrieveSerialNumber = "Cannot retrieve serial number.";
        internal const string DongleNotFoundWithKey = "Dongle not found with key {0}.";
        internal const string DongleResponseFailed = "Dongle response failed for key {0}.";
        internal const string DongleExpired = "Dongle {0} expired on {1}.";
        internal const string NoSentinelDevice = "No Sentinel device.";
        /// <summary>
        /// The requested version fills {0} and the licensed version fills {1}.
        /// </summary>
        internal const string VersionNotLicensed = "Version {0} not licensed; licensed version is {1}.";
    }
}
