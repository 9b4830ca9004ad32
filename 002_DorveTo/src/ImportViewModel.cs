/*
 * Draws batched items with OpenGL, one instanced draw of a six-index quad per non-empty batch.
 * Reset must run before drawing, since it builds the shader program, finds the z uniform and
 * uploads the shared index buffer. Subscribe and Unsubscribe track which batch holds each item.
 * RaiseFirstEvent draws, RaiseSecondEvent moves all batches aside and starts one empty batch, and
 * RaiseThirdEvent disposes the moved batches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Draw the Grid Terrain
/// </summary>
internal sealed class ImportViewModel : IEventSubscriber2, ImportRequestModel
{
    private readonly IScopeTracer tracer;
    private readonly IVersionComparer shaderProvider;

    /// <summary>
    /// Batches are only appended until a reset, so the indexes stored in groupLookup stay valid.
    /// </summary>
    private readonly IList<IIndexedCollection2> groups;
    private readonly Dictionary<GwmArgs, int> groupLookup;
    // OpenGL IDs
    private int program;
    private int zUniform;
    private int indexBuffer;
    /// <summary>
    /// Batches removed by the last reset; RaiseThirdEvent disposes them and sets this to null.
    /// </summary>
    private List<IIndexedCollection2> retiredGroups;

    public ImportViewModel(IScopeTracer performance, IVersionComparer shaderProvider)
    {
        tracer = performance;
        this.shaderProvider = shaderProvider;

        groups = new List<IIndexedCollection2>();
        groupLookup = new Dictionary<GwmArgs, int>();
        // Leaves one empty batch, so Subscribe always finds a last batch; the retired list starts
        // empty.
        ResetGroups();
    }

    /// <summary>
    /// Sets up the shader program and the index buffer before any rendering.
    /// </summary>
    void ImportRequestModel.Reset()
    {
        program = shaderProvider.CompareVersions(StringResolver.ResolveString(-1973129494), StringResolver.ResolveString(-1973129589), null);

        zUniform = GlApi.GetUniformLocation(program, StringResolver.ResolveString(-1973129968));

        // Two triangles sharing corners 0 and 2 form one quad; 6 indices of 4 bytes each upload 24
        // bytes.
        uint[] iData = new uint[]{
            0, 1, 2,
            2, 3, 0
        };

        indexBuffer = GlApi.GenBuffer();
        GlApi.BindBuffer(BufferTarget.ElementArrayBuffer, indexBuffer);
        GlApi.BufferData(BufferTarget.ElementArrayBuffer, iData.Length * sizeof(uint), iData, BufferUsage.StaticDraw);
        ErrorGuard.ThrowIfFailed(StringResolver.ResolveString(-1973129942));
    }

    void IEventSubscriber2.Subscribe(GwmArgs streamInfo)
    {
        // Only the last batch is filled, so room freed in earlier batches is not reused.
        int current = groups.Count - 1;
        var group = groups[current];

        // The check runs before adding, so a batch reaches 25001 items: at 25000 the item still
        // goes in, and the next call starts a new batch.
        if (group.Count > 25000)
        {
            group = new LineBatch();
            groups.Add(group);
            current++;
        }

        // The lookup is updated first, so a duplicate item throws before any batch changes.
        groupLookup.Add(streamInfo, current);
        group.Add(streamInfo);
    }

    void IEventSubscriber2.Unsubscribe(GwmArgs streamInfo)
    {
        // An unknown item makes the indexer throw; a batch emptied here stays in the list.
        int id = groupLookup[streamInfo];
        groupLookup.Remove(streamInfo);
        groups[id].Remove(streamInfo);
    }

    void IEventSubscriber2.RaiseFirstEvent()
    {
        // OpenGL
        GlApi.UseProgram(program);
        GlApi.EnableVertexAttribArray(0);
        GlApi.EnableVertexAttribArray(1);
        GlApi.EnableVertexAttribArray(2);
        GlApi.EnableVertexAttribArray(3);
        GlApi.EnableVertexAttribArray(4);

        // Set Rendering Rules for Terrains
        foreach (var subelem in groups)
        {
            int indices = subelem.GetIndex();
            // Batches whose index count is not positive are skipped.
            if (indices > 0)
            {
                float zPos = subelem.GetRatio();
                GlApi.Uniform1(zUniform, zPos);

                int colors = subelem.GetWidth();
                GlApi.ActiveTexture(TextureUnit.Texture0);
                GlApi.BindTexture(TextureTarget.Texture2D, colors);

                int vertices = subelem.GetHeight();
                GlApi.BindBuffer(BufferTarget.ArrayBuffer, vertices);
                // Divisor 1 advances each attribute once per instance, so every quad reads its own
                // value from each of the five buffers.
                GlApi.VertexAttribPointer(0, 2, GlDataType.Float, false, 0, 0);
                GlApi.VertexAttribDivisor(0, 1);

                int cColors = subelem.GetDepth();
                GlApi.BindBuffer(BufferTarget.ArrayBuffer, cColors);
                // The three bytes of attribute 1 are normalized, so 255 reaches the shader as 1.0,
                // while attribute 3 keeps its raw byte.
                GlApi.VertexAttribPointer(1, 3, GlDataType.UnsignedByte, true, 0, 0);
                GlApi.VertexAttribDivisor(1, 1);

                int zTrans = subelem.GetOffset();
                GlApi.BindBuffer(BufferTarget.ArrayBuffer, zTrans);
                GlApi.VertexAttribPointer(2, 1, GlDataType.Float, false, 0, 0);
                GlApi.VertexAttribDivisor(2, 1);

                int luminosity = subelem.GetStride();
                GlApi.BindBuffer(BufferTarget.ArrayBuffer, luminosity);
                GlApi.VertexAttribPointer(3, 1, GlDataType.UnsignedByte, false, 0, 0);
                GlApi.VertexAttribDivisor(3, 1);

                int depth = subelem.GetCapacity();
                GlApi.BindBuffer(BufferTarget.ArrayBuffer, depth);
                GlApi.VertexAttribPointer(4, 1, GlDataType.Float, false, 0, 0);
                GlApi.VertexAttribDivisor(4, 1);

                // indices must be bound as an element array buffer.
                GlApi.BindBuffer(BufferTarget.ElementArrayBuffer, indexBuffer);
                using (tracer.BeginScope(StringResolver.ResolveString(-1973129512)))
                {
                    int total = subelem.GetTotal();
                    // Draw geometry by getting indices from the buffer bound
                    GlApi.DrawElementsInstanced(GlPrimitiveMode.Triangles, 6, DrawElementsType.UnsignedInt, IntPtr.Zero, total);
                }
            }
        }
        // Unbind and disable
        GlApi.VertexAttribDivisor(0, 0);
        GlApi.VertexAttribDivisor(1, 0);
        GlApi.VertexAttribDivisor(2, 0);
        GlApi.VertexAttribDivisor(3, 0);
        GlApi.VertexAttribDivisor(4, 0);

        GlApi.DisableVertexAttribArray(0);
        GlApi.DisableVertexAttribArray(1);
        GlApi.DisableVertexAttribArray(2);
        GlApi.DisableVertexAttribArray(3);
        GlApi.DisableVertexAttribArray(4);
    }

    void IEventSubscriber2.RaiseSecondEvent()
    {
        ResetGroups();
    }

    /// <summary>
    /// Clears the Graphic Buffer of information.
    /// </summary>
    void IEventSubscriber2.RaiseThirdEvent()
    {
        if (retiredGroups != null)
        {
            // These were replaced but the other sub elements are still references.
            foreach (var newBuffers in retiredGroups)
            {
                newBuffers.Dispose();
            }
            retiredGroups = null;
        }
    }

    private void ResetGroups()
    {
        // Copied before clearing, so the old batches stay reachable for disposal in
        // RaiseThirdEvent.
        retiredGroups = groups.ToList();
        groups.Clear();
        groups.Add(new LineBatch());
        groupLookup.Clear();
    }
}
