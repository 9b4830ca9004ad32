/// <summary>
/// The survey grid as the profile view sees it: something it can clear back to its empty state.
/// </summary>
internal interface AnnotationSource
{
    void Clear();
}
