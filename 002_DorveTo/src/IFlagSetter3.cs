/// <summary>
/// Sets one boolean flag on the implementing object.
/// </summary>
internal interface IFlagSetter3
{
    void SetFlag(bool value);
}
