/*
 * Empty ISupportConfiguration shared through a lazily created Default. Both contact strings read
 * as empty, and the setters ignore new values. Unlike the other configuration defaults, this class
 * is not sealed, but its only constructor is private.
 */
namespace Dranoro.Supervisor.Core.Licensing
{
    public class SupportConfiguration : ISupportConfiguration
    {
        private SupportConfiguration() { }

        public static ISupportConfiguration Default
        {
            get
            {
                if (_default == null)
                {
                    _default = new SupportConfiguration();
                }

                return _default;
            }
        }


        private static SupportConfiguration _default = null;

        public string SupportEmailAddress
        {
            get { return string.Empty; }
            set { }
        }

        public string AccountManagementLink
        {
            get { return string.Empty; }
            set { }
        }
    }
}
