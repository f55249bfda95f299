/*
 * Holds the Sentinel provider's display name as a compile-time constant.
 */
namespace Dranoro.Supervisor.Core.Licensing.Sentinel.Resources
{
    internal static class Names
    {
        internal const string SentinelFriendlyName = "Sentinel";
    }
}
