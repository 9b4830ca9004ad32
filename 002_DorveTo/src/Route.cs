using Newtonsoft.Json.Linq;

/// <summary>
/// A route record of the survey repository, kept as the JSON bag it was read from.
/// </summary>
internal sealed class Route : ConfigurationBase
{
    internal static Route FromMap(JObject bag)
    {
        Route route = new Route();
        route.SetTextFrom(bag);
        return route;
    }

    internal JObject ToMap() => ToValue();
}
