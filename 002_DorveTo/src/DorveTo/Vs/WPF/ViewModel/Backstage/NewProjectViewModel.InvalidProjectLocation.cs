/*
 * Restores the new-project window to a stored project location, and turns a creation request into
 * either an opened project or a displayed error. AdjustWindowForInvalidProjectLocation reads the
 * stored location and warning, selects the storage tab whose root contains that location, and
 * fills the folder list from it. OpenNewProject validates and creates the project through the VS
 * feature service, then opens it, sending any warning or error to NewProjectCreationError and the
 * backstage tab.
 */
using System;

using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Toolkit.Validation;
using DorveTo.Core.WPF.ViewModel;
using DorveTo.Core.WPF.ViewModel.Backstage;

namespace DorveTo.Vs.WPF.ViewModel.Backstage {
    internal partial class NewProjectViewModel : CloudStorageConnectionViewModelBase {

        #region Methods

        private async void AdjustWindowForInvalidProjectLocation() {
            var projectLocationStorageResponse = await _projectFeatureService.LoadRecentList();
            var location                  = projectLocationStorageResponse.GetMessage();
            var warning                   = projectLocationStorageResponse.WarningMessage;

            // The warning is published before the empty check, so it still shows when no location
            // is stored.
            InvalidProjectLocationWarning   = warning;
            if ( string.IsNullOrEmpty( location ) ) {
                return;
            }

            // Personal Dropbox is tested before team Dropbox, so a location under both roots
            // selects the personal tab; a location under neither falls back to This PC.
            if (     PersonalDropboxProjectLocationStorageInfo != null
                  && PathHelper.IsSubPathOf( location
                        , PersonalDropboxProjectLocationStorageInfo.StorageRootDirectoryFullName
                        , true ) ) {
                ActiveProjectLocationStorageType    = ProjectStorageType.DropboxPersonal;
                _personalDropboxTabMenuItem.IsSelected           = true;
            } else if (   TeamDropboxProjectLocationStorageInfo != null
                       && PathHelper.IsSubPathOf( location
                        , TeamDropboxProjectLocationStorageInfo.StorageRootDirectoryFullName
                        , true ) ) {
                ActiveProjectLocationStorageType    = ProjectStorageType.DropboxTeam;
                _teamDropboxTabMenuItem.IsSelected               = true;
            } else {
                ActiveProjectLocationStorageType    = ProjectStorageType.Local;
                _thisPcTabMenuItem.IsSelected              = true;
            }

            // Uses the storage type just chosen, so the folder list matches the selected tab.
            var locationListItem            = ConvertToPathListViewItem( location, ActiveProjectLocationStorageType );
            SetSelectableFoldersForSelectedDirectory(locationListItem.PathStorageInfo);

            // Only a warned location is recorded as invalid; otherwise InvalidProjectLocation
            // keeps its previous value.
            if ( !string.IsNullOrEmpty( warning ) ) {
                InvalidProjectLocation          = location;
            }
        }

        async void OpenNewProject( object obj )
        {
            var response                = await _vsProjectFeatureService.OpenStorageProject( NewProjectName
                                                                                                , GetNewProjectLocationDirectoryFullName()
                                                                                                , ActiveProjectTemplateId );
            // Item2 holds the validation of the request, and Item1 is the value later passed to
            // OpenFromStorage.
            var validationResponse      = response.Item2;
            if ( !validationResponse.HasWarnings()
              && !validationResponse.HasErrors() ) {

                // Warnings block opening just as errors do. The open runs through
                // CloseBackstageAndDo, so a failure reopens the backstage tab to show its message.
                CloseBackstageAndDo( async () => {
                        var openResponse = await _projectFeatureService.OpenFromStorage( response.Item1 );
                        if ( openResponse.HasWarnings() || openResponse.HasErrors() ) {
                            var mostSevereMessage = openResponse.ValidationResult.MostSevere();
                            NewProjectCreationError = mostSevereMessage.DisplayMessage;
                            ShowBackstageTab( true );
                        }
                    }
                );
                return;
            }

            // Only the most severe message is displayed, even when several are reported.
            var mostSevere = validationResponse.ValidationResult.MostSevere();
            NewProjectCreationError = mostSevere.DisplayMessage;
            ShowBackstageTab( true );

        }

        #endregion // Methods
    }
}
