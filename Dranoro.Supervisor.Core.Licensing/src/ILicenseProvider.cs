/*
 * Contract for one licensing back end. It exposes the current license, a status text and one
 * configuration object per concern (server, proxy, authentication, lease, activation, support).
 * Its operations each return a typed response: authenticate, initialise, list, activate, check out
 * and check in. Boolean Can* methods sit beside Authenticate, CheckOut and CheckIn so callers can
 * query before acting, while Release returns only a bool.
 */
namespace Dranoro.Supervisor.Core.Licensing
{
    public interface ILicenseProvider
 	{
        // ***** Properties *****
	    ILicense CurrentLicense
        {
            get;
        }

        string FriendlyName
        {
            get;
        }

        bool IsUserSelectable
        {
            get;
        }

        bool IsAuthenticated
        {
            get;
        }

        string Status
        {
            get;
        }

        IServerConfiguration ServerConfig
        { 
            get;
        }

	    IProxyConfiguration ProxyConfig
 	    {
 	        get;
 	    }
 	
 	    IAuthenticationConfiguration AuthenticationConfig
 	    {
 	        get;
 	    }
 	
 	    ILeaseConfiguration LeaseConfig
 	    {
 	        get;
 	    }

        IActivationConfiguration ActivationConfig
        {
            get;
        }

        ISupportConfiguration SupportConfig
        {
            get;
        }
 	
 	    // ***** Methods *****
 	    AuthenticationResponse Authenticate();
 	    bool CanAuthenticate();
 	
 	    InitialisationResponse Initialise();
 	
 	    bool Release();
 	    
 	    ListLicensesResponse ListLicenses();
 
 	    ActivateResponse Activate();
 	
        bool CanCheckOut();
 	    CheckOutResponse CheckOut();
 	
        bool CanCheckIn();
 	    CheckInResponse CheckIn();

        CheckInResponse CheckInExpiredLicense();
 	}
}
