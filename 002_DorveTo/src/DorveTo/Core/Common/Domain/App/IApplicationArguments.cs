namespace DorveTo.Core.Common.Domain.App
{
    /// <summary>
    /// Supplies values parsed from the command line at startup.
    /// </summary>
    interface IApplicationArguments
    {
        /// <summary>
        /// Gets the project folder and file specified on the application commandline
        /// </summary>
        string ProjectFileFullName { get; }
    }
}
