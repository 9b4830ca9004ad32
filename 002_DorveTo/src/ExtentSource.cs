/// <summary>
/// Single-operation contract whose Invalidate takes nothing and returns nothing.
/// </summary>
internal interface ExtentSource
{
    void Invalidate();
}
