/// <summary>
/// The selection that an IHandlerFacade handles.
/// </summary>
internal sealed class Selection3
{
}
