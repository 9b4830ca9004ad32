/// <summary>
/// Marks a payload that carries a visibility.
/// </summary>
internal interface IVisibility2
{
}
