/// <summary>
/// Options for loading a macOS library image (NSAddImage): return zero on error instead of aborting.
/// </summary>
internal enum NativeAtomType
{
    ReturnOnError = 1
}
