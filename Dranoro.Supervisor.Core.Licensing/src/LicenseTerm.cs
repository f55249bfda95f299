/*
 * Kind of license term. Unknown is explicitly 0, so an unset value reads as Unknown.
 */
namespace Dranoro.Supervisor.Core.Licensing
{
    public enum LicenseTerm
    {
        Unknown = 0,
        Trial,
        Subscription,
        Perpetual
    }
}
