/*
 * Processed webhook deletion result codes; CannotFindProcessedWebhook is 2.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum DeleteProcessedWebhookResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        CannotFindProcessedWebhook
    }
}
