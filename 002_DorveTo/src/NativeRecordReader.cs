using System;
using System.IO;
using System.Text;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// Reads the point records of one LAS point-cloud file (versions 1.0 to 1.4, point formats 0 to
/// 10): the header's record count, scale and offset, then each record's position, classification
/// and colour where the format carries one.
/// </summary>
internal sealed class NativeRecordReader : IDataReader
{
    private readonly BinaryReader reader;
    private readonly long recordCount;
    private readonly string generatingSoftware;
    private readonly bool hasZ;
    private readonly long pointDataOffset;
    private readonly int recordLength;
    private readonly int pointFormat;
    private readonly double scaleX, scaleY, scaleZ;
    private readonly double offsetX, offsetY, offsetZ;
    private long recordsRead;

    public NativeRecordReader(string name)
    {
        reader = new BinaryReader(File.OpenRead(name));
        try
        {
            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "LASF")
                throw new InvalidDataException(name);

            reader.BaseStream.Position = 24;
            byte versionMajor = reader.ReadByte();
            byte versionMinor = reader.ReadByte();
            reader.BaseStream.Position = 58;
            generatingSoftware = Encoding.ASCII.GetString(reader.ReadBytes(32)).TrimEnd('\0', ' ');
            reader.BaseStream.Position = 96;
            pointDataOffset = reader.ReadUInt32();
            reader.BaseStream.Position = 104;
            // The two high bits mark compressed records; the format is in the low six.
            pointFormat = reader.ReadByte() & 0x3F;
            recordLength = reader.ReadUInt16();
            recordCount = reader.ReadUInt32();
            reader.BaseStream.Position = 131;
            scaleX = reader.ReadDouble();
            scaleY = reader.ReadDouble();
            scaleZ = reader.ReadDouble();
            offsetX = reader.ReadDouble();
            offsetY = reader.ReadDouble();
            offsetZ = reader.ReadDouble();
            reader.BaseStream.Position = 211;
            double maxZ = reader.ReadDouble();
            double minZ = reader.ReadDouble();
            // A file whose every height is 0 carries no heights.
            hasZ = maxZ != 0d || minZ != 0d;

            // From 1.4 the 64-bit count holds the records of every format; the legacy one is 0
            // for formats 6 to 10.
            if (versionMajor == 1 && versionMinor >= 4)
            {
                reader.BaseStream.Position = 247;
                ulong count = reader.ReadUInt64();
                if (count > 0)
                    recordCount = (long)count;
            }

            reader.BaseStream.Position = pointDataOffset;
        }
        catch
        {
            reader.Dispose();
            throw;
        }
    }

    public long GetRecordId() => recordCount;

    public bool HasZ() => hasZ;

    public string GetRecordSource() => generatingSoftware.Length == 0 ? null : generatingSoftware;

    public CloudPoint ReadPoint()
    {
        if (recordsRead >= recordCount)
            return null;

        byte[] record = reader.ReadBytes(recordLength);
        if (record.Length < recordLength)
            return null;
        recordsRead++;

        var position = new Vector32(
            BitConverter.ToInt32(record, 0) * scaleX + offsetX,
            BitConverter.ToInt32(record, 4) * scaleY + offsetY,
            BitConverter.ToInt32(record, 8) * scaleZ + offsetZ);

        // Formats 0 to 5 keep the class in the low five bits of byte 15; 6 to 10 in byte 16.
        byte classification = pointFormat <= 5 ? (byte)(record[15] & 0x1F) : record[16];

        int colorAt;
        switch (pointFormat)
        {
            case 2:
                colorAt = 20;
                break;
            case 3:
            case 5:
                colorAt = 28;
                break;
            case 7:
            case 8:
            case 10:
                colorAt = 30;
                break;
            default:
                colorAt = -1;
                break;
        }

        Color? color = null;
        if (colorAt >= 0)
        {
            // 16-bit channels; the high byte is the 8-bit value.
            color = Color.FromRgb(record[colorAt + 1], record[colorAt + 3], record[colorAt + 5]);
        }

        return new CloudPoint(position, classification, color);
    }

    public void ResetReader()
    {
        reader.BaseStream.Position = pointDataOffset;
        recordsRead = 0;
    }

    public void Dispose() => reader.Dispose();
}
