/// <summary>
/// Returns DrawingSurface points, by default or by index, and sets one from coordinates.
/// </summary>
internal interface IPointSource
{
    DrawingSurface GetPoint();
    DrawingSurface GetPoint(int index);
    void SetPoint(double x, double y);
    DrawingSurface GetOrigin();
}
