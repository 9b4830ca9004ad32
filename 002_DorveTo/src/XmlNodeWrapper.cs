/*
 * Wraps System.Xml nodes behind IXmlNode, building child and attribute wrapper lists lazily on
 * first request and caching them. WrapNode picks an adapter by node type and serves children,
 * attributes and parents alike, so each call yields a fresh wrapper rather than a shared one.
 * AppendChild edits the underlying DOM and drops both caches, so the next read rebuilds them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;

    internal class XmlNodeWrapper : IXmlNode {

        private readonly XmlNode node;
        /// <summary>
        /// Null until first read, and reset to null by AppendChild.
        /// </summary>
        private List<IXmlNode> childNodes;
        private List<IXmlNode> attributes;

        public XmlNodeWrapper( XmlNode node ) {
            this.node = node;
        }

        public object GetRawValue() => this.node;

        public XmlNodeType GetNodeType() => this.node.NodeType;

        public virtual string GetName() => this.node.LocalName;

        public List<IXmlNode> GetChildren() => this.childNodes ?? ( this.childNodes = this.CreateChildNodes() );

        protected virtual bool HasChildren() => this.node.HasChildNodes;

        private List<IXmlNode> CreateChildNodes() {
            return

                ! this.node.HasChildNodes
                ? EmptyNodeLists.Empty
                : CreateNodeList( this.node.ChildNodes, this.node.ChildNodes.Count );
        }

        private static List<IXmlNode> CreateNodeList( IEnumerable nodes, int count ) {
            var list = new List<IXmlNode>( count );
            foreach ( XmlNode child in nodes ) {
                list.Add( WrapNode( child ) );
            }
            return list;
        }

        internal static IXmlNode WrapNode( XmlNode node ) {
            switch ( node.NodeType ) {
                case XmlNodeType.Element:
                    return new XmlElementAdapter( (XmlElement) node );
                case XmlNodeType.XmlDeclaration:
                    return new XmlDeclarationWrapper( (XmlDeclaration) node );
                case XmlNodeType.DocumentType:
                    return new DocumentTypeNode( (XmlDocumentType) node );
                default:
                    return new XmlNodeWrapper( node );
            }
        }

        public List<IXmlNode> GetAttributes() =>
            this.attributes ?? ( this.attributes = this.HasAttributes ? CreateNodeList( this.node.Attributes, this.node.Attributes.Count ) : EmptyNodeLists.Empty );

        /// <summary>
        /// Non-element nodes fall back to the Attributes collection, which can be null; a null
        /// count compares as false, giving no attributes.
        /// </summary>
        private bool HasAttributes => this.node is XmlElement elem ? elem.HasAttributes : this.node.Attributes?.Count > 0;

        public IXmlNode GetParent() {
            // An attribute's ParentNode is null in the DOM, so its owning element is returned as
            // the parent.
            XmlNode parent = this.node is XmlAttribute attribute ? attribute.OwnerElement : this.node.ParentNode;
            return parent != null ? WrapNode( parent ) : null;
        }

        public string Value { get => this.node.Value; set => this.node.Value = value; }

        public IXmlNode AppendChild( IXmlNode value ) {
            // Only XmlNodeWrapper instances or subclasses can be appended; any other IXmlNode
            // fails this cast.
            var childWrapper = (XmlNodeWrapper) value;
            this.node.AppendChild( childWrapper.node );
            this.childNodes = null;
            this.attributes = null;
            return value;
        }

        public string GetInnerText() => this.node.NamespaceURI;

    }
