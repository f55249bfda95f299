/*
 * Billing details lookup result codes; CannotGetAccount is 2.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum GetBillingDetailsResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        CannotGetAccount
    }
}
