/*
 * Immutable carrier of four strings that are set once in the constructor and returned unchanged by
 * read-only properties. They give the application a project file plus a state name and two files
 * to add.
 */
namespace DorveTo.Core.Common.Domain.App
{
    public class DorveToApplicationArguments : IApplicationArguments
    {
        private readonly string _stateProjectFileFullName;

        private readonly string _stateNameToAdd;
        private readonly string _demToAddFileFullName;
        private readonly string _orthoToAddFileFullName;

        /// <summary>
        /// Each argument is stored exactly as passed, with no null, empty or file-existence checks.
        /// </summary>
        public DorveToApplicationArguments(string projectFileFullName, string stateNameToAdd, string demToAddFileFullName, string orthoToAddFileFullName)
            : base()
        {
            _stateProjectFileFullName = projectFileFullName;
            _stateNameToAdd = stateNameToAdd;
            _demToAddFileFullName = demToAddFileFullName;
            _orthoToAddFileFullName = orthoToAddFileFullName;
        }

        public string ProjectFileFullName => _stateProjectFileFullName;

        public string StateNameToAdd => _stateNameToAdd;

        public string DemToAddFileFullName => _demToAddFileFullName;

        public string OrthoToAddFileFullName => _orthoToAddFileFullName;
    }
}
