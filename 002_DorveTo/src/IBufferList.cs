/*
 * Disposable collection of ColorSettingsModel items that exposes its count alongside integer
 * layout and position readings and a float scale.
 */
using System;

internal interface IBufferList : IDisposable
{
    int Count { get; }

    int GetCapacity();
    int GetLength();
    float GetScale();
    void AddItem(ColorSettingsModel item);
    void RemoveItem(ColorSettingsModel item);
    int GetOffset();
    int GetStride();
    int GetFirstIndex();
    int GetLastIndex();
    int GetCursor();
    int GetVersion();
}
