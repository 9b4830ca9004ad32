/// <summary>
/// Per-axis scale factors, read separately for X, Y and Z.
/// </summary>
interface IScaleProvider
{
    double GetScaleX();

    double GetScaleY();

    double GetScaleZ();
}
