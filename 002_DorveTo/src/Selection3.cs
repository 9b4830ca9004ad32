/// <summary>
/// What a handler facade handles. No caller builds one or reads a member of it, so it has none.
/// </summary>
internal sealed class Selection3
{
}
