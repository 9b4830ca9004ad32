/// <summary>
/// The circle drawing option: whether a circle is drawn from its centre outwards.
/// </summary>
internal interface ElevationGrid2
{
    bool IsEnabled();
}
