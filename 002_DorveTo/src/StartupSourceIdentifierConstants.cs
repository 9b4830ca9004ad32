/// <summary>
/// The product names that the running program's entry assembly carries (its AssemblyProduct,
/// which defaults to the assembly name), one for each application that ProductInfoHelper tells
/// apart.
/// </summary>
internal static class StartupSourceIdentifierConstants
{
    public const string DorveToApp = "DorveTo";
    public const string TerrainCreatorApp = "TerrainCreator";
}
