internal static class ProxyExtensions
{
	public static bool ValidateRequest(this ImportSession session)
	{
		object[] args = new object[1];
		args[0] = session;
		return (bool)ResourceLoader.CreateReader().Invoke(ResourceLoader.GetResourceStream(), ",9e9f-RKKR", args);
	}
}
