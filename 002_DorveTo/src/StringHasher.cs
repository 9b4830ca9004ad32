/// <summary>
/// Computes a 32-bit FNV-1a hash over a string's chars, returning 0 for null.
/// </summary>
internal sealed class StringHasher
{
	internal static uint ComputeHash(string text)
	{
		uint num = 0u;
		if (text != null)
		{
			num = 2166136261u;
			for (int i = 0; i < text.Length; i++)
			{
				num = (text[i] ^ num) * 16777619;
			}
		}
		return num;
	}
}
