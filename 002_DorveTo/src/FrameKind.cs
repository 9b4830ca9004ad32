/// <summary>
/// The window host's border: resizable, fixed size, or none.
/// </summary>
internal enum FrameKind
{
    Resizable,
    Fixed,
    Hidden
}
