/*
 * Keeps a set of markers and packs the visible ones into five GL array buffers holding positions,
 * colors, opacities, scales and packed state flags. Changes only set a dirty flag. The upload
 * happens lazily when an interface getter calls UpdateBuffers, which creates the buffers on first
 * need and refills all five from scratch. Getters return the vertex count or a buffer handle, and
 * Dispose deletes the handles if they were created.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Toolkit.Color;

internal sealed class VisibleItemBuffers : IMarkerBuffers, IDisposable
{
    private readonly HashSet<MarkerViewModel> markers;
    private int positionBuffer;
    private int colorBuffer;
    private int opacityBuffer;
    private int scaleBuffer;
    private int stateBuffer;
    /// <summary>
    /// Starts true so the first getter call builds the buffers, and is set again by any add, remove
    /// or visibility change.
    /// </summary>
    private bool isDirty;
    /// <summary>
    /// Number of visible markers at the last rebuild, unlike Count, which also includes hidden
    /// markers.
    /// </summary>
    private int vertexCount;
    private bool buffersCreated;

    public VisibleItemBuffers()
    {
        this.markers = new HashSet<MarkerViewModel>();
        this.isDirty = true;
        this.vertexCount = 0;
        this.buffersCreated = false;
    }

    public int Count
    {
        get { return this.markers.Count; }
    }

    int IMarkerBuffers.GetCapacity()
    {
        UpdateBuffers();
        return this.vertexCount;
    }

    void IMarkerBuffers.AddItem(MarkerViewModel marker)
    {
        this.markers.Add(marker);
        // Because hidden markers are left out of the buffers, a later visibility change must also
        // force a rebuild.
        marker.VisibilityChanges().Subscribe(visible => MarkDirty());
        MarkDirty();
    }

    void IMarkerBuffers.RemoveItem(MarkerViewModel marker)
    {
        this.markers.Remove(marker);
        MarkDirty();
    }

    /// <summary>
    /// GetFirstIndex, GetLastIndex, GetMinIndex, GetMaxIndex and GetVersion return the position,
    /// color, opacity, scale and state buffer handles respectively.
    /// </summary>
    int IMarkerBuffers.GetFirstIndex()
    {
        UpdateBuffers();
        return this.positionBuffer;
    }

    int IMarkerBuffers.GetLastIndex()
    {
        UpdateBuffers();
        return this.colorBuffer;
    }

    int IMarkerBuffers.GetMinIndex()
    {
        UpdateBuffers();
        return this.opacityBuffer;
    }

    int IMarkerBuffers.GetMaxIndex()
    {
        UpdateBuffers();
        return this.scaleBuffer;
    }

    int IMarkerBuffers.GetVersion()
    {
        UpdateBuffers();
        return this.stateBuffer;
    }

    void IDisposable.Dispose()
    {
        // Handles exist only after the first rebuild, so an instance that was never queried makes
        // no GL calls here.
        if (this.buffersCreated)
        {
            GlApi.DeleteBuffer(this.positionBuffer);
            GlApi.DeleteBuffer(this.colorBuffer);
            GlApi.DeleteBuffer(this.opacityBuffer);
            GlApi.DeleteBuffer(this.scaleBuffer);
            GlApi.DeleteBuffer(this.stateBuffer);
        }
    }

    private void UpdateBuffers()
    {
        if (!this.isDirty)
        {
            return;
        }

        if (!this.buffersCreated)
        {
            this.positionBuffer = GlApi.GenBuffer();
            this.colorBuffer = GlApi.GenBuffer();
            this.opacityBuffer = GlApi.GenBuffer();
            this.scaleBuffer = GlApi.GenBuffer();
            this.stateBuffer = GlApi.GenBuffer();
            this.buffersCreated = true;
        }

        // Capacities are sized from all markers, including hidden ones.
        var positions = new List<float>(Count * 3);
        var colors = new List<byte>(Count * 3);
        var opacities = new List<byte>(Count);
        var scales = new List<float>(Count);
        var states = new List<byte>(Count);

        foreach (MarkerViewModel marker in this.markers)
        {
            if (marker.IsVisible)
            {
                // Each visible marker adds three floats, three color bytes and one opacity, scale
                // and state entry, all within one loop, so the arrays stay aligned.
                positions.Add(marker.GetShape().X);
                positions.Add(marker.GetShape().Y);
                positions.Add(marker.GetShape().Z);

                Color color = marker.GetFillColor();
                colors.Add(color.Red);
                color = marker.GetFillColor();
                colors.Add(color.Green);
                color = marker.GetFillColor();
                colors.Add(color.Blue);

                opacities.Add(marker.GetOpacity());
                scales.Add(marker.GetScale());

                // Flags are packed as decimal digits: selected adds 100, highlighted 10 and
                // Contains 1. A selected marker that Contains gives 101, and the maximum of 111
                // fits in a byte.
                byte state = 0;
                if (marker.IsSelected())
                {
                    state += 100;
                }
                if (marker.IsHighlighted())
                {
                    state += 10;
                }
                if (marker.Contains())
                {
                    state++;
                }
                states.Add(state);
            }
        }

        float[] positionData = positions.ToArray();
        GlApi.BindBuffer(BufferTarget.ArrayBuffer, this.positionBuffer);
        // The size is in bytes, so two visible markers give 6 floats and 24 bytes.
        GlApi.BufferData<float>(BufferTarget.ArrayBuffer, positionData.Length * 4, positionData, BufferUsage.StaticDraw);

        byte[] colorData = colors.ToArray();
        GlApi.BindBuffer(BufferTarget.ArrayBuffer, this.colorBuffer);
        GlApi.BufferData<byte>(BufferTarget.ArrayBuffer, colorData.Length, colorData, BufferUsage.StaticDraw);

        byte[] opacityData = opacities.ToArray();
        GlApi.BindBuffer(BufferTarget.ArrayBuffer, this.opacityBuffer);
        GlApi.BufferData<byte>(BufferTarget.ArrayBuffer, opacityData.Length, opacityData, BufferUsage.StaticDraw);

        float[] scaleData = scales.ToArray();
        GlApi.BindBuffer(BufferTarget.ArrayBuffer, this.scaleBuffer);
        GlApi.BufferData<float>(BufferTarget.ArrayBuffer, scaleData.Length * 4, scaleData, BufferUsage.StaticDraw);

        byte[] stateData = states.ToArray();
        GlApi.BindBuffer(BufferTarget.ArrayBuffer, this.stateBuffer);
        GlApi.BufferData<byte>(BufferTarget.ArrayBuffer, stateData.Length, stateData, BufferUsage.StaticDraw);

        // The opacity array holds one entry per visible marker, so its length is the vertex count.
        this.vertexCount = opacityData.Length;
        this.isDirty = false;
    }

    private void MarkDirty()
    {
        this.isDirty = true;
    }
}
