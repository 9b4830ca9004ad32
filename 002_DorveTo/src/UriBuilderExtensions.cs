/*
 * Extension and static helpers that append to or replace a UriBuilder's query, and that build
 * absolute URLs with an optional port.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

internal static class UriBuilderExtensions
{
	public static void AddQuery(this UriBuilder builder, string query)
	{
		if (builder == null || string.IsNullOrEmpty(query))
		{
			return;
		}

		// Query comes back with its leading question mark, so a length above 1 means a real query
		// exists; the mark is stripped before the separator and the new part are appended, and a
		// bare mark is simply replaced.
		if (builder.Query.Length > 1)
		{
			builder.Query = builder.Query.Substring(1) + StringResolver.ResolveString(-1973325078) + query;
			return;
		}

		builder.Query = query;
	}

	public static void AddQuery(this UriBuilder builder, IDictionary<string, string> parameters)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> parameter in parameters)
		{
			// Keys and values are joined as given, without encoding; an empty dictionary yields an
			// empty string and leaves the query unchanged.
			pairs.Add(parameter.Key + StringResolver.ResolveString(-1973357054) + parameter.Value);
		}
		AddQuery(builder, string.Join(StringResolver.ResolveString(-1973325078), pairs));
	}

	public static void SetQueryParameter(this UriBuilder builder, string name, string value)
	{
		// An empty value is ignored rather than clearing the parameter.
		if (builder == null || string.IsNullOrEmpty(name) || string.IsNullOrEmpty(value))
		{
			return;
		}

		string query = builder.Query.Length > 0 ? builder.Query.Substring(1) : string.Empty;
		Dictionary<string, string> parameters = QueryStringParser.Parse(query, '&', true, null);
		// An existing parameter of that name is overwritten; otherwise it is added.
		parameters[name] = value;
		builder.Query = QueryStringParser.ToQueryString(parameters);
	}

	public static string BuildUrl(string host, string first, string second, int port)
	{
		UriBuilder builder = new UriBuilder(StringResolver.ResolveString(-1973311396), host);
		builder.Path = string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973311086), first, second);
		// Port 443 leaves the port the constructor set; any other value is assigned explicitly.
		if (port != 443)
		{
			builder.Port = port;
		}
		return builder.Uri.AbsoluteUri;
	}

	public static string WithPort(string url, int port)
	{
		// For port 443 the URL is returned as passed, without being rebuilt through Uri.
		if (port == 443)
		{
			return url;
		}

		UriBuilder builder = new UriBuilder(url);
		builder.Port = port;
		return builder.Uri.AbsoluteUri;
	}
}
