/// <summary>
/// The selection state as the renderer reads it.
/// </summary>
internal interface IRenderable2
{
}
