/// <summary>
/// Setting keys resolved once when the class is first used.
/// </summary>
internal static class ConfigKeys
{
	public static string Key1 = StringResolver.ResolveString(-1973417296);

	public static string Key2 = StringResolver.ResolveString(-1973417393);

	public static string Key3 = StringResolver.ResolveString(-1973417377);

	public static string Key4 = StringResolver.ResolveString(-1973417362);

	public static string Key5 = StringResolver.ResolveString(-1973398784);

	public static string Key6 = StringResolver.ResolveString(-1973414247);
}
