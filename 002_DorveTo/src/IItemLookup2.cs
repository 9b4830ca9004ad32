/// <summary>
/// Looks up a factory result by its name.
/// </summary>
internal interface IItemLookup2
{
    FactoryResult FindByName(string name);
}
