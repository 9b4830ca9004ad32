// Stand-in for netDxf (a DXF library no registry serves): vectors, AutoCAD colour indexes and
// lineweights, the header's version and units, layers and the active viewport. Own code, written
// from DorveTo's calls and the DXF format's group codes.
using System;
using System.Collections.Generic;

namespace netDxf
{
    public struct Vector2 : IEquatable<Vector2>
    {
        public Vector2(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public static bool operator ==(Vector2 a, Vector2 b) => a.Equals(b);

        public static bool operator !=(Vector2 a, Vector2 b) => !a.Equals(b);

        public bool Equals(Vector2 other) => X == other.X && Y == other.Y;

        public override bool Equals(object obj) => obj is Vector2 other && Equals(other);

        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
    }

    public struct Vector3 : IEquatable<Vector3>
    {
        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public static bool operator ==(Vector3 a, Vector3 b) => a.Equals(b);

        public static bool operator !=(Vector3 a, Vector3 b) => !a.Equals(b);

        public bool Equals(Vector3 other) => X == other.X && Y == other.Y && Z == other.Z;

        public override bool Equals(object obj) => obj is Vector3 other && Equals(other);

        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
    }

    /// <summary>DXF lineweights in hundredths of a millimetre (group code 370).</summary>
    public enum Lineweight : short
    {
        Default = -3,
        ByBlock = -2,
        ByLayer = -1,
        W0 = 0,
        W5 = 5,
        W9 = 9,
        W13 = 13,
        W15 = 15,
        W18 = 18,
        W20 = 20,
        W25 = 25,
        W30 = 30,
        W35 = 35,
        W40 = 40,
        W50 = 50,
        W53 = 53,
        W60 = 60,
        W70 = 70,
        W80 = 80,
        W90 = 90,
        W100 = 100,
        W106 = 106,
        W120 = 120,
        W140 = 140,
        W158 = 158,
        W200 = 200,
        W211 = 211,
    }

    /// <summary>An AutoCAD colour index (0 by block, 256 by layer, 1-255 colours), with a true colour
    /// when one was given.</summary>
    public class AciColor
    {
        private static readonly byte[][] Palette = BuildPalette();
        private readonly byte r, g, b;

        /// <summary>The true colour, with the nearest index for readers that know no true colour.</summary>
        public AciColor(byte r, byte g, byte b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            UseTrueColor = true;
            Index = Nearest(r, g, b);
        }

        internal AciColor(short index)
        {
            Index = index;
            byte[] rgb = Palette[index >= 1 && index <= 255 ? index : 7];
            r = rgb[0];
            g = rgb[1];
            b = rgb[2];
        }

        public static AciColor ByLayer => new AciColor(256);

        internal short Index { get; }

        internal bool UseTrueColor { get; }

        public bool IsByLayer => Index == 256 && !UseTrueColor;

        internal bool IsByBlock => Index == 0 && !UseTrueColor;

        public byte R => r;

        public byte G => g;

        public byte B => b;

        internal int TrueColor => (r << 16) | (g << 8) | b;

        internal static AciColor FromTrueColor(int rgb) => new AciColor((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);

        private static short Nearest(byte r, byte g, byte b)
        {
            short best = 7;
            int bestDistance = int.MaxValue;
            for (short i = 1; i <= 255; i++)
            {
                int dr = Palette[i][0] - r, dg = Palette[i][1] - g, db = Palette[i][2] - b;
                int distance = dr * dr + dg * dg + db * db;
                if (distance < bestDistance)
                {
                    best = i;
                    bestDistance = distance;
                }
            }

            return best;
        }

        /// <summary>The standard index colours: 1-9 named, 10-249 in 24 hues of ten shades (five
        /// brightnesses, full and half saturation), 250-255 greys.</summary>
        private static byte[][] BuildPalette()
        {
            var palette = new byte[256][];
            palette[0] = new byte[] { 0, 0, 0 };
            byte[][] named =
            {
                new byte[] { 255, 0, 0 }, new byte[] { 255, 255, 0 }, new byte[] { 0, 255, 0 }, new byte[] { 0, 255, 255 }, new byte[] { 0, 0, 255 },
                new byte[] { 255, 0, 255 }, new byte[] { 255, 255, 255 }, new byte[] { 128, 128, 128 }, new byte[] { 192, 192, 192 },
            };
            Array.Copy(named, 0, palette, 1, 9);
            double[] brightness = { 255, 165, 127, 76, 38 };
            for (int i = 10; i <= 249; i++)
            {
                double hue = (i / 10 - 1) * 15.0;
                double[] full = Hue(hue);
                for (int c = 0; c < 3; c++)
                {
                    double value = i % 2 == 0 ? full[c] : Math.Floor((255 + full[c]) / 2);
                    full[c] = value;
                }

                double scale = brightness[i % 10 / 2] / 255;
                palette[i] = new[] { (byte)Math.Round(full[0] * scale), (byte)Math.Round(full[1] * scale), (byte)Math.Round(full[2] * scale) };
            }

            byte[] greys = { 51, 91, 132, 173, 214, 255 };
            for (int i = 0; i < 6; i++)
            {
                palette[250 + i] = new[] { greys[i], greys[i], greys[i] };
            }

            return palette;
        }

        private static double[] Hue(double degrees)
        {
            double h = degrees / 60;
            double x = Math.Floor(255 * (1 - Math.Abs(h % 2 - 1)));
            switch ((int)h)
            {
                case 0: return new double[] { 255, x, 0 };
                case 1: return new double[] { x, 255, 0 };
                case 2: return new double[] { 0, 255, x };
                case 3: return new double[] { 0, x, 255 };
                case 4: return new double[] { x, 0, 255 };
                default: return new double[] { 255, 0, x };
            }
        }
    }
}

namespace netDxf.Header
{
    public enum DxfVersion
    {
        Unknown = 0,
        AutoCad12,
        AutoCad2000,
        AutoCad2004,
        AutoCad2007,
        AutoCad2010,
        AutoCad2013,
        AutoCad2018,
    }

    public class HeaderVariables
    {
        internal HeaderVariables()
        {
        }

        public Units.DrawingUnits InsUnits { get; set; } = Units.DrawingUnits.Unitless;
    }

    internal static class Versions
    {
        private static readonly Dictionary<string, DxfVersion> Codes = new Dictionary<string, DxfVersion>
        {
            ["AC1009"] = DxfVersion.AutoCad12,
            ["AC1015"] = DxfVersion.AutoCad2000,
            ["AC1018"] = DxfVersion.AutoCad2004,
            ["AC1021"] = DxfVersion.AutoCad2007,
            ["AC1024"] = DxfVersion.AutoCad2010,
            ["AC1027"] = DxfVersion.AutoCad2013,
            ["AC1032"] = DxfVersion.AutoCad2018,
        };

        public static DxfVersion Parse(string code) => code != null && Codes.TryGetValue(code.Trim(), out DxfVersion version) ? version : DxfVersion.Unknown;

        public static string Code(DxfVersion version)
        {
            foreach (KeyValuePair<string, DxfVersion> pair in Codes)
            {
                if (pair.Value == version)
                {
                    return pair.Key;
                }
            }

            return "AC1027";
        }
    }
}

namespace netDxf.Units
{
    /// <summary>Insertion units ($INSUNITS).</summary>
    public enum DrawingUnits
    {
        Unitless = 0,
        Inches = 1,
        Feet = 2,
        Millimeters = 4,
        Centimeters = 5,
        Meters = 6,
        USSurveyFeet = 21,
    }
}

namespace netDxf.Tables
{
    public class Layer
    {
        public Layer(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public AciColor Color { get; set; } = new AciColor(7);

        public Lineweight Lineweight { get; set; } = Lineweight.Default;
    }

    /// <summary>The active viewport (*Active): what the drawing shows when opened.</summary>
    public class VPort
    {
        internal VPort()
        {
        }

        public Vector3 ViewTarget { get; set; }

        public Vector3 ViewDirection { get; set; } = new Vector3(0, 0, 1);

        public double ViewHeight { get; set; } = 10;
    }
}
