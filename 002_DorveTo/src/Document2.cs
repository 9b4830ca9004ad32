/// <summary>
/// A mesh model read from a file, as the markers and gizmos of the 3D view draw it.
/// </summary>
internal interface Document2
{
}
