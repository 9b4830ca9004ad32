/*
 * Pulls one named setting out of an XML document, and separately extracts an embedded metadata
 * fragment as raw XML text. ParseDocument picks a namespace by AuthMode and collects every entry
 * element that has both a name child and a value child into a dictionary. It returns one
 * ParsedSetting for a preferred name if present, or else for the first key collected.
 * ExtractContent walks a fixed chain of child elements and falls back to the whole document text
 * when that chain yields nothing. All element names come from StringResolver.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

internal sealed class ParsedSetting
{
    private string name;

    private string value;

    public string GetName()
    {
        return this.name;
    }

    private void SetName(string name)
    {
        this.name = name;
    }

    public string GetValue()
    {
        return this.value;
    }

    private void SetValue(string value)
    {
        this.value = value;
    }

    public static ParsedSetting FromXmlString(string xmlData, AuthMode mode)
    {
        // Whitespace is kept so that text nodes inside a value survive verbatim when ParseDocument
        // serializes them; malformed input makes XDocument.Parse throw.
        var doc = XDocument.Parse(xmlData, LoadOptions.PreserveWhitespace);

        return ParseDocument(doc, mode);
    }

    public static string ExtractContent(XDocument doc, RenderSession session)
    {
        string metadataContent = null;

        XNamespace ns = AuthModeNames.XmlNamespace;

        // Only the first matching descendant and the first matching child at each level are used;
        // any missing step leaves metadataContent null.
        var metadataElement = doc.Descendants(ns + StringResolver.ResolveString(-1973362307)).FirstOrDefault();
        if (metadataElement != null)
        {
            var rdfElement = metadataElement.Elements(ns + StringResolver.ResolveString(-1973361669)).FirstOrDefault();
            if (rdfElement != null)
            {
                metadataContent = ReadInnerContent(rdfElement);
            }
        }

        // Covers a missing chain as well as one whose inner XML is empty or only whitespace; the
        // result is then the whole document serialized with default formatting.
        if (string.IsNullOrWhiteSpace(metadataContent))
        {
            metadataContent = doc.ToString();
        }

        return metadataContent;
    }

    private static string ReadInnerContent(XElement element)
    {
        XNamespace ns = AuthModeNames.XmlNamespace;

        var outerElement = element.Elements(ns + StringResolver.ResolveString(-1973361777)).FirstOrDefault();
        if (outerElement != null)
        {
            var innerElement = outerElement.Elements(ns + StringResolver.ResolveString(-1973327062)).FirstOrDefault();
            if (innerElement != null)
            {
                using (var reader = innerElement.CreateReader())
                {
                    // ReadInnerXml returns the markup between the element's start and end tags,
                    // without the element itself.
                    reader.MoveToContent();
                    return reader.ReadInnerXml();
                }
            }
        }

        return null;
    }

    internal static ParsedSetting ParseDocument(XDocument doc, AuthMode mode)
    {
        var nameValDict = new Dictionary<string, string>();

        XNamespace ns = AuthModeNames.VectorNamespace;

        // Every later lookup goes through ns, so elements in the other namespace are simply not
        // found.
        if (mode == AuthMode.Dropbox)
        {
            ns = AuthModeNames.VectorNamespaceNoWs;
        }

        var hasStyleSheetInfo = true;

        // In Local mode a document without this marker element yields null before any entries are
        // read; other modes skip the check.
        if (mode == AuthMode.Local && doc.Descendants(ns + StringResolver.ResolveString(-1973361776)).FirstOrDefault() == null)
        {
            hasStyleSheetInfo = false;    
        }

        if (!hasStyleSheetInfo)
        {
            return null;
        }

        foreach (var xElement in doc.Descendants(ns + StringResolver.ResolveString(-1973361851)))
        {
            var xName = xElement.Elements(ns + StringResolver.ResolveString(-1973361824)).FirstOrDefault();
            if (xName != null)
            {
                var xValue = xElement.Elements(ns + StringResolver.ResolveString(-1973361808)).FirstOrDefault();
                if (xValue != null)
                {
                    var stringBuilder = new StringBuilder();
                    // Child nodes are concatenated unformatted, so a value holding text and a
                    // nested element keeps both exactly as written.
                    foreach (var xNode in xValue.Nodes())
                    {
                        stringBuilder.Append(xNode.ToString(SaveOptions.DisableFormatting));
                    }

                    // A second entry with the same name makes Dictionary.Add throw.
                    nameValDict.Add(xName.Value, stringBuilder.ToString());
                }
            }
        }

        // Also null when entries exist but none has both a name and a value child.
        if (nameValDict.Count == 0)
        {
            return null;
        }

        //Now pick the selected style sheet if specified   
        string styleSheetName = (nameValDict.ContainsKey(StringResolver.ResolveString(-1973390351))) ?
                                    StringResolver.ResolveString(-1973390351) : nameValDict.Keys.First();

        // Holds the preferred entry when that name was collected, otherwise whichever key the
        // dictionary enumerates first.
        var extractor = new ParsedSetting();
        extractor.SetName(styleSheetName);
        extractor.SetValue(nameValDict[styleSheetName]);

        return extractor;
    }
}
