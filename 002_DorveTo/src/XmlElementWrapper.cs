/*
 * Wraps a LINQ to XML element as an IXmlNode and exposes a cached attribute list that can include
 * an extra attribute carrying the element's namespace URI. A one-int tag attribute for modules
 * follows. SurveyGrid then holds color tables, per-cell color transforms, two default colors, a
 * rectangle and two axes, plus two integer counters that start from the table size and zero.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal sealed class XmlElementWrapper : XmlNodeBase, IXmlContainer, IXmlNode
{
    /// <summary>
    /// Cached result of GetAttributes; null means it must be rebuilt, so AddChild and AppendChild
    /// reset it after changing the element.
    /// </summary>
    private List<IXmlNode> _canonicalElements;

    public XmlElementWrapper(XElement element)
        : base(element)
    {
    }

    private XElement Element()
    {
        return (XElement) GetRawValue();
    }

    public void AddChild(IXmlNode node)
    {
        Element()
            .Add(((XmlElementSource) node).GetRawValue());

        // Clearing the cache makes the next GetAttributes call rebuild from the element's current
        // state.
        _canonicalElements = null;
    }

    public override List<IXmlNode> GetAttributes()
    {
        if (_canonicalElements == null)
        {
            // With no real attributes and no namespace entry needed, the shared
            // EmptyNodeLists.Empty instance is cached instead of a new list.
            if (!Element().HasAttributes && !IsPlainValueWithNamespace(GetInnerText()))
            {
                _canonicalElements = EmptyNodeLists.Empty;
            }
            else
            {
                _canonicalElements = new List<IXmlNode>();

                foreach (var attribute in Element().Attributes())
                    _canonicalElements.Add(new XmlAttributeNode(attribute));

                var namespaceName = GetInnerText();

                // The synthesized attribute goes at index 0, ahead of the element's real
                // attributes, with the namespace URI as its value.
                if (IsPlainValueWithNamespace(namespaceName))
                    _canonicalElements.Insert(0,
                        new XmlAttributeNode(new XAttribute(StringResolver.ResolveString(-1973365614), namespaceName)));
            }
        }

        return _canonicalElements;
    }

    /// <summary>
    /// True when the element's namespace URI is non-empty, differs from the parent's, has no prefix
    /// in scope, and no unqualified attribute with the resolved name already holds it. Example:
    /// namespace "urn:a" under a parent in "urn:b", no prefix, no such attribute, gives true.
    /// </summary>
    private bool IsPlainValueWithNamespace(string a)
    {
        XAttribute first = default;

        // With no parent the null-conditional yields null, which a non-empty URI never equals, so
        // this test passes for a root element.
        if (!string.IsNullOrEmpty(a) && a != GetParent()?.GetInnerText() &&
            string.IsNullOrEmpty(GetPrefix(a)))
        {
            var found = false;

            if (Element().HasAttributes)
            {
                // The loop does not stop on a match, so found ends true if any attribute matches.
                foreach (var curAttribute in Element().Attributes())
                {
                    first = curAttribute;

                    if (first.Name.LocalName != StringResolver.ResolveString(-1973365614))
                    {
                        continue;
                    }

                    if (string.IsNullOrEmpty(first.Name.NamespaceName) && first.Value == a)
                        found = true;
                }
            }

            if (!found)
                return true;
        }

        return false;
    }

    public override IXmlNode AppendChild(IXmlNode node)
    {
        var m = base.AppendChild(node);
        _canonicalElements = null;
        return m;
    }

    public override string Value
    {
        get => Element().Value;
        set => Element().Value = value;
    }

    public override string GetName()
    {
        return Element().Name.LocalName;
    }

    /// <summary>
    /// Returns the namespace URI of the element's name, not its text content.
    /// </summary>
    public override string GetInnerText()
    {
        return Element().Name.NamespaceName;
    }

    public string GetPrefix(string a)
    {
        return Element().GetPrefixOfNamespace(a);
    }

    public bool HasNoContent()
    {
        return Element().IsEmpty;
    }
}

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
[ModuleMarker]
internal sealed class ModuleTagAttribute : Attribute
{
    public readonly int Tag;

    public ModuleTagAttribute(int tag)
    {
        Tag = tag;
    }
}

internal sealed class SurveyGrid
{
    private readonly Color[,] _colorTables;
    private readonly Func<Color, Color>[,] _colorTransforms;
    private readonly Color _defaultBestColor;
    private readonly Color _defaultChildColor;
    private readonly Rectangle2 _imageBox;
    private readonly CoordinateSystemAxisX _rightArmSet;
    private readonly CoordinateSystemAxisY _upperArmSet;
    private int _pX;
    private int _pY;

    public SurveyGrid(Color[,] colorTables
        , Func<Color, Color>[,] colorTransforms
        , Color defaultBestColor
        , Color defaultChildColor
        , Rectangle2 imageBox
        , CoordinateSystemAxisX coordinateSystemAxisX
        , CoordinateSystemAxisY coordinateSystemAxisY
    )
    {
        _colorTables = colorTables;
        _colorTransforms = colorTransforms;
        _defaultChildColor = defaultChildColor;
        _imageBox = imageBox;
        _rightArmSet = coordinateSystemAxisX;
        _upperArmSet = coordinateSystemAxisY;
        _defaultBestColor = defaultBestColor;

        // Length of a two-dimensional array counts every cell, so a 3×4 table starts with a point
        // count of 12; a null table throws here.
        SetPointCount(GetColors().Length);
        SetCursorIndex(0);
    }

    public Color[,] GetColors()
    {
        return _colorTables;
    }

    public Func<Color, Color>[,] GetTransforms()
    {
        return _colorTransforms;
    }

    public Color GetColorA()
    {
        return _defaultBestColor;
    }

    public Color GetColorB()
    {
        return _defaultChildColor;
    }

    public Rectangle2 GetSettings()
    {
        return _imageBox;
    }

    public CoordinateSystemAxisX GetAxisX()
    {
        return _rightArmSet;
    }

    public CoordinateSystemAxisY GetAxisY()
    {
        return _upperArmSet;
    }

    public int GetPointCount()
    {
        return _pX;
    }

    public void SetPointCount(int a)
    {
        _pX = a;
    }

    public int GetCursorIndex()
    {
        return _pY;
    }

    public void SetCursorIndex(int a)
    {
        _pY = a;
    }

    /// <summary>
    /// Reads only the point count, so a table with zero cells reports true until SetPointCount
    /// changes it.
    /// </summary>
    public bool IsAtStart()
    {
        return GetPointCount() == 0;
    }
}
