/*
 * Contract for listing the available license providers and holding the one chosen as active.
 * HasActiveLicenseProvider lets callers test whether a provider has been selected without reading
 * ActiveLicenseProvider.
 */
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Licensing.Resources;

namespace Dranoro.Supervisor.Core.Licensing
{
    public interface ILicenseProviderFactory
    {
        // ***** Properties *****
        IEnumerable<ILicenseProvider> GetAvailableLicenseProviders();

        ILicenseProvider ActiveLicenseProvider
        {
            get;
            set;
        }

        bool HasActiveLicenseProvider
        {
            get;
        }
    }
}
