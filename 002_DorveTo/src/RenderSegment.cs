/// <summary>
/// One slice of the view volume that a frame is rendered in: the camera's two transforms, its
/// aspect ratio and view height, its position, and the slice's start and end as fractions of
/// the depth range (0 and 1 for the whole range).
/// </summary>
internal sealed class RenderSegment
{
    private readonly BrushValue view;
    private readonly BrushValue projection;
    private readonly float aspectRatio;
    private readonly float height;
    private readonly Point22 position;
    private readonly float start;
    private readonly float end;

    public RenderSegment(BrushValue view, BrushValue projection, float aspectRatio, float height, Point22 position, float start, float end)
    {
        this.view = view;
        this.projection = projection;
        this.aspectRatio = aspectRatio;
        this.height = height;
        this.position = position;
        this.start = start;
        this.end = end;
    }
}
