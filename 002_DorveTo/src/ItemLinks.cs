/*
 * Data model pairing a subject string with a list of link elements, each exposed as a labeled
 * read-write property.
 */
using System.Collections.Generic;

[ModelMarker]
[Flag(Enabled = true)]
internal sealed class ItemLinks : ErrorResponse
{
    private string m_subject;
    private List<LinkElement> m_links;

    [Configuration(Label = "subject")]
    public string Subject
    {
        get { return m_subject; }
        set { m_subject = value; }
    }

    [Configuration(Label = "links")]
    public List<LinkElement> Links
    {
        get { return m_links; }
        set { m_links = value; }
    }
}
