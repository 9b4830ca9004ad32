/// <summary>
/// The clip that a scene node carries (SceneNode.Clip). No file reads or sets one, so it has no
/// members.
/// </summary>
internal sealed class ClipInfo
{
}
