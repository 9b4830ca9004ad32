// The product name ProductInfoHelper reads from the entry assembly to tell DorveTo from
// TerrainCreator (StartupSourceIdentifierConstants.DorveToApp); GenerateAssemblyInfo is off, so
// the SDK does not write it.
[assembly: System.Reflection.AssemblyProduct(StartupSourceIdentifierConstants.DorveToApp)]

// AppPaths keeps the program's data under a folder named after the entry assembly's company; with
// GenerateAssemblyInfo off this takes the SDK's own default for it, the assembly name.
[assembly: System.Reflection.AssemblyCompany("DorveTo")]
