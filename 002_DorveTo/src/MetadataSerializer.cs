/*
 * Collects text forms of the repository's surveys, sites, layers and points into four string
 * lists, one per category, in the order the repository lists them. It pairs each list with a
 * resolved key and returns the JSON of that collection encoded as UTF-8 bytes.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class MetadataSerializer : IMetadataSource {
    private readonly ISurveyRepository surveyRepository;

    public MetadataSerializer(ISurveyRepository surveyRepository) {
        this.surveyRepository = surveyRepository;
    }

    public byte[] Serialize(IDictionary<string, Item> repositoryData) {
        var surveyTexts = new List<string>();
        var siteTexts = new List<string>();
        var layerTexts = new List<string>();
        var pointTexts = new List<string>();

        foreach (CacheEntry2 survey in surveyRepository.ListSurveys(null)) {
            surveyTexts.Add(survey.GetText());
        }
        foreach (LayerRecord site in surveyRepository.ListSites()) {
            siteTexts.Add(site.ToXmlString());
        }
        foreach (ProductLicense layer in surveyRepository.ListLayers()) {
            layerTexts.Add(layer.ToXmlString());
        }
        foreach (ServerProfile point in surveyRepository.ListPoints()) {
            pointTexts.Add(point.DumpText());
        }

        // ToList turns the dictionary into a list of key/value pairs, so the serializer receives a
        // sequence of pairs rather than a map.
        var inputStringData = new Dictionary<string, IEnumerable<string>> {
            [StringResolver.ResolveString(-1973312655)] = surveyTexts,
            [StringResolver.ResolveString(-1973312755)] = siteTexts,
            [StringResolver.ResolveString(-1973312730)] = layerTexts,
            [StringResolver.ResolveString(-1973312714)] = pointTexts
        }.ToList();
        return StringExtensions.ToUtf8Bytes(JsonHelper.Serialize(inputStringData));
    }
}
