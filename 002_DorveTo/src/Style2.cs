/// <summary>
/// Holds mutable settings behind paired getters and setters: two scale factors, a tolerance, a
/// filter over scalar settings and a value, an enabled flag and a priority. No setter validates its
/// input. Every field keeps its default of zero, false or null until it is set.
/// </summary>
internal sealed class Style2
{
    private double _scaleX;
    private double _scaleY;
    private double _tolerance;
    /// <summary>
    /// This stays null until SetFilter is called, and the setter also accepts null, so check it
    /// before invoking it.
    /// </summary>
    private System.Func<IScalarSettings, double, bool> _filter;
    private bool _isEnabled;
    private int _priority;

    public double GetScaleX()
    {
        return _scaleX;
    }

    public void SetScaleX(double value)
    {
        _scaleX = value;
    }

    public double GetScaleY()
    {
        return _scaleY;
    }

    public void SetScaleY(double value)
    {
        _scaleY = value;
    }

    public double GetTolerance()
    {
        return _tolerance;
    }

    public void SetTolerance(double value)
    {
        _tolerance = value;
    }

    public System.Func<IScalarSettings, double, bool> GetFilter()
    {
        return _filter;
    }

    public void SetFilter(System.Func<IScalarSettings, double, bool> value)
    {
        _filter = value;
    }

    public bool GetIsEnabled()
    {
        return _isEnabled;
    }

    public void SetIsEnabled(bool value)
    {
        _isEnabled = value;
    }

    public int GetPriority()
    {
        return _priority;
    }

    public void SetPriority(int value)
    {
        _priority = value;
    }
}
