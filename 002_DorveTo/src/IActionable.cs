/// <summary>
/// Contract exposing a single parameterless, synchronous Initialize method.
/// </summary>
internal interface IActionable {
    void Initialize();
}
