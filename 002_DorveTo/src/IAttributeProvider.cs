using System;
using System.Collections.Generic;

/// <summary>
/// Gives the attributes of a type, member, parameter, module or assembly.
/// </summary>
internal interface IAttributeProvider
{
    IList<Attribute> GetCustomAttributes(bool inherit);

    IList<Attribute> GetCustomAttributes(Type attributeType, bool inherit);
}
