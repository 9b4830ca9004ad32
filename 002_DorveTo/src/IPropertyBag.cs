/*
 * Disposable read-only view of a named item's range, unit, state flags, coordinate system and
 * size.
 */
using System;

internal interface IPropertyBag : IDisposable
{
    string GetName();
    double GetMinimum();
    double GetMaximum();
    Rectangle2 GetValue(string key);
    string GetUnitText();
    bool IsEnabled();
    bool IsLocked();
    bool IsReadOnly();
    bool IsHidden();
    bool IsWebMercator();
    int GetEpsgCode();
    int GetDepth();
    int GetWidth();
    int GetHeight();
    /// <summary>
    /// Nullable, unlike GetMinimum and GetMaximum, so callers must handle a missing value.
    /// </summary>
    double? GetMinValue();
    double? GetMaxValue();
    string GetDescription();
}
