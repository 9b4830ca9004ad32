/// <summary>
/// Sets up the geospatial libraries (data folders, drivers) once, before the first import.
/// </summary>
internal interface HeaderView
{
    void PrepareForSequentialProcessing();
}
