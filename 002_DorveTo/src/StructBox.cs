/// <summary>
/// Holds a struct value by reference; converting a null box yields default(T0).
/// </summary>
internal class StructBox<T0> where T0 : struct
{
  public StructBox(T0 initialValue)
  {
    this.Value = initialValue;
  }

  public T0 Value { get; set; }

  public static implicit operator T0(StructBox<T0> box)
  {
    return box == null ? default(T0) : box.Value;
  }
}
