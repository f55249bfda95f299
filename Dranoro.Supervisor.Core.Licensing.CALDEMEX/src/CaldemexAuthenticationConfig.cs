/*
 * Holds username, password and the remember-credentials choice for CALDEMEX sign-in, and always
 * reports authentication as supported.
 */
namespace Dranoro.Supervisor.Core.Licensing.CALDEMEX
{
    internal class CaldemexAuthenticationConfig : IAuthenticationConfiguration
    {
        #region IAuthenticationConfig

        public bool IsSupported
        {
            get { return true; }
        }

        public string Username { get; set; }

        public string Password { get; set; }

        public bool RememberCredentials { get; set; }

        #endregion IAuthenticationConfig
    }
}
