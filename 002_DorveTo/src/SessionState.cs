/// <summary>
/// Groups source and target scene nodes with a paint source.
/// </summary>
internal sealed class SessionState {
    internal SceneNode Source;
    internal SceneNode Target;
    internal PaintSource Paint;
}
