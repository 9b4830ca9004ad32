/*
 * Serializable project version on VersionBase, built from three numbers. Idle creates a new 0.0.0
 * instance on each access.
 */
using System;

namespace DorveTo.Core.Common.Domain.ProductVersion {
    [Serializable]
    internal partial class ProjectVersion : VersionBase {
        public ProjectVersion(int major, int minor, int fix) : base(major, minor, fix) {
        }

        public static ProjectVersion Idle => new ProjectVersion(0, 0, 0);
    }
}
