/// <summary>
/// Builds an IEntityCatalog from items and a style, optionally with flags.
/// </summary>
internal interface IEntityFactory2 {
    IEntityCatalog Create(IItemCollection items, Style2 style);
    IEntityCatalog Create(IItemCollection items, FlagState flags, Style2 style);
}
