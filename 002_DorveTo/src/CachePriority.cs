/// <summary>
/// How the type name of a value is written when it is serialized.
/// </summary>
internal enum CachePriority
{
}
