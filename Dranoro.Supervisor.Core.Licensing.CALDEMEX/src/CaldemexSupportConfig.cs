/*
 * Holds the support email address and account management link as plain settable strings.
 */
namespace Dranoro.Supervisor.Core.Licensing.CALDEMEX
{
    internal class CaldemexSupportConfig : ISupportConfiguration
    {
        #region ISupportConfiguration Members

        public string SupportEmailAddress { get; set; }

        public string AccountManagementLink { get; set; }

        #endregion
    }
}
