/// <summary>
/// A value with a rank and a weight.
/// </summary>
internal sealed class WeightedValue : IRankedValue
{
    private int rank;
    private float currentValue;
    private float weight;

    /// <summary>
    /// Rank and weight are set through their setters, so any logic added there also applies at
    /// construction.
    /// </summary>
    public WeightedValue(int rank, float value, float weight)
    {
        SetRank(rank);
        Value = value;
        SetWeight(weight);
    }

    public int GetRank()
    {
        return rank;
    }

    internal void SetRank(int rank)
    {
        this.rank = rank;
    }

    public float Value
    {
        get { return currentValue; }
        internal set { currentValue = value; }
    }

    public float GetWeight()
    {
        return weight;
    }

    internal void SetWeight(float weight)
    {
        this.weight = weight;
    }
}
