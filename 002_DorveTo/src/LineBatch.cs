using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
///     List of polygons to draw, backed by OpenGL with a VBO
/// </summary>
internal sealed class LineBatch : IIndexedCollection2, IDisposable
{
    /// <summary>
    ///     Collection of all the polygons
    /// </summary>
    private readonly HashSet<GwmArgs> _polygons;

    /// <summary>
    ///     OpenGL texture that stores the location of the lines
    /// </summary>
    private int _textureLocations;

    /// <summary>
    ///     OpenGL buffer that stores the index of each vertex in the overall list
    /// </summary>
    private int _vertexIndices;

    /// <summary>
    ///     OpenGL buffer stating the color of each polygon
    /// </summary>
    private int _vertexColors;

    /// <summary>
    ///     OpenGL buffer stating the opacity of each polygon
    /// </summary>
    private int _vertexOpacity;

    /// <summary>
    ///     OpenGL buffer holding the display flags of each line segment
    /// </summary>
    private int _vertexFlags;

    /// <summary>
    ///     OpenGL buffer saying how much to cut off the front and rear of each polygon
    /// </summary>
    private int _vertexCutoffs;

    /// <summary>
    ///     If OpenGL has been initialized
    /// </summary>
    private bool _init;

    /// <summary>
    ///     If the vertex locations need to be updated
    /// </summary>
    private bool _locationsDirty;

    /// <summary>
    ///     If the display flags need to be updated
    /// </summary>
    private bool _flagsDirty;

    /// <summary>
    ///     If the opacity needs to be updated
    /// </summary>
    private bool _opacityDirty;

    /// <summary>
    ///     If the colors need to be updated
    /// </summary>
    private bool _colorsDirty;

    /// <summary>
    ///     Number of vertices in the VBO
    /// </summary>
    private int _vertexCount;

    /// <summary>
    ///     Number of line segments that are visible
    /// </summary>
    private int _visiblePolygons;

    /// <summary>
    ///     Initializes a new polygon list
    /// </summary>
    public LineBatch()
    {
        // Setup default items
        _polygons            = new HashSet<GwmArgs>();
        // Everything starts dirty so the first getter call creates and fills all the buffers.
        _locationsDirty      = true;
        _colorsDirty         = true;
        _opacityDirty        = true;
        _flagsDirty          = true;
        _vertexCount         = 0;
        _visiblePolygons     = 0;
        _init                = false;
    }

    public int Count => _polygons.Count;

    /// <summary>
    /// Each getter uploads pending changes first, so the values it returns match the data on the
    /// card.
    /// </summary>
    int IIndexedCollection2.GetIndex()
    {
        SubmitToGPU();
        return _vertexCount;
    }

    int IIndexedCollection2.GetTotal()
    {
        SubmitToGPU();
        return _visiblePolygons;
    }

    float IIndexedCollection2.GetRatio()
    {
        SubmitToGPU();
        // This is the number of 1024-texel rows in the location texture, the same as the upload
        // computes.
        return (float)Math.Ceiling(_vertexCount / 1024f);
    }

    void IIndexedCollection2.Add(GwmArgs polygon)
    {
        // Add the polygon to our list
        _polygons.Add(polygon);

        // Update whenever its visibility changes
        polygon.VisibilityUpdated.Subscribe(_ => Dirty());

        // Attach to its changed events
        polygon.CurveColorUpdated.Subscribe(_ => _colorsDirty = true);
        // Color and opacity changes leave positions and indices alone, so only their own buffer is
        // rebuilt.
        polygon.CurveOpacityUpdated.Subscribe(_ => _opacityDirty = true);
        // Arrow settings only touch the flag byte, so only the flags are rebuilt.
        polygon.ArrowSettingsUpdated.Subscribe(ArrowSettingsOnChanged);

        // Mark everything for an update
        Dirty();
    }

    /// <summary>
    /// Removing a polygon shifts the indices of the ones after it, so every buffer is rebuilt.
    /// </summary>
    void IIndexedCollection2.Remove(GwmArgs poly)
    {
        // Remove polygon from set
        _polygons.Remove(poly);

        // All items need updating since the GPU is facing a gap
        Dirty();
    }

    int IIndexedCollection2.GetWidth()
    {
        SubmitToGPU();
        return _textureLocations;
    }

    int IIndexedCollection2.GetHeight()
    {
        SubmitToGPU();
        return _vertexCutoffs;
    }

    int IIndexedCollection2.GetDepth()
    {
        SubmitToGPU();
        return _vertexColors;
    }

    int IIndexedCollection2.GetOffset()
    {
        SubmitToGPU();
        return _vertexOpacity;
    }

    int IIndexedCollection2.GetStride()
    {
        SubmitToGPU();
        return _vertexFlags;
    }

    int IIndexedCollection2.GetCapacity()
    {
        SubmitToGPU();
        return _vertexIndices;
    }

    void IDisposable.Dispose()
    {
        // Clean up all the buffers if any were used
        if (_init)
        {
            GlApi.DeleteTexture(_textureLocations);
            GlApi.DeleteBuffer(_vertexIndices);
            GlApi.DeleteBuffer(_vertexCutoffs);
            GlApi.DeleteBuffer(_vertexColors);
            GlApi.DeleteBuffer(_vertexOpacity);
            GlApi.DeleteBuffer(_vertexFlags);
        }
    }

    /// <summary>
    ///     Sets up the OpenGL textures if it has not been setup and uploads any changed data
    /// </summary>
    private void SubmitToGPU()
    {
        // Track if texture is dirty
        if (_locationsDirty || _colorsDirty || _opacityDirty || _flagsDirty)
        {
            // If we havent intialized the texture, do so
            if (!_init)
            {
                _textureLocations = GlApi.GenTexture();

                var nearest = 9728; // GL_NEAREST
                var clamp = 33071; // GL_CLAMP_TO_EDGE

                // Set to nearest pixel because texture scaling will cause the lines to pop up and down as they get closer and farther away
                GlApi.BindTexture(TextureTarget.Texture2D, _textureLocations);
                GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, ref nearest);
                GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, ref nearest);

                // Make sure that it fits exactly, so clamp an edge
                GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, ref clamp);
                GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, ref clamp);

                // Allocate a buffer for OpenGL
                _vertexIndices       = GlApi.GenBuffer();
                _vertexCutoffs       = GlApi.GenBuffer();
                _vertexColors        = GlApi.GenBuffer();
                _vertexOpacity       = GlApi.GenBuffer();
                _vertexFlags         = GlApi.GenBuffer();
                // Dispose deletes the handles only when this flag is set.
                _init                = true;
            }

            // Only the lists whose data changed are built. A null list means its buffer keeps its
            // earlier contents. The capacities are only size hints.
            var vertices = _locationsDirty ? new List<float>(Count * 4) : null;
            var lengths = _locationsDirty ? new List<float>(Count * 4) : null;
            var cutoffs = _locationsDirty ? new List<float>(Count * 2) : null;
            var colors = _colorsDirty ? new List<byte>(Count * 3) : null;
            var opacity = _opacityDirty ? new List<float>(Count) : null;
            var visible = _flagsDirty ? new List<byte>(Count) : null;

            var elapsed = 0f;
            var visiblePolys = 0;

            foreach (var p in _polygons)
            {
                // A point list whose first point equals its last counts as closed. First() and
                // Last() throw on an empty list, so every polygon needs at least one point.
                var closed = p.Vertices.First() == p.Vertices.Last();
                // Hidden polygons are left out of every buffer, so any visibility change has to
                // rebuild all of them.
                if (p.IsVisible)
                {
                    // Roll the display flags into a single byte
                    var vis = (byte)0;
                    // vis is only used when flags are being rebuilt, so it is skipped otherwise.
                    if (visible != null)
                    {
                        if (p.ShowArrows)
                        {
                            vis += 100;
                        }

                        if (p.IsHighlighted)
                        {
                            vis += 10;
                        }

                        if (p.IsSelected)
                        {
                            vis += 1;
                        }
                    }

                    // Store each index
                    var lim = p.Vertices.Count - 1;
                    for (var i = 0; i < lim; i++)
                    {
                        // Store a location for each one
                        if (vertices != null)
                        {
                            var vertex = p.Vertices[i];
                            vertices.Add(vertex.X);
                            vertices.Add(vertex.Y);
                            vertices.Add(vertex.Z);
                        }

                        // Store cutoffs
                        if (cutoffs != null)
                        {
                            // Trim values per segment, read by the shader. Inner segments get -1
                            // at the front and 2 at the rear; open ends get 0. A closed outline
                            // wraps instead: with 5 points (the last repeats the first), segment 0
                            // gets 3 and segment 3 gets -2.
                            var cutoff1 = i == 0 ? closed ? p.Vertices.Count - 2 : 0f : -1f;
                            var cutoff2 = i + 1 == lim ? closed ? -(p.Vertices.Count - 3) : 0f : 2f;
                            cutoffs.Add(cutoff1);
                            cutoffs.Add(cutoff2);
                        }

                        if (colors != null)
                        {
                            // RGB values is stuffed to 0-255, so store it as a byte
                            colors.Add(p.Color.R);
                            colors.Add(p.Color.G);
                            colors.Add(p.Color.B);
                        }

                        // Increase the vertice count and store its ID
                        lengths?.Add(elapsed);
                        opacity?.Add((float)p.Opacity);
                        visible?.Add(vis);

                        // Increase elapsed distance
                        visiblePolys++;
                        elapsed++;
                    }

                    // Add an extra vertex at the end
                    if (vertices != null)
                    {
                        var lastVertice = p.Vertices[lim];
                        vertices.Add(lastVertice.X);
                        vertices.Add(lastVertice.Y);
                        vertices.Add(lastVertice.Z);
                    }

                    // This index belongs to the extra end point, so the next polygon starts after
                    // it and _vertexCount equals the number of stored points.
                    elapsed++;
                }
            }

            // Store properties
            _vertexCount = (int)elapsed;
            _visiblePolygons = visiblePolys;

            if (lengths != null)
            {
                var data = lengths.ToArray();
                GlApi.BindBuffer(BufferTarget.ArrayBuffer, _vertexIndices);
                GlApi.BufferData(BufferTarget.ArrayBuffer, data.Length * sizeof(float), data, BufferUsage.StaticDraw);
            }

            if (cutoffs != null)
            {
                var data = cutoffs.ToArray();
                GlApi.BindBuffer(BufferTarget.ArrayBuffer, _vertexCutoffs);
                GlApi.BufferData(BufferTarget.ArrayBuffer, data.Length * sizeof(float), data, BufferUsage.StaticDraw);
            }

            if (colors != null)
            {
                var data = colors.ToArray();
                GlApi.BindBuffer(BufferTarget.ArrayBuffer, _vertexColors);
                // Colors are one byte per channel, so the size is the element count, not a count
                // multiplied by sizeof(float).
                GlApi.BufferData(BufferTarget.ArrayBuffer, data.Length, data, BufferUsage.StaticDraw);
            }

            if (opacity != null)
            {
                var data = opacity.ToArray();
                GlApi.BindBuffer(BufferTarget.ArrayBuffer, _vertexOpacity);
                GlApi.BufferData(BufferTarget.ArrayBuffer, data.Length * sizeof(float), data, BufferUsage.StaticDraw);
            }

            if (visible != null)
            {
                var data = visible.ToArray();
                GlApi.BindBuffer(BufferTarget.ArrayBuffer, _vertexFlags);
                // Flags are one byte per segment.
                GlApi.BufferData(BufferTarget.ArrayBuffer, data.Length, data, BufferUsage.StaticDraw);
            }

            // Store new texture locations
            if (vertices != null)
            {
                // Locations are packed 1024 RGB texels per row, so 2500 points need 3 rows of 1024
                // * 3 floats each. Unused texels stay zero.
                var width = (int)Math.Ceiling(elapsed / 1024f);
                var locationArray = new float[1024 * width * 3];
                vertices.CopyTo(locationArray);
                GlApi.BindTexture(TextureTarget.Texture2D, _textureLocations);
                // The row count goes in as the texture height, and the width is fixed at 1024.
                GlApi.TexImage2D(TextureTarget.Texture2D, 0, InternalFormat.Rgb32f, 1024, width, 0, PixelFormat2.Rgb, PixelType.Float, locationArray);
            }

            // Clear dirty settings
            _locationsDirty = false;
            _colorsDirty = false;
            _opacityDirty = false;
            _flagsDirty = false;
        }
    }

    /// <summary>
    ///     Marks lists as dirty
    /// </summary>
    private void Dirty()
    {
        _locationsDirty = true;
        _colorsDirty = true;
        _opacityDirty = true;
        _flagsDirty = true;
    }

    /// <summary>
    ///     Called when the display flags of a polygon changed
    /// </summary>
    private void ArrowSettingsOnChanged(bool poly) => _flagsDirty = true;
}
