using Newtonsoft.Json.Linq;

/// <summary>
/// A point record of the survey repository: a sign-in cache record kept as its JSON bag, read from
/// and written to the bag through the record base.
/// </summary>
internal sealed class ServerProfile : NodeBase
{
    internal static ServerProfile FromPropertyBag(JObject bag)
    {
        ServerProfile profile = new ServerProfile();
        profile.ReadNode(bag);
        return profile;
    }

    internal JObject ToPropertyBag() => BuildNode();

    internal string DumpText() => ToPropertyBag().ToString();
}
