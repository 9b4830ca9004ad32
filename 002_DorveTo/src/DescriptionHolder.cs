/// <summary>
/// Wraps one string given at construction and returns it through the read-only Description
/// property.
/// </summary>
internal sealed class DescriptionHolder
{
  private readonly string _str;
  public DescriptionHolder(string str) 
    { _str = str; }

  public string Description 
    { get { return _str; } }
}
