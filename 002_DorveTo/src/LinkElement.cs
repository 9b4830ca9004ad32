/// <summary>
/// A link with its relation and target address.
/// </summary>
[ModelMarker(Title = "links")]
[Flag(Enabled = true)]
internal sealed class LinkElement
{
    private string relation;
    private string url;

    /// <summary>
    /// The labels "rel" and "href" give the serialized member names used for each link entry.
    /// </summary>
    [Configuration(Label = "rel")]
    public string Relation
    {
        get { return relation; }
        set { relation = value; }
    }

    [Configuration(Label = "href")]
    public string Url
    {
        get { return url; }
        set { url = value; }
    }
}
