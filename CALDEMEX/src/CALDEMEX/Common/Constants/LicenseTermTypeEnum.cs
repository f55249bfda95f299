/*
 * Names a license's term; NotSet is first, so it is the enum's default value.
 */
namespace CALDEMEX.Common.Constants
{
    public enum LicenseTermTypeEnum
    {
        NotSet,

        Perpetual,

        Subscription,

        Trial
    }
}
