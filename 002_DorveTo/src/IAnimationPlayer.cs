/// <summary>
/// Disposable contract with two awaitable moves toward a DescriptionHolder target, each taking a
/// duration given as a double.
/// </summary>
interface IAnimationPlayer : System.IDisposable {
    System.Threading.Tasks.Task AnimateToAsync(DescriptionHolder target, double duration);
    System.Threading.Tasks.Task ScrollToAsync(DescriptionHolder target, double duration);
}
