/*
 * Holds the licence server host and port, always reported as supported and read-only; the port is
 * kept as text, not as a number.
 */
namespace Dranoro.Supervisor.Core.Licensing.CALDEMEX
{
    internal class CaldemexServerConfig: IServerConfiguration
    {
        #region IServerConfiguration Members

        public bool IsSupported
        {
            get { return true; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public string LicenseServerHost { get; set; }

        public string LicenseServerPort { get; set; }

        #endregion
    }
}
