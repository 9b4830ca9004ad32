/// <summary>
/// Applies a HeldValue of options to the implementer in one synchronous call.
/// </summary>
interface IOptionsApplier {
    void ApplyOptions(HeldValue options);
}
