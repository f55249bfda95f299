/*
 * Holds the CALDEMEX provider's display name as a compile-time constant.
 */
namespace Dranoro.Supervisor.Core.Licensing.CALDEMEX.Resources
{
    internal static class Names
    {
        internal const string CaldemexFriendlyName = "CALDEMEX";
    }
}
