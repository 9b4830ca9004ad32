namespace DorveTo.Core.Common.Domain.ProductVersion
{
    /// <summary>
    /// The maker's applications that share project storage, settings and the licence.
    /// </summary>
    internal enum Product
    {
        DorveTo,
        TerrainCreator,
        TheModelMaker,
        MarkSix,
        LicenseManager
    }
}
