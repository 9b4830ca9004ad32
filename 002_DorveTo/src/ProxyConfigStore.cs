using System;
using System.IO;
using DorveTo.Core.Common.Domain.Proxy;

internal sealed class ProxyConfigStore : IProxySettings
{
	private static readonly AppCredentials credentials;

	private readonly ISettingsStore2 settingsStore;

	public ProxyConfigStore(ISettingsStore2 settingsStore)
	{
		this.settingsStore = settingsStore;
	}

	static ProxyConfigStore()
	{
		InitializeCredentials(ref credentials);
	}

	ProxyServerOption IProxySettings.GetProxyOption()
	{
		ProxyServerOption result;
		try
		{
			result = this.settingsStore.Contains(StringResolver.ResolveString(-1973059023))
				? this.settingsStore.GetValue<ProxyServerOption>(StringResolver.ResolveString(-1973059023))
				: default(ProxyServerOption);
		}
		catch (Exception)
		{
			result = default(ProxyServerOption);
		}
		return result;
	}

	void IProxySettings.SetProxyOption(ProxyServerOption option)
	{
		this.settingsStore.SetValue<ProxyServerOption>(StringResolver.ResolveString(-1973059023), option);
	}

	string IProxySettings.GetProxyHost()
	{
		string result;
		try
		{
			result = this.settingsStore.Contains(StringResolver.ResolveString(-1973058602))
				? this.settingsStore.GetValue(StringResolver.ResolveString(-1973058602))
				: string.Empty;
		}
		catch (Exception)
		{
			result = string.Empty;
		}
		return result;
	}

	void IProxySettings.SetProxyHost(string host)
	{
		this.settingsStore.SetValue(StringResolver.ResolveString(-1973058602), host);
	}

	int IProxySettings.GetProxyPort()
	{
		int result;
		try
		{
			result = this.settingsStore.Contains(StringResolver.ResolveString(-1973058586))
				? this.settingsStore.GetValue<int>(StringResolver.ResolveString(-1973058586))
				: 0;
		}
		catch (Exception)
		{
			result = 0;
		}
		return result;
	}

	void IProxySettings.SetProxyPort(int port)
	{
		this.settingsStore.SetValue<int>(StringResolver.ResolveString(-1973058586), port);
	}

	string IProxySettings.GetProxyUser()
	{
		string result;
		try
		{
			result = this.settingsStore.Contains(StringResolver.ResolveString(-1973058570))
				? this.settingsStore.GetValue(StringResolver.ResolveString(-1973058570))
				: string.Empty;
		}
		catch (Exception)
		{
			result = string.Empty;
		}
		return result;
	}

	void IProxySettings.SetProxyUser(string user)
	{
		this.settingsStore.SetValue(StringResolver.ResolveString(-1973058570), user);
	}

	string IProxySettings.GetProxyPassword()
	{
		string result;
		try
		{
			if (!this.settingsStore.Contains(StringResolver.ResolveString(-1973058686)))
			{
				result = string.Empty;
			}
			else
			{
				string encrypted = this.settingsStore.GetValue(StringResolver.ResolveString(-1973058686));
				result = TextCodec.DecryptString(encrypted, credentials.GetText(), credentials.GetText());
			}
		}
		catch (Exception)
		{
			result = string.Empty;
		}
		return result;
	}

	void IProxySettings.SetProxyPassword(string password)
	{
		string encrypted = TextCodec.EncryptString(password, credentials.GetText(), credentials.GetText());
		this.settingsStore.SetValue(StringResolver.ResolveString(-1973058686), encrypted);
	}

	private static void InitializeCredentials(ref AppCredentials target)
	{
		object[] args = new object[1];
		args[0] = target;
		ILogger reader = ResourceLoader.CreateReader();
		Stream stream = ResourceLoader.GetResourceStream();
		try
		{
			reader.Execute(stream, "", args);
		}
		finally
		{
			target = (AppCredentials)args[0];
		}
	}
}
