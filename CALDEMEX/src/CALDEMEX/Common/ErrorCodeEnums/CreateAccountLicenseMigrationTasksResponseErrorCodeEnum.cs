/*
 * Result codes for creating account license migration tasks; NoError is 0.
 */
namespace CALDEMEX.Common.ErrorCodeEnums
{
    public enum CreateAccountLicenseMigrationTasksResponseErrorCodeEnum
    {
        NoError,
        UnhandledException
    }
}
