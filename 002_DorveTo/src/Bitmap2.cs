using System;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// An image in memory: its size and pixels, its bits for native drawing, and saving to a file.
/// </summary>
internal interface Bitmap2 : IDisposable
{
    int Width { get; }

    int Height { get; }

    Color GetPixel(int x, int y);

    /// <summary>
    /// Locks the bits for writing; the flip to top-down rows happens on unlock unless skipped.
    /// </summary>
    IHandleProvider Lock(bool skipFlip);

    /// <summary>
    /// Saves as PNG.
    /// </summary>
    void Save(string path);

    /// <summary>
    /// Saves as JPEG of the given quality (0 to 100), transparent pixels over the background;
    /// false when the file cannot be written.
    /// </summary>
    bool Save(string path, Color background, int quality);
}
