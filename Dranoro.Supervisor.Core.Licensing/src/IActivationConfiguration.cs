/*
 * Contract for activation settings: a support flag, a read-only token and a settable key.
 * ActivationConfiguration supplies the inert default.
 */
namespace Dranoro.Supervisor.Core.Licensing
{
    public interface IActivationConfiguration
    {
        // ***** Properties *****
        bool IsSupported
        {
            get;
        }
        
        string ActivationToken
        {
            get;
        }

        string ActivationKey
        {
            get;
            set;
        }
    }
}
