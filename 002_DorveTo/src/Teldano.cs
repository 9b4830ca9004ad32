using System.Resources;

/// <summary>
/// The file browser's filter names, from Teldano.resx beside this file.
/// </summary>
internal static class Teldano
{
    private static ResourceManager _resourceManager;

    internal static ResourceManager ResourceManager =>
        _resourceManager ??= new ResourceManager("Teldano", typeof(Teldano).Assembly);
}
