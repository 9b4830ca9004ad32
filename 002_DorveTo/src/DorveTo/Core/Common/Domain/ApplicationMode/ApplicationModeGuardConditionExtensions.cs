using System.Linq;

namespace DorveTo.Core.Common.Domain.ApplicationMode
{
    internal static partial class ApplicationModeGuardConditionExtensions
    {
        //Check if the specified condition authorizes the operation for the given mode.
        public static bool Authorizes(this ApplicationModeGuardCondition guardCondition, ApplicationGuiMode appMode)
        {
            // Contains works on whatever sequence GetAuthorizedApplicationModes returns, so a mode
            // listed twice still authorizes once, and an empty list authorizes nothing.
            return guardCondition.GetAuthorizedApplicationModes().Contains(appMode);
        }
    }
}
