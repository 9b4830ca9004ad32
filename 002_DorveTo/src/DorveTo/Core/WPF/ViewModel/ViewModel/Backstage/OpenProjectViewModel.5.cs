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

        private readonly IObservable<bool> _hasOpenableProjectsObservable;

        private string _breadcrumbWarningMessage;

        #endregion

        #region Properties

        /// <summary>
        /// Pass-through to AllRecentProjects, so it throws if AllRecentProjects is null; the list
        /// is whatever that view model currently holds, not a copy taken here.
        /// </summary>
        public IReadOnlyList<ProjectInfo> AllRecentProjectInfos => AllRecentProjects.ProjectInfos;

        public ProjectListViewModel AllRecentProjects { get; }

        public string BreadcrumbWarningMessage
        {
            get => _breadcrumbWarningMessage;
            // Plain assignment with no change notification, so a view bound to this property only
            // sees a new message if something else refreshes the binding.
            set => _breadcrumbWarningMessage = value;
        }

        public IObservable<ObservableBoolean> CloudStorageConnectionInitializedObservable { get; }

        /// <summary>
        /// Private, so only code inside this class can trip or read the latch.
        /// </summary>
        private OneShotLatch CanOpenProjectFileFlag { get; }

        public IObservable<bool> HasOpenableProjectsObservable => _hasOpenableProjectsObservable;

        #endregion
    }
}
