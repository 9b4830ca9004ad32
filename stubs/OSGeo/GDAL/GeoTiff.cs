// Stand-in for GDAL's GTiff driver: reads and writes GeoTIFF through BitMiracle.LibTiff.NET.
// Georeferencing: pixel scale and tie point, or the transformation matrix; the coordinate system as
// an EPSG code of the stand-in's table in the GeoKeys, else as WKT in the citation key. No-data and
// metadata use GDAL's GDAL_NODATA and GDAL_METADATA tags. 8-, 16-, 32- and 64-bit samples, strips or
// tiles, written uncompressed. Own code, written from DorveTo's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BitMiracle.LibTiff.Classic;

namespace OSGeo.GDAL
{
    internal static class GeoTiff
    {
        private const TiffTag GdalMetadataTag = (TiffTag)42112;
        private const int ModelTypeKey = 1024, RasterTypeKey = 1025, CitationKey = 1026, GeographicKey = 2048, ProjectedKey = 3072, VerticalKey = 4096;

        private static readonly object Sync = new object();
        private static Tiff.TiffExtendProc parentExtender;
        private static bool extended;

        public static bool IsTiff(string path)
        {
            var head = new byte[4];
            using (FileStream stream = File.OpenRead(path))
            {
                if (stream.Read(head, 0, 4) < 4)
                {
                    return false;
                }
            }

            return (head[0] == 'I' && head[1] == 'I' && (head[2] == 42 || head[2] == 43) && head[3] == 0)
                   || (head[0] == 'M' && head[1] == 'M' && head[2] == 0 && (head[3] == 42 || head[3] == 43));
        }

        public static Dataset Read(string path, Access access)
        {
            Prepare();
            using (Tiff tiff = Tiff.Open(path, "r") ?? throw new ApplicationException("'" + path + "' not recognized as a supported file format."))
            {
                int width = tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
                int height = tiff.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
                int samples = tiff.GetFieldDefaulted(TiffTag.SAMPLESPERPIXEL)[0].ToInt();
                int bits = tiff.GetFieldDefaulted(TiffTag.BITSPERSAMPLE)[0].ToInt();
                var format = (SampleFormat)tiff.GetFieldDefaulted(TiffTag.SAMPLEFORMAT)[0].ToInt();
                bool planar = (PlanarConfig)tiff.GetFieldDefaulted(TiffTag.PLANARCONFIG)[0].ToInt() == PlanarConfig.SEPARATE;
                var photometric = (Photometric)(tiff.GetField(TiffTag.PHOTOMETRIC)?[0].ToInt() ?? (int)Photometric.MINISBLACK);
                DataType type = TypeOf(bits, format);

                var dataset = new Dataset(path, access, width, height);
                for (int b = 0; b < samples; b++)
                {
                    dataset.Bands.Add(new Band(dataset, type, Interpretation(photometric, b)));
                }

                dataset.Loader = loading =>
                {
                    using (Tiff cells = Tiff.Open(path, "r") ?? throw new ApplicationException("Cannot reopen " + path))
                    {
                        ReadCells(cells, loading, samples, bits / 8, planar);
                    }
                };
                ReadGeoreference(tiff, dataset);
                if (tiff.GetField(TiffTag.GDAL_NODATA) is FieldValue[] noData
                    && double.TryParse(Text(noData), NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                {
                    dataset.Bands.ForEach(band => band.NoData = value);
                }

                if (tiff.GetField(GdalMetadataTag) is FieldValue[] metadata)
                {
                    ReadMetadata(Text(metadata), dataset);
                }

                return dataset;
            }
        }

        public static void Write(Dataset dataset)
        {
            Prepare();
            dataset.Load();
            string folder = Path.GetDirectoryName(Path.GetFullPath(dataset.Path));
            Directory.CreateDirectory(folder);
            using (Tiff tiff = Tiff.Open(dataset.Path, "w") ?? throw new ApplicationException("Attempt to create new tiff file `" + dataset.Path + "' failed"))
            {
                DataType type = dataset.Bands[0].DataType;
                int size = SizeOf(type);
                int samples = dataset.Bands.Count;
                bool rgb = samples >= 3 && dataset.Bands[0].ColorInterpretation == ColorInterp.GCI_RedBand;
                tiff.SetField(TiffTag.IMAGEWIDTH, dataset.Width);
                tiff.SetField(TiffTag.IMAGELENGTH, dataset.Height);
                tiff.SetField(TiffTag.SAMPLESPERPIXEL, samples);
                tiff.SetField(TiffTag.BITSPERSAMPLE, size * 8);
                tiff.SetField(TiffTag.SAMPLEFORMAT, FormatOf(type));
                tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                tiff.SetField(TiffTag.PHOTOMETRIC, rgb ? Photometric.RGB : Photometric.MINISBLACK);
                tiff.SetField(TiffTag.COMPRESSION, Compression.NONE);
                tiff.SetField(TiffTag.ROWSPERSTRIP, Math.Max(1, 8192 / Math.Max(1, dataset.Width * samples * size)));
                int extra = samples - (rgb ? 3 : 1);
                if (extra > 0)
                {
                    tiff.SetField(TiffTag.EXTRASAMPLES, extra, new short[extra]);
                }

                WriteGeoreference(tiff, dataset);
                double? noData = dataset.Bands[0].NoData;
                if (noData.HasValue)
                {
                    tiff.SetField(TiffTag.GDAL_NODATA, Band.Format(noData.Value));
                }

                string metadata = WriteMetadata(dataset);
                if (metadata != null)
                {
                    tiff.SetField(GdalMetadataTag, metadata);
                }

                var line = new byte[dataset.Width * samples * size];
                for (int row = 0; row < dataset.Height; row++)
                {
                    for (int column = 0; column < dataset.Width; column++)
                    {
                        for (int b = 0; b < samples; b++)
                        {
                            Encode(dataset.Bands[b].Values[(long)row * dataset.Width + column], type, line, (column * samples + b) * size);
                        }
                    }

                    if (!tiff.WriteScanline(line, row))
                    {
                        throw new ApplicationException("Failed to write row " + row + " of " + dataset.Path);
                    }
                }
            }
        }

        /// <summary>Registers GDAL's metadata tag with LibTiff once and silences its warnings.</summary>
        private static void Prepare()
        {
            lock (Sync)
            {
                if (extended)
                {
                    return;
                }

                Tiff.SetErrorHandler(new QuietHandler());
                parentExtender = Tiff.SetTagExtender(tiff =>
                {
                    TiffFieldInfo[] fields =
                    {
                        new TiffFieldInfo(TiffTag.GEOTIFF_MODELPIXELSCALETAG, -1, -1, TiffType.DOUBLE, FieldBit.Custom, false, true, "ModelPixelScale"),
                        new TiffFieldInfo(TiffTag.GEOTIFF_MODELTIEPOINTTAG, -1, -1, TiffType.DOUBLE, FieldBit.Custom, false, true, "ModelTiepoint"),
                        new TiffFieldInfo(TiffTag.GEOTIFF_MODELTRANSFORMATIONTAG, -1, -1, TiffType.DOUBLE, FieldBit.Custom, false, true, "ModelTransformation"),
                        new TiffFieldInfo(TiffTag.GEOTIFF_GEOKEYDIRECTORYTAG, -1, -1, TiffType.SHORT, FieldBit.Custom, false, true, "GeoKeyDirectory"),
                        new TiffFieldInfo(TiffTag.GEOTIFF_GEOASCIIPARAMSTAG, -1, -1, TiffType.ASCII, FieldBit.Custom, false, false, "GeoASCIIParams"),
                        new TiffFieldInfo(TiffTag.GDAL_NODATA, -1, -1, TiffType.ASCII, FieldBit.Custom, true, false, "GDALNoData"),
                        new TiffFieldInfo(GdalMetadataTag, -1, -1, TiffType.ASCII, FieldBit.Custom, true, false, "GDALMetadata"),
                    };
                    tiff.MergeFieldInfo(fields, fields.Length);
                    parentExtender?.Invoke(tiff);
                });
                extended = true;
            }
        }

        private sealed class QuietHandler : TiffErrorHandler
        {
            public override void WarningHandler(Tiff tif, string method, string format, params object[] args)
            {
            }

            public override void WarningHandlerExt(Tiff tif, object clientData, string method, string format, params object[] args)
            {
            }

            public override void ErrorHandler(Tiff tif, string method, string format, params object[] args)
            {
            }

            public override void ErrorHandlerExt(Tiff tif, object clientData, string method, string format, params object[] args)
            {
            }
        }

        private static void ReadCells(Tiff tiff, Dataset dataset, int samples, int size, bool planar)
        {
            DataType type = dataset.Bands[0].DataType;
            int planes = planar ? samples : 1;
            int perPixel = planar ? 1 : samples;
            if (tiff.IsTiled())
            {
                int tileWidth = tiff.GetField(TiffTag.TILEWIDTH)[0].ToInt();
                int tileHeight = tiff.GetField(TiffTag.TILELENGTH)[0].ToInt();
                var buffer = new byte[tiff.TileSize()];
                for (int plane = 0; plane < planes; plane++)
                {
                    for (int y = 0; y < dataset.Height; y += tileHeight)
                    {
                        for (int x = 0; x < dataset.Width; x += tileWidth)
                        {
                            Check(tiff.ReadTile(buffer, 0, x, y, 0, (short)plane) >= 0, dataset.Path);
                            for (int row = 0; row < tileHeight && y + row < dataset.Height; row++)
                            {
                                Store(dataset, buffer, row * tileWidth * perPixel * size, y + row, x, Math.Min(tileWidth, dataset.Width - x), plane, perPixel, size, type);
                            }
                        }
                    }
                }

                return;
            }

            var line = new byte[tiff.ScanlineSize()];
            for (int plane = 0; plane < planes; plane++)
            {
                for (int row = 0; row < dataset.Height; row++)
                {
                    Check(tiff.ReadScanline(line, row, (short)plane), dataset.Path);
                    Store(dataset, line, 0, row, 0, dataset.Width, plane, perPixel, size, type);
                }
            }
        }

        private static void Store(Dataset dataset, byte[] buffer, int offset, int row, int x, int count, int plane, int perPixel, int size, DataType type)
        {
            for (int column = 0; column < count; column++)
            {
                for (int s = 0; s < perPixel; s++)
                {
                    dataset.Bands[plane + s].Values[(long)row * dataset.Width + x + column] = Decode(buffer, offset + (column * perPixel + s) * size, type);
                }
            }
        }

        private static void Check(bool ok, string path)
        {
            if (!ok)
            {
                throw new ApplicationException("TIFFReadEncodedStrip/Tile() failed: " + path);
            }
        }

        private static double Decode(byte[] buffer, int offset, DataType type)
        {
            switch (type)
            {
                case DataType.GDT_Byte: return buffer[offset];
                case DataType.GDT_Int8: return (sbyte)buffer[offset];
                case DataType.GDT_UInt16: return BitConverter.ToUInt16(buffer, offset);
                case DataType.GDT_Int16: return BitConverter.ToInt16(buffer, offset);
                case DataType.GDT_UInt32: return BitConverter.ToUInt32(buffer, offset);
                case DataType.GDT_Int32: return BitConverter.ToInt32(buffer, offset);
                case DataType.GDT_Float32: return BitConverter.ToSingle(buffer, offset);
                default: return BitConverter.ToDouble(buffer, offset);
            }
        }

        private static void Encode(double value, DataType type, byte[] buffer, int offset)
        {
            byte[] bytes;
            switch (type)
            {
                case DataType.GDT_Byte: buffer[offset] = (byte)value; return;
                case DataType.GDT_Int8: buffer[offset] = (byte)(sbyte)value; return;
                case DataType.GDT_UInt16: bytes = BitConverter.GetBytes((ushort)value); break;
                case DataType.GDT_Int16: bytes = BitConverter.GetBytes((short)value); break;
                case DataType.GDT_UInt32: bytes = BitConverter.GetBytes((uint)value); break;
                case DataType.GDT_Int32: bytes = BitConverter.GetBytes((int)value); break;
                case DataType.GDT_Float32: bytes = BitConverter.GetBytes((float)value); break;
                default: bytes = BitConverter.GetBytes(value); break;
            }

            Array.Copy(bytes, 0, buffer, offset, bytes.Length);
        }

        private static DataType TypeOf(int bits, SampleFormat format)
        {
            bool signed = format == SampleFormat.INT;
            switch (bits)
            {
                case 8 when format != SampleFormat.IEEEFP: return signed ? DataType.GDT_Int8 : DataType.GDT_Byte;
                case 16 when format != SampleFormat.IEEEFP: return signed ? DataType.GDT_Int16 : DataType.GDT_UInt16;
                case 32: return format == SampleFormat.IEEEFP ? DataType.GDT_Float32 : signed ? DataType.GDT_Int32 : DataType.GDT_UInt32;
                case 64 when format == SampleFormat.IEEEFP: return DataType.GDT_Float64;
                default: throw new ApplicationException("Unsupported TIFF sample layout: " + bits + " bits, format " + format);
            }
        }

        internal static int SizeOf(DataType type)
        {
            switch (type)
            {
                case DataType.GDT_Byte:
                case DataType.GDT_Int8: return 1;
                case DataType.GDT_UInt16:
                case DataType.GDT_Int16: return 2;
                case DataType.GDT_Float64: return 8;
                default: return 4;
            }
        }

        private static SampleFormat FormatOf(DataType type) =>
            type == DataType.GDT_Float32 || type == DataType.GDT_Float64 ? SampleFormat.IEEEFP
            : type == DataType.GDT_Int8 || type == DataType.GDT_Int16 || type == DataType.GDT_Int32 ? SampleFormat.INT
            : SampleFormat.UINT;

        private static ColorInterp Interpretation(Photometric photometric, int band)
        {
            switch (photometric)
            {
                case Photometric.RGB:
                    return band < 3 ? ColorInterp.GCI_RedBand + band : band == 3 ? ColorInterp.GCI_AlphaBand : ColorInterp.GCI_Undefined;
                case Photometric.PALETTE:
                    return band == 0 ? ColorInterp.GCI_PaletteIndex : ColorInterp.GCI_Undefined;
                default:
                    return band == 0 ? ColorInterp.GCI_GrayIndex : ColorInterp.GCI_Undefined;
            }
        }

        private static string Text(FieldValue[] value) => value.Last().ToString().TrimEnd('\0');

        private static double[] Doubles(Tiff tiff, TiffTag tag) => tiff.GetField(tag)?.Last().ToDoubleArray();

        private static void ReadGeoreference(Tiff tiff, Dataset dataset)
        {
            var keys = new Dictionary<int, object>();
            short[] directory = tiff.GetField(TiffTag.GEOTIFF_GEOKEYDIRECTORYTAG)?.Last().ToShortArray();
            string ascii = tiff.GetField(TiffTag.GEOTIFF_GEOASCIIPARAMSTAG) is FieldValue[] asciiValue ? Text(asciiValue) : string.Empty;
            for (int i = 4; directory != null && i + 3 < directory.Length; i += 4)
            {
                int location = (ushort)directory[i + 1];
                int count = directory[i + 2];
                int offset = (ushort)directory[i + 3];
                if (location == 0)
                {
                    keys[directory[i]] = offset;
                }
                else if (location == (int)TiffTag.GEOTIFF_GEOASCIIPARAMSTAG && offset + count <= ascii.Length)
                {
                    keys[directory[i]] = ascii.Substring(offset, count).TrimEnd('|', '\0');
                }
            }

            double[] scale = Doubles(tiff, TiffTag.GEOTIFF_MODELPIXELSCALETAG);
            double[] tie = Doubles(tiff, TiffTag.GEOTIFF_MODELTIEPOINTTAG);
            double[] matrix = Doubles(tiff, TiffTag.GEOTIFF_MODELTRANSFORMATIONTAG);
            if (scale != null && tie != null && scale.Length >= 2 && tie.Length >= 6)
            {
                dataset.Transform = new[] { tie[3] - tie[0] * scale[0], scale[0], 0, tie[4] + tie[1] * scale[1], 0, -scale[1] };
            }
            else if (matrix != null && matrix.Length >= 8)
            {
                dataset.Transform = new[] { matrix[3], matrix[0], matrix[1], matrix[7], matrix[4], matrix[5] };
            }

            // A point-registered raster's coordinates name cell centres; GDAL's transform names corners.
            if (keys.TryGetValue(RasterTypeKey, out object rasterType) && (int)rasterType == 2)
            {
                double[] t = dataset.Transform;
                dataset.Transform = new[] { t[0] - 0.5 * t[1] - 0.5 * t[2], t[1], t[2], t[3] - 0.5 * t[4] - 0.5 * t[5], t[4], t[5] };
            }

            string horizontal = null;
            foreach (int key in new[] { ProjectedKey, GeographicKey })
            {
                if (horizontal == null && keys.TryGetValue(key, out object code) && code is int epsg && epsg > 0 && epsg != 32767)
                {
                    horizontal = OSR.EpsgTable.GetWkt(epsg);
                }
            }

            if (horizontal == null && keys.TryGetValue(CitationKey, out object citation) && citation is string text)
            {
                text = text.StartsWith("ESRI PE String = ", StringComparison.Ordinal) ? text.Substring(17) : text;
                try
                {
                    horizontal = OSR.SpatialReference.FromDefinition(text).ToString();
                }
                catch (ApplicationException)
                {
                    // A citation that is no WKT names nothing this stand-in can use.
                }
            }

            if (horizontal != null && keys.TryGetValue(VerticalKey, out object vertical) && vertical is int verticalCode && OSR.EpsgTable.GetWkt(verticalCode) != null)
            {
                OSR.WktNode horizontalPart = OSR.WktNode.Parse(horizontal);
                OSR.WktNode verticalPart = OSR.WktNode.Parse(OSR.EpsgTable.GetWkt(verticalCode));
                horizontal = new OSR.WktNode("COMPD_CS", false, OSR.WktNode.Leaf(horizontalPart.ChildValue(0) + " + " + verticalPart.ChildValue(0)),
                    horizontalPart, verticalPart).ToString();
            }

            dataset.Projection = horizontal ?? string.Empty;
        }

        private static void WriteGeoreference(Tiff tiff, Dataset dataset)
        {
            double[] t = dataset.Transform;
            if (t.SequenceEqual(new double[] { 0, 1, 0, 0, 0, 1 }) && dataset.Projection.Length == 0)
            {
                return;
            }

            if (t[2] == 0 && t[4] == 0)
            {
                tiff.SetField(TiffTag.GEOTIFF_MODELPIXELSCALETAG, 3, new[] { t[1], -t[5], 0.0 });
                tiff.SetField(TiffTag.GEOTIFF_MODELTIEPOINTTAG, 6, new[] { 0.0, 0.0, 0.0, t[0], t[3], 0.0 });
            }
            else
            {
                tiff.SetField(TiffTag.GEOTIFF_MODELTRANSFORMATIONTAG, 16, new[] { t[1], t[2], 0, t[0], t[4], t[5], 0, t[3], 0, 0, 0, 0, 0, 0, 0, 1.0 });
            }

            var keys = new SortedDictionary<int, int> { [RasterTypeKey] = 1 };
            string ascii = string.Empty;
            if (dataset.Projection.Length > 0)
            {
                var reference = new OSR.SpatialReference(dataset.Projection);
                keys[ModelTypeKey] = reference.IsProjected() == 1 ? 1 : reference.IsGeographic() == 1 ? 2 : reference.IsGeocentric() == 1 ? 3 : 32767;
                OSR.WktNode horizontal = reference.Horizontal();
                string authority = horizontal?.Child("AUTHORITY")?.ChildValue(0);
                if (authority == "EPSG" && int.TryParse(horizontal.Child("AUTHORITY").ChildValue(1), out int code) && OSR.EpsgTable.GetWkt(code) != null)
                {
                    keys[reference.IsProjected() == 1 ? ProjectedKey : GeographicKey] = code;
                }
                else
                {
                    ascii = dataset.Projection + "|";
                    keys[CitationKey] = -1;
                }

                if (reference.Vertical()?.Child("AUTHORITY") is OSR.WktNode verticalAuthority && int.TryParse(verticalAuthority.ChildValue(1), out int verticalCode))
                {
                    keys[VerticalKey] = verticalCode;
                }
            }

            var directory = new List<short> { 1, 1, 0, (short)keys.Count };
            foreach (KeyValuePair<int, int> key in keys)
            {
                bool text = key.Value == -1;
                directory.AddRange(new[] { (short)key.Key, (short)(text ? (int)TiffTag.GEOTIFF_GEOASCIIPARAMSTAG : 0), (short)(text ? ascii.Length : 1), (short)(text ? 0 : key.Value) });
            }

            tiff.SetField(TiffTag.GEOTIFF_GEOKEYDIRECTORYTAG, directory.Count, directory.ToArray());
            if (ascii.Length > 0)
            {
                tiff.SetField(TiffTag.GEOTIFF_GEOASCIIPARAMSTAG, ascii);
            }
        }

        private static void ReadMetadata(string xml, Dataset dataset)
        {
            try
            {
                foreach (XElement item in XElement.Parse(xml).Elements("Item"))
                {
                    if (!string.IsNullOrEmpty((string)item.Attribute("domain")) || !string.IsNullOrEmpty((string)item.Attribute("role")))
                    {
                        continue;
                    }

                    string name = (string)item.Attribute("name");
                    if (int.TryParse((string)item.Attribute("sample"), out int sample))
                    {
                        dataset.GetRasterBand(sample + 1)?.Metadata.Add(name, item.Value);
                    }
                    else if (name != null)
                    {
                        dataset.Metadata[name] = item.Value;
                    }
                }
            }
            catch (System.Xml.XmlException)
            {
                // Unreadable metadata is skipped, as GDAL does.
            }
        }

        private static string WriteMetadata(Dataset dataset)
        {
            var root = new XElement("GDALMetadata",
                dataset.Metadata.Select(m => new XElement("Item", new XAttribute("name", m.Key), m.Value)),
                dataset.Bands.SelectMany((band, index) => band.Metadata.Select(m =>
                    new XElement("Item", new XAttribute("name", m.Key), new XAttribute("sample", index), m.Value))));
            return root.HasElements ? root.ToString() : null;
        }
    }
}
