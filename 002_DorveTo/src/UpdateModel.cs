/// <summary>
/// Single-operation contract whose Refresh takes nothing and returns nothing.
/// </summary>
internal interface UpdateModel
{
    void Refresh();
}
