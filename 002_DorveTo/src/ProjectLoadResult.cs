/// <summary>
/// Immutable flag pair: GetPrimary returns informationAvailable, GetSecondary isVisible.
/// </summary>
internal sealed class ProjectLoadResult( bool informationAvailable, bool isVisible )
{
    public bool GetPrimary( ) => informationAvailable;

    public bool GetSecondary( ) => isVisible;
}
