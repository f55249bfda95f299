/*
 * EULA definition creation result codes; NoContentSupplied is 2.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum CreateEulaDefinitionResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        NoContentSupplied
    }
}
