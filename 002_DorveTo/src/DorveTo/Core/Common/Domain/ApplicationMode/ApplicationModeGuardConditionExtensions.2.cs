using System;
using System.Collections.Generic;

namespace DorveTo.Core.Common.Domain.ApplicationMode
{
    internal static partial class ApplicationModeGuardConditionExtensions
    {
        /// <summary>
        /// The modes in which a guarded operation may run: a licence is needed for every mode but
        /// Unlicensed, a running project for the modes that have a live project.
        /// </summary>
        public static IReadOnlyList<ApplicationGuiMode> GetAuthorizedApplicationModes(this ApplicationModeGuardCondition guardCondition)
        {
            switch (guardCondition)
            {
                case ApplicationModeGuardCondition.MustBeLicensed:
                    return new[] { ApplicationGuiMode.Idle, ApplicationGuiMode.NoCanvas, ApplicationGuiMode.Normal };
                case ApplicationModeGuardCondition.MustBeRunningProject:
                    return new[] { ApplicationGuiMode.NoCanvas, ApplicationGuiMode.Normal };
                default:
                    throw new ArgumentOutOfRangeException(nameof(guardCondition), guardCondition, null);
            }
        }
    }
}
