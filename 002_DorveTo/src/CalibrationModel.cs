/// <summary>
/// Single-operation contract whose Repaint takes nothing and returns nothing.
/// </summary>
internal interface CalibrationModel
{
    void Repaint();
}
