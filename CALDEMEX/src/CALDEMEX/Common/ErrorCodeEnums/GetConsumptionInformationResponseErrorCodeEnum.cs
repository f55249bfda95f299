/*
 * Consumption information lookup result codes; InvalidLicense is 3.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum GetConsumptionInformationResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        RequiredFieldNotProvided,
        InvalidLicense
    }
}
