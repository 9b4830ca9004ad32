/// <summary>
/// Sets two unnamed boolean flags in one call.
/// </summary>
interface IFlagSetter {
    void SetFlags(bool first, bool second);
}
