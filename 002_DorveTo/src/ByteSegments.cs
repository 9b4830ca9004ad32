/// <summary>
/// Holds two byte arrays, each stored by reference exactly as given, with no null checks.
/// </summary>
public sealed class ByteSegments
{
	private byte[] first;
	private byte[] second;

	public byte[] GetFirst()
	{
		return first;
	}

	public void SetFirst(byte[] value)
	{
		first = value;
	}

	public byte[] GetSecond()
	{
		return second;
	}

	public void SetSecond(byte[] value)
	{
		second = value;
	}
}
