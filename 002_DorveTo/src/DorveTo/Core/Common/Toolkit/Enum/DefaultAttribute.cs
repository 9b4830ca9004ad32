using System;

namespace DorveTo.Core.Common.Toolkit.Enum
{
    /// <summary>
    /// Marks the enum member that EnumFacade.GetDefaultEnumValueFrom returns as the enum's default.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class DefaultAttribute : Attribute
    {
    }
}
