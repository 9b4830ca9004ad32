/*
 * Builds the list of screen entries from the display device's connectors through DrmNative. Each
 * connector that is connected, has at least one mode, and has a matching encoder and controller
 * becomes a NativeBuffer2 wrapped in a ScreenCell. Refresh, which the constructor runs, clears the
 * list and rebuilds it under a lock, placing entries side by side from x = 0 and making the first
 * one current. MatchItem and IsValid apply a mode to an entry's connector through
 * DrmNative.SetCrtc and report success when it returns 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

internal sealed class ItemRegistry : ItemLookupBase
{
    /// <summary>
    /// Device handle passed to every DrmNative call.
    /// </summary>
    private readonly int device;
    /// <summary>
    /// Maps each entry's buffer.GetLength() to its index in itemList, so a repeated key replaces
    /// the earlier entry instead of adding a new one.
    /// </summary>
    private readonly Dictionary<int, int> indices;

    public ItemRegistry(int device)
    {
        indices = new Dictionary<int, int>();
        this.device = device;
        Refresh(device);
    }

    /// <summary>
    /// Returns true when at least one buffer was created, and fills buffers, if given, in connector
    /// order. A connector is freed unless its buffer was both created and stored. Exceptions while
    /// creating a buffer are swallowed and count as failure.
    /// </summary>
    internal static unsafe bool CollectItems(int device, List<NativeBuffer2> buffers)
    {
        bool found = false;
        if (buffers != null)
        {
            buffers.Clear();
        }

        ResourceList* resources = (ResourceList*)(void*)DrmNative.GetResources(device);
        if (resources == null)
        {
            return false;
        }

        DataHeader* header = null;
        for (int index = 0; index < resources->ConnectorCount; index++)
        {
            header = (DataHeader*)(void*)DrmNative.GetConnector(device, resources->Connectors[index]);
            if (header != null)
            {
                bool created = false;
                NativeBuffer2 buffer = null;
                try
                {
                    // Only connectors reported as connected and having one or more modes are
                    // considered.
                    if (header->Connection == ConnectorState.Connected && header->ModeCount > 0)
                    {
                        created = TryCreateBuffer(device, header, out buffer);
                        found |= created;
                    }
                }
                catch (Exception)
                {
                }

                if (created && buffers != null)
                {
                    buffers.Add(buffer);
                }
                else
                {
                    DrmNative.FreeConnector((IntPtr)header);
                    header = null;
                }
            }
        }
        return found;
    }

    /// <summary>
    /// Clearing and refilling happen inside a single lock(this) block, so other code locking the
    /// same instance never sees a half-built list.
    /// </summary>
    private void Refresh(int device)
    {
        lock (this)
        {
            itemList.Clear();
            indices.Clear();
            List<NativeBuffer2> buffers = new List<NativeBuffer2>();
            if (CollectItems(device, buffers))
            {
                foreach (NativeBuffer2 buffer in buffers)
                {
                    AddItem(buffer);
                }
            }
        }
    }

    /// <summary>
    /// Scans the connector's encoders for the one whose Width equals header-&gt;EncoderId.
    /// Candidates that don't match are freed, the match is returned unfreed, and null means nothing
    /// matched.
    /// </summary>
    private static unsafe GlyphMetrics* FindEncoder(int device, DataHeader* header)
    {
        GlyphMetrics* encoder = null;
        for (int index = 0; index < header->EncoderCount && encoder == null; index++)
        {
            GlyphMetrics* candidate = (GlyphMetrics*)(void*)DrmNative.GetEncoder(device, header->Encoders[index]);
            if (candidate != null)
            {
                if (candidate->Width == header->EncoderId)
                {
                    encoder = candidate;
                }
                else
                {
                    DrmNative.FreeEncoder((IntPtr)candidate);
                }
            }
        }
        return encoder;
    }

    /// <summary>
    /// Fetches the controller for encoder-&gt;BearingX. TryCreateBuffer treats a null result as
    /// failure.
    /// </summary>
    private static unsafe BufferHeader* FindController(int device, GlyphMetrics* encoder)
    {
        return (BufferHeader*)(void*)DrmNative.GetCrtc(device, encoder->BearingX);
    }

    /// <summary>
    /// Fills viewports with one entry per mode. current is set to the header's active mode when
    /// ModeValid is nonzero, and to the first mode otherwise.
    /// </summary>
    private static unsafe void ReadViewports(NativeBuffer2 buffer, Viewport[] viewports, out Viewport current)
    {
        for (int count = buffer.GetDataPointer()->ModeCount, index = 0; index < count; index++)
        {
            FontHeader* mode = buffer.GetDataPointer()->Modes + index;
            if (mode == null)
            {
                continue;
            }
            viewports[index] = ToViewport(mode);
        }

        if (buffer.GetHeaderPointer()->ModeValid != 0)
        {
            // The mode is copied to a local so its address can be passed to ToViewport.
            FontHeader activeMode = buffer.GetHeaderPointer()->Mode;
            current = ToViewport(&activeMode);
            return;
        }
        current = ToViewport(buffer.GetDataPointer()->Modes);
    }

    /// <summary>
    /// Places a new entry to the right of the last one, and all entries share y = 0. For example,
    /// if the first entry has width 1920, the second starts at x = 1920.
    /// </summary>
    private Rectangle NextBounds(Viewport viewport)
    {
        int left = itemList.Count != 0 ? itemList[itemList.Count - 1].GetBounds().Right : 0;
        return new Rectangle(left, 0, viewport.Width, viewport.Height);
    }

    /// <summary>
    /// A new key is appended at the end of itemList, and a known key overwrites its slot in place.
    /// </summary>
    private void Store(NativeBuffer2 buffer, ScreenCell cell)
    {
        if (!indices.ContainsKey(buffer.GetLength()))
        {
            indices.Add(buffer.GetLength(), itemList.Count);
        }

        int index = indices[buffer.GetLength()];
        if (index >= itemList.Count)
        {
            itemList.Add(cell);
            return;
        }
        itemList[index] = cell;
    }

    /// <summary>
    /// Succeeds only when both an encoder and a controller are found. The new NativeBuffer2 takes
    /// the connector, encoder and controller pointers.
    /// </summary>
    private static unsafe bool TryCreateBuffer(int device, DataHeader* header, out NativeBuffer2 buffer)
    {
        buffer = null;
        GlyphMetrics* encoder = FindEncoder(device, header);
        if (encoder == null)
        {
            return false;
        }

        BufferHeader* controller = FindController(device, encoder);
        if (controller == null)
        {
            return false;
        }

        buffer = new NativeBuffer2(device, (IntPtr)header, (IntPtr)encoder, (IntPtr)controller);
        return true;
    }

    private unsafe void AddItem(NativeBuffer2 buffer)
    {
        Viewport[] viewports = new Viewport[buffer.GetDataPointer()->ModeCount];
        Viewport current;
        ReadViewports(buffer, viewports, out current);
        // The first entry added after a refresh becomes currentItem. Its bounds are computed
        // before Store, from the last entry already in the list.
        bool isFirst = itemList.Count == 0;
        ScreenCell cell = new ScreenCell(current, isFirst, viewports, NextBounds(current), buffer);
        if (isFirst)
        {
            currentItem = cell;
        }
        Store(buffer, cell);
    }

    private static unsafe Viewport ToViewport(FontHeader* mode)
    {
        return new Viewport(0, 0, mode->DisplayWidth, mode->IndexToLocFormat, 32, (float)mode->CheckSumAdjustment);
    }

    /// <summary>
    /// Compares only width and height, so among modes of the same size the first one listed is
    /// returned. Returns null when no mode fits.
    /// </summary>
    private static unsafe FontHeader* FindMode(NativeBuffer2 buffer, Viewport viewport)
    {
        for (int index = 0; index < buffer.GetDataPointer()->ModeCount; index++)
        {
            FontHeader* mode = buffer.GetDataPointer()->Modes + index;
            if (mode != null && mode->DisplayWidth == viewport.Width && mode->IndexToLocFormat == viewport.Height)
            {
                return mode;
            }
        }
        return null;
    }

    /// <summary>
    /// Sets the entry's connector to the mode matching viewport. When no mode matches, SetCrtc is
    /// not called and false is returned.
    /// </summary>
    public override unsafe bool MatchItem(ScreenCell cell, Viewport viewport)
    {
        NativeBuffer2 buffer = (NativeBuffer2)cell.tag;
        FontHeader* mode = FindMode(buffer, viewport);
        int connectorId = buffer.GetDataPointer()->ConnectorId;
        return mode != null && DrmNative.SetCrtc(device, buffer.GetLength(), 0, 0, 0, &connectorId, 1, mode) == 0;
    }

    /// <summary>
    /// Applies the mode held in buffer.Category to the connector and returns true when SetCrtc
    /// returns 0.
    /// </summary>
    public override unsafe bool IsValid(ScreenCell cell)
    {
        NativeBuffer2 buffer = (NativeBuffer2)cell.tag;
        FontHeader originalMode = buffer.Category;
        int connectorId = buffer.GetDataPointer()->ConnectorId;
        return DrmNative.SetCrtc(device, buffer.GetLength(), 0, 0, 0, &connectorId, 1, &originalMode) == 0;
    }
}
