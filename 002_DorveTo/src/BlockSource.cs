/// <summary>
/// Single-operation contract whose Release takes nothing and returns nothing.
/// </summary>
internal interface BlockSource
{
    void Release();
}
