/*
 * Inert ILeaseConfiguration shared through Default. Leases are reported as unsupported, automatic
 * check-in as false, and expiry and the selected license as null, and every setter discards its
 * value.
 */
using System;

namespace Dranoro.Supervisor.Core.Licensing
{
    public sealed class LeaseConfiguration : ILeaseConfiguration
    {
        // ### ILeaseConfiguration Implementation ###
        public static ILeaseConfiguration Default
        {
            // Creates the one instance on the first read and reuses it afterwards.
            get
            {
                if (_default == null)
                {
                    _default = new LeaseConfiguration();
                }

                return _default;
            }
        }


        private static LeaseConfiguration _default = null;

        private LeaseConfiguration() { }

        public bool IsSupported
        {
            get { return false; }
        }

        public bool AutomaticCheckIn
        {
            get { return false; }
            set { }
        }

        public DateTime? LeaseExpiry
        {
            get { return null; }
            set { }
        }

        public ILicense SelectedLicense
        {
            // Returns null rather than the NullLicense from LicenseBase.Default, so callers must
            // test for null.
            get { return null; }
            set { }
        }
    }
}
