/// <summary>
/// Single parameterless, synchronous Start method with no result.
/// </summary>
internal interface IStartable2 {
    void Start();
}
