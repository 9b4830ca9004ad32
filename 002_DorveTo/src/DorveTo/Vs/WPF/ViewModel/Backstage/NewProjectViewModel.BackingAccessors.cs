/*
 * Holds the backing fields and private accessors for a new project's name, description and path
 * templates, and routes the active project location to one of three storage slots. Both the getter
 * and setter of that location switch on ActiveProjectLocationStorageType, so a read or write
 * always targets the slot for the currently selected storage type. Changing the type redirects
 * later accesses; it does not move a stored value between slots.
 */
using System;

using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.WPF.ViewModel.Backstage;

namespace DorveTo.Vs.WPF.ViewModel.Backstage
{
    /// <summary>
    /// Data for creating a new project
    /// </summary>
    internal partial class NewProjectViewModel : CloudStorageConnectionViewModelBase
    {
        /// <summary>
        /// These fields are read and written only through the private properties below, which do no
        /// validation and raise no change notification.
        /// </summary>
        private string? pathTemplate;
        private string? projectName;
        private string? projectDescription;
        private string? localPathTemplate;
        /// <summary>
        /// Team and personal Dropbox keep separate templates, so switching between them keeps what
        /// was set for each.
        /// </summary>
        private DropboxDirectoryInfo teamDropboxPathGroupTemplate;
        private DropboxDirectoryInfo personalDropboxPathGroupTemplate;

        private string? PathTemplate
        {
            get { return pathTemplate; }
            set { pathTemplate = value; }
        }

        private string? ProjectName
        {
            get { return projectName; }
            set { projectName = value; }
        }

        private string? ProjectDescription
        {
            get { return projectDescription; }
            set { projectDescription = value; }
        }

        /// <summary>
        /// For example, with the type set to DropboxTeam, assigning here fills only
        /// TeamDropboxProjectLocationStorageInfo. Switching the type to Local then makes the getter
        /// return the untouched local slot.
        /// </summary>
        private PathStorageInfo ActiveProjectLocationStorageInfo
        {
            get
            {
                switch (ActiveProjectLocationStorageType)
                {
                    case ProjectStorageType.Local:
                        return LocalProjectLocationStorageInfo;
                    case ProjectStorageType.DropboxTeam:
                        return TeamDropboxProjectLocationStorageInfo;
                    case ProjectStorageType.DropboxPersonal:
                        return PersonalDropboxProjectLocationStorageInfo;
                    default:
                        // Reached for any value outside the three handled types, such as an
                        // undefined integer cast to the enum.
                        throw new ArgumentOutOfRangeException();
                }
            }
            set
            {
                // This mirrors the getter's switch, so a written value reads back unchanged while
                // the type stays the same.
                switch (ActiveProjectLocationStorageType)
                {
                    case ProjectStorageType.Local:
                        LocalProjectLocationStorageInfo = value;
                        break;
                    case ProjectStorageType.DropboxTeam:
                        TeamDropboxProjectLocationStorageInfo = value;
                        break;
                    case ProjectStorageType.DropboxPersonal:
                        PersonalDropboxProjectLocationStorageInfo = value;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private string? LocalPathTemplate
        {
            get { return localPathTemplate; }
            set { localPathTemplate = value; }
        }

        /// <summary>
        /// The path used for the new project
        /// </summary>
        private DropboxDirectoryInfo TeamDropboxPathGroupTemplate
        {
            get { return teamDropboxPathGroupTemplate; }
            set { teamDropboxPathGroupTemplate = value; }
        }

        /// <summary>
        /// The path used for the new project
        /// </summary>
        private DropboxDirectoryInfo PersonalDropboxPathGroupTemplate
        {
            get { return personalDropboxPathGroupTemplate; }
            set { personalDropboxPathGroupTemplate = value; }
        }
    }
}
