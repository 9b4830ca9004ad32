// Stand-in for PostSharp (PostSharp.Aspects.Dependencies), which no registry serves: the roles
// and ordering rules that aspects declare. They only describe; no weaver orders aspects here.
using System;

namespace PostSharp.Aspects.Dependencies
{
    public enum AspectDependencyAction
    {
        Order,
    }

    public enum AspectDependencyPosition
    {
        Before,
    }

    /// <summary>The names of the common aspect roles.</summary>
    public static class StandardRoles
    {
        public const string Tracing = "Tracing";

        public const string Threading = "Threading";
    }

    /// <summary>Says which role an aspect plays.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ProvideAspectRoleAttribute : Attribute
    {
        public ProvideAspectRoleAttribute(string role)
        {
        }
    }

    /// <summary>Orders an aspect against the aspects of another role.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class AspectRoleDependencyAttribute : Attribute
    {
        public AspectRoleDependencyAttribute(AspectDependencyAction action, AspectDependencyPosition position, string role)
        {
        }
    }
}
