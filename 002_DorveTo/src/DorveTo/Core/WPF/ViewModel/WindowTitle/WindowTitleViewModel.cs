/*
 * Builds the main window's title from the open project's state. The constructor subscribes to the
 * storage state's title and dirty-flag streams, and each pushed value is stored in a property with
 * a private setter. WindowTitle is computed again on every read from those stored values and the
 * view-only flag. An empty caption yields an empty title.
 */
using System;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Threading;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using DorveTo.Core.Resources.L10N.Common;

namespace DorveTo.Core.WPF.ViewModel.WindowTitle
{
    using PostSharp.Extensibility;

    [PostSharp.Patterns.Model.NotifyPropertyChanged]
    internal partial class WindowTitleViewModel : Infrastructure.ViewModelBase
    {
        private string titleCaption;
        private bool isProjectDirty;
        private bool isProjectRecovered;
        private string lockHolder;

        /// <summary>
        /// Kept so IsCurrentProject can ask the storage state on every read rather than caching
        /// whether a project is open.
        /// </summary>
        private readonly IProjectStorageState _projectStorageState;

        /// <summary>Follows the open project's title and unsaved changes.</summary>
        public WindowTitleViewModel(Contract.IViewModelObservables viewModelObservables, IProjectStorageState projectStorageState)
            : base(viewModelObservables, true)
        {
            _projectStorageState = projectStorageState;
            // Each new title replaces the stored caption, and each new dirty flag replaces
            // IsProjectDirty; neither subscription's handle is kept.
            projectStorageState.ObserveTitle().Subscribe(ProjectTitleChanged);
            projectStorageState.ObserveIsDirty().Subscribe(DirtyFlagChanged);
        }

        /// <summary>The main window's title: the project's caption, its state and the product.</summary>
        [SafeForDependencyAnalysis]
        public string WindowTitle => CreateWindowTitle();

        /// <summary>A project is open.</summary>
        [SafeForDependencyAnalysis]
        public bool IsCurrentProject => _projectStorageState.IsOpen();

        public bool IsProjectDirty
        {
            get => isProjectDirty;
            private set => isProjectDirty = value;
        }

        public bool IsProjectRecovered
        {
            get => isProjectRecovered;
            private set => isProjectRecovered = value;
        }

        [SafeForDependencyAnalysis]
        public string ProjectPartOfWindowTitle
        {
            get
            {
                // With no open project this returns an empty string even if a caption is still
                // stored from earlier.
                if (IsCurrentProject)
                {
                    return ProjectWindowTitleCaption;
                }

                return string.Empty;
            }
        }

        public string ProjectWindowTitleCaption
        {
            get => titleCaption;
            private set => titleCaption = value;
        }

        public string LockHolder
        {
            get => lockHolder;
            private set => lockHolder = value;
        }
        /// <summary>
        /// Receives values from the dirty-flag subscription made in the constructor.
        /// </summary>
        private void DirtyFlagChanged(bool isDirty)
        {
            this.IsProjectDirty = isDirty;
        }

        private void LockHolderChanged(string lockHolder)
        {
            this.LockHolder = lockHolder;
        }

        private void RecoveryFlagChanged(bool isRecovered)
        {
            this.IsProjectRecovered = isRecovered;
        }

        private void ProjectTitleChanged(string projectTitle)
        {
            this.ProjectWindowTitleCaption = projectTitle;
        }

        private string CreateWindowTitle()
        {
            // Runs before any StringResources lookup below.
            CultureHelper.ApplyCulture();

            // An empty or null caption returns an empty title even if the dirty, recovered or lock
            // fields are set.
            if (string.IsNullOrEmpty(this.ProjectWindowTitleCaption))
            {
                return string.Empty;
            }

            // A view-only project never shows the dirty marker, even when IsProjectDirty is true.
            string dirtyMarker = !this.IsInViewOnlyProject && this.IsProjectDirty ? " *" : string.Empty;
            // The autosave text gets a space on each side, so it sits between the caption and any
            // lock or dirty part.
            string recovered = this.IsProjectRecovered ? (" " + StringResources.Autosaved + " ") : string.Empty;
            string lockInfo = string.Empty;
            // With no lock holder this gives " [" + ViewOnly + "]"; with one, the holder is passed
            // to the LockedBy format and the result is placed after ViewOnly inside the same
            // brackets.
            if (IsInViewOnlyProject)
            {
                if (string.IsNullOrEmpty(LockHolder))
                {
                    lockInfo = " [" + StringResources.ViewOnly + "]";
                }
                else
                {
                    string formatted = string.Format(StringResources.LockedBy, LockHolder);
                    lockInfo = " [" + StringResources.ViewOnly + " " + formatted + "]";
                }
            }
            
            // Parts are appended in a fixed order: caption, autosave marker, lock info, dirty
            // marker, product name. For example, caption "Survey1" that is dirty and not view-only
            // gives "Survey1 * - DorveTo (Virtual Bathymetry)".
            return this.ProjectWindowTitleCaption + recovered + lockInfo + dirtyMarker + " - DorveTo (Virtual Bathymetry)";
        }
    }
}
