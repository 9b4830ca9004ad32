/*
 * Two guard conditions for application modes: MustBeLicensed is 0 and MustBeRunningProject is 1.
 */
namespace DorveTo.Core.Common.Domain.ApplicationMode
{
    enum ApplicationModeGuardCondition
    {
        MustBeLicensed,
        MustBeRunningProject
    }
}
