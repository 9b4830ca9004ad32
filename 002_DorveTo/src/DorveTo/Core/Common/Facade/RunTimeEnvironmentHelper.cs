/*
 * Holds the active runtime environment type as one static value any code can read or set.
 */
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.RuntimeEnvironment;

namespace DorveTo.Core.Common.Facade
{
    [NotifyPropertyChanged]
    internal static class RunTimeEnvironmentHelper
    {
        public static RuntimeEnvironmentType ActiveRuntimeEnvironmentType { get; set; }
    }
}
