/// <summary>
/// A value that carries a rank (WeightedValue).
/// </summary>
internal interface IRankedValue
{
    int GetRank();

    float Value { get; }
}
