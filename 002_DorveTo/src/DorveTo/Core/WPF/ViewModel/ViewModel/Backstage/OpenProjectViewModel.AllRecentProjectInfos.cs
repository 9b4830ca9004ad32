/*
 * Part of the open-project view model that exposes the project infos of the recent-projects
 * collection as a read-only list.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.WPF.ViewModel.Backstage;

namespace DorveTo.Core.WPF.ViewModel.ViewModel.Backstage
{
    internal partial class OpenProjectViewModel : CloudStorageConnectionViewModelBase
    {
        #region Private Fields

        private ProjectStorageType _defaultStorageType2;

        #endregion

        #region Properties

        /// <summary>
        /// Evaluated on every get, so it returns whatever AllRecentProjects currently holds and
        /// caches nothing here.
        /// </summary>
        public IReadOnlyList<ProjectInfo> AllRecentProjectInfos => AllRecentProjects.ProjectInfos;

        #endregion
    }
}
