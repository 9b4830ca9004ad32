/// <summary>
/// Sets an enabled flag and a double value, each synchronously.
/// </summary>
internal interface IFlagSetter4 {
    void SetEnabled(bool enabled);
    void SetValue(double value);
}
