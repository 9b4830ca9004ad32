/*
 * Renders groups of AlternateBatch objects with OpenGL, grouped by their sample count so that each
 * group shares one grid mesh. Flush must run first: it builds the main and mask programs, an
 * offscreen framebuffer with a colour texture and a depth renderbuffer, and a mipmapped pattern
 * texture loaded from an embedded image. MoveSelection then clears the offscreen target when the
 * flag source reports its flag set, creates each group's grid buffers on first use, and calls
 * DrawBatches. DrawBatches culls the batches, runs an optional mask pass into the offscreen target
 * and draws the remaining batches with the main program. Undo moves all batches into a retired
 * list and Redo disposes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorveTo.Core.Common.Facade;
using ToolkitColor = DorveTo.Core.Common.Toolkit.Color.Color;

internal sealed class AlertViewModel : IHistoryBuffer, IFlushable2
{
    private readonly IImageLoader _imageLoader;

    private readonly IScopeTracer _tracer;

    private readonly IFlagSource _flags;

    private readonly IVersionComparer _versionComparer;

    private readonly ISnapshotSource _snapshotSource;

    /// <summary>
    /// Keyed by AlternateBatch.GetSampleCount(), with one HashSet per key, so adding the same batch
    /// twice keeps a single entry.
    /// </summary>
    private readonly IDictionary<int, HashSet<AlternateBatch>> _batches;

    /// <summary>
    /// The three grid dictionaries share their keys with _batches and are filled by
    /// EnsureGridBuffers; _gridIndexCounts holds the element count passed to DrawElements for that
    /// key.
    /// </summary>
    private readonly IDictionary<int, int> _gridVertexBuffers;

    private readonly IDictionary<int, int> _gridIndexBuffers;

    private readonly IDictionary<int, int> _gridIndexCounts;

    /// <summary>
    /// Batches taken out of _batches by Undo; they stay undisposed until Redo runs.
    /// </summary>
    private readonly List<AlternateBatch> _retiredBatches = new List<AlternateBatch>();

    /// <summary>
    /// These GL names and uniform locations stay zero until Flush assigns them.
    /// </summary>
    private int _mainProgram;

    private int _targetTexture;

    private int _patternTexture;

    private int _depthBuffer;

    /// <summary>
    /// Offscreen framebuffer that the mask pass draws into; its colour attachment is
    /// _targetTexture, which the main pass samples on texture unit 0.
    /// </summary>
    private int _frameBuffer;

    private int _maskProgram;

    /// <summary>
    /// Location in the mask program that RefreshFlags hands to the flag source.
    /// </summary>
    private int _maskFlagLocation;

    private int _mainTransformLocation;

    private int _mainOutputLocation;

    private int _maskTransformLocation;

    public AlertViewModel(IImageLoader imageLoader, IScopeTracer tracer, IFlagSource flags, IVersionComparer versionComparer, ISnapshotSource snapshotSource)
    {
        _imageLoader = imageLoader;
        _tracer = tracer;
        _flags = flags;
        _versionComparer = versionComparer;
        _snapshotSource = snapshotSource;
        _batches = new Dictionary<int, HashSet<AlternateBatch>>();
        _gridVertexBuffers = new Dictionary<int, int>();
        _gridIndexBuffers = new Dictionary<int, int>();
        _gridIndexCounts = new Dictionary<int, int>();
    }

    /// <summary>
    /// Reports changes exactly when the flag source is enabled; no batch state is consulted.
    /// </summary>
    bool IHistoryBuffer.HasChanges()
    {
        return _flags.IsEnabled();
    }

    /// <summary>
    /// Creates all GL objects, and must run before MoveSelection, ResizeTo or RefreshFlags use the
    /// names and locations it stores. Calling it again creates new objects and overwrites the
    /// stored names.
    /// </summary>
    void IFlushable2.Flush()
    {
        _mainProgram = _versionComparer.CompareVersions(StringResolver.ResolveString(-1973133988), StringResolver.ResolveString(-1973134059), null);
        // The int returned by CompareVersions is used as the main program; BindSamplers makes it
        // current itself, which setting uniforms requires.
        BindSamplers(_mainProgram);

        _frameBuffer = GlApi.GenFramebuffer();
        GlApi.BindFramebuffer(FramebufferTarget.Framebuffer, _frameBuffer);

        _targetTexture = GlApi.GenTexture();
        GlApi.BindTexture(TextureTarget.Texture2D, _targetTexture);
        // The initial size is 500 by 300 with no pixel data; ResizeTo later reallocates this
        // texture and the depth renderbuffer to the size it is given.
        GlApi.TexImage2D(TextureTarget.Texture2D, 0, InternalFormat.Rgba, 500, 300, 0, PixelFormat2.Rgba, PixelType.Float, IntPtr.Zero);
        int nearest = 9728;
        GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, ref nearest);
        GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, ref nearest);

        _depthBuffer = GlApi.GenRenderbuffer();
        GlApi.BindRenderbuffer(RenderbufferTarget.Renderbuffer, _depthBuffer);
        GlApi.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferFormat.DepthComponent, 500, 300);
        GlApi.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferAttachment.DepthAttachment, RenderbufferTarget.Renderbuffer, _depthBuffer);
        // Both attachments must have the same size; ResizeTo keeps them equal by resizing the two
        // together.
        GlApi.FramebufferTexture(FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, _targetTexture, 0);
        DrawBufferMode[] drawBuffers = new DrawBufferMode[] { DrawBufferMode.ColorAttachment0 };
        GlApi.DrawBuffers(1, drawBuffers);
        GlApi.CheckFramebufferStatus(FramebufferTarget.Framebuffer);
        // Rebinding framebuffer 0 restores the default target, so later drawing is not sent here.
        GlApi.BindFramebuffer(FramebufferTarget.Framebuffer, 0);

        _maskProgram = _versionComparer.CompareVersions(StringResolver.ResolveString(-1973133624), StringResolver.ResolveString(-1973133679), null);
        _maskFlagLocation = GlApi.GetUniformLocation(_maskProgram, StringResolver.ResolveString(-1973134481));

        _patternTexture = GlApi.GenTexture();
        GlApi.BindTexture(TextureTarget.Texture2D, _patternTexture);
        // The pattern texture takes the image's own width and height, not the offscreen 500 by
        // 300.
        Tuple<int, int, byte[]> pattern = LoadPattern();
        GlApi.TexImage2D<byte>(TextureTarget.Texture2D, 0, InternalFormat.Rgba, pattern.Item1, pattern.Item2, 0, PixelFormat2.Rgba, PixelType.UnsignedByte, pattern.Item3);
        int linear = 9729;
        int nearestMipmapLinear = 9986;
        GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, ref linear);
        GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, ref nearestMipmapLinear);
        // The minification filter set above uses mipmaps, so the levels must exist; without them
        // the texture is incomplete under that filter.
        GlApi.GenerateMipmap(GlTextureTarget.Texture2D);

        _maskTransformLocation = GlApi.GetUniformLocation(_maskProgram, StringResolver.ResolveString(-1973133724));
        // The same uniform name is looked up in both programs; each location is valid only for its
        // own program.
        _mainTransformLocation = GlApi.GetUniformLocation(_mainProgram, StringResolver.ResolveString(-1973133724));
        _mainOutputLocation = GlApi.GetUniformLocation(_mainProgram, StringResolver.ResolveString(-1973133710));
        ErrorGuard.ThrowIfFailed(StringResolver.ResolveString(-1973134471));
    }

    /// <summary>
    /// Groups the batch under its sample count, creating the set on first use. GetSampleCount is
    /// called up to three times and must return the same value each time.
    /// </summary>
    void IHistoryBuffer.AddItem(AlternateBatch batch)
    {
        if (!_batches.ContainsKey(batch.GetSampleCount()))
        {
            _batches.Add(batch.GetSampleCount(), new HashSet<AlternateBatch>());
        }
        _batches[batch.GetSampleCount()].Add(batch);
    }

    /// <summary>
    /// The Dictionary indexer throws KeyNotFoundException if no batch with this sample count was
    /// added. A group emptied this way stays in _batches, so MoveSelection still builds its grid
    /// and calls DrawBatches for it.
    /// </summary>
    void IHistoryBuffer.RemoveItem(AlternateBatch batch)
    {
        _batches[batch.GetSampleCount()].Remove(batch);
    }

    /// <summary>
    /// Draws every group once. The main pass draws to targetFrameBuffer, and textureArray is bound
    /// as a 2D array texture on unit 2 for each drawn batch.
    /// </summary>
    void IHistoryBuffer.MoveSelection(int targetFrameBuffer, int textureArray)
    {
        ErrorGuard.ThrowIfFailed(StringResolver.ResolveString(-1973133815));
        RefreshFlags();
        ErrorGuard.ThrowIfFailed(StringResolver.ResolveString(-1973133799));
        // The offscreen target is cleared to transparent black, depth included, once per call
        // before any group draws. Mask output from every group in this call therefore lands in the
        // same image.
        if (_flags.IsFlagSet())
        {
            GlApi.BindFramebuffer(FramebufferTarget.Framebuffer, _frameBuffer);
            GlApi.ClearColor(0f, 0f, 0f, 0f);
            GlApi.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
            // Leaves targetFrameBuffer current; without the flag, the caller's binding is left
            // unchanged.
            GlApi.BindFramebuffer(FramebufferTarget.Framebuffer, targetFrameBuffer);
        }
        foreach (KeyValuePair<int, HashSet<AlternateBatch>> entry in _batches)
        {
            int sampleCount = entry.Key;
            EnsureGridBuffers(sampleCount);
            // A fresh snapshot is fetched for each group.
            DrawBatches(sampleCount, _gridVertexBuffers[sampleCount], _gridIndexBuffers[sampleCount], _gridIndexCounts[sampleCount], _snapshotSource.GetSnapshot(), targetFrameBuffer, textureArray);
        }
        ErrorGuard.ThrowIfFailed(StringResolver.ResolveString(-1973134529));
    }

    /// <summary>
    /// Moves every batch to _retiredBatches without disposing any, then empties _batches including
    /// its keys. Grid buffers are kept and reused if the same sample counts come back.
    /// </summary>
    void IHistoryBuffer.Undo()
    {
        foreach (HashSet<AlternateBatch> set in _batches.Values)
        {
            _retiredBatches.AddRange(set);
        }
        _batches.Clear();
    }

    /// <summary>
    /// Disposes each retired batch and empties the list; with nothing retired it does nothing.
    /// </summary>
    void IHistoryBuffer.Redo()
    {
        if (_retiredBatches.Any())
        {
            foreach (AlternateBatch batch in _retiredBatches)
            {
                batch.Dispose();
            }
            _retiredBatches.Clear();
        }
    }

    /// <summary>
    /// Reallocates the storage of the colour texture and depth renderbuffer at the given size.
    /// Their names stay the same, so the framebuffer attachments made in Flush still refer to them.
    /// The texture is reallocated as Rgba32f here.
    /// </summary>
    void IHistoryBuffer.ResizeTo(int width, int height)
    {
        GlApi.BindTexture(TextureTarget.Texture2D, _targetTexture);
        GlApi.TexImage2D(TextureTarget.Texture2D, 0, InternalFormat.Rgba32f, width, height, 0, PixelFormat2.Rgba, PixelType.Float, IntPtr.Zero);
        GlApi.BindRenderbuffer(RenderbufferTarget.Renderbuffer, _depthBuffer);
        GlApi.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferFormat.DepthComponent, width, height);
    }

    /// <summary>
    /// Builds the index and vertex buffers for a sample count the first time it is seen. Each check
    /// is separate, so a buffer is created only when its own key is missing.
    /// </summary>
    private void EnsureGridBuffers(int sampleCount)
    {
        if (!_gridIndexBuffers.ContainsKey(sampleCount))
        {
            int indexBuffer = GlApi.GenBuffer();
            uint[] indices = CreateGridIndices(sampleCount);
            GlApi.BindBuffer(BufferTarget.ElementArrayBuffer, indexBuffer);
            // The byte size is length times 4 because uint and float are both four bytes; the
            // vertex upload below uses the same rule.
            GlApi.BufferData<uint>(BufferTarget.ElementArrayBuffer, indices.Length * 4, indices, BufferUsage.StaticDraw);
            _gridIndexBuffers.Add(sampleCount, indexBuffer);
            _gridIndexCounts.Add(sampleCount, indices.Length);
        }
        if (!_gridVertexBuffers.ContainsKey(sampleCount))
        {
            int vertexBuffer = GlApi.GenBuffer();
            float[] coordinates = CreateGridCoordinates(sampleCount);
            GlApi.BindBuffer(BufferTarget.ArrayBuffer, vertexBuffer);
            GlApi.BufferData<float>(BufferTarget.ArrayBuffer, coordinates.Length * 4, coordinates, BufferUsage.StaticDraw);
            _gridVertexBuffers.Add(sampleCount, vertexBuffer);
        }
    }

    /// <summary>
    /// Refreshes the flag source, then passes it the mask program and its flag uniform location,
    /// both of which Flush sets.
    /// </summary>
    private void RefreshFlags()
    {
        _flags.Refresh();
        _flags.SetRange(_maskProgram, _maskFlagLocation);
    }

    /// <summary>
    /// Points three sampler uniforms at texture units 0, 1 and 2. DrawBatches binds the offscreen
    /// colour texture to unit 0, the pattern texture to unit 1 and the texture array to unit 2.
    /// </summary>
    private static void BindSamplers(int program)
    {
        GlApi.UseProgram(program);
        GlApi.Uniform1(GlApi.GetUniformLocation(program, StringResolver.ResolveString(-1973134182)), 0);
        GlApi.Uniform1(GlApi.GetUniformLocation(program, StringResolver.ResolveString(-1973134157)), 1);
        GlApi.Uniform1(GlApi.GetUniformLocation(program, StringResolver.ResolveString(-1973134249)), 2);
    }

    /// <summary>
    /// Returns size*size vertices as interleaved (u, v) pairs spread evenly from 0 to 1, row by
    /// row. For size 3 the step is 0.5, and the pairs run (0,0), (0.5,0), (1,0), (0,0.5) and on up
    /// to (1,1).
    /// </summary>
    private static float[] CreateGridCoordinates(int size)
    {
        float[] coordinates = new float[size * size * 2];
        float step = 1f / (size - 1);
        for (int row = 0; row < size; row++)
        {
            float v = row * step;
            for (int column = 0; column < size; column++)
            {
                float u = column * step;
                // Two floats per vertex, with vertex number row * size + column; for size 3, row 1
                // and column 2 give vertex 5 at offset 10.
                int offset = 2 * (row * size + column);
                coordinates[offset] = u;
                coordinates[offset + 1] = v;
            }
        }
        return coordinates;
    }

    /// <summary>
    /// Splits the grid into (size - 1) squared cells with two triangles each, six indices per cell.
    /// For size 3 that makes 4 cells and 24 indices, and the first cell gives triangles (0, 3, 4)
    /// and (0, 4, 1). A size below 2 yields an empty array.
    /// </summary>
    private static uint[] CreateGridIndices(int size)
    {
        List<uint> indices = new List<uint>();
        for (int row = 0; row < size - 1; row++)
        {
            for (int column = 0; column < size - 1; column++)
            {
                int topLeft = row * size + column;
                int bottomLeft = (row + 1) * size + column;
                int bottomRight = (row + 1) * size + column + 1;
                indices.Add((uint)topLeft);
                indices.Add((uint)bottomLeft);
                indices.Add((uint)bottomRight);
                int topRight = row * size + column + 1;
                indices.Add((uint)topLeft);
                indices.Add((uint)bottomRight);
                indices.Add((uint)topRight);
            }
        }
        return indices.ToArray();
    }

    /// <summary>
    /// Reads the embedded image into a tightly packed RGBA byte array, top row first, and returns
    /// its width, height and pixels. The stream and the bitmap are disposed before returning.
    /// </summary>
    private Tuple<int, int, byte[]> LoadPattern()
    {
        int width;
        int height;
        byte[] pixels;
        using (Stream stream = ResourceFacade.ReadEmbeddedResourceAsStream(StringResolver.ResolveString(-1973134239)))
        using (Bitmap2 bitmap = _imageLoader.Load(stream))
        {
            width = bitmap.Width;
            height = bitmap.Height;
            // Four bytes per pixel: a 2 by 2 image needs 16 bytes, with pixel (1, 1) at offset 12.
            pixels = new byte[4 * width * height];
            int pixel = 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int offset = pixel * 4;
                    ToolkitColor color = bitmap.GetPixel(x, y);
                    pixels[offset] = color.Red;
                    pixels[offset + 1] = color.Green;
                    pixels[offset + 2] = color.Blue;
                    pixels[offset + 3] = color.Alpha;
                    pixel++;
                }
            }
        }
        return new Tuple<int, int, byte[]>(width, height, pixels);
    }

    /// <summary>
    /// Draws one sample-count group. A culling pass marks batches, an optional mask pass writes
    /// unculled batches into the offscreen target, and the main pass draws them with per-batch
    /// uniforms and buffers. Every batch uses the same grid indices, indexCount elements.
    /// </summary>
    private void DrawBatches(int sampleCount, int gridVertexBuffer, int gridIndexBuffer, int indexCount, IRenderSettings2 settings, int targetFrameBuffer, int textureArray)
    {
        GlApi.EnableVertexAttribArray(0);
        GlApi.EnableVertexAttribArray(1);
        GlApi.EnableVertexAttribArray(2);
        GlApi.BindBuffer(BufferTarget.ArrayBuffer, gridVertexBuffer);
        // Attribute 0 is the shared grid (u, v) from gridVertexBuffer; attributes 1 and 2 come
        // from each batch.
        GlApi.VertexAttribPointer(0, 2, GlDataType.Float, false, 0, 0);
        // The grid element buffer stays bound for the whole method; later ArrayBuffer binds do not
        // replace it.
        GlApi.BindBuffer(BufferTarget.ElementArrayBuffer, gridIndexBuffer);
        int nearest = 9728;
        int clampToEdge = 33071;
        // All three passes walk this one list copy.
        List<AlternateBatch> batches = _batches[sampleCount].ToList();
        ErrorGuard.ThrowIfFailed(StringResolver.ResolveString(-1973133783));

        // Culling pass: each batch's bounds are tested against the TetraFacets from
        // settings.GetDefaultPen().
        using (_tracer.BeginScope(StringResolver.ResolveString(-1973134326)))
        {
            TetraFacets frustum = settings.GetDefaultPen();
            foreach (AlternateBatch batch in batches)
            {
                Vector33 min = VectorExtensions.ToSingleVector(batch.GetWorldMatrix());
                Vector33 max = VectorExtensions.ToSingleVector(batch.GetNormalMatrix());
                // The minimum corner comes from GetWorldMatrix and the maximum from
                // GetNormalMatrix, each turned into a single-precision vector.
                Envelope bounds = new Envelope(min.X, min.Y, min.Z, max.X, max.Y, max.Z);
                bool outside = !GeometryExtensions2.IsWithinBounds(frustum, bounds);
                // SetReady(true) marks a batch as outside; both later passes skip every batch
                // whose GetIsReady() is true.
                batch.SetReady(outside);
            }
        }

        // The mask pass runs only when the flag is set, the same condition as the clear in
        // MoveSelection.
        if (_flags.IsFlagSet())
        {
            using (_tracer.BeginScope(StringResolver.ResolveString(-1973133888)))
            {
                GlApi.UseProgram(_maskProgram);
                GlApi.BindFramebuffer(FramebufferTarget.Framebuffer, _frameBuffer);
                foreach (AlternateBatch batch in batches)
                {
                    if (!batch.GetIsReady())
                    {
                        using (_tracer.BeginScope(StringResolver.ResolveString(-1973133827)))
                        {
                            // Only the transform uniform and attribute 1 are set per batch;
                            // attribute 0 and the element buffer come from the grid.
                            GlApi.UniformMatrix4(_maskTransformLocation, 1, false, batch.GetInverseTransform());
                            int vertexBuffer = batch.GetVertexBuffer();
                            GlApi.BindBuffer(BufferTarget.ArrayBuffer, vertexBuffer);
                            GlApi.VertexAttribPointer(1, 4, GlDataType.Float, false, 0, 0);
                        }
                        using (_tracer.BeginScope(StringResolver.ResolveString(-1973133923)))
                        {
                            GlApi.DrawElements(GlPrimitiveMode.Triangles, indexCount, DrawElementsType.UnsignedInt, IntPtr.Zero);
                        }
                    }
                }
                // Drawing returns to the caller's framebuffer for the main pass.
                GlApi.BindFramebuffer(FramebufferTarget.Framebuffer, targetFrameBuffer);
            }
        }

        ErrorGuard.ThrowIfFailed(StringResolver.ResolveString(-1973133767));
        // drawnCount counts the batches that were not culled; first marks the first of them, so
        // texture parameters are set once per call.
        int drawnCount = 0;
        bool first = true;
        GlApi.UseProgram(_mainProgram);
        foreach (AlternateBatch batch in batches)
        {
            if (!batch.GetIsReady())
            {
                drawnCount++;
                using (_tracer.BeginScope(StringResolver.ResolveString(-1973133863)))
                {
                    GlApi.ActiveTexture(TextureUnit.Texture2);
                    GlApi.BindTexture(TextureTarget.Texture2DArray, textureArray);
                }
                ErrorGuard.ThrowIfFailed(StringResolver.ResolveString(-1973133367));
                using (_tracer.BeginScope(StringResolver.ResolveString(-1973133827)))
                {
                    using (_tracer.BeginScope(StringResolver.ResolveString(-1973133351)))
                    {
                        GlApi.UniformMatrix4(_mainTransformLocation, 1, false, batch.GetInverseTransform());
                        GlApi.UniformMatrix4(_mainOutputLocation, 1, false, batch.GetOutputBuffer());
                    }
                    using (_tracer.BeginScope(StringResolver.ResolveString(-1973133323)))
                    {
                        int vertexBuffer = batch.GetVertexBuffer();
                        GlApi.BindBuffer(BufferTarget.ArrayBuffer, vertexBuffer);
                        GlApi.VertexAttribPointer(1, 4, GlDataType.Float, false, 0, 0);
                    }
                    using (_tracer.BeginScope(StringResolver.ResolveString(-1973133425)))
                    {
                        int colorBuffer = batch.GetIndexBuffer();
                        GlApi.BindBuffer(BufferTarget.ArrayBuffer, colorBuffer);
                        // Attribute 2 reads three unsigned bytes per vertex from the buffer
                        // returned by GetIndexBuffer, normalized so that 0 to 255 maps to 0 to 1.
                        GlApi.VertexAttribPointer(2, 3, GlDataType.UnsignedByte, true, 0, 0);
                    }
                    if (_flags.IsPending())
                    {
                        GlApi.ActiveTexture(TextureUnit.Texture1);
                        GlApi.BindTexture(TextureTarget.Texture2D, _patternTexture);
                        // Filter and wrap settings are texture state, so setting them for the
                        // first drawn batch covers the rest; this replaces the minification filter
                        // Flush chose for this texture.
                        if (first)
                        {
                            int repeat = 10497;
                            int linear = 9729;
                            int linearMipmapLinear = 9987;
                            GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, ref linear);
                            GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, ref linearMipmapLinear);
                            GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, ref repeat);
                            GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, ref repeat);
                        }
                    }
                    if (_flags.IsFlagSet())
                    {
                        GlApi.ActiveTexture(TextureUnit.Texture0);
                        // The mask result is sampled with nearest filtering and edge clamping.
                        GlApi.BindTexture(TextureTarget.Texture2D, _targetTexture);
                        if (first)
                        {
                            GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, ref nearest);
                            GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, ref nearest);
                            GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, ref clampToEdge);
                            GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, ref clampToEdge);
                        }
                    }
                }
                using (_tracer.BeginScope(StringResolver.ResolveString(-1973133923)))
                {
                    GlApi.DrawElements(GlPrimitiveMode.Triangles, indexCount, DrawElementsType.UnsignedInt, IntPtr.Zero);
                }
                first = false;
            }
        }
        // Logs the group's total batch count and how many were drawn after culling.
        _tracer.LogMetric(StringResolver.ResolveString(-1973133897), string.Empty, batches.Count);
        _tracer.LogMetric(StringResolver.ResolveString(-1973134009), string.Empty, drawnCount);
        // Disables the three attributes and leaves texture unit 0 active.
        GlApi.DisableVertexAttribArray(0);
        GlApi.DisableVertexAttribArray(1);
        GlApi.DisableVertexAttribArray(2);
        GlApi.ActiveTexture(TextureUnit.Texture0);
        ErrorGuard.ThrowIfFailed(StringResolver.ResolveString(-1973133411));
    }
}
