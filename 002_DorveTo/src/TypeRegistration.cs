/// <summary>
/// Maps ICurrentItemHolder to ProtectedSettingsStore and IBooStream to BooStream in the given
/// registry.
/// </summary>
internal static class TypeRegistration
{
    public static void Register(ITypeRegistry typeRegistry)
    {
        typeRegistry.RegisterMapping<ICurrentItemHolder, ProtectedSettingsStore>();
        typeRegistry.RegisterMapping<IBooStream, BooStream>();
    }
}
