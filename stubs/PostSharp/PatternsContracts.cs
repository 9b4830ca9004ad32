// Stand-in for PostSharp (PostSharp.Patterns.Contracts), which no registry serves: the contract
// attributes. No weaver runs here, so they only mark the members they stand on.
using System;

namespace PostSharp.Patterns.Contracts
{
    /// <summary>Says that a value may not be null (or, for a string, empty).</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = false)]
    public sealed class RequiredAttribute : Attribute
    {
    }
}
