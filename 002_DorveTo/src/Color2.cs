/// <summary>
/// A camera whose view is sized by a view height rather than by its angle alone (the scalable
/// camera that IMapController.CreateOrthographicCamera hands out): its height, the width and
/// height of the view, and the world units that one pixel covers.
/// </summary>
internal interface Color2 : IPoint
{
    float GetUnitsPerPixel();

    float GetViewHeight();

    Vector2D GetViewSize();
}
