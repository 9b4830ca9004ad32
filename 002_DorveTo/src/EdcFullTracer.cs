/*
 * Defines a PostSharp method-boundary aspect that logs each entry into a method it decorates,
 * using the configured name, description and application scope. Only OnEntry is overridden, so
 * exits and exceptions add nothing. The role attributes place it before threading aspects.
 */
using System;
using PostSharp.Aspects;
using PostSharp.Aspects.Dependencies;

/// <summary>
/// Аспект трассировки метода.
/// </summary>
[Serializable]
[ProvideAspectRole(StandardRoles.Tracing)]
[AspectRoleDependency(AspectDependencyAction.Order, AspectDependencyPosition.Before, StandardRoles.Threading)]
[AttributeUsage(AttributeTargets.Method)]
public sealed class EdcFullTracer : OnMethodBoundaryAspect
{
    private string name;
    private string description;
    private ApplicationInfo scope;

    public EdcFullTracer(string name, string description, ApplicationInfo scope = ApplicationInfo.Application)
    {
        this.name = name;
        this.description = description;
        this.scope = scope;
    }

    public override void OnEntry(MethodExecutionArgs context)
    {
        AspectLoggingMachine.LogBeingExecuted(context, this.scope.ToApplicationPerspective(), this.name,
            this.description);
    }
}
