// Stand-in for SharpKml (a KML library no registry serves): the KML objects DorveTo reads and
// writes (documents, folders, placemarks, points, lines, rings, polygons, multi-geometries,
// styles and style maps), the coordinate vector and the KML colour. Own code, written from DorveTo's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using SharpKml.Base;

namespace SharpKml.Base
{
    public sealed class Vector
    {
        public Vector(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public Vector(double latitude, double longitude, double altitude)
            : this(latitude, longitude)
        {
            Altitude = altitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double? Altitude { get; set; }
    }

    /// <summary>A KML colour, written as aabbggrr hexadecimal.</summary>
    public struct Color32 : IEquatable<Color32>
    {
        public Color32(byte alpha, byte blue, byte green, byte red)
        {
            Alpha = alpha;
            Blue = blue;
            Green = green;
            Red = red;
        }

        public byte Alpha { get; }

        public byte Blue { get; }

        public byte Green { get; }

        public byte Red { get; }

        /// <summary>Reads aabbggrr hexadecimal (a leading '#' allowed); bad text throws FormatException.</summary>
        internal static Color32 Parse(string value)
        {
            string text = (value ?? string.Empty).Trim().TrimStart('#');
            uint abgr = uint.Parse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Color32((byte)(abgr >> 24), (byte)(abgr >> 16), (byte)(abgr >> 8), (byte)abgr);
        }

        public bool Equals(Color32 other) => Alpha == other.Alpha && Blue == other.Blue && Green == other.Green && Red == other.Red;

        public override bool Equals(object obj) => obj is Color32 other && Equals(other);

        public override int GetHashCode() => (Alpha << 24) | (Blue << 16) | (Green << 8) | Red;

        public override string ToString() => ((uint)GetHashCode()).ToString("x8", CultureInfo.InvariantCulture);
    }
}

namespace SharpKml.Dom
{
    public abstract class Element
    {
        public Element Parent { get; internal set; }

        internal T Adopt<T>(T child) where T : Element
        {
            if (child != null)
            {
                child.Parent = this;
            }

            return child;
        }
    }

    public abstract class KmlObject : Element
    {
        public string Id { get; set; }
    }

    public sealed class Kml : Element
    {
        private Feature feature;

        public Feature Feature
        {
            get => feature;
            set => feature = Adopt(value);
        }
    }

    public abstract class Feature : KmlObject
    {
        private readonly List<StyleSelector> styles = new List<StyleSelector>();

        public string Name { get; set; }

        public Uri StyleUrl { get; set; }

        public IEnumerable<StyleSelector> Styles => styles;

        public void AddStyle(StyleSelector style)
        {
            styles.Add(Adopt(style));
        }
    }

    public abstract class Container : Feature
    {
        private readonly List<Feature> features = new List<Feature>();

        public IEnumerable<Feature> Features => features;

        public void AddFeature(Feature feature)
        {
            features.Add(Adopt(feature));
        }
    }

    public sealed class Document : Container
    {
    }

    public sealed class Folder : Container
    {
    }

    public sealed class Placemark : Feature
    {
        private Geometry geometry;

        public Geometry Geometry
        {
            get => geometry;
            set => geometry = Adopt(value);
        }
    }

    public abstract class Geometry : KmlObject
    {
    }

    public sealed class Point : Geometry
    {
        public Vector Coordinate { get; set; }
    }

    public sealed class LineString : Geometry
    {
        private CoordinateCollection coordinates;

        public CoordinateCollection Coordinates
        {
            get => coordinates;
            set => coordinates = Adopt(value);
        }
    }

    public sealed class LinearRing : Geometry
    {
        private CoordinateCollection coordinates;

        public CoordinateCollection Coordinates
        {
            get => coordinates;
            set => coordinates = Adopt(value);
        }
    }

    public sealed class OuterBoundary : Element
    {
        private LinearRing linearRing;

        public LinearRing LinearRing
        {
            get => linearRing;
            set => linearRing = Adopt(value);
        }
    }

    public sealed class InnerBoundary : Element
    {
        private LinearRing linearRing;

        public LinearRing LinearRing
        {
            get => linearRing;
            set => linearRing = Adopt(value);
        }
    }

    public sealed class Polygon : Geometry
    {
        private readonly List<InnerBoundary> innerBoundaries = new List<InnerBoundary>();
        private OuterBoundary outerBoundary;

        public OuterBoundary OuterBoundary
        {
            get => outerBoundary;
            set => outerBoundary = Adopt(value);
        }

        public IEnumerable<InnerBoundary> InnerBoundary => innerBoundaries;

        internal void AddInnerBoundary(InnerBoundary boundary)
        {
            innerBoundaries.Add(Adopt(boundary));
        }
    }

    public sealed class MultipleGeometry : Geometry
    {
        private readonly List<Geometry> geometries = new List<Geometry>();

        public IEnumerable<Geometry> Geometry => geometries;

        public void AddGeometry(Geometry geometry)
        {
            geometries.Add(Adopt(geometry));
        }
    }

    public class CoordinateCollection : Element, IEnumerable<Vector>
    {
        private readonly List<Vector> points = new List<Vector>();

        public CoordinateCollection()
        {
        }

        public CoordinateCollection(IEnumerable<Vector> points)
        {
            this.points.AddRange(points);
        }

        internal void Add(Vector point)
        {
            points.Add(point);
        }

        public IEnumerator<Vector> GetEnumerator() => points.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class StyleSelector : KmlObject
    {
    }

    public sealed class Style : StyleSelector
    {
        private LabelStyle label;
        private LineStyle line;

        public LabelStyle Label
        {
            get => label;
            set => label = Adopt(value);
        }

        public LineStyle Line
        {
            get => line;
            set => line = Adopt(value);
        }
    }

    public abstract class SubStyle : KmlObject
    {
    }

    public abstract class ColorStyle : SubStyle
    {
        public Color32? Color { get; set; }
    }

    public sealed class LineStyle : ColorStyle
    {
    }

    public sealed class LabelStyle : ColorStyle
    {
    }

    /// <summary>A StyleMap: its pairs of key (normal, highlight) and style.</summary>
    public sealed class StyleMapCollection : StyleSelector, IEnumerable<Pair>
    {
        private readonly List<Pair> pairs = new List<Pair>();

        internal void Add(Pair pair)
        {
            pairs.Add(Adopt(pair));
        }

        public IEnumerator<Pair> GetEnumerator() => pairs.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class Pair : KmlObject
    {
        private StyleSelector selector;

        internal string State { get; set; }

        internal Uri StyleUrl { get; set; }

        /// <summary>The style given inline in the pair, if any.</summary>
        public StyleSelector Selector
        {
            get => selector;
            set => selector = Adopt(value);
        }
    }
}
