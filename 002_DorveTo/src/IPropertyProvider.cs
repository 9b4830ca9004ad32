/*
 * Describes a property item: name, optional order, width, height, layer id, read-only flag, value
 * type and item properties. It also accepts an ItemVisitor2.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Property;

internal interface IPropertyProvider
{
    string GetName();

    int? GetOrder();

    int GetWidth();

    int GetLayerId();

    int GetHeight();

    bool IsReadOnly();

    IList<ItemProperty> GetItemProperties();

    Type GetValueType();

    void Accept(ItemVisitor2 visitor);
}
