/// <summary>
/// One entry of an object node: its name and its value.
/// </summary>
internal sealed class NamedValue
{
    public TypedSetting Name { get; set; }

    public ObjectNode Value { get; set; }
}
