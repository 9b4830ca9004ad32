using System.Globalization;

/// <summary>
/// Static access point for culture settings; every getter returns null until SetProvider is called.
/// The getters follow the order in which ICultureSetter.ApplyCultures hands the cultures to
/// CultureSettings (culture, UI, number, date).
/// </summary>
internal static class CultureService
{
	private static CultureSettings provider;

	private static CultureSettings GetProvider()
	{
		return provider;
	}

	public static void SetProvider(CultureSettings a)
	{
		provider = a;
	}

	public static CultureInfo GetCulture()
	{
		return GetProvider()?.GetCurrentUiCulture();
	}

	public static CultureInfo GetUiCulture()
	{
		return GetProvider()?.GetCurrentCulture();
	}

	public static CultureInfo GetNumberCulture()
	{
		return GetProvider()?.GetDefaultUiCulture();
	}

	public static CultureInfo GetDateCulture()
	{
		return GetProvider()?.GetDefaultCulture();
	}
}
