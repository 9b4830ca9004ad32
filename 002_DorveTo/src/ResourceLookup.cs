using PostSharp.Aspects;

/// <summary>
/// The aspect instance that the woven getter of AppVersionProvider names: it proceeds to the
/// getter's body.
/// </summary>
internal static class ResourceLookup
{
    internal static readonly LocationAspectInstance LocationAspect = new LocationAspectInstance();

    internal sealed class LocationAspectInstance : LocationInterceptionAspect
    {
    }
}
