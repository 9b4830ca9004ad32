/*
 * Builds per-device snapshots by translating raw device readings through a per-device mapping
 * spec. Each public method fetches the device record from DataAccess by index and, when the device
 * is present, gets its ObjectSpec through GetSpec, which builds the spec once from _idMap and
 * caches it. GetEntry walks the spec entries, reading each source control (axis, hat or button)
 * and writing it to its target axis or button. GetSlot ORs the targets' flags together, and
 * GetLabel returns the spec name.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;

internal sealed class ChannelStateBuilder : ILookupTable
{
    /// <summary>
    /// Supplies the string each ObjectSpec is built from; it is read only when GetSpec first sees a
    /// Guid.
    /// </summary>
    readonly GuidNameTable _idMap = new GuidNameTable();

    /// <summary>
    /// Specs keyed by device Guid. Entries are only ever added, so each spec is built once per Guid
    /// for the life of this builder.
    /// </summary>
    readonly Dictionary<Guid, ObjectSpec> _deviceMap = new Dictionary<Guid, ObjectSpec>();

    public ChannelStateBuilder()
    {
    }

    /// <summary>
    /// An inactive device yields a fresh TileDefinition on which SetActive is never called.
    /// Otherwise the packet is copied and every spec entry is applied in order, converting the
    /// source reading to the target's kind. Source or target kinds not handled below are skipped.
    /// </summary>
    public TileDefinition GetEntry(int deviceIndex)
    {
        DeviceState last = DataAccess.GetSummary(deviceIndex);
        var first = new TileDefinition();

        if (last.IsActive())
        {
            first.SetActive(true);
            first.SetPacket(last.GetPacket());

            ObjectSpec pad = GetSpec(DataAccess.GetIdentifier(deviceIndex));

            foreach (EventEntry lastState in pad.GetEntries())
            {
                DisplayTag source = lastState.Source;

                switch (source.GetKind())
                {
                    case DisplayKind.Axis:

                        source = lastState.Source;
                        int axis = source.GetIndex();

                        short short0 = last.GetAxis(axis);

                        EventValue state = lastState.GetTarget();

                        switch (state.GetKind())
                        {
                            case DisplayKind.Axis:

                                state = lastState.GetTarget();
                                first.SetAxis(state.GetButtons(), short0);
                                break;

                            case DisplayKind.Button:

                                state = lastState.GetTarget();
                                // The button counts as pressed once the magnitude reaches half
                                // scale, short.MaxValue >> 1 = 16383. For example, -20000 gives
                                // 20000 >= 16383 and is pressed, while 10000 is not. The int cast
                                // keeps Math.Abs from overflowing on -32768.
                                first.SetButton(state.GetFlags(), Math.Abs((int)short0) >= short.MaxValue >> 1);
                                break;
                        }

                        break;

                    case DisplayKind.Hat:

                        source = lastState.Source;
                        ControlId hatKey = source.GetKey();

                        AccessMode hatState = last.GetHat(hatKey);
                        // Any HatDirection other than the four handled below leaves this false, so
                        // such an entry reads as released.
                        bool tempOn = false;

                        source = lastState.Source;

                        switch (source.GetExtra())
                        {
                            case HatDirection.Down:
                                tempOn = hatState.IsExtended();
                                break;

                            case HatDirection.Up:
                                tempOn = hatState.IsBasicAccess();
                                break;

                            case HatDirection.Left:
                                tempOn = hatState.IsRestricted();
                                break;

                            case HatDirection.Right:
                                tempOn = hatState.IsAdmin();
                                break;
                        }

                        state = lastState.GetTarget();

                        switch (state.GetKind())
                        {
                            case DisplayKind.Axis:

                                // When on, the target gets full positive deflection. When off, it
                                // gets short.MinValue (-32768) if the target's flags share a bit
                                // with ButtonFlags.AllDirections, and 0 otherwise.
                                short short1 = tempOn ? short.MaxValue : (  (state.GetButtons() & ButtonFlags.AllDirections) != 0 ?  short.MinValue : (short)0 );

                                state = lastState.GetTarget();
                                first.SetAxis(state.GetButtons(), short1);
                                break;

                            case DisplayKind.Button:

                                state = lastState.GetTarget();
                                first.SetButton(state.GetFlags(), tempOn);
                                break;
                        }

                        break;

                    case DisplayKind.Button:

                        source = lastState.Source;
                        int buttonIndex = source.GetNumber();

                        // Only ToggleKind.On counts as pressed.
                        bool pressed = last.GetButton(buttonIndex) == ToggleKind.On;

                        state = lastState.GetTarget();

                        switch(state.GetKind())
                        {
                            case DisplayKind.Axis:

                                // This uses the same on/off-to-axis rule as the hat case above.
                                short shortValue = pressed ? short.MaxValue : ( ( state.GetButtons() & ButtonFlags.AllDirections) != 0 ? short.MinValue : (short)0 );

                                state = lastState.GetTarget();
                                first.SetAxis(state.GetButtons(), shortValue);
                                break;

                            case DisplayKind.Button:

                                state = lastState.GetTarget();
                                first.SetButton(state.GetFlags(), pressed);
                                break;
                        }

                        break;
                }
            }
        }

        return first;
    }

    /// <summary>
    /// A flag appears in the result if any entry's target uses it. The last argument is true when
    /// the spec name differs from a fixed resolved string. A detached device gives
    /// default(EntryDescriptor).
    /// </summary>
    public EntryDescriptor GetSlot(int deviceIndex)
    {
        DeviceInfo2 last = DataAccess.GetRecord(deviceIndex);

        if (last.IsAttached())
        {
            ObjectSpec pad = GetSpec(DataAccess.GetIdentifier(deviceIndex));

            ButtonFlags buttonControlFlags = 0;
            EntryFlags directionControlFlags = 0;

            foreach (EventEntry lastState in pad.GetEntries())
            {
                EventValue state = lastState.GetTarget();

                switch (state.GetKind())
                {
                    case DisplayKind.Axis:

                        ButtonFlags controlFlags = buttonControlFlags;
                        state = lastState.GetTarget();
                        buttonControlFlags = controlFlags | state.GetButtons();
                        break;

                    case DisplayKind.Button:

                        EntryFlags controlFlags2 = directionControlFlags;
                        state = lastState.GetTarget();
                        directionControlFlags = controlFlags2 | state.GetFlags();
                        break;
                }
            }

            return new EntryDescriptor
            (
                EntryKind.GamePad,

                buttonControlFlags,
                directionControlFlags,

                last.IsAttached(),

                pad.Name != StringResolver.ResolveString(-1973085499)
            );
        }

        return default(EntryDescriptor);
    }

    /// <summary>
    /// Returns string.Empty for a detached device.
    /// </summary>
    public string GetLabel(int deviceIndex)
    {
        DeviceInfo2 last = DataAccess.GetRecord(deviceIndex);
        string source = string.Empty;

        if (last.IsAttached())
        {
            ObjectSpec pad = GetSpec(DataAccess.GetIdentifier(deviceIndex));

            source = pad.Name;
        }

        return source;
    }

    public bool IsInRange(int deviceIndex, float idx2, float idx3)
    {
        return false;
    }

    /// <summary>
    /// Every later call for the same Guid returns the cached instance.
    /// </summary>
    ObjectSpec GetSpec(Guid deviceId)
    {
        if (!_deviceMap.ContainsKey(deviceId))
        {
            string unsafePath = _idMap[deviceId];

            var temp = new ObjectSpec(unsafePath);

            _deviceMap.Add(deviceId, temp);
        }

        return _deviceMap[deviceId];
    }
}
