/// <summary>
/// The perspective camera that IMapController.CreatePerspectiveCamera hands out; it adds nothing
/// to the camera contract.
/// </summary>
internal interface Brush3 : IPoint
{
}
