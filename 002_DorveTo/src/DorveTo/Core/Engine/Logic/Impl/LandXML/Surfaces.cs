/*
 * Groups any number of Surface elements and one optional SurfVolumes element under a Surfaces
 * parent for XmlSerializer.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    [XmlRoot( ElementName = "Surfaces" )]
    public class Surfaces
    {
        private List<Surface> surface;
        private SurfVolumes surfVolumes;

        /// <summary>
        /// XmlElement on a list writes each Surface as a direct sibling element, with no wrapping
        /// list element.
        /// </summary>
        [XmlElement( ElementName = "Surface" )]
        public List<Surface> Surface
        {
            get => surface;
            set => surface = value;
        }

        [XmlElement( ElementName = "SurfVolumes" )]
        public SurfVolumes SurfVolumes
        {
            get => surfVolumes;
            set => surfVolumes = value;
        }
    }
}
