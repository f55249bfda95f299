/*
 * Contract for license server settings. IsReadOnly is separate from IsSupported, and the port is
 * held as a string rather than a number.
 */
namespace Dranoro.Supervisor.Core.Licensing
{
    public interface IServerConfiguration
    {
        // ***** Properties *****
        bool IsSupported
        {
            get;
        }
        
        bool IsReadOnly
        {
            get;
        }

        string LicenseServerHost
        {
            get;
            set;
        }

        string LicenseServerPort
        {
            get;
            set;
        }
    }
}
