/// <summary>
/// Mutable data object pairing a Vector32 location with a Vector32 orientation.
/// </summary>
internal sealed class PoseDto
{
  public Vector32 Location { get; set; }
  public Vector32 Orientation { get; set; }
}
