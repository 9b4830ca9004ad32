/*
 * Carries only the name attribute of a LandXML SurveyHeader element.
 */
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    [XmlRoot( ElementName = "SurveyHeader" )]
    public class SurveyHeader
    {
        private string name;

        [XmlAttribute( AttributeName = "name" )]
        public string Name
        {
            get => name;
            set => name = value;
        }
    }
}
