/// <summary>
/// A singly linked node that holds a timestamp and head and tail SceneNode references.
/// </summary>
internal sealed class LinkedEntry
{
    internal long Timestamp;
    internal SceneNode Head;
    internal SceneNode Tail;
    internal LinkedEntry Next;
}
