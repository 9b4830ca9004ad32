// The product name ProductInfoHelper reads from the entry assembly to tell DorveTo from
// TerrainCreator (StartupSourceIdentifierConstants.DorveToApp); GenerateAssemblyInfo is off, so
// the SDK does not write it.
[assembly: System.Reflection.AssemblyProduct(StartupSourceIdentifierConstants.DorveToApp)]
