/*
 * Result codes for recording a processed webhook; WebhookAlreadyProcessed is 2.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum CreateProcessedWebhookEntryResponseErrorCodeEnum
    {
        NoError,
        UnhandledException,
        WebhookAlreadyProcessed,
        ErrorWhileCheckingWebhook
    }
}
