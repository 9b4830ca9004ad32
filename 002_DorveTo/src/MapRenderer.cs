/*
 * Draws SurveyCalculation items with instanced OpenGL calls, grouped by grid size into batches of
 * at most BatchCapacity. Add and Remove keep _qRenderers (grid size, then batch key) and
 * _qLocations (item to batch key) in step. Move then draws every grid size with one lazily built
 * grid mesh per size and compacts batches that are not full. When the flag source says so, it
 * first renders an offscreen pass whose output the main pass samples. Repaint creates the
 * programs, framebuffer and textures that Move and Resize use, so it has to run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorveTo.Core.Common.Facade;

internal sealed class MapRenderer : IEditSession, CalibrationModel
{
    /// <summary>
    /// Items per batch. Add fills the first batch below this, and CompactGroups merges batches that
    /// are not full.
    /// </summary>
    private const int BatchCapacity = 8;
    /// <summary>
    /// Bytes per instance: seven vec4 attributes at 16 bytes each (112) plus one float at offset
    /// 112, giving 116.
    /// </summary>
    private const int InstanceStride = 116;
    /// <summary>
    /// Starting size of the offscreen color texture and depth buffer; Resize replaces both.
    /// </summary>
    private const int InitialWidth = 500;
    private const int InitialHeight = 300;
    /// <summary>
    /// Raw OpenGL enum values for filter and wrap modes, passed by reference to TexParameter.
    /// </summary>
    private const int NearestFilter = 9728;
    private const int LinearFilter = 9729;
    private const int NearestMipmapLinearFilter = 9986;
    private const int LinearMipmapLinearFilter = 9987;
    private const int RepeatWrap = 10497;
    private const int ClampToEdgeWrap = 33071;

    private readonly IImageLoader _imageLoader;
    private readonly IScopeTracer _tracer;
    private readonly IFlagSource _flags;
    private readonly IVersionComparer _versionComparer;
    private readonly ISnapshotSource _snapshotSource;

    /// <summary>
    /// Grid size to a map from batch key (the batch's GetInsertIndex) to batch.
    /// </summary>
    private readonly IDictionary<int, IDictionary<int, IItemCollection2>> _qRenderers;
    /// <summary>
    /// Each item's batch key within its grid-size group; Remove and CompactGroups rely on it
    /// matching _qRenderers.
    /// </summary>
    private readonly Dictionary<SurveyCalculation, int> _qLocations;
    /// <summary>
    /// GL buffer handles and index counts per grid size, built once by EnsureBuffers and not
    /// cleared by ResetGroups.
    /// </summary>
    private readonly IDictionary<int, int> _xVBOs;
    private readonly IDictionary<int, int> _iBOs;
    private readonly IDictionary<int, int> _indexCounts;

    private int _mainProgram;
    private int _gridTexture;
    private int _gridPointsTexture;
    private int _depthRenderbuffer;
    private int _gridPointsFBO;
    private int _gridPointsProgram;
    private int _gridSizeUniform;
    /// <summary>
    /// Counter handed to each new VertexBatch; ResetGroups sets it back to zero.
    /// </summary>
    private int _nextGroupNum;

    /// <summary>
    /// Batches parked by ResetGroups until Rollback disposes them; null after a Rollback.
    /// </summary>
    private List<IItemCollection2> _tempQRenderers;

    public MapRenderer(IImageLoader imageLoader, IScopeTracer tracer, IFlagSource flags,
        IVersionComparer versionComparer, ISnapshotSource snapshotSource)
    {
        _imageLoader = imageLoader;
        _tracer = tracer;
        _flags = flags;
        _versionComparer = versionComparer;
        _snapshotSource = snapshotSource;

        _qRenderers = new Dictionary<int, IDictionary<int, IItemCollection2>>();
        _qLocations = new Dictionary<SurveyCalculation, int>();
        _xVBOs = new Dictionary<int, int>();
        _iBOs = new Dictionary<int, int>();
        _indexCounts = new Dictionary<int, int>();

        // Starts with empty maps and an empty parked list.
        ResetGroups();
    }

    bool IEditSession.HasChanges()
    {
        return _flags.IsEnabled();
    }

    void CalibrationModel.Repaint()
    {
        // The returned int is used as a GL program handle. BindSamplers then fixes its sampler
        // uniforms to units 0 to 5 once, since uniform values stay with the program.
        _mainProgram = _versionComparer.CompareVersions(StringResolver.ResolveString(-1973134801),
            StringResolver.ResolveString(-1973134378), null);
        BindSamplers(_mainProgram);

        _gridPointsFBO = GlApi.GenFramebuffer();
        GlApi.BindFramebuffer(FramebufferTarget.Framebuffer, _gridPointsFBO);

        _gridTexture = GlApi.GenTexture();
        GlApi.BindTexture(TextureTarget.Texture2D, _gridTexture);
        // The offscreen color target is a 32-bit float RGBA texture at 500×300 with no initial
        // data, filtered nearest.
        GlApi.TexImage2D(TextureTarget.Texture2D, 0, InternalFormat.Rgba32f, InitialWidth, InitialHeight, 0,
            PixelFormat2.Rgba, PixelType.Float, IntPtr.Zero);
        int filter = NearestFilter;
        GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, ref filter);
        GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, ref filter);

        // A depth renderbuffer of the same size lets the offscreen pass depth-test; Resize
        // reallocates both together.
        _depthRenderbuffer = GlApi.GenRenderbuffer();
        GlApi.BindRenderbuffer(RenderbufferTarget.Renderbuffer, _depthRenderbuffer);
        GlApi.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferFormat.DepthComponent, InitialWidth, InitialHeight);
        GlApi.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferAttachment.DepthAttachment,
            RenderbufferTarget.Renderbuffer, _depthRenderbuffer);
        GlApi.FramebufferTexture(FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, _gridTexture, 0);
        var colors = new[] { DrawBufferMode.ColorAttachment0 };
        GlApi.DrawBuffers(1, colors);
        GlApi.CheckFramebufferStatus(FramebufferTarget.Framebuffer);

        // Binding framebuffer 0 sends later drawing to the default target until Move or DrawCell
        // binds the offscreen one.
        GlApi.BindFramebuffer(FramebufferTarget.Framebuffer, 0);

        _gridPointsProgram = _versionComparer.CompareVersions(StringResolver.ResolveString(-1973134337),
            StringResolver.ResolveString(-1973134410), null);

        // Location of a uniform in the offscreen program; ApplyFlags passes it to _flags.SetRange.
        _gridSizeUniform = GlApi.GetUniformLocation(_gridPointsProgram, StringResolver.ResolveString(-1973134481));

        _gridPointsTexture = GlApi.GenTexture();
        GlApi.BindTexture(TextureTarget.Texture2D, _gridPointsTexture);
        var image = LoadEmbeddedImageIntoData();
        // Uploads the embedded image as tightly packed RGBA bytes. GenerateMipmap below needs this
        // base level to exist.
        GlApi.TexImage2D<byte>(TextureTarget.Texture2D, 0, InternalFormat.Rgba, image.Item1, image.Item2, 0,
            PixelFormat2.Rgba, PixelType.UnsignedByte, image.Item3);
        int magFilter = LinearFilter;
        // The first batch drawn while IsPending is true switches these to linear/mipmap-linear
        // filtering with repeat wrapping.
        int minFilter = NearestMipmapLinearFilter;
        GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, ref magFilter);
        GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, ref minFilter);
        GlApi.GenerateMipmap(GlTextureTarget.Texture2D);

        ErrorGuard.ThrowIfFailed(StringResolver.ResolveString(-1973134471));
    }

    void IEditSession.Add(SurveyCalculation calculation)
    {
        // For a new grid size, Configure creates the group with one fresh batch, so the first item
        // of that size lands there.
        Configure(calculation.GetSize());
        var group = _qRenderers[calculation.GetSize()];
        foreach (var batch in group.Values)
        {
            if (batch.Count < BatchCapacity)
            {
                batch.Add(calculation);
                // The stored key is the batch's GetInsertIndex, the same key the group uses, so
                // Remove can find the batch. Adding the same item twice throws from
                // Dictionary.Add.
                _qLocations.Add(calculation, batch.GetInsertIndex());
                return;
            }
        }

        // Every batch of this size is full, so a new one is made and keyed in the group by its own
        // GetInsertIndex.
        IItemCollection2 newBatch = new VertexBatch(calculation.GetSize(), _nextGroupNum);
        _nextGroupNum++;
        newBatch.Add(calculation);
        _qLocations.Add(calculation, newBatch.GetInsertIndex());
        group.Add(newBatch.GetInsertIndex(), newBatch);
    }

    void IEditSession.Remove(SurveyCalculation calculation)
    {
        // Removing an item that was never added throws KeyNotFoundException from the indexers. A
        // batch emptied here stays in the group until CompactGroups disposes it.
        var group = _qRenderers[calculation.GetSize()];
        var keyToRemove = _qLocations[calculation];
        group[keyToRemove].Remove(calculation);
        _qLocations.Remove(calculation);
    }

    void IEditSession.Move(int framebuffer, int texture)
    {
        // The flag source is refreshed first, so the IsFlagSet and IsPending checks here and in
        // DrawCell see current values.
        ApplyFlags();
        if (_flags.IsFlagSet())
        {
            // Clears the offscreen target to transparent black and resets depth before every grid
            // size's offscreen pass draws into it. It then restores the caller's framebuffer.
            GlApi.BindFramebuffer(FramebufferTarget.Framebuffer, _gridPointsFBO);
            GlApi.ClearColor(0f, 0f, 0f, 0f);
            GlApi.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
            GlApi.BindFramebuffer(FramebufferTarget.Framebuffer, framebuffer);
        }

        foreach (var cell in _qRenderers)
        {
            int gridSize = cell.Key;
            EnsureBuffers(gridSize);
            // A snapshot is fetched for each grid size and passed to DrawCell, which sorts every
            // batch with it.
            DrawCell(gridSize, _xVBOs[gridSize], _iBOs[gridSize], _indexCounts[gridSize],
                _snapshotSource.GetSnapshot(), framebuffer, texture);
        }

        ErrorGuard.ThrowIfFailed(StringResolver.ResolveString(-1973134529));
    }

    /// <summary>
    /// Ends the session by moving all batches into _tempQRenderers. Rollback disposes them; the
    /// next Commit adds to that list.
    /// </summary>
    void IEditSession.Commit()
    {
        ResetGroups();
    }

    void IEditSession.Rollback()
    {
        // The list is null only after a Rollback with no Commit since, and then there is nothing
        // to dispose.
        if (_tempQRenderers != null)
        {
            foreach (var renderer in _tempQRenderers)
            {
                renderer.Dispose();
            }
            // Null rather than an empty list, so the next ResetGroups starts a fresh list.
            _tempQRenderers = null;
        }
    }

    void IEditSession.Resize(int width, int height)
    {
        // Storage is reallocated empty at the new size. The texture and renderbuffer handles stay
        // the same, so the framebuffer attachments from Repaint are not redone.
        GlApi.BindTexture(TextureTarget.Texture2D, _gridTexture);
        GlApi.TexImage2D(TextureTarget.Texture2D, 0, InternalFormat.Rgba32f, width, height, 0,
            PixelFormat2.Rgba, PixelType.Float, IntPtr.Zero);
        GlApi.BindRenderbuffer(RenderbufferTarget.Renderbuffer, _depthRenderbuffer);
        GlApi.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferFormat.DepthComponent, width, height);
    }

    private void EnsureBuffers(int gridSize)
    {
        // Example: gridSize 3 gives (3−1)²×6 = 24 indices and 3×3×2 = 18 vertex floats, shared by
        // every batch of that size.
        if (!_iBOs.ContainsKey(gridSize))
        {
            int indexBuffer = GlApi.GenBuffer();
            uint[] indices = CreateGridIndices(gridSize);
            GlApi.BindBuffer(BufferTarget.ElementArrayBuffer, indexBuffer);
            GlApi.BufferData(BufferTarget.ElementArrayBuffer, indices.Length * sizeof(uint), indices, BufferUsage.StaticDraw);
            _iBOs.Add(gridSize, indexBuffer);
            _indexCounts.Add(gridSize, indices.Length);
        }

        if (!_xVBOs.ContainsKey(gridSize))
        {
            int vertexBuffer = GlApi.GenBuffer();
            float[] vertices = CreateGridVertices(gridSize);
            GlApi.BindBuffer(BufferTarget.ArrayBuffer, vertexBuffer);
            GlApi.BufferData(BufferTarget.ArrayBuffer, vertices.Length * sizeof(float), vertices, BufferUsage.StaticDraw);
            _xVBOs.Add(gridSize, vertexBuffer);
        }
    }

    private void ApplyFlags()
    {
        // Refresh runs before SetRange, which receives the offscreen program and the uniform
        // location looked up in Repaint.
        _flags.Refresh();
        _flags.SetRange(_gridPointsProgram, _gridSizeUniform);
    }

    private static void BindSamplers(int program)
    {
        // UseProgram comes first because Uniform1 writes to the bound program; units 0–5 match
        // where DrawCell binds textures.
        GlApi.UseProgram(program);
        GlApi.Uniform1(GlApi.GetUniformLocation(program, StringResolver.ResolveString(-1973134120)), 0);
        GlApi.Uniform1(GlApi.GetUniformLocation(program, StringResolver.ResolveString(-1973134093)), 1);
        GlApi.Uniform1(GlApi.GetUniformLocation(program, StringResolver.ResolveString(-1973134194)), 2);
        GlApi.Uniform1(GlApi.GetUniformLocation(program, StringResolver.ResolveString(-1973134182)), 3);
        GlApi.Uniform1(GlApi.GetUniformLocation(program, StringResolver.ResolveString(-1973134157)), 4);
        GlApi.Uniform1(GlApi.GetUniformLocation(program, StringResolver.ResolveString(-1973134249)), 5);
    }

    private static float[] CreateGridVertices(int gridSize)
    {
        // Two floats (u, v) per vertex in [0, 1], row by row. Example gridSize 3: step is 0.5, so
        // row 0 is (0,0), (0.5,0), (1,0). gridSize must be at least 2, since 1 makes step
        // infinite.
        var vertices = new float[gridSize * gridSize * 2];
        float step = 1f / (gridSize - 1);
        for (int row = 0; row < gridSize; row++)
        {
            float v = row * step;
            for (int column = 0; column < gridSize; column++)
            {
                float u = column * step;
                int offset = 2 * (row * gridSize + column);
                vertices[offset] = u;
                vertices[offset + 1] = v;
            }
        }
        return vertices;
    }

    private static uint[] CreateGridIndices(int gridSize)
    {
        var indices = new List<uint>();
        // Two triangles per cell with the same winding. Example gridSize 3, cell (0,0): indices
        // 0,3,4 and 0,4,1.
        for (int row = 0; row < gridSize - 1; row++)
        {
            for (int column = 0; column < gridSize - 1; column++)
            {
                int topLeft = row * gridSize + column;
                int bottomLeft = (row + 1) * gridSize + column;
                int bottomRight = (row + 1) * gridSize + column + 1;
                indices.Add((uint)topLeft);
                indices.Add((uint)bottomLeft);
                indices.Add((uint)bottomRight);
                int topRight = row * gridSize + column + 1;
                indices.Add((uint)topLeft);
                indices.Add((uint)bottomRight);
                indices.Add((uint)topRight);
            }
        }
        return indices.ToArray();
    }

    private Tuple<int, int, byte[]> LoadEmbeddedImageIntoData()
    {
        using (Stream stream = ResourceFacade.ReadEmbeddedResourceAsStream(StringResolver.ResolveString(-1973134239)))
        using (Bitmap2 bitmap = _imageLoader.Load(stream))
        {
            int width = bitmap.Width;
            int height = bitmap.Height;
            // Four bytes per pixel in red, green, blue, alpha order. pixel runs across each row,
            // so the offset is 4×(y×width+x), with row y = 0 first.
            var data = new byte[4 * width * height];
            int pixel = 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int offset = pixel * 4;
                    var color = bitmap.GetPixel(x, y);
                    data[offset] = color.Red;
                    data[offset + 1] = color.Green;
                    data[offset + 2] = color.Blue;
                    data[offset + 3] = color.Alpha;
                    pixel++;
                }
            }
            return new Tuple<int, int, byte[]>(width, height, data);
        }
    }

    /// <summary>
    /// cellID is the grid size; an existing group is left unchanged.
    /// </summary>
    private void Configure(int cellID)
    {
        if (!_qRenderers.ContainsKey(cellID))
        {
            IDictionary<int, IItemCollection2> newIdx = new Dictionary<int, IItemCollection2>();
            IItemCollection2 newRenderer = new VertexBatch(cellID, _nextGroupNum);
            _nextGroupNum++;
            newIdx.Add(newRenderer.GetInsertIndex(), newRenderer);
            _qRenderers.Add(cellID, newIdx);
        }
    }

    private void DrawCell(int gridSize, int vertexBuffer, int indexBuffer, int indexCount,
        IRenderSettings2 settings, int framebuffer, int texture)
    {
        // Attribute 0 carries the grid vertex (u, v). Attributes 1 to 8 hold per-instance data set
        // by BindInstanceAttributes.
        for (int attribute = 0; attribute <= 8; attribute++)
        {
            GlApi.EnableVertexAttribArray(attribute);
        }
        GlApi.BindBuffer(BufferTarget.ArrayBuffer, vertexBuffer);
        // Two tightly packed floats per vertex, matching CreateGridVertices.
        GlApi.VertexAttribPointer(0, 2, GlDataType.Float, false, 0, 0);
        GlApi.BindBuffer(BufferTarget.ElementArrayBuffer, indexBuffer);

        int nearest = NearestFilter;
        int clampToEdge = ClampToEdgeWrap;

        foreach (var batch in _qRenderers[gridSize].Values)
        {
            using (_tracer.BeginScope(StringResolver.ResolveString(-1973134326)))
            {
                batch.Sort(settings);
            }
        }

        // Compaction runs after sorting and before the batch list is copied, since it can remove
        // and dispose batches in the group.
        CompactGroups(gridSize);

        IList<IItemCollection2> batches = _qRenderers[gridSize].Values.ToList();
        _tracer.LogMetric(StringResolver.ResolveString(-1973134296), string.Empty, batches.Count);

        // Offscreen pass: each batch with instances is drawn with the grid points program into
        // _gridTexture, which the main pass samples on unit 3.
        if (_flags.IsFlagSet())
        {
            using (_tracer.BeginScope(StringResolver.ResolveString(-1973133888)))
            {
                GlApi.UseProgram(_gridPointsProgram);
                GlApi.BindFramebuffer(FramebufferTarget.Framebuffer, _gridPointsFBO);
                foreach (var batch in batches)
                {
                    // Generation() is the instance count for the draw; batches with zero are
                    // skipped.
                    int instances = batch.Generation();
                    if (instances > 0)
                    {
                        using (_tracer.BeginScope(StringResolver.ResolveString(-1973133863)))
                        {
                            BindBatchTextures(batch);
                        }
                        using (_tracer.BeginScope(StringResolver.ResolveString(-1973133827)))
                        {
                            BindInstanceAttributes(batch.Mark());
                        }
                        using (_tracer.BeginScope(StringResolver.ResolveString(-1973133923)))
                        {
                            GlApi.DrawElementsInstanced(GlPrimitiveMode.Triangles, indexCount,
                                DrawElementsType.UnsignedInt, IntPtr.Zero, instances);
                        }
                    }
                }
                // Restores the caller's framebuffer before the main pass.
                GlApi.BindFramebuffer(FramebufferTarget.Framebuffer, framebuffer);
            }
        }

        int itemCount = 0;
        int instanceCount = 0;
        // first limits the texture-parameter calls to the first drawn batch of this call; the
        // parameters stay with the texture objects afterwards.
        bool first = true;
        GlApi.UseProgram(_mainProgram);
        foreach (var batch in batches)
        {
            int instances = batch.Generation();
            if (instances > 0)
            {
                // itemCount sums batch.Count while instanceCount sums Generation(), so the two
                // logged metrics can differ.
                itemCount += batch.Count;
                instanceCount += instances;

                using (_tracer.BeginScope(StringResolver.ResolveString(-1973133863)))
                {
                    BindBatchTextures(batch);
                    GlApi.ActiveTexture(TextureUnit.Texture5);
                    // The caller's texture goes on unit 5 as a 2D array, the last sampler that
                    // BindSamplers sets.
                    GlApi.BindTexture(TextureTarget.Texture2DArray, texture);
                }

                using (_tracer.BeginScope(StringResolver.ResolveString(-1973133827)))
                {
                    BindInstanceAttributes(batch.Mark());

                    if (_flags.IsPending())
                    {
                        GlApi.ActiveTexture(TextureUnit.Texture4);
                        // Unit 4 gets the embedded image, switched to trilinear filtering with
                        // repeat wrapping in place of the filters set in Repaint.
                        GlApi.BindTexture(TextureTarget.Texture2D, _gridPointsTexture);
                        if (first)
                        {
                            int repeat = RepeatWrap;
                            int magFilter = LinearFilter;
                            int minFilter = LinearMipmapLinearFilter;
                            GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, ref magFilter);
                            GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, ref minFilter);
                            GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, ref repeat);
                            GlApi.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, ref repeat);
                        }
                    }

                    if (_flags.IsFlagSet())
                    {
                        GlApi.ActiveTexture(TextureUnit.Texture3);
                        // Unit 3 gets the offscreen result, kept nearest and clamped so texels are
                        // read without blending or wrap-around.
                        GlApi.BindTexture(TextureTarget.Texture2D, _gridTexture);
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
                    GlApi.DrawElementsInstanced(GlPrimitiveMode.Triangles, indexCount,
                        DrawElementsType.UnsignedInt, IntPtr.Zero, instances);
                }

                first = false;
            }
        }

        _tracer.LogMetric(StringResolver.ResolveString(-1973133897), string.Empty, itemCount);
        _tracer.LogMetric(StringResolver.ResolveString(-1973134009), string.Empty, instanceCount);

        // Divisors go back to 0 and every attribute is disabled, so later drawing does not inherit
        // per-instance stepping. Attribute 0 never had a divisor.
        for (int attribute = 1; attribute <= 8; attribute++)
        {
            GlApi.VertexAttribDivisor(attribute, 0);
        }
        for (int attribute = 0; attribute <= 8; attribute++)
        {
            GlApi.DisableVertexAttribArray(attribute);
        }
        // Leaves texture unit 0 active for whatever draws next.
        GlApi.ActiveTexture(TextureUnit.Texture0);
    }

    private static void BindBatchTextures(IItemCollection2 batch)
    {
        // Units 0 to 2 receive the batch's three 2D array textures, matching the samplers set in
        // BindSamplers.
        GlApi.ActiveTexture(TextureUnit.Texture0);
        GlApi.BindTexture(TextureTarget.Texture2DArray, batch.Offset());
        GlApi.ActiveTexture(TextureUnit.Texture1);
        GlApi.BindTexture(TextureTarget.Texture2DArray, batch.Position());
        GlApi.ActiveTexture(TextureUnit.Texture2);
        GlApi.BindTexture(TextureTarget.Texture2DArray, batch.Index());
    }

    private static void BindInstanceAttributes(int instanceBuffer)
    {
        GlApi.BindBuffer(BufferTarget.ArrayBuffer, instanceBuffer);
        for (int attribute = 1; attribute <= 7; attribute++)
        {
            // Attribute n reads a vec4 at offset (n−1)×16, so attribute 3 reads at 32. Divisor 1
            // advances it once per instance instead of once per vertex.
            GlApi.VertexAttribPointer(attribute, 4, GlDataType.Float, false, InstanceStride, (attribute - 1) * 16);
            GlApi.VertexAttribDivisor(attribute, 1);
        }
        // The single float after the seven vec4s completes the 116-byte stride.
        GlApi.VertexAttribPointer(8, 1, GlDataType.Float, false, InstanceStride, 112);
        GlApi.VertexAttribDivisor(8, 1);
    }

    private void CompactGroups(int gridSize)
    {
        var group = _qRenderers[gridSize];
        // Keys are copied to a list because the loop removes entries from the group.
        List<int> keys = group.Keys.ToList();
        IList<IItemCollection2> candidates = new List<IItemCollection2>();
        int freeSlots = 0;

        foreach (int key in keys)
        {
            var batch = group[key];
            int count = batch.Count;
            if (count >= BatchCapacity)
            {
                continue;
            }

            // A batch with no items is removed and disposed here. Remove and the moves below leave
            // such batches behind.
            if (count == 0)
            {
                group.Remove(key);
                batch.Dispose();
            }
            else if (batch.IsEmpty())
            {
                // Only batches whose IsEmpty() is true are merged. Candidates stay in descending
                // Count order (ties newest first), and freeSlots totals their spare room.
                freeSlots += BatchCapacity - count;
                int index = 0;
                while (index < candidates.Count && candidates[index].Count > count)
                {
                    index++;
                }
                candidates.Insert(index, batch);
            }
        }

        // The smallest candidate is taken off and poured into the fullest ones, which drop out
        // once full. If the others lack room for all of it, compaction stops. Example counts 6, 3,
        // 1: freeSlots is 14. The 1 moves into the 6, which becomes 7 and leaves freeSlots at 6.
        // The 3 then needs 3, but only 6−5 = 1 remains, so it returns.
        while (candidates.Count >= 2)
        {
            var last = candidates.Last();
            freeSlots -= BatchCapacity - last.Count;
            candidates.RemoveAt(candidates.Count - 1);
            if (freeSlots < last.Count)
            {
                return;
            }

            while (last.Count > 0)
            {
                SurveyCalculation item = last.TakeItem();
                candidates[0].Add(item);
                // Keeps _qLocations pointing at the item's new batch.
                _qLocations[item] = candidates[0].GetInsertIndex();
                freeSlots--;
                if (candidates[0].Count == BatchCapacity)
                {
                    candidates.RemoveAt(0);
                }
            }
        }
    }

    private void ResetGroups()
    {
        // From the constructor this only creates the empty list, since both maps are still empty.
        _tempQRenderers = _tempQRenderers ?? new List<IItemCollection2>();
        foreach (var group in _qRenderers.Values)
        {
            _tempQRenderers.AddRange(group.Values);
        }
        // Only the batch maps and the counter are reset; the per-size GL buffers and the programs
        // stay for reuse.
        _qRenderers.Clear();
        _qLocations.Clear();
        _nextGroupNum = 0;
    }
}
