/*
 * Immutable record of how many selected items share one ProjectItemType, with that type's display
 * name supplied by the caller.
 */
using DorveTo.Core.Common.Domain.Project;

namespace DorveTo.Core.Common.Domain.SelectionInfo
{
    internal class SelectionCountInfo
    {
        private readonly ProjectItemType itemType;

        private readonly string itemTypeDisplayName;

        private readonly int itemCount;

        /// <summary>
        /// Nothing is validated here: a negative count or a null display name is stored as given.
        /// </summary>
        public SelectionCountInfo(ProjectItemType itemType, string itemTypeDisplayName, int itemCount)
        {
            this.itemType = itemType;
            this.itemTypeDisplayName = itemTypeDisplayName;
            this.itemCount = itemCount;
        }

        public ProjectItemType ItemType => itemType;

        public string ItemTypeDisplayName => itemTypeDisplayName;

        public int ItemCount => itemCount;
    }
}
