/*
 * Serializable data carrier with two project lists: recent Dropbox projects and projects shared
 * with the user. Both are plain settable properties, with no copying or null checks.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Storage;

namespace DorveTo.Core.Common.Domain.Project {
    [Serializable]
    internal class OpenableDropboxProjectsDto {
        private IReadOnlyList<ProjectInfo> _recentDropboxProjects;
        private IReadOnlyList<ProjectInfo> _sharedWithMeProjects;

        public IReadOnlyList<ProjectInfo> RecentDropboxProjects {
            get => _recentDropboxProjects;
            set => _recentDropboxProjects = value;
        }

        public IReadOnlyList<ProjectInfo> SharedWithMeProjects {
            get => _sharedWithMeProjects;
            set => _sharedWithMeProjects = value;
        }
    }
}
