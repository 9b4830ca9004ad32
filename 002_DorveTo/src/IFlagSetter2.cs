/// <summary>
/// Single-method contract that takes one bool through SetActive.
/// </summary>
internal interface IFlagSetter2
{
    void SetActive(bool active);
}
