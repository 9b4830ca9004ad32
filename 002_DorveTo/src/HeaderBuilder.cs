/*
 * Builds the parameter dictionary for authentication from a settings reader resolved through the
 * logger. It always includes an alias entry and the assembly version, and adds the title, path and
 * name only when they are not null. The version is read once, lazily. Without a settings reader,
 * it throws MsalClientException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Identity.Client;

internal static class HeaderBuilder
{
    private static readonly Lazy<string> Version = new Lazy<string>(ReadAssemblyVersion);

    public static IDictionary<string, string> BuildAuthParameters(ILogger2 logger)
    {
        ISettingsReader settings = ServiceLocator2.ResolveSettingsReader(logger);
        if (settings == null)
        {
            throw new MsalClientException(StringResolver.ResolveString(-1973388277), StringResolver.ResolveString(-1973388244));
        }

        var parameters = new Dictionary<string, string>
        {
            [StringResolver.ResolveString(-1973388378)] = settings.GetAlias(),
            [StringResolver.ResolveString(-1973387839)] = GetVersion()
        };

        string title = settings.GetTitle();
        if (title != null)
        {
            parameters[StringResolver.ResolveString(-1973387812)] = title;
        }

        string path = settings.GetPath();
        if (path != null)
        {
            parameters[StringResolver.ResolveString(-1973388293)] = path;
        }

        string name = settings.GetName();
        if (name != null)
        {
            parameters[StringResolver.ResolveString(-1973387797)] = name;
        }

        return parameters;
    }

    public static string GetVersion()
    {
        return Version.Value;
    }

    /// <summary>
    /// Matches the regex against the assembly's full name. It returns the text of the whole match
    /// after its first '=', up to any second '=', or null when nothing matches.
    /// </summary>
    private static string ReadAssemblyVersion()
    {
        string assemblyName = typeof(HeaderBuilder).GetTypeInfo().Assembly.FullName;
        Regex regex = new Regex(StringResolver.ResolveString(-1973388192));
        Match match = regex.Match(assemblyName);
        if (!match.Success)
        {
            return null;
        }

        return match.Groups[0].Value.Split(new[] { '=' }, StringSplitOptions.None)[1];
    }
}
