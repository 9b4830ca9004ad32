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
        private string? cgus;
        private string? cgut;
        private string? cguu;
        private string? cguy;
        private DropboxDirectoryInfo cguz;
        private DropboxDirectoryInfo cgva;

        private string? PathTemplate
        {
            get { return cgus; }
            set { cgus = value; }
        }

        private string? ProjectName
        {
            get { return cgut; }
            set { cgut = value; }
        }

        private string? ProjectDescription
        {
            get { return cguu; }
            set { cguu = value; }
        }

        /// <summary>
        /// Reads and writes go to the storage info of the kind chosen in
        /// ActiveProjectLocationStorageType, so switching that kind changes which of the three
        /// values this property shows.
        /// </summary>
        private PathStorageInfo ActiveProjectLocationStorageInfo
        {
            get
            {
                // A new ProjectStorageType member must be added here and in the setter, or both
                // will throw for it.
                switch (ActiveProjectLocationStorageType)
                {
                    case ProjectStorageType.Local:
                        return LocalProjectLocationStorageInfo;
                    case ProjectStorageType.DropboxTeam:
                        return TeamDropboxProjectLocationStorageInfo;
                    case ProjectStorageType.DropboxPersonal:
                        return PersonalDropboxProjectLocationStorageInfo;
                    default:
                        // A kind outside the three handled ones throws instead of falling back to
                        // local storage.
                        throw new ArgumentOutOfRangeException();
                }
            }
            // Only the active kind's value is replaced; the other two kinds keep theirs.
            set
            {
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
            get { return cguy; }
            set { cguy = value; }
        }

        /// <summary>
        /// The path used for the new project
        /// </summary>
        private DropboxDirectoryInfo TeamDropboxPathGroupTemplate
        {
            get { return cguz; }
            set { cguz = value; }
        }

        /// <summary>
        /// The path used for the new project
        /// </summary>
        private DropboxDirectoryInfo PersonalDropboxPathGroupTemplate
        {
            get { return cgva; }
            set { cgva = value; }
        }
    }
}
