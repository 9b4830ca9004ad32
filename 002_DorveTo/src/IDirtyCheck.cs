/// <summary>
/// Reports one boolean dirty state of the implementing object.
/// </summary>
internal interface IDirtyCheck
{
    bool IsDirty();
}
