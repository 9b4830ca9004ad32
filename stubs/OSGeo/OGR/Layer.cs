// Stand-in for OSGeo.OGR (GDAL's vector bindings): a layer, its fields and its features, read from
// or bound for one shapefile. Own code, written from DorveTo's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OSGeo.OGR
{
    public class Layer
    {
        private readonly string name;
        private readonly OSR.SpatialReference spatialReference;
        private int cursor;

        internal readonly FeatureDefn Definition;
        internal readonly List<Feature> Features = new List<Feature>();
        internal readonly wkbGeometryType GeometryType;
        internal readonly string[] Options;
        internal string OutputPath;

        internal Layer(string name, OSR.SpatialReference spatialReference, wkbGeometryType geometryType, string outputPath, string[] options)
        {
            this.name = name;
            this.spatialReference = spatialReference;
            GeometryType = geometryType;
            OutputPath = outputPath;
            Options = options;
            Definition = new FeatureDefn(name);
        }

        public string GetName() => name;

        public FeatureDefn GetLayerDefn() => Definition;

        public OSR.SpatialReference GetSpatialRef() => spatialReference?.Root == null ? null : spatialReference;

        public void ResetReading()
        {
            cursor = 0;
        }

        public Feature GetNextFeature() => cursor < Features.Count ? Features[cursor++] : null;

        /// <summary>Adds a field; names are cut to the ten characters a DBF column holds, made unique.</summary>
        public int CreateField(FieldDefn field_def, int approx_ok)
        {
            string fieldName = field_def.GetName();
            if (fieldName.Length > 10)
            {
                fieldName = fieldName.Substring(0, 10);
                for (int i = 1; Definition.IndexOf(fieldName) >= 0; i++)
                {
                    string suffix = "_" + i.ToString(CultureInfo.InvariantCulture);
                    fieldName = field_def.GetName().Substring(0, 10 - suffix.Length) + suffix;
                }
            }

            var copy = new FieldDefn(fieldName, field_def.Type);
            copy.SetWidth(field_def.Width);
            copy.SetPrecision(field_def.Precision);
            Definition.AddFieldDefn(copy);
            return 0;
        }

        /// <summary>Copies the feature's values, by field position, and geometry into the layer.</summary>
        public int CreateFeature(Feature feature)
        {
            var copy = new Feature(Definition);
            for (int i = 0; i < Math.Min(Definition.GetFieldCount(), feature.Values.Length); i++)
            {
                copy.Values[i] = feature.Values[i];
            }

            copy.SetGeometry(feature.GetGeometryRef());
            Features.Add(copy);
            return 0;
        }
    }

    public class FeatureDefn
    {
        private readonly string name;
        internal readonly List<FieldDefn> Fields = new List<FieldDefn>();

        public FeatureDefn(string name_null_ok)
        {
            name = name_null_ok;
        }

        public void AddFieldDefn(FieldDefn defn)
        {
            Fields.Add(defn);
        }

        public int GetFieldCount() => Fields.Count;

        public FieldDefn GetFieldDefn(int i) => Fields[i];

        internal int IndexOf(string fieldName) =>
            Fields.FindIndex(f => string.Equals(f.GetName(), fieldName, StringComparison.OrdinalIgnoreCase));
    }

    public class FieldDefn
    {
        private readonly string name;
        internal readonly FieldType Type;
        internal int Width;
        internal int Precision;

        public FieldDefn(string name, FieldType field_type)
        {
            this.name = name;
            Type = field_type;
        }

        public string GetName() => name;

        public void SetWidth(int width)
        {
            Width = width;
        }

        public void SetPrecision(int precision)
        {
            Precision = precision;
        }
    }

    public class Feature
    {
        private readonly FeatureDefn definition;
        private Geometry geometry;
        internal readonly object[] Values;

        public Feature(FeatureDefn feature_defn)
        {
            definition = feature_defn;
            Values = new object[feature_defn.GetFieldCount()];
        }

        public Geometry GetGeometryRef() => geometry;

        public int SetGeometry(Geometry geom)
        {
            geometry = geom;
            return 0;
        }

        public void SetField(string field_name, string value) => Set(field_name, value);

        public void SetField(string field_name, int value) => Set(field_name, value);

        public void SetField(string field_name, double value) => Set(field_name, value);

        /// <summary>An unset field reads as "", a real in invariant form.</summary>
        public string GetFieldAsString(int id)
        {
            object value = id >= 0 && id < Values.Length ? Values[id] : throw new ApplicationException("Invalid index : " + id);
            return value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value?.ToString() ?? string.Empty;
        }

        /// <summary>Shapefiles carry no OGR style strings.</summary>
        public string GetStyleString() => null;

        private void Set(string fieldName, object value)
        {
            int index = definition.IndexOf(fieldName);
            if (index < 0)
            {
                throw new ApplicationException("No such field: '" + fieldName + "'");
            }

            Values[index] = value;
        }
    }
}
