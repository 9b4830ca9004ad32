/// <summary>
/// Holds one current AppTrackState, which can be read, set or cleared.
/// </summary>
interface ICurrentItemHolder
{
    AppTrackState GetCurrentItem();

    void ClearCurrentItem();

    void SetCurrentItem(AppTrackState item);
}
