/*
 * Holds one project's identity, name, index, version, owner, document, two keyed maps and a 4×2
 * integer grid, all in mutable fields.
 */
using System;
using System.Collections.Generic;

internal sealed class ProjectRecord
{
    public Guid Id;
    public string Name;
    public int Index;
    public int Version;
    public DeviceState Owner;
    public DeviceInfo2 Document;
    public readonly Dictionary<Slot2, PairedEntry> Attributes = new Dictionary<Slot2, PairedEntry>();
    public readonly Dictionary<ExtendedSlot, int> Indices = new Dictionary<ExtendedSlot, int>();
    internal int[,] Corners = new int[4, 2];
}
