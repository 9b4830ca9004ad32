/// <summary>
/// How DatasetExtensions builds a raster's reduced copies; each name is GDAL's resampling name in upper case.
/// </summary>
internal enum ResamplingMethod
{
    Lanczos,
    Average,
}
