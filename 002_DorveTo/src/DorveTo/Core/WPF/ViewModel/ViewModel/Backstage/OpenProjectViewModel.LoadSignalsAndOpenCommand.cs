/*
 * Derives tri-state signals from recent local projects and the selected Dropbox connection, and
 * builds a command that opens a project file whose path a caller-supplied function returns. The
 * command is gated by CanOpenProjectFileFlag, which stays cleared from path selection until the
 * open finishes. The backstage is closed before opening and shown again if the open reports
 * warnings or errors.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.WPF.ViewModel.Backstage;

namespace DorveTo.Core.WPF.ViewModel.ViewModel.Backstage
{
    internal partial class OpenProjectViewModel : CloudStorageConnectionViewModelBase
    {
        private Signal<bool?> isRecentLocalProjectInfosLoaded
        {
            get
            {
                // Yields true when at least one recent local project exists, otherwise null rather
                // than false.
                return _recentLocalProjectInfos.Select(recentLocalProjectInfos =>
                {
                    if (recentLocalProjectInfos.Any()) return true;
                    return null;
                });
            }
        }

        private Signal<bool?> isDropboxProjectDtoLoaded
        {
            get
            {
                return SelectedDropboxConnection.Select(dropboxProjectDto =>
                {
                    if (dropboxProjectDto.RecentDropboxProjects.Any()) return true;
                    return null;
                });
            }
        }

        private Signal<bool?> isRecentLocalProjectAndDropboxProjectsLoaded
        {
            get
            {
                // Unlike the two signals above, this one can yield false, when both lists are
                // empty; with 0 local and 2 Dropbox projects it yields true.
                return _recentLocalProjectInfos.Join(SelectedDropboxConnection, (recentLocalProjectInfos, dropboxProjectDto) => 
                    (bool?) recentLocalProjectInfos.Concat(dropboxProjectDto.RecentDropboxProjects).Any());
            }
        }


        #region Project Browsing

        protected virtual ICommand GetOpenProjectFileCommand(Func<Task<string>> getSelectedProjectFileToOpenFunc)
        {
            return new RelayCommand(
                async () =>
                {
                    // A cleared flag means an open is already running, so repeated invocations are
                    // ignored.
                    if (!(bool) CanOpenProjectFileFlag) return;
                    CanOpenProjectFileFlag.SetState(false);

                    var selectedProjectFileFullName = await getSelectedProjectFileToOpenFunc();
                    // A null or empty path, such as from a cancelled selection, re-enables the
                    // command without closing the backstage.
                    if (string.IsNullOrEmpty(selectedProjectFileFullName))
                    {
                        CanOpenProjectFileFlag.SetState(true);
                        return;
                    }

                    CloseBackstageAndDo(async () =>
                    {
                        var response = await _projectFeatureService.OpenFromPath(selectedProjectFileFullName);
                        
                        if (response.HasWarnings() || response.HasErrors())
                        {
                            ShowBackstageTab.Invoke(true);
                        }

                        // Re-enabled only after the open completes, whatever its response.
                        CanOpenProjectFileFlag.SetState(true);
                    });
                    
                }, () => IsAppLicensedNonBusy);
        }

        #endregion
    }
}
