/// <summary>
/// Handles activation asynchronously, either from an ActivationViewInfo or from a URL string.
/// </summary>
internal interface IActivationHandler
{
    System.Threading.Tasks.Task HandleActivationAsync(
        DorveTo.Core.Common.Domain.Activation.ActivationViewInfo info);
    System.Threading.Tasks.Task HandleUrlAsync(
        string url);
}
