/// <summary>
/// Singly linked node holding a long value and a reference to the next node.
/// </summary>
internal sealed class LinkedNode
{
	internal long Value;
	internal LinkedNode Next;
}
