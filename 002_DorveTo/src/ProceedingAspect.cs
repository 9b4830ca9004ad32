using PostSharp.Aspects;

/// <summary>
/// The aspect instance that the aspect holders (AspectHolder, AspectHolderF, ComponentAspectHolder,
/// CommandAspectRegistry, GridAspectCache) hand the woven code: it adds nothing, so each
/// intercepted call proceeds to its body.
/// </summary>
internal sealed class ProceedingAspect : MethodInterceptionAspect
{
}
