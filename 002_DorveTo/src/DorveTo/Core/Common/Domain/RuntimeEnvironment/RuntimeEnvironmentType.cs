namespace DorveTo.Core.Common.Domain.RuntimeEnvironment
{
    /// <summary>
    /// The environment the program runs in; Release, the shipped program, is the default.
    /// </summary>
    internal enum RuntimeEnvironmentType
    {
        Release
    }
}
