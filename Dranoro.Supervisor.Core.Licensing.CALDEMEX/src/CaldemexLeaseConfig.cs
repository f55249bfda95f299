/*
 * Holds CALDEMEX lease settings: automatic check-in, an optional lease expiry and the chosen
 * licence, which starts as LicenseBase.Default; leasing is always reported as supported.
 */
using CALDEMEX.Common.Constants;
using System;

namespace Dranoro.Supervisor.Core.Licensing.CALDEMEX
{
    internal class CaldemexLeaseConfig : ILeaseConfiguration
    {
        public CaldemexLeaseConfig()
        {
            this.SelectedLicense = LicenseBase.Default;
        }

        #region ILeaseConfig

        public bool IsSupported
        {
            get { return true; }
        }

        public bool AutomaticCheckIn { get; set; }

        public DateTime? LeaseExpiry { get; set; }

        public ILicense SelectedLicense { get; set; }

        #endregion ILeaseConfig
    }
}
