/// <summary>
/// Adds a read-only IsVisible flag to the flag provider contract.
/// </summary>
internal interface IVisibleElement : IFlagProvider2 {
    bool IsVisible {
        get;
    }
}
