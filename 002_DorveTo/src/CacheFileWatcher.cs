/*
 * Picks the first existing of two directories, watches it for created and deleted files, and opens
 * each file whose name yields a non-negative key as an input device kept in a SlotMap under that
 * key. OpenDevice queries capability bitmasks, builds a ProjectRecord with axis, hat and button
 * mappings, and drains queued events. ReadEvents turns raw events into button, axis, hat and
 * timestamp updates on the record's Owner state. OnFileDeleted and Dispose close records through
 * CloseDevice, and the IIndexedLookup members read records by slot index, with GetPoint draining
 * new events first.
 */
using System;
using System.IO;

internal sealed partial class CacheFileWatcher : IIndexedLookup
{
    /// <summary>
    /// Hat lookup: the first index (0..2) picks the upper, middle or lower row and the second picks
    /// the left, centre or right column, so [1,1] is Centered and [0,2] is UpRight.
    /// </summary>
    private static readonly HatDirection[,] hatTable = new HatDirection[,]
    {
        { HatDirection.UpLeft, HatDirection.Up, HatDirection.UpRight },
        { HatDirection.Left, HatDirection.Centered, HatDirection.Right },
        { HatDirection.DownLeft, HatDirection.Down, HatDirection.DownRight },
    };

    /// <summary>
    /// Lock held by LoadExisting and OnFileDeleted while they change devices.
    /// </summary>
    private readonly object syncRoot = new object();

    private readonly FileSystemWatcher watcher = new FileSystemWatcher();

    private readonly SlotMap<ProjectRecord> devices = new SlotMap<ProjectRecord>();

    /// <summary>
    /// Set by the first Dispose so that a repeated call does nothing.
    /// </summary>
    private bool disposed;

    private static readonly string primaryDirectory = StringResolver.ResolveString(-1973081743);

    private static readonly string secondaryDirectory = StringResolver.ResolveString(-1973081842);

    public CacheFileWatcher()
    {
        // The primary directory wins when both exist; if neither exists, nothing is watched or
        // loaded, and every lookup returns its default result.
        var directory = Directory.Exists(primaryDirectory) ? primaryDirectory : Directory.Exists(secondaryDirectory) ? secondaryDirectory : string.Empty;
        if (!string.IsNullOrEmpty(directory))
        {
            watcher.Path = directory;
            watcher.Created += this.OnFileCreated;
            watcher.Deleted += this.OnFileDeleted;
            watcher.EnableRaisingEvents = true;
            this.LoadExisting(directory);
        }
    }

    private void LoadExisting(string root)
    {
        lock (syncRoot)
        {
            // Each file in the directory is tried, and files that OpenDevice rejects come back
            // null and are skipped.
            foreach (var path in Directory.GetFiles(root))
            {
                var item = OpenDevice(path);
                if (item is not null)
                {
                    // The record is stored at the slot given by the key parsed from its file name.
                    devices.SetItem(item.DeviceIndex, item);
                }
            }
        }
    }

    /// <summary>
    /// Returns the integer that follows the fixed name prefix, or -1 when the prefix is absent or
    /// the rest does not parse as an int.
    /// </summary>
    private int ParseKey(string fileName)
    {
        if (fileName.StartsWith(StringResolver.ResolveString(-1973081835)) &&
            int.TryParse(fileName.Substring(StringResolver.ResolveString(-1973081835).Length), out var key))
        {
            return key;
        }

        return -1;
    }

    private void OnFileDeleted(object sender, FileSystemEventArgs e)
    {
        lock (syncRoot)
        {
            var name = Path.GetFileName(e.FullPath);
            var key = ParseKey(name);
            // Names without a valid key are ignored, and a key with no stored record does nothing.
            if (key != -1)
            {
                var item = devices.Get(key);
                if (item is not null)
                {
                    CloseDevice(item);
                }
            }
        }
    }

    /// <summary>
    /// Builds 16 bytes: the bus value first, in byte order reversed from BitConverter, then either
    /// vendor, product and version, or the device name when any of those three is zero.
    /// </summary>
    private Guid CreateGuid(ShortQuad id, string identifier)
    {
        var bytes = new byte[16];
        var index = 0;

        var data1 = BitConverter.GetBytes((int)id.Bus);
        bytes[index++] = data1[3];
        bytes[index++] = data1[2];
        bytes[index++] = data1[1];
        bytes[index++] = data1[0];
        // Vendor goes in reversed order and product and version in BitConverter order; each 2-byte
        // value is followed by two zero bytes, which fills bytes 4..15.
        if (id.Vendor != 0 && id.Product != 0 && id.Version != 0)
        {
            var data2 = BitConverter.GetBytes(id.Vendor);
            var data3 = BitConverter.GetBytes(id.Product);
            var data4tail = BitConverter.GetBytes(id.Version);
            bytes[index++] = data2[1];
            bytes[index++] = data2[0];
            bytes[index++] = 0;
            bytes[index++] = 0;
            bytes[index++] = data3[0];
            bytes[index++] = data3[1];
            bytes[index++] = 0;
            bytes[index++] = 0;
            bytes[index++] = data4tail[0];
            bytes[index++] = data4tail[1];
            bytes[index++] = 0;
            bytes[index++] = 0;
        }
        else
        {
            // Copies at most 12 name characters, each truncated to its low byte, into bytes 4..15;
            // for example, the name "Pad" gives 'P', 'a', 'd' and then nine zeros.
            for (var i = 0; i < bytes.Length - index && i < identifier.Length; i++)
            {
                bytes[index + i] = (byte)identifier[i];
            }
        }

        return new Guid(bytes);
    }

    /// <summary>
    /// Reads bit index % 8 of byte index / 8; for example, index 10 tests bit 2 of byte 1.
    /// </summary>
    private static unsafe bool IsBitSet(byte* bits, int index) =>
        (bits[index / 8] & (1 << (index % 8))) != 0;

    /// <summary>
    /// Assigns dense, separate indices in code order: axis codes 16..23 become hat axes, other axis
    /// codes become plain axes, and each set key bit becomes a button. An axis is kept only if its
    /// bit is set and GetAbsoluteInfo succeeds, and its info is stored as the payload. Example:
    /// axis bits 0, 1, 16 and 17 give axes 0 and 1 and hat axes 0 and 1.
    /// </summary>
    private static unsafe void MapCapabilities(
        ProjectRecord item,
        byte* absoluteAxes,
        int absoluteAxisLength,
        byte* keys,
        int keyLength,
        out int axisCount,
        out int buttonCount,
        out int hatAxisCount)
    {
        hatAxisCount = 0;
        buttonCount = 0;
        axisCount = 0;
        // The bound is 64 codes or the bit count of the caller's buffer, whichever is smaller;
        // with 8 bytes both are 64.
        for (var axisCode = (Slot2)0; (int)axisCode < 64 && (int)axisCode < absoluteAxisLength * 8; axisCode = (Slot2)((int)axisCode + 1))
        {
            var shouldStore = true;
            shouldStore &= IsBitSet(absoluteAxes, (int)axisCode);
            shouldStore &= NativeFile.GetAbsoluteInfo(item.Descriptor, axisCode, out NativeViewportInfo info) >= 0;

            if (shouldStore)
            {
                if ((int)axisCode >= 16 && (int)axisCode <= 23)
                {
                    item.Attributes.Add(axisCode, new PairedEntry { Index = hatAxisCount++, Payload = info });
                }
                else
                {
                    item.Attributes.Add(axisCode, new PairedEntry { Index = axisCount++, Payload = info });
                }
            }
        }

        // Keys are capped at 768 codes, which matches the 96-byte mask that OpenDevice passes.
        for (var keyCode = (ExtendedSlot)0; (int)keyCode < 768 && (int)keyCode < keyLength * 8; keyCode = (ExtendedSlot)((int)keyCode + 1))
        {
            if (IsBitSet(keys, (int)keyCode))
            {
                item.Indices.Add(keyCode, buttonCount++);
            }
        }
    }

    /// <summary>
    /// Returns null when the name has no key, the open fails, any query fails, a required bit is
    /// missing, or an exception is thrown before the record is built.
    /// </summary>
    private unsafe ProjectRecord OpenDevice(string path)
    {
        ProjectRecord item = null;
        var key = this.ParseKey(Path.GetFileName(path));
        if (key >= 0)
        {
            var descriptor = -1;
            try
            {
                descriptor = MessageLoop.Open(path, OpenFlags.NonBlock);
                if (descriptor != -1)
                {
                    // These stack buffers exist only for this call; MapCapabilities reads them
                    // before the method returns.
                    byte* header = stackalloc byte[4];
                    byte* stickAxes = stackalloc byte[8];
                    byte* channelMask = stackalloc byte[96];

                    var readSucceeded = true;
                    readSucceeded &= NativeFile.GetBits(descriptor, QueryKind.Sync, 4, (IntPtr)header) >= 0;
                    readSucceeded &= NativeFile.GetBits(descriptor, QueryKind.Absolute, 8, (IntPtr)stickAxes) >= 0;
                    readSucceeded &= NativeFile.GetBits(descriptor, QueryKind.Key, 96, (IntPtr)channelMask) >= 0;
                    // Bits 1 and 3 of the first mask and bits 0 and 1 of the axis mask must all be
                    // set, or the file is not taken as a device.
                    readSucceeded &= IsBitSet(header, 1);
                    readSucceeded &= IsBitSet(header, 3);
                    readSucceeded &= IsBitSet(stickAxes, 0);
                    readSucceeded &= IsBitSet(stickAxes, 1);

                    readSucceeded &= NativeFile.GetName(descriptor, out string identifier) >= 0;
                    readSucceeded &= NativeFile.GetId(descriptor, out ShortQuad identifierBytes) >= 0;
                    if (readSucceeded)
                    {
                        // From here on the record holds the open descriptor, and Owner starts as a
                        // default DeviceState.
                        item = new ProjectRecord()
                        {
                            Descriptor = descriptor,
                            DeviceIndex = key,
                            Owner = default(DeviceState),
                            Name = identifier,
                            Id = this.CreateGuid(identifierBytes, identifier),
                        };
                        MapCapabilities(item, stickAxes, 8, channelMask, 96,
                             out var axisCount,
                             out var buttonCount,
                             out var hatAxisCount);
                        item.Document = new DeviceInfo2(axisCount, buttonCount, hatAxisCount, false);
                        // Consumes events that are already queued, so the stored state reflects
                        // them before the first lookup.
                        this.ReadEvents(item);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Once a record exists it owns the descriptor and CloseDevice closes it later;
                // otherwise the descriptor opened here is closed now.
                if (item is null && descriptor != -1)
                {
                    MessageLoop.Close(descriptor);
                }
            }
        }

        return item;
    }

    /// <summary>
    /// Removes the record from devices, closes its descriptor, and resets it to -1 with default
    /// state and info.
    /// </summary>
    private void CloseDevice(ProjectRecord item)
    {
        this.devices.RemoveKey(item.DeviceIndex);
        MessageLoop.Close(item.Descriptor);
        item.Descriptor = -1;
        item.Owner = default;
        item.Document = default;
    }

    /// <summary>
    /// negative selects the hatTable row and positive selects the column; both must be in 0..2.
    /// </summary>
    private AccessMode ToAccessMode(int negative, int positive) =>
        new AccessMode(hatTable[negative, positive]);

    /// <summary>
    /// Reads up to 32 events per call and repeats until Read returns zero or less, so with the
    /// non-blocking descriptor only queued events are consumed.
    /// </summary>
    private unsafe void ReadEvents(ProjectRecord item)
    {
        var bufferSize = sizeof(RawEvent) * 32;
        var bytesRead = 0L;
        RawEvent* buffer = stackalloc RawEvent[32];

        while (
            (bytesRead = (long)MessageLoop.Read(item.Descriptor, buffer, (UIntPtr)(ulong)bufferSize)) > 0)
        {
            // Each successful read marks both the info and the state as connected.
            item.Document.SetConnected(true);
            item.Owner.SetConnected(true);

            // Integer division drops any trailing partial event in the read.
            var sampleCount = bytesRead / sizeof(RawEvent);
            for (var i = 0; i < sampleCount; i++)
            {
                RawEvent* sample = buffer + i;
                switch (sample->GetEventType())
                {
                    case QueryKind.Key:
                        // Only key codes mapped by MapCapabilities update a button, and a non-zero
                        // value means pressed.
                        if (item.Indices.TryGetValue((ExtendedSlot)(int)sample->Code, out var buttonIndex))
                        {
                            item.Owner.SetButton(buttonIndex, sample->Value != 0);
                        }

                        break;
                    case QueryKind.Absolute:
                        // Unmapped axes and axes whose maximum is not above their minimum are
                        // ignored.
                        if (item.Attributes.TryGetValue((Slot2)(int)sample->Code, out var stickValue) &&
                            stickValue.Payload.Maximum > stickValue.Payload.Minimum)
                        {
                            if (sample->Code >= 16 && sample->Code <= 23)
                            {
                                // Codes 16..23 form four pairs: 16 and 17 give pair 0, and 22 and
                                // 23 give pair 3.
                                var pair = ((int)sample->Code - 16) / 2;
                                // The parity of the hat index decides the component: an even index
                                // sets the column Corners[pair,1], and an odd index sets the row
                                // Corners[pair,0].
                                var role = stickValue.Index & 1;
                                // CompareTo plus one maps a negative, zero or positive value to 0,
                                // 1 or 2; for example, an odd-index value of -5 and an even-index
                                // value of 0 give row 0 and column 1, which is hatTable[0,1] = Up.
                                var sign = sample->Value.CompareTo(0) + 1;
                                switch (role)
                                {
                                    case 0:
                                        item.Corners[pair, 1] = sign;
                                        break;
                                    case 1:
                                        item.Corners[pair, 0] = sign;
                                        break;
                                }

                                // The hat is rebuilt from both stored components, so an update to
                                // one axis keeps the last sign of the other.
                                item.Owner.SetHat(
                                    (ControlId)pair,
                                    this.ToAccessMode(item.Corners[pair, 0], item.Corners[pair, 1]));
                            }
                            else
                            {
                                // Other axes are rescaled from the device's minimum..maximum range
                                // to -32768..32767.
                                item.Owner.SetAxis(
                                    stickValue.Index,
                                    (short)MathHelper.Remap(sample->Value, stickValue.Payload.Minimum, stickValue.Payload.Maximum, -32768, 32767));
                            }
                        }

                        break;
                }

                // The timestamp is updated for every event, whether or not its code was mapped.
                var seconds = (int)((long)sample->Time.Seconds & 0xffffffff);
                // Dividing microseconds by 1000 gives whole milliseconds (250000 becomes 250),
                // which Remap is asked to take from 0..1000 into 0..255 before the value is ORed
                // with the shifted seconds.
                var timestampMilliseconds = (int)sample->Time.Microseconds / 1000;
                var packed = ((seconds & 0xffffff) << 24) |
                             MathHelper.Remap(
                                 timestampMilliseconds,
                                 0,
                                 1000,
                                 0,
                                 255);

                item.Owner.SetTimestamp(packed);
            }
        }
    }

    /// <summary>
    /// 監視に使用した全リソースを解放します。
    /// </summary>
    public void Dispose()
    {
        this.Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// 監視に使用した全リソースを解放します。
    /// </summary>
    /// <param name="disposing">
    /// マネージャーオブジェクトを解放するかどうか。
    /// </param>
    private void Dispose(bool disposing)
    {
        if (!this.disposed)
        {
            // The watcher is disposed first, so no further file callbacks arrive while records are
            // being closed.
            this.watcher.Dispose();

            using (var enumerator = this.devices.CreateEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var item = enumerator.Current;
                    // CloseDevice also removes each record from devices.
                    this.CloseDevice(item);
                }
            }

            this.disposed = true;
        }
    }

    /// <summary>
    /// Drains pending events for the device before returning its state; an empty slot gives a
    /// default DeviceState.
    /// </summary>
    DeviceState IIndexedLookup.GetPoint(int index)
    {
        var item = devices.GetAt(index);
        if (item is not null)
        {
            ReadEvents(item);
            return item.Owner;
        }

        return default;
    }

    /// <summary>
    /// Returns capability counts without reading events, or the default when the slot is empty.
    /// </summary>
    DeviceInfo2 IIndexedLookup.GetItem(int index)
    {
        var item = devices.GetAt(index);
        if (item is not null)
        {
            return item.Document;
        }

        return default;
    }

    /// <summary>
    /// Guid.Empty marks an empty slot.
    /// </summary>
    Guid IIndexedLookup.GetIdentifier(int index)
    {
        var item = devices.GetAt(index);
        if (item is not null)
        {
            return item.Id;
        }

        return Guid.Empty;
    }
}
