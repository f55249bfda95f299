/*
 * Carries the activation token and key and always reports activation as supported; both
 * constructors start the key empty, and the token is empty unless one is passed.
 */
namespace Dranoro.Supervisor.Core.Licensing.CALDEMEX
{
    internal class CaldemexActivationConfig : IActivationConfiguration
    {
        public CaldemexActivationConfig()
        {
            this.ActivationToken = string.Empty;
            this.ActivationKey = string.Empty;
        }

        public CaldemexActivationConfig(string token)
        {
            this.ActivationToken = token;
            this.ActivationKey = string.Empty;
        }

        #region IActivationConfig Members

        public bool IsSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Only code in this assembly can change the token after construction.
        /// </summary>
        public string ActivationToken { get; internal set; }

        public string ActivationKey { get; set; }

        #endregion
    }
}
