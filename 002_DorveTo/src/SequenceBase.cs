/// <summary>
/// Generic ITemplateProvider whose GetEnumerator hands out an EnumeratorState&lt;T&gt;.
/// </summary>
internal interface SequenceBase<
    T>
    : ITemplateProvider
{
    EnumeratorState<T> GetEnumerator();
}
