/// <summary>
/// Which settings EnumDisplaySettings reads instead of a numbered mode: the ones in use, or the
/// ones stored in the registry.
/// </summary>
internal enum DisplaySettingsMode
{
    Current = -1,
    Registry = -2,
}
