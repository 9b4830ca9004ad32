/// <summary>
/// Reads a FlagSet, either with no arguments or at a given integer index.
/// </summary>
internal interface IReader
{
    FlagSet GetPoint();
    FlagSet GetPoint(int index);
}
