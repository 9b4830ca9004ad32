/// <summary>
/// Decides whether a LookupCache passes this gate by reading string and flag values stored under
/// fixed keys. Matches requires, in order, that the gate was built enabled, that CheckPlatform
/// accepts the cache and that IsCompatible accepts it, and it stops at the first failure. Both
/// checks branch on HasItemKind, and a missing key counts as no match throughout.
/// </summary>
internal sealed class PolicyGate : CacheOptions
{
    readonly bool _enabled;

    public PolicyGate(bool enabled)
    {
        _enabled = enabled;
    }

    public void SetEnabled(bool enabled)
    {
        throw new System.NotSupportedException();
    }

    public bool Matches(LookupCache dependencyResolution)
    {
        if (!_enabled)
        {
            return false;
        }

        if (!CheckPlatform(dependencyResolution))
        {
            return false;
        }

        return IsCompatible(dependencyResolution);
    }

    bool CheckPlatform(LookupCache dependencyResolution)
    {
        // Without the item-kind match, only the default axis-kind label is required. With it, the
        // device-type entry must also pass.
        if (!HasItemKind(ItemKind.Xbox360, dependencyResolution.StringValues))
        {
            return HasAxisKind(default(AxisKind), dependencyResolution.StringValues);
        }

        return CheckDeviceType(dependencyResolution);
    }

    bool CheckDeviceType(LookupCache dependencyResolution)
    {
        if (dependencyResolution.StringValues.TryGetValue(StringResolver.ResolveString(-1973417044), out string deviceType))
        {
            if (deviceType.Equals(StringResolver.ResolveString(-1973417044)))
            {
                return HasAxisKind(default(AxisKind), dependencyResolution.StringValues);
            }
        }

        return false;
    }

    bool HasItemKind(ItemKind gameType, System.Collections.Concurrent.ConcurrentDictionary<string, string> dependertBindings)
    {
        // string.Equals(string) compares ordinally, so case must match exactly.
        if (dependertBindings.TryGetValue(StringResolver.ResolveString(-1973413923), out string nativeType))
        {
            return nativeType.Equals(PlatformLabels.GetAaoLabel(gameType));
        }

        return false;
    }

    bool HasAxisKind(AxisKind axisKind, System.Collections.Concurrent.ConcurrentDictionary<string, string> dependertBindings)
    {
        if (dependertBindings.TryGetValue(StringResolver.ResolveString(-1973417787), out string nativeType))
        {
            return nativeType.Equals(PlatformLabels.GetCemLabel(axisKind));
        }

        return false;
    }

    public bool IsCompatible(LookupCache dependencyResolution)
    {
        // Without the item-kind match, the result is the flag stored under a fixed key, or false
        // when that flag is absent.
        if (!HasItemKind(ItemKind.Xbox360, dependencyResolution.StringValues))
        {
            if (dependencyResolution.FlagValues.TryGetValue(StringResolver.ResolveString(-1973417141), out bool hasSecondary))
            {
                return hasSecondary;
            }

            return false;
        }

        return IsStandardLayout(dependencyResolution);
    }

    /// <summary>
    /// The cache is rejected when the platform equals a fixed string, or when the platform is null
    /// or empty while the device type is non-empty and differs from another fixed string, or when
    /// either extended flag is set. A failed TryGetValue leaves null or false, so absent values
    /// with no flags pass.
    /// </summary>
    bool IsStandardLayout(LookupCache dependencyResolution)
    {
        string platform = string.Empty;
        dependencyResolution.StringValues.TryGetValue(string.Empty, out platform);
        string deviceType = string.Empty;
        dependencyResolution.StringValues.TryGetValue(StringResolver.ResolveString(-1973417126), out deviceType);
        bool xboxExtended = false;
        dependencyResolution.FlagValues.TryGetValue(StringResolver.ResolveString(-1973417210), out xboxExtended);
        bool dpadExtended = false;
        dependencyResolution.FlagValues.TryGetValue(StringResolver.ResolveString(-1973417197), out dpadExtended);

        if (platform == StringResolver.ResolveString(-1973309150) || (string.IsNullOrEmpty(platform) && deviceType != StringResolver.ResolveString(-1973328239) && !string.IsNullOrEmpty(deviceType)) || xboxExtended || dpadExtended)
        {
            return false;
        }

        return true;
    }
}
