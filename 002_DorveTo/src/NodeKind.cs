/// <summary>
/// The kind of a node; each value is the type byte that BSON writes before an element.
/// </summary>
internal enum NodeKind : sbyte
{
    Number = 1,
    String = 2,
    Object = 3,
    Array = 4,
    Binary = 5,
    Undefined = 6,
    Oid = 7,
    Boolean = 8,
    Date = 9,
    Null = 10,
    Regex = 11,
    Integer = 16,
    Long = 18,
}
