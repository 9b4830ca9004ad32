/*
 * Holds the list of project recovery records as one serializable object.
 */
using System;
using System.Collections.Generic;

namespace DorveTo.Core.Engine.Logic.Impl.Project
{
    [Serializable]
    internal class ProjectRecoveryInfoStorable
    {
        private List<ProjectRecoveryRecordStorable> recoveryRecords;

        /// <summary>
        /// Each item pairs an original project file with its recovery copy.
        /// </summary>
        public List<ProjectRecoveryRecordStorable> RecoveryRecords
        {
            get => recoveryRecords;
            set => recoveryRecords = value;
        }
    }
}
