/*
 * Declares an empty interface, so a class can implement it without adding members.
 */
namespace Dranoro.Supervisor.Core.Licensing
{
    public interface IModuleLicense
    {
    }
}
