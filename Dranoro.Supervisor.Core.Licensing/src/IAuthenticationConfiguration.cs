/*
 * Contract for a provider's sign-in settings: whether authentication is supported, plus a settable
 * username, password and remember-credentials choice. AuthenticationConfiguration gives an inert
 * default.
 */
namespace Dranoro.Supervisor.Core.Licensing
{
    public interface IAuthenticationConfiguration
    {
        // ***** Properties *****
        bool IsSupported
        {
            get;
        }
        
        string Username
        {
            get;
            set;
        }

        string Password
        {
            get;
            set;
        }

        bool RememberCredentials
        {
            get;
            set;
        }
    }

}
