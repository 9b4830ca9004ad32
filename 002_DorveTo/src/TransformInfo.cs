/// <summary>
/// The transform that a scene node carries (SceneNode.Transform). No file reads or sets one, so it
/// has no members.
/// </summary>
internal sealed class TransformInfo
{
}
