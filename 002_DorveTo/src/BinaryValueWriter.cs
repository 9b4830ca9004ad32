/*
 * Serializes an ObjectNode tree into a length-prefixed binary layout through a BinaryWriter.
 * WriteValue runs two passes over the same tree: CalculateSize first caches sizes on container,
 * string, binary and regex nodes, and UTF-8 byte counts on string nodes. WriteNode then writes
 * those cached numbers as prefixes and byte counts, so the tree must not change between the
 * passes. Each element is a signed kind byte, a zero-terminated name, then its payload, and each
 * container ends with a zero byte.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

internal sealed class BinaryValueWriter {
    /// <summary>
    /// Shared by sizing and writing, so the byte counts measured in CalculateSize match the bytes
    /// later encoded.
    /// </summary>
    private static readonly Encoding Utf8 = new UTF8Encoding(false);

    private readonly BinaryWriter writer;
    /// <summary>
    /// Scratch buffer of 256 bytes, allocated on first use and reused for every short string.
    /// </summary>
    private byte[] stringBuffer;
    /// <summary>
    /// Decides how DateTime values are normalized before being turned into milliseconds; the
    /// constructor sets it to UTC.
    /// </summary>
    private DateTimeKind dateKind;

    public BinaryValueWriter(BinaryWriter writer) {
        SetDateKind(DateTimeKind.Utc);
        this.writer = writer;
    }

    public DateTimeKind GetDateKind() {
        return dateKind;
    }

    public void SetDateKind(DateTimeKind kind) {
        dateKind = kind;
    }

    public void Flush() {
        writer.Flush();
    }

    public void Close() {
        writer.Close();
    }

    /// <summary>
    /// Sizing must come first because WriteNode reads the sizes and byte counts that CalculateSize
    /// stores on the nodes.
    /// </summary>
    public void WriteValue(ObjectNode node) {
        CalculateSize(node);
        WriteNode(node);
    }

    private void WriteNode(ObjectNode node) {
        switch (node.GetKind()) {
            case NodeKind.Object: {
                var entries = (EntryCollection)node;
                // The cached size counts this 4-byte field itself, every entry and the closing
                // zero byte.
                writer.Write(entries.GetCalculatedSize());
                foreach (NamedValue entry in entries) {
                    writer.Write((sbyte)entry.Value.GetKind());
                    WriteString((string)entry.Name.Value, entry.Name.GetMaxLength(), null);
                    WriteNode(entry.Value);
                }
                writer.Write((byte)0);
                return;
            }
            case NodeKind.Array: {
                var items = (NodeCollection)node;
                writer.Write(items.GetCalculatedSize());
                ulong index = 0;
                foreach (ObjectNode item in items) {
                    writer.Write((sbyte)item.GetKind());
                    // Array elements are named by their decimal index, so the third item gets the
                    // name "2"; the digit count serves as its byte count.
                    WriteString(index.ToString(CultureInfo.InvariantCulture), NumericHelpers.CountDigits(index), null);
                    WriteNode(item);
                    index++;
                }
                writer.Write((byte)0);
                return;
            }
            case NodeKind.Integer: {
                var value = (BoundValue)node;
                writer.Write(Convert.ToInt32(value.Value, CultureInfo.InvariantCulture));
                return;
            }
            case NodeKind.Long: {
                var value = (BoundValue)node;
                writer.Write(Convert.ToInt64(value.Value, CultureInfo.InvariantCulture));
                return;
            }
            case NodeKind.Number: {
                var value = (BoundValue)node;
                writer.Write(Convert.ToDouble(value.Value, CultureInfo.InvariantCulture));
                return;
            }
            case NodeKind.String: {
                var text = (TypedSetting)node;
                // The prefix is the cached size minus the 4 bytes of the prefix itself; "abc"
                // sized with its prefix is 8, giving 4 for three bytes plus the terminator.
                WriteString((string)text.Value, text.GetMaxLength(), text.GetCalculatedSize() - 4);
                return;
            }
            case NodeKind.Boolean:
                // One byte: true only when the node is the shared True instance, false for any
                // other Boolean node.
                writer.Write(ReferenceEquals(node, BooleanConstants.True));
                return;
            case NodeKind.Date: {
                var value = (BoundValue)node;
                long ticks;
                if (value.Value is DateTime) {
                    var dateTime = (DateTime)value.Value;
                    // UTC and Local convert the value; any other kind setting leaves the DateTime
                    // as given.
                    if (GetDateKind() == DateTimeKind.Utc) {
                        dateTime = dateTime.ToUniversalTime();
                    } else if (GetDateKind() == DateTimeKind.Local) {
                        dateTime = dateTime.ToLocalTime();
                    }
                    ticks = DateConverter.GetUnixMilliseconds(dateTime, false);
                } else {
                    // Offsets are converted from their own UTC time and offset, so the kind
                    // setting has no effect here.
                    var dateTimeOffset = (DateTimeOffset)value.Value;
                    ticks = DateConverter.GetUnixMilliseconds(dateTimeOffset.UtcDateTime, dateTimeOffset.Offset);
                }
                writer.Write(ticks);
                return;
            }
            case NodeKind.Binary: {
                var binary = (BinaryValue)node;
                var data = (byte[])binary.Value;
                // The length covers the data alone; the subtype byte comes after it, which is why
                // sizing adds 5.
                writer.Write(data.Length);
                writer.Write((byte)binary.GetSubtype());
                writer.Write(data);
                return;
            }
            case NodeKind.Oid: {
                var data = (byte[])((BoundValue)node).Value;
                writer.Write(data);
                return;
            }
            case NodeKind.Regex: {
                var regex = (RegexValue)node;
                WriteString((string)regex.GetPattern().Value, regex.GetPattern().GetMaxLength(), null);
                WriteString((string)regex.GetOptions().Value, regex.GetOptions().GetMaxLength(), null);
                return;
            }
            case NodeKind.Undefined:
            case NodeKind.Null:
                // No payload; the parent has already written the kind byte and name.
                return;
            default:
                throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973360668),
                    MessageFormatter.FormatWith(StringResolver.ResolveString(-1973360661), CultureInfo.InvariantCulture, node.GetKind()));
        }
    }

    /// <summary>
    /// Writes an optional int32 prefix, then the encoded text, then a zero terminator; a null text
    /// still gets the terminator.
    /// </summary>
    private void WriteString(string text, int byteCount, int? lengthPrefix) {
        if (lengthPrefix.HasValue) {
            writer.Write(lengthPrefix.GetValueOrDefault());
        }
        WriteEncodedString(text, byteCount);
        writer.Write((byte)0);
    }

    public void WriteEncodedString(string text, int byteCount) {
        if (text == null) {
            return;
        }
        // Up to 256 bytes the shared buffer is used, and exactly byteCount bytes are written, so
        // byteCount must equal the encoded length.
        if (byteCount <= 256) {
            if (stringBuffer == null) {
                stringBuffer = new byte[256];
            }
            Utf8.GetBytes(text, 0, text.Length, stringBuffer, 0);
            writer.Write(stringBuffer, 0, byteCount);
            return;
        }
        // Longer strings get a fresh array from the encoder.
        writer.Write(Utf8.GetBytes(text));
    }

    private int CalculateSize(int stringByteCount) {
        // Encoded bytes plus the zero terminator, used for array index names.
        return stringByteCount + 1;
    }

    private int CalculateSizeWithLength(int stringByteCount, bool includeSize) {
        // 5 is a 4-byte length prefix plus the terminator; 1 is the terminator alone.
        int baseSize = includeSize ? 5 : 1;
        return baseSize + stringByteCount;
    }

    private int CalculateSize(ObjectNode node) {
        switch (node.GetKind()) {
            case NodeKind.Object: {
                var entries = (EntryCollection)node;
                // Starts with the 4-byte size field; each entry adds a kind byte, its name and its
                // value, and the closing zero comes last.
                int size = 4;
                foreach (NamedValue entry in entries) {
                    int entrySize = 1;
                    entrySize += CalculateSize(entry.Name);
                    entrySize += CalculateSize(entry.Value);
                    size += entrySize;
                }
                size++;
                entries.SetCalculatedSize(size);
                return size;
            }
            case NodeKind.Array: {
                var items = (NodeCollection)node;
                int size = 4;
                ulong index = 0;
                foreach (ObjectNode item in items) {
                    size++;
                    // If the digit count for index 0 is 1, an array holding one Integer sizes as 4
                    // + 1 + 2 + 4 + 1 = 12.
                    size += CalculateSize(NumericHelpers.CountDigits(index));
                    size += CalculateSize(item);
                    index++;
                }
                size++;
                items.SetCalculatedSize(size);
                return items.GetCalculatedSize();
            }
            case NodeKind.Integer:
                return 4;
            case NodeKind.Long:
                return 8;
            case NodeKind.Number:
                return 8;
            case NodeKind.String: {
                var text = (TypedSetting)node;
                var value = (string)text.Value;
                // Stores the UTF-8 byte count, 0 for null, which WriteNode later uses as the byte
                // count to write.
                text.SetMaxLength(value != null ? Utf8.GetByteCount(value) : 0);
                // Read-only strings are sized with a length prefix, others with the terminator
                // only.
                text.SetCalculatedSize(CalculateSizeWithLength(text.GetMaxLength(), text.IsReadOnly()));
                return text.GetCalculatedSize();
            }
            case NodeKind.Boolean:
                return 1;
            case NodeKind.Undefined:
            case NodeKind.Null:
                return 0;
            case NodeKind.Date:
                return 8;
            case NodeKind.Binary: {
                var binary = (BinaryValue)node;
                var data = (byte[])binary.Value;
                binary.SetCalculatedSize(5 + data.Length);
                return binary.GetCalculatedSize();
            }
            case NodeKind.Oid:
                return 12;
            case NodeKind.Regex: {
                var regex = (RegexValue)node;
                // A regex has no header of its own; its size is the sum of its pattern and options
                // sizes.
                int size = 0;
                size += CalculateSize(regex.GetPattern());
                size += CalculateSize(regex.GetOptions());
                regex.SetCalculatedSize(size);
                return regex.GetCalculatedSize();
            }
            default:
                throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973360739),
                    MessageFormatter.FormatWith(StringResolver.ResolveString(-1973360661), CultureInfo.InvariantCulture, node.GetKind()));
        }
    }
}
