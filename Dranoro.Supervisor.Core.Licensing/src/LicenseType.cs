/*
 * How a license is held. Unknown comes first, so it is the implicit 0 and the default value.
 */
namespace Dranoro.Supervisor.Core.Licensing
{
    public enum LicenseType
    {
        Unknown,
        Dongle ,
        Floating,
        Fixed
    }
}
