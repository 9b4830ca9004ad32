/*
 * Serializable create operation that adds, to the base operation DTO, the single
 * ProjectContentItemDto it carries, settable with no checks.
 */
using System;

namespace DorveTo.Core.Common.Domain.ProjectContent {
    [Serializable]
    internal class ProjectContentItemCreateOperationDto : ProjectContentItemOperationDto {
        private ProjectContentItemDto _item;

        public ProjectContentItemDto Item {
            get => _item;
            set => _item = value;
        }
    }
}
