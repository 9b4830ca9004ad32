using System;
using System.IO;

/// <summary>
/// The folders that the GDAL/PROJ tools and libraries are started from and read their data in:
/// all beside the program's executable.
/// </summary>
internal static class PathConfig
{
    /// <summary>The folder that holds DorveTo.exe (and proj.exe, gdalinfo.exe).</summary>
    public static string AppExecutableFolder => AppDomain.CurrentDomain.BaseDirectory;

    /// <summary>The folder of the native GDAL/PROJ libraries, for the platform that runs.</summary>
    public static string NativeLibraryFolder => Path.Combine(AppExecutableFolder, "gdal", Environment.Is64BitProcess ? "x64" : "x86");

    /// <summary>GDAL's data files (GDAL_DATA).</summary>
    public static string GdalDataDirectory => Path.Combine(AppExecutableFolder, "gdal", "data");

    /// <summary>GDAL's driver plugins (GDAL_DRIVER_PATH).</summary>
    public static string GdalDriverDirectory => Path.Combine(NativeLibraryFolder, "plugins");

    /// <summary>PROJ's database and grids (PROJ_LIB).</summary>
    public static string Proj4DataDirectory => Path.Combine(AppExecutableFolder, "gdal", "share");

    public static string GetProj4DataFolder() => Proj4DataDirectory;

    /// <summary>The gdalinfo tool that reports a raster's system and statistics.</summary>
    public static string GetGdalInfoPath() => Path.Combine(AppExecutableFolder, "gdalinfo.exe");
}
