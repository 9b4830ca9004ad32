/// <summary>
/// Single-operation contract whose Flush takes nothing and returns nothing.
/// </summary>
internal interface LicenseModel
{
    void Flush();
}
