/*
 * Serializable data carrier for one project content entry: its id, descriptor, optional number and
 * visibility, pin and selection flags, and its ProjectItemType.
 */
using System;
using DorveTo.Core.Common.Domain.Project;

namespace DorveTo.Core.Common.Domain.ProjectContent
{
    [Serializable]
    internal class ProjectContentItemDto
    {
        public int Id { get; set; }

        public string Descriptor { get; set; }

        public int? Number { get; set; }

        public bool? IsVisible { get; set; }

        public bool IsPinned { get; set; }

        public ProjectItemType ProjectItemType { get; set; }

        public bool IsSelected { get; set; }
    }
}
