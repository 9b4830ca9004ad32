// Stand-in for OSGeo.GDAL (GDAL's raster bindings): the enumerations, the RasterIO extra argument
// and the option lists of the utilities that DorveTo names. Own code, written from DorveTo's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace OSGeo.GDAL
{
    public enum Access
    {
        GA_ReadOnly = 0,
        GA_Update = 1,
    }

    public enum DataType
    {
        GDT_Unknown = 0,
        GDT_Byte = 1,
        GDT_UInt16 = 2,
        GDT_Int16 = 3,
        GDT_UInt32 = 4,
        GDT_Int32 = 5,
        GDT_Float32 = 6,
        GDT_Float64 = 7,
        GDT_Int8 = 14,
    }

    public enum ColorInterp
    {
        GCI_Undefined = 0,
        GCI_GrayIndex = 1,
        GCI_PaletteIndex = 2,
        GCI_RedBand = 3,
        GCI_GreenBand = 4,
        GCI_BlueBand = 5,
        GCI_AlphaBand = 6,
    }

    /// <summary>Nearest neighbour reads cells as they are; every other algorithm is done bilinearly here.</summary>
    public enum RIOResampleAlg
    {
        GRIORA_NearestNeighbour = 0,
        GRIORA_Bilinear = 1,
        GRIORA_Cubic = 2,
        GRIORA_CubicSpline = 3,
    }

    public class RasterIOExtraArg
    {
        public int nVersion;
        public RIOResampleAlg eResampleAlg;
        public int bFloatingPointWindowValidity;
        public double dfXOff;
        public double dfYOff;
        public double dfXSize;
        public double dfYSize;
    }

    /// <summary>Command-line style options of one of GDAL's utilities.</summary>
    public abstract class UtilityOptions
    {
        internal readonly List<string> Arguments;

        protected UtilityOptions(string[] options)
        {
            Arguments = (options ?? new string[0]).Where(o => !string.IsNullOrEmpty(o)).ToList();
        }

        /// <summary>Walks the options: <paramref name="take"/> gets each switch and the values it needs
        /// (by <paramref name="arity"/>); a switch with no arity is an unknown option.</summary>
        internal void Walk(Func<string, int?> arity, Action<string, string[]> take)
        {
            for (int i = 0; i < Arguments.Count; i++)
            {
                string name = Arguments[i];
                int? count = arity(name.ToLowerInvariant());
                if (count == null)
                {
                    throw new ApplicationException("Unknown option name '" + name + "'");
                }

                if (i + count.Value >= Arguments.Count)
                {
                    throw new ApplicationException("Option " + name + " needs " + count.Value + " value(s)");
                }

                take(name.ToLowerInvariant(), Arguments.Skip(i + 1).Take(count.Value).ToArray());
                i += count.Value;
            }
        }
    }

    public class GDALWarpAppOptions : UtilityOptions
    {
        public GDALWarpAppOptions(string[] options) : base(options)
        {
        }
    }

    public class GDALTranslateOptions : UtilityOptions
    {
        public GDALTranslateOptions(string[] options) : base(options)
        {
        }
    }

    public class GDALBuildVRTOptions : UtilityOptions
    {
        public GDALBuildVRTOptions(string[] options) : base(options)
        {
        }
    }
}
