/*
 * Contract for two settable support contact strings; SupportConfiguration provides an empty
 * default.
 */
namespace Dranoro.Supervisor.Core.Licensing
{
    public interface ISupportConfiguration
    {
        // ***** Properties *****
        string SupportEmailAddress
        {
            get;
            set;
        }

        string AccountManagementLink
        {
            get;
            set;
        }
    }
}
