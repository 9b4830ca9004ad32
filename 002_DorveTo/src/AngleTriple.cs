/// <summary>
/// I hold a key, a point and three values.
/// </summary>
internal sealed class AngleTriple
{
  /// <summary>
  /// All fields are readonly, so an instance never changes after construction.
  /// </summary>
  private readonly VersionTriple key;
  private readonly Point2D owner;
  private readonly double gamma;
  private readonly double alpha;
  private readonly double beta;

  /// <summary>
  /// Construct me.
  /// </summary>
  public AngleTriple(VersionTriple key, Point2D owner, double alpha, double beta, double gamma)
  {
    this.key = key;
    this.owner = owner;
    this.gamma = gamma;
    this.alpha = alpha;
    this.beta = beta;
  }

  /// <summary>
  /// I am the key.
  /// </summary>
  public VersionTriple Key
  {
    get { return key; }
  }

  /// <summary>
  /// I am the point.
  /// </summary>
  public Point2D GetOwner()
  {
    return owner;
  }

  /// <summary>
  /// I am the third value.
  /// </summary>
  public double GetGamma()
  {
    return gamma;
  }

  /// <summary>
  /// I am the first value.
  /// </summary>
  public double GetAlpha()
  {
    return alpha;
  }

  /// <summary>
  /// I am the second value.
  /// </summary>
  public double GetBeta()
  {
    return beta;
  }
}
