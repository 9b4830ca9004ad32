/// <summary>
/// Sets bounds from three double coordinates, or clears them.
/// </summary>
internal interface IBoundsSetter
{
    void SetBounds(double x, double y, double z);
    void ClearBounds();
}
