/*
 * Reports whether a URI can be opened for reading, returning false on any exception the attempt
 * throws.
 */
using System.IO;

internal static class ConnectivityChecker
{
	public static bool IsUrlReachable(string uri)
	{
		try
		{
			using (System.Net.WebClient webClient = new System.Net.WebClient())
			{
				using Stream stream = webClient.OpenRead(uri);
				return true;
			}
		}
		catch
		{
			return false;
		}
	}
}
