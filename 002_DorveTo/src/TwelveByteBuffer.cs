/*
 * Wraps a byte array of exactly twelve bytes, rejecting null and any other length; Value returns
 * the same array that was passed in.
 */
using System;

internal sealed class TwelveByteBuffer
{
  private readonly byte[] _value;

  public TwelveByteBuffer(byte[] value)
  {
    ArgumentGuard.NotNull(value, nameof(value));

    if (value.Length != 12)
    {
      throw new ArgumentException("Invalid JWT length", nameof(value));
    }

    this._value = value;
  }

  public byte[] Value
  {
    get { return this._value; }
  }
}
