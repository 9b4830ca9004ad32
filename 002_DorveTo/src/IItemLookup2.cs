/// <summary>
/// Opens a point reader on the file of the given name.
/// </summary>
internal interface IItemLookup2
{
    IDataReader FindByName(string name);
}
