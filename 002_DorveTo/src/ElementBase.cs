using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Property;

/// <summary>
/// Base of the project's items: every value of an item sits in its property table under a
/// PropertyType key. The name, number, layer and terrain state are common to all items; IsLoaded
/// tells whether the item's drawable has been made.
/// </summary>
internal abstract class ElementBase : IPropertyProvider
{
    private readonly IDictionary<PropertyType, ItemProperty> _properties;

    protected ElementBase(params ItemProperty[] properties)
    {
        _properties = properties.ToDictionary(property => property.PropertyType);
    }

    public IDictionary<PropertyType, ItemProperty> GetProperties() => _properties;

    public string GetName() => (string)_properties[PropertyType.Descriptor].Value;

    public void SetName(string value) => _properties[PropertyType.Descriptor].Value = value;

    public int? GetOrder() => (int?)_properties[PropertyType.Number].Value;

    public void SetOrder(int? value) => _properties[PropertyType.Number].Value = value;

    public int GetLayerId() => (int)_properties[PropertyType.LayerId].Value;

    public void SetLayerId(int value) => _properties[PropertyType.LayerId].Value = value;

    /// <summary>
    /// The layer of the item.
    /// </summary>
    public int GetWidth() => GetLayerId();

    /// <summary>
    /// The terrain state of the item.
    /// </summary>
    public int GetHeight() => (int)_properties[PropertyType.TerrainStateId].Value;

    public void SetHeight(int value) => _properties[PropertyType.TerrainStateId].Value = value;

    /// <summary>
    /// True once the item's drawable has been made and registered.
    /// </summary>
    public bool IsReadOnly() => (bool)_properties[PropertyType.IsLoaded].Value;

    public void SetRegistered(bool value) => _properties[PropertyType.IsLoaded].Value = value;

    public IList<ItemProperty> GetItemProperties() => _properties.Values.ToList();

    public abstract Type GetValueType();

    void IPropertyProvider.Accept(ItemVisitor2 visitor) => Accept(visitor);

    protected abstract void Accept(ItemVisitor2 visitor);
}
