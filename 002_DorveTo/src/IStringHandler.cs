/// <summary>
/// Single Handle method consuming one string and returning nothing.
/// </summary>
internal interface IStringHandler
{
    void Handle(string value);
}
