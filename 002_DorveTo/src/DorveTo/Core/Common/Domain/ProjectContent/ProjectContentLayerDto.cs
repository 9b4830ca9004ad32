/*
 * Holds one project content layer's name, numeric id, rename permission and active flag, each
 * behind a get/set property that reads or writes its private field with no checks.
 */
using System;

namespace DorveTo.Core.Common.Domain.ProjectContent
{
    /// <summary>
    /// Field-based runtime serializers store the private fields by name, so renaming them can stop
    /// stored data from loading.
    /// </summary>
    [Serializable]
    class ProjectContentLayerDto
    {
        private string _Name;
        private int _Id;
        private bool _AllowRenaming;
        private bool _IsActive;

        public string Name { get { return this._Name; } set { this._Name = value; } }

        public int Id { get { return this._Id; } set { this._Id = value; } }

        public bool AllowRenaming { get { return this._AllowRenaming; } set { this._AllowRenaming = value; } }

        public bool IsActive { get { return this._IsActive; } set { this._IsActive = value; } }

    }
}
