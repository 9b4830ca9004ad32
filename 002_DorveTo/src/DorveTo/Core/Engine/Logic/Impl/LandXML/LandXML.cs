/*
 * Maps a LandXML document onto plain objects for System.Xml.Serialization.XmlSerializer. The root
 * class holds optional top-level sections, and each nested class mirrors one element: attributes
 * become string properties, repeated child elements become lists, and character content becomes a
 * Text property. Deserialization builds the graph from the root down, for example a Curve or Line
 * inside CoordGeom, CrossSect entries and their surfaces and points under CrossSects, and F
 * entries under Faces in a Definition. No class holds logic or validation, and every scalar value
 * stays as the raw text from the file, so parsing and unit handling fall to whoever reads these
 * objects.
 */
namespace DorveTo.Core.Engine.Logic.Impl.LandXML {
    
    
    /// <summary>
    /// The document root: the parts of a LandXML file that the importer reads. Each stays null when
    /// its element is missing.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName="LandXML")]
    public class LandXML {
        
        /// <summary>
        /// Single-valued, so the section maps to one object with its codes held as attribute text
        /// and not resolved to any coordinate transformation here.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("CoordinateSystem", typeof(CoordinateSystem))]
        public CoordinateSystem CoordinateSystem { get; set; }
        
        /// <summary>
        /// Unlike the other sections this is a list. XmlElement on a list property means the
        /// CgPoints elements sit directly under the root with no wrapper, and each one found is
        /// appended in document order.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("CgPoints", typeof(CgPoints))]
        public System.Collections.Generic.List<CgPoints> CgPoints { get; set; }
        
        /// <summary>
        /// Single-valued like CoordinateSystem; the serializer builds it only when a Surfaces
        /// element appears directly under the root.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Surfaces", typeof(Surfaces))]
        public Surfaces Surfaces { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("PlanFeatures", typeof(PlanFeatures))]
        public PlanFeatures PlanFeatures { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("Parcels", typeof(Parcels))]
        public Parcels Parcels { get; set; }
    }
    
    /// <summary>
    /// XmlRoot here only names the element when CoordGeom is serialized on its own; when it is
    /// nested, the element name comes from the XmlElement attribute on the parent's property.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName="CoordGeom")]
    public class CoordGeom {
        
        private System.Collections.Generic.List<Curve> curveField;
        
        private System.Collections.Generic.List<Line> lineField;
        
        /// <summary>
        /// Curve and Line children go into two separate lists, each in its own document order, so
        /// the relative order between a Curve and a Line in the source is not kept by these
        /// objects.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Curve", typeof(Curve))]
        public System.Collections.Generic.List<Curve> Curve
        {
            get
            {
                return this.curveField;
            }
            set
            {
                this.curveField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Line", typeof(Line))]
        public System.Collections.Generic.List<Line> Line
        {
            get
            {
                return this.lineField;
            }
            set
            {
                this.lineField = value;
            }
        }
    }
    
    /// <summary>
    /// Both codes are plain attribute strings; nothing here checks that either is present or well
    /// formed, so an element carrying neither leaves both properties null.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName="CoordinateSystem")]
    public class CoordinateSystem {
        
        private string epsgCodeField;
        
        private string ogcWktCodeField;
        
        /// <summary>
        /// Attribute names are matched case-sensitively, so only an attribute spelled exactly
        /// epsgCode fills this property.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("epsgCode")]
        public string EpsgCode {
            get {
                return this.epsgCodeField;
            }
            set {
                this.epsgCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("ogcWktCode")]
        public string OgcWktCode {
            get {
                return this.ogcWktCodeField;
            }
            set {
                this.ogcWktCodeField = value;
            }
        }
    }
    
    /// <summary>
    /// A cross-section keeps plain CrossSectSurf and DesignCrossSectSurf children in two separate
    /// lists and copies its name and sta attributes as text, so a sta value such as "120.5" must be
    /// parsed by the caller.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName="CrossSect")]
    public class CrossSect {
        
        private System.Collections.Generic.List<CrossSectSurf> crossSectSurfField;
        
        private System.Collections.Generic.List<DesignCrossSectSurf> designCrossSectSurfField;
        
        private string nameField;
        
        private string staField;
        
        /// <summary>
        /// Both list properties use XmlElement, so the surfaces appear directly inside CrossSect
        /// without a wrapper element and are listed in the order they occur.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("CrossSectSurf", typeof(CrossSectSurf))]
        public System.Collections.Generic.List<CrossSectSurf> CrossSectSurf {
            get {
                return this.crossSectSurfField;
            }
            set {
                this.crossSectSurfField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DesignCrossSectSurf", typeof(DesignCrossSectSurf))]
        public System.Collections.Generic.List<DesignCrossSectSurf> DesignCrossSectSurf {
            get {
                return this.designCrossSectSurfField;
            }
            set {
                this.designCrossSectSurfField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("sta")]
        public string Sta {
            get {
                return this.staField;
            }
            set {
                this.staField = value;
            }
        }
    }
    
    /// <summary>
    /// Code comes from the attribute and Text from the character content. For example,
    /// &lt;CrossSectPnt code="X"&gt;1.0 2.0&lt;/CrossSectPnt&gt; gives Code "X" and Text "1.0 2.0",
    /// and splitting that text into numbers is left to the reader.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName="CrossSectPnt")]
    public class CrossSectPnt {
        
        private string codeField;
        
        private string textField;
        
        [System.Xml.Serialization.XmlAttributeAttribute("code")]
        public string Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
    }
    
    /// <summary>
    /// Desc and Name are copied straight from attributes. The point data is read from a child
    /// element, not an attribute.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName="CrossSectSurf")]
    public class CrossSectSurf {
        
        private string descField;
        
        private string nameField;
        
        private string pntList2DField;
        
        [System.Xml.Serialization.XmlAttributeAttribute("desc")]
        public string Desc {
            get {
                return this.descField;
            }
            set {
                this.descField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <summary>
        /// PntList2D is a child element read as one string, so the whole point list arrives as a
        /// single unsplit run of text. For &lt;PntList2D&gt;0 1 2 3&lt;/PntList2D&gt; the property
        /// is "0 1 2 3".
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("PntList2D", typeof(string))]
        public string PntList2D {
            get {
                return this.pntList2DField;
            }
            set {
                this.pntList2DField = value;
            }
        }
    }
    
    /// <summary>
    /// Wrapper whose only role is to collect CrossSect children, in document order, into one list.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName="CrossSects")]
    public class CrossSects {
        
        private System.Collections.Generic.List<CrossSect> crossSectField;
        
        [System.Xml.Serialization.XmlElementAttribute("CrossSect", typeof(CrossSect))]
        public System.Collections.Generic.List<CrossSect> CrossSect {
            get {
                return this.crossSectField;
            }
            set {
                this.crossSectField = value;
            }
        }
    }
    
    /// <summary>
    /// Curve mixes attribute values (chord, crvType, delta, dirEnd, dirStart, external, length,
    /// midOrd, radius, rot, tangent) with child elements (Start, End, Center, PI). Every attribute
    /// is kept as unconverted text, so a radius written as "150.000" stays exactly that string.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName="Curve")]
    public class Curve {
        
        private Center centerField;
        
        private string chordField;
        
        private string crvTypeField;
        
        private string deltaField;
        
        private string dirEndField;
        
        private string dirStartField;
        
        private End endField;
        
        private string externalField;
        
        private string lengthField;
        
        private string midOrdField;
        
        private string pIField;
        
        private string radiusField;
        
        private string rotField;
        
        private Start startField;
        
        private string tangentField;
        
        /// <summary>
        /// Center, Start and End map to their own classes, so their text and any attributes those
        /// classes declare are kept separately.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Center", typeof(Center))]
        public Center Center {
            get {
                return this.centerField;
            }
            set {
                this.centerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("chord")]
        public string Chord {
            get {
                return this.chordField;
            }
            set {
                this.chordField = value;
            }
        }
        
        /// <summary>
        /// CrvType is the raw crvType text; no set of accepted values is checked, so any value
        /// passes through unchanged.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("crvType")]
        public string CrvType {
            get {
                return this.crvTypeField;
            }
            set {
                this.crvTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("delta")]
        public string Delta {
            get {
                return this.deltaField;
            }
            set {
                this.deltaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("dirEnd")]
        public string DirEnd {
            get {
                return this.dirEndField;
            }
            set {
                this.dirEndField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("dirStart")]
        public string DirStart {
            get {
                return this.dirStartField;
            }
            set {
                this.dirStartField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("End", typeof(End))]
        public End End {
            get {
                return this.endField;
            }
            set {
                this.endField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("external")]
        public string External {
            get {
                return this.externalField;
            }
            set {
                this.externalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("length")]
        public string Length {
            get {
                return this.lengthField;
            }
            set {
                this.lengthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("midOrd")]
        public string MidOrd {
            get {
                return this.midOrdField;
            }
            set {
                this.midOrdField = value;
            }
        }
        
        /// <summary>
        /// Unlike Start, End and Center, PI is mapped straight to a string, so only the element's
        /// text content is kept and attributes on the PI element are not read.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("PI", typeof(string))]
        public string PI {
            get {
                return this.pIField;
            }
            set {
                this.pIField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("radius")]
        public string Radius {
            get {
                return this.radiusField;
            }
            set {
                this.radiusField = value;
            }
        }
        
        /// <summary>
        /// Rot stays as attribute text with no conversion, so any interpretation of its value falls
        /// to the reader.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("rot")]
        public string Rot {
            get {
                return this.rotField;
            }
            set {
                this.rotField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Start", typeof(Start))]
        public Start Start {
            get {
                return this.startField;
            }
            set {
                this.startField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("tangent")]
        public string Tangent {
            get {
                return this.tangentField;
            }
            set {
                this.tangentField = value;
            }
        }
    }
    
    /// <summary>
    /// Definition pairs Pnts and Faces with surface-wide attribute strings (area2DSurf, area3DSurf,
    /// elevMax, elevMin, surfType). These values are copied as text and are never recomputed or
    /// checked against the points or faces.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName="Definition")]
    public class Definition {
        
        private Pnts pntsField;
        
        private Faces facesField;
        
        private string area2DSurfField;
        
        private string area3DSurfField;
        
        private string elevMaxField;
        
        private string elevMinField;
        
        private string surfTypeField;
        
        [System.Xml.Serialization.XmlElementAttribute("Pnts", typeof(Pnts))]
        public Pnts Pnts {
            get {
                return this.pntsField;
            }
            set {
                this.pntsField = value;
            }
        }
        
        /// <summary>
        /// Faces is a single child object whose F list holds the face entries, so readers go
        /// through Definition.Faces.F.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Faces", typeof(Faces))]
        public Faces Faces {
            get {
                return this.facesField;
            }
            set {
                this.facesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("area2DSurf")]
        public string Area2DSurf {
            get {
                return this.area2DSurfField;
            }
            set {
                this.area2DSurfField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("area3DSurf")]
        public string Area3DSurf {
            get {
                return this.area3DSurfField;
            }
            set {
                this.area3DSurfField = value;
            }
        }
        
        /// <summary>
        /// ElevMax and ElevMin are separate strings with no ordering enforced between them;
        /// comparing them requires parsing both first.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("elevMax")]
        public string ElevMax {
            get {
                return this.elevMaxField;
            }
            set {
                this.elevMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("elevMin")]
        public string ElevMin {
            get {
                return this.elevMinField;
            }
            set {
                this.elevMinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("surfType")]
        public string SurfType {
            get {
                return this.surfTypeField;
            }
            set {
                this.surfTypeField = value;
            }
        }
    }
    
    /// <summary>
    /// Area and ClosedArea stay as attribute text, and the CrossSectPnt children fill a list in
    /// document order.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName="DesignCrossSectSurf")]
    public class DesignCrossSectSurf {
        
        private string areaField;
        
        private string closedAreaField;
        
        private System.Collections.Generic.List<CrossSectPnt> crossSectPntField;
        
        private string nameField;
        
        private string sideField;
        
        [System.Xml.Serialization.XmlAttributeAttribute("area")]
        public string Area {
            get {
                return this.areaField;
            }
            set {
                this.areaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("closedArea")]
        public string ClosedArea {
            get {
                return this.closedAreaField;
            }
            set {
                this.closedAreaField = value;
            }
        }
        
        /// <summary>
        /// CrossSectPnt elements appear directly inside the surface with no wrapper element,
        /// because the list property uses XmlElement.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("CrossSectPnt", typeof(CrossSectPnt))]
        public System.Collections.Generic.List<CrossSectPnt> CrossSectPnt {
            get {
                return this.crossSectPntField;
            }
            set {
                this.crossSectPntField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <summary>
        /// Side is the raw side attribute, and no set of allowed values is enforced.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("side")]
        public string Side {
            get {
                return this.sideField;
            }
            set {
                this.sideField = value;
            }
        }
    }
    
    /// <summary>
    /// End keeps both a pntRef attribute and the element's text content. PntRef is null when the
    /// attribute is absent, and Text holds whatever content the element has, so a reader may need
    /// to check both.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName="End")]
    public class End {
        
        private string pntRefField;
        
        private string textField;
        
        [System.Xml.Serialization.XmlAttributeAttribute("pntRef")]
        public string PntRef {
            get {
                return this.pntRefField;
            }
            set {
                this.pntRefField = value;
            }
        }
        
        /// <summary>
        /// XmlText maps the element's character content here, kept whole without splitting it into
        /// numbers.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
    }
    
    /// <summary>
    /// Only the InstrumentDetails child is mapped. XmlSerializer skips any other child element or
    /// attribute of Equipment by default rather than throwing.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName="Equipment")]
    public class Equipment {
        
        private InstrumentDetails instrumentDetailsField;
        
        [System.Xml.Serialization.XmlElementAttribute("InstrumentDetails", typeof(InstrumentDetails))]
        public InstrumentDetails InstrumentDetails {
            get {
                return this.instrumentDetailsField;
            }
            set {
                this.instrumentDetailsField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlRootAttribute(ElementName="F")]
    public class F {
        
        private string iField;
        
        private string nField;
        
        private string textField;
        
        [System.Xml.Serialization.XmlAttributeAttribute("i")]
        public string I {
            get {
                return this.iField;
            }
            set {
                this.iField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("n")]
        public string N {
            get {
                return this.nField;
            }
            set {
                this.nField = value;
            }
        }
        
        /// <summary>
        /// Text is the element's content unsplit. For &lt;F&gt;1 2 3&lt;/F&gt;, Text is "1 2 3",
        /// and turning it into indices is left to the reader.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
    }
    
    /// <summary>
    /// Wrapper for face entries. F children sit directly under Faces and are collected in document
    /// order.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName="Faces")]
    public class Faces {
        
        private System.Collections.Generic.List<F> fField;
        
        /// <summary>
        /// The list order follows the file, so any index a reader assigns to a face depends on that
        /// order being kept.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("F", typeof(F))]
        public System.Collections.Generic.List<F> F {
            get {
                return this.fField;
            }
            set {
                this.fField = value;
            }
        }
    }
}
