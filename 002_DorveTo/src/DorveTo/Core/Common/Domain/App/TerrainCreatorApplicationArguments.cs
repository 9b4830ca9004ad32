/*
 * Immutable carrier of a single project file string, stored with no validation and returned by its
 * only property.
 */
namespace DorveTo.Core.Common.Domain.App
{
    internal class TerrainCreatorApplicationArguments : IApplicationArguments
    {
        private readonly string _stateProjectFileFullName;

        public TerrainCreatorApplicationArguments(string projectFileFullName)
            : base()
        {
            _stateProjectFileFullName = projectFileFullName;
        }

        public string ProjectFileFullName => _stateProjectFileFullName;
    }
}
