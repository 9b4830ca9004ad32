/*
 * Wraps one SurfVolume element together with the calculation method attribute, as a child of
 * Surfaces.
 */
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    [XmlRoot( ElementName = "SurfVolumes" )]
    public class SurfVolumes
    {
        private string surfVolCalcMethod;
        /// <summary>
        /// Holds a single nested SurfVolume element, which stays null when none is present.
        /// </summary>
        private SurfVolume surfVolume;

        [XmlAttribute( AttributeName = "surfVolCalcMethod" )]
        public string SurfVolCalcMethod
        {
            get => surfVolCalcMethod;
            set => surfVolCalcMethod = value;
        }

        [XmlElement( ElementName = "SurfVolume" )]
        public SurfVolume SurfVolume
        {
            get => surfVolume;
            set => surfVolume = value;
        }
    }
}
