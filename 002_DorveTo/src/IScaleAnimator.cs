/// <summary>
/// Zoom uses a multiplicative factor, so a factor of 1 leaves the scale unchanged.
/// </summary>
internal interface IScaleAnimator {
    System.Threading.Tasks.Task ZoomAsync(double factor);
    System.Threading.Tasks.Task RotateAsync(double angle);
}
