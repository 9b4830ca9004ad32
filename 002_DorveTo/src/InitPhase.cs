/// <summary>
/// The kind or stage of a type's serialization binding, as its subclasses set it.
/// </summary>
internal enum InitPhase
{
    Object,
    Collection,
    Ready,
    Complete,
    Completed,
    Late
}
