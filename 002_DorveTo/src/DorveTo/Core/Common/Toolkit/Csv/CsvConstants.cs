/*
 * Alternative header spellings, one list per kind of column, in the shape CsvReader takes as
 * headerOptions values. No spelling appears in two lists, even ignoring case.
 */
namespace DorveTo.Core.Common.Toolkit.Csv
{
    using System.Collections.Generic;

    internal static class CsvConstants
    {
        /// <summary>
        /// When a list is given to CsvReader, matching ignores case, so "easting" or "EASTING" also
        /// match. The order of spellings within a list does not matter; the leftmost matching
        /// column wins.
        /// </summary>
        public static readonly IReadOnlyList<string> XCoordinateLabels = new List<string>
            {
                "CoordX",
                "CoordinateX",
                "CooX",
                "Easting",
                "UTMEasting",
                "X",
                "EastingX",
                "GOZX",
                "XGOZ",
                "XUTM",
                "East"
            };

        /// <summary>
        /// Only these six spellings map to the Y column; unlisted ones leave that id unmapped, so
        /// the reader's getters return null for it.
        /// </summary>
        public static readonly IReadOnlyList<string> YCoordinateLabels = new List<string>
            {
                "CoordY",
                "CoordinateY",
                "CooY",
                "Northing",
                "YGOZ",
                "Y"
            };

        /// <summary>
        /// The longest alias list; any one of these headers maps to the Z column.
        /// </summary>
        public static readonly IReadOnlyList<string> ZCoordinateLabels = new List<string>
            {
                "Elevation",
                "Elev",
                "ElevationE",
                 "Hauteur",
                 "Htt",
                 "Z",
                 "ZGOZ",
                 "ZTerrain",
                 "H_ell",
                 "Altitude",
                 "CoordinateZ",
                 "CooZ",
                 "Height"
            };

        /// <summary>
        /// Accuracy columns are matched separately from the coordinates, so a file may have
        /// coordinates without them.
        /// </summary>
        public static readonly IReadOnlyList<string> XAccuracyLabels = new List<string>
            {
                "X_Err",
                "X_Accuracy"
            };

        public static readonly IReadOnlyList<string> YAccuracyLabels = new List<string>
            {
                "Y_Err", 
                "Y_Accuracy"
            };

        /// <summary>
        /// A combined horizontal accuracy, kept apart from the per-axis X and Y lists.
        /// </summary>
        public static readonly IReadOnlyList<string> XYAccuracyLabels = new List<string>
            {
                "XY_Err",
                "RADIALERROR2D"
            };

        public static readonly IReadOnlyList<string> ZAccuracyLabels = new List<string>
            {
                "VERTI_ERR",
                "Z_Err"
            };

        public static readonly IReadOnlyList<string> DescriptorLabels = new List<string>
            {
                "NumberNote",
                "Descriptor",
                "DescriptorCode",
                "Desc",
                "Notes",
                "PointDescriptor"
            };

        /// <summary>
        /// "Attachment-1" contains a hyphen, so a hyphen-delimited file would split it; the
        /// candidate delimiters are comma, semicolon, tab and the culture list separator.
        /// </summary>
        public static readonly IReadOnlyList<string> PhotoLabels = new List<string>
            {
                "Attachment-1",
                "Photo",
                "Image"
            };

        /// <summary>
        /// Each list is exposed as IReadOnlyList, so callers see no Add or Remove through this
        /// type.
        /// </summary>
        public static readonly IReadOnlyList<string> NumberLabels = new List<string>
            {
                "Nom_point",
                "Number"
            };

        public static readonly IReadOnlyList<string> LayerLabels = new List<string>
            {
                "Layer",
                "LayerName"
            };
    }
}
