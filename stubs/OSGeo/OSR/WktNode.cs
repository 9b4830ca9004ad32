// Stand-in for OSGeo.OSR (GDAL's spatial reference bindings): a tree of WKT1 nodes, parsed and
// written back, on which SpatialReference answers its questions. Own code, written from DorveTo's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace OSGeo.OSR
{
    internal sealed class WktNode
    {
        public string Value;
        public bool Quoted;
        public readonly List<WktNode> Children = new List<WktNode>();

        public WktNode(string value, bool quoted = false, params WktNode[] children)
        {
            Value = value;
            Quoted = quoted;
            Children.AddRange(children);
        }

        public static WktNode Leaf(string text) => new WktNode(text, true);

        public static WktNode Number(double value) => new WktNode(value.ToString("R", CultureInfo.InvariantCulture));

        public bool Is(string keyword) => string.Equals(Value, keyword, StringComparison.OrdinalIgnoreCase) && !Quoted;

        /// <summary>Depth-first search for a keyword node, this node included.</summary>
        public WktNode Find(string keyword)
        {
            if (Is(keyword))
            {
                return this;
            }

            foreach (WktNode child in Children)
            {
                WktNode found = child.Find(keyword);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        public WktNode Child(string keyword) => Children.FirstOrDefault(c => c.Is(keyword));

        public IEnumerable<WktNode> All(string keyword) => Children.Where(c => c.Is(keyword));

        public string ChildValue(int index) => index >= 0 && index < Children.Count ? Children[index].Value : null;

        public double ChildNumber(int index) =>
            double.TryParse(ChildValue(index), NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : double.NaN;

        public WktNode Clone() => new WktNode(Value, Quoted, Children.Select(c => c.Clone()).ToArray());

        public override string ToString()
        {
            var text = new StringBuilder();
            Write(text);
            return text.ToString();
        }

        private void Write(StringBuilder text)
        {
            if (Quoted)
            {
                text.Append('"').Append(Value.Replace("\"", "\"\"")).Append('"');
                return;
            }

            text.Append(Value);
            if (Children.Count == 0)
            {
                return;
            }

            text.Append('[');
            for (int i = 0; i < Children.Count; i++)
            {
                if (i > 0)
                {
                    text.Append(',');
                }

                Children[i].Write(text);
            }

            text.Append(']');
        }

        /// <summary>Parses WKT1 text; malformed text throws FormatException.</summary>
        public static WktNode Parse(string text)
        {
            int position = 0;
            WktNode node = ParseNode(text, ref position);
            SkipBlanks(text, ref position);
            if (position != text.Length)
            {
                throw new FormatException("Unexpected text after WKT at " + position);
            }

            return node;
        }

        private static WktNode ParseNode(string text, ref int position)
        {
            SkipBlanks(text, ref position);
            if (position >= text.Length)
            {
                throw new FormatException("Unexpected end of WKT");
            }

            if (text[position] == '"')
            {
                var value = new StringBuilder();
                position++;
                while (true)
                {
                    if (position >= text.Length)
                    {
                        throw new FormatException("Unterminated string in WKT");
                    }

                    char c = text[position++];
                    if (c == '"')
                    {
                        if (position < text.Length && text[position] == '"')
                        {
                            value.Append('"');
                            position++;
                            continue;
                        }

                        break;
                    }

                    value.Append(c);
                }

                return new WktNode(value.ToString(), true);
            }

            int start = position;
            while (position < text.Length && (char.IsLetterOrDigit(text[position]) || "_.-+".IndexOf(text[position]) >= 0))
            {
                position++;
            }

            if (position == start)
            {
                throw new FormatException("Unexpected character '" + text[position] + "' in WKT");
            }

            var node = new WktNode(text.Substring(start, position - start));
            SkipBlanks(text, ref position);
            if (position < text.Length && (text[position] == '[' || text[position] == '('))
            {
                char close = text[position] == '[' ? ']' : ')';
                position++;
                while (true)
                {
                    node.Children.Add(ParseNode(text, ref position));
                    SkipBlanks(text, ref position);
                    if (position >= text.Length)
                    {
                        throw new FormatException("Unexpected end of WKT");
                    }

                    char c = text[position++];
                    if (c == close)
                    {
                        break;
                    }

                    if (c != ',')
                    {
                        throw new FormatException("Expected ',' in WKT at " + (position - 1));
                    }
                }
            }

            return node;
        }

        private static void SkipBlanks(string text, ref int position)
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
            {
                position++;
            }
        }
    }
}
