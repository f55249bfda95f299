/*
 * Null-object implementation of IAuthenticationConfiguration. It reports authentication as
 * unsupported, returns empty credentials and false for RememberCredentials, and ignores every
 * assignment, so values written through it cannot be read back.
 */
using System;

namespace Dranoro.Supervisor.Core.Licensing
{
    public sealed class AuthenticationConfiguration : IAuthenticationConfiguration
    {
        public bool IsSupported
        {
            get { return false; }
        }

        public string Username
        {
            get { return String.Empty; }
            set { }
        }

        public string Password
        {
            get { return String.Empty; }
            set { }
        }

        public bool RememberCredentials
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Lazily creates the one instance on first access; later reads return the same object, and
        /// the private constructor prevents any other.
        /// </summary>
        public static IAuthenticationConfiguration Default
        {
            get
            {
                if (_default == null)
                {
                    _default = new AuthenticationConfiguration();
                }

                return _default;
            }
        }

        private static AuthenticationConfiguration _default = null;

        private AuthenticationConfiguration() { }
    }
}
