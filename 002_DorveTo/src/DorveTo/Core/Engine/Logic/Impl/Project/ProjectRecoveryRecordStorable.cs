/*
 * Records one saved recovery copy of a project: where the original and the recovery file live,
 * when the copy was saved, and when it was rejected or accepted.
 */
using System;

namespace DorveTo.Core.Engine.Logic.Impl.Project
{
    [Serializable]
    internal class ProjectRecoveryRecordStorable
    {
        private string originalProjectFileFullName;
        private string recoveryProjectFileFullName;
        /// <summary>
        /// Not nullable, so an unassigned SavedOn holds DateTime.MinValue rather than null.
        /// </summary>
        private DateTime savedOn;
        /// <summary>
        /// Null means no rejection time has been recorded; AcceptedOn follows the same rule.
        /// </summary>
        private DateTime? rejectedOn;
        private DateTime? acceptedOn;

        public string OriginalProjectFileFullName
        {
            get => originalProjectFileFullName;
            set => originalProjectFileFullName = value;
        }

        public string RecoveryProjectFileFullName
        {
            get => recoveryProjectFileFullName;
            set => recoveryProjectFileFullName = value;
        }

        public DateTime SavedOn
        {
            get => savedOn;
            set => savedOn = value;
        }

        public DateTime? RejectedOn
        {
            get => rejectedOn;
            set => rejectedOn = value;
        }

        public DateTime? AcceptedOn
        {
            get => acceptedOn;
            set => acceptedOn = value;
        }
    }
}
