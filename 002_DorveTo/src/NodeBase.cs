using Newtonsoft.Json.Linq;

/// <summary>
/// A sign-in cache record kept as a JSON bag: its kind, key, latitude, longitude, altitude and remote
/// id, with whatever other fields the bag held kept as they came.
/// </summary>
internal abstract class NodeBase : ConfigurationBase
{
    private string kind;
    private string key;
    private string latitude;
    private string longitude;
    private string altitude;
    private string remoteId;

    internal void SetKind(string value) => kind = value;

    internal string GetKey() => key;

    internal void SetKey(string value) => key = value;

    internal string GetLatitude() => latitude;

    internal void SetLatitude(string value) => latitude = value;

    internal string GetLongitude() => longitude;

    internal void SetLongitude(string value) => longitude = value;

    internal void SetAltitude(string value) => altitude = value;

    internal string GetRemoteId() => remoteId;

    internal void SetRemoteId(string value) => remoteId = value;

    /// <summary>
    /// Takes the record's own fields out of the bag; the rest is kept as the record's other text.
    /// </summary>
    internal void ReadNode(JObject bag)
    {
        SetKind(DictionaryHelpers.GetString(bag, nameof(kind)));
        SetKey(DictionaryHelpers.GetString(bag, nameof(key)));
        SetLatitude(DictionaryHelpers.GetString(bag, nameof(latitude)));
        SetLongitude(DictionaryHelpers.GetString(bag, nameof(longitude)));
        SetAltitude(DictionaryHelpers.GetString(bag, nameof(altitude)));
        SetRemoteId(DictionaryHelpers.GetString(bag, nameof(remoteId)));
        SetTextFrom(bag);
    }

    /// <summary>
    /// The other text with the record's fields written over it; an empty field is left out.
    /// </summary>
    internal virtual JObject BuildNode()
    {
        JObject bag = ToValue();
        ApplyFilter(bag, nameof(kind), kind);
        ApplyFilter(bag, nameof(key), key);
        ApplyFilter(bag, nameof(latitude), latitude);
        ApplyFilter(bag, nameof(longitude), longitude);
        ApplyFilter(bag, nameof(altitude), altitude);
        ApplyFilter(bag, nameof(remoteId), remoteId);
        return bag;
    }
}
