using System;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// A raster image being written: it takes blocks of colours at a cell offset, and closes the file
/// when disposed.
/// </summary>
internal interface IImageWriter : IDisposable
{
    void FillSheet(int xOrigin, int yOrigin, int xCount, int yCount, Color[,] colors);
}
