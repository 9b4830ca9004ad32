/*
 * Holds the active proxy option with host, port, user name and password as plain serializable
 * properties, with no checks on any value.
 */
using System;

using DorveTo.Core.Common.Domain.Proxy;

namespace DorveTo.Core.Engine.Feature.Contract.Feature.Proxy
{
	/// <summary>
	///   DTO to save the proxy settings.
	/// </summary>
	[Serializable]
	internal class ProxySettingsDto
	{
		public ProxyServerOption ActiveProxyServerOption { get; set; }

		public string ProxyHost { get; set; }

		public int ProxyPort { get; set; }

		public string ProxyUsername { get; set; }

		public string ProxyPassword { get; set; }
	}
}
