/*
 * Fixed null-object implementation of IActivationConfiguration. IsSupported is false, both strings
 * read as String.Empty, and the ActivationKey setter discards its value, so a read after a write
 * still returns empty.
 */
using System;

namespace Dranoro.Supervisor.Core.Licensing
{
    public sealed class ActivationConfiguration : IActivationConfiguration
    {
        /// <summary>
        /// Creates the single instance on the first read and returns the same object afterwards;
        /// the private constructor blocks any other instance.
        /// </summary>
        public static IActivationConfiguration Default
        {
            get
            {
                if (_default == null)
                {
                    _default = new ActivationConfiguration();
                }

                return _default;
            }
        }


        private static ActivationConfiguration _default = null;

        private ActivationConfiguration() { }
        
        public bool IsSupported
        {
            get { return false; }
        }

        public string ActivationToken
        {
            get { return String.Empty; }
        }

        public string ActivationKey
        {
            get { return String.Empty; }
            set { }
        }
    }
}
