/*
 * A disposable collection with a Count and add and remove calls for GwmArgs. It also has getters
 * for index, total, ratio, width, height, depth, offset, stride and capacity.
 */
using System;

internal interface IIndexedCollection2 : IDisposable
{
    int Count { get; }

    int GetIndex();
    int GetTotal();
    float GetRatio();
    void Add(GwmArgs args);
    void Remove(GwmArgs args);
    int GetWidth();
    int GetHeight();
    int GetDepth();
    int GetOffset();
    int GetStride();
    int GetCapacity();
}
