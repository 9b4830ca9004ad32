using System.Globalization;

/// <summary>
/// Static access point for culture settings; every getter returns null until SetProvider is called.
/// </summary>
internal static class CultureService
{
	private static hvd provider;

	private static hvd GetProvider()
	{
		return provider;
	}

	public static void SetProvider(hvd a)
	{
		provider = a;
	}

	public static CultureInfo GetCulture()
	{
		return GetProvider()?.__n3f5d2977291e6d382141874f();
	}

	public static CultureInfo GetUiCulture()
	{
		return GetProvider()?.__nc425e9ed2f2582d336e3cc21();
	}

	public static CultureInfo GetNumberCulture()
	{
		return GetProvider()?.__n1c58cb703b2e6156ef8ff7ef();
	}

	public static CultureInfo GetDateCulture()
	{
		return GetProvider()?.__n8703195626eaa2a16233db68();
	}
}
