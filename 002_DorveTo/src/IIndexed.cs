/// <summary>
/// Gets and sets an integer index held by the implementing object.
/// </summary>
internal interface IIndexed
{
    int GetIndex();
    void SetIndex(int index);
}
