using System;

namespace DorveTo.Core.Common.Toolkit.Enum
{
    /// <summary>
    /// Marks the enum member that stands for the enum when no value is given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class DefaultAttribute : Attribute
    {
    }
}
