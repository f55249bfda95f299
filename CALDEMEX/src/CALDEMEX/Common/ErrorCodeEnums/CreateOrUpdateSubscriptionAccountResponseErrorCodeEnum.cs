namespace CALDEMEX.Common.ErrorCodeEnums
{
    /// <summary>
    /// NoCaldemexAccount is 2 and UnableToUpdateAccount is 3.
    /// </summary>
    public enum CreateOrUpdateSubscriptionAccountResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        NoCaldemexAccount,
        UnableToUpdateAccount
    }
}
