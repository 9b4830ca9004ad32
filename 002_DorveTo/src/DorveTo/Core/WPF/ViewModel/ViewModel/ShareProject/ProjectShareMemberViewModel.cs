/*
 * Holds one member row of the project sharing list: identity, current permission, the permission
 * choices, and flags telling the view which controls to show.
 */
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Toolkit.Enum;

namespace DorveTo.Core.WPF.ViewModel.ViewModel.ShareProject
{
    [System.Serializable]
    internal class ProjectShareMemberViewModel
    {
        public string MemberName { get; set; }
        public string Email { get; set; }
        public AccessPermission CurrentPermission { get; set; }
        public IEnumerable<EnumValueDescription<AccessPermission>> AvailablePermissions { get; set; }
        public bool IsPermissionsComboBoxVisible { get; set; }
        public bool IsPermissionLabelVisible { get; set; }
        public bool CanBeRemoved { get; set; }
        public bool IsSingleUser { get; set; }
        public string SharedMemberIconUri { get; set; }

        /// <summary>
        /// Set separately from CurrentPermission; nothing in this class keeps the two in step.
        /// </summary>
        public string CurrentPermissionForDisplay { get; set; }
    }
}
