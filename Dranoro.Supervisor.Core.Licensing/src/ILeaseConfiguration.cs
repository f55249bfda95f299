/*
 * Contract for lease settings: a support flag, an automatic check-in choice, a nullable lease
 * expiry and the selected ILicense. The LeaseConfiguration default reports null for both of the
 * last two.
 */
using System;

namespace Dranoro.Supervisor.Core.Licensing
{
    public interface ILeaseConfiguration
    {
        // ***** Properties *****
        bool IsSupported
        {
            get;
        }

        bool AutomaticCheckIn
        {
            get;
            set;
        }

        DateTime? LeaseExpiry
        {
            get;
            set;
        }

        ILicense SelectedLicense
        {
            get;
            set;
        }
    }

}
