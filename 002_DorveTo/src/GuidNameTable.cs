using System;
using System.Collections.Generic;

/// <summary>
/// Gamepad mapping texts keyed by device guid, in the form ObjectSpec parses (guid, name, then
/// key:binding pairs). The built-in mappings are hidden strings that this source does not hold,
/// so the table starts empty and a guid without a mapping throws KeyNotFoundException.
/// </summary>
internal sealed class GuidNameTable
{
    private readonly Dictionary<Guid, string> mappings = new Dictionary<Guid, string>();

    public string this[Guid deviceId] => mappings[deviceId];
}
