/// <summary>
/// Options for looking a symbol up in a macOS library image (NSLookupSymbolInImage): return zero
/// on error instead of aborting.
/// </summary>
internal enum SymbolFlag
{
    ReturnOnError = 4
}
