/*
 * Represents a named constructor node whose arguments are the ordered child items in _values.
 * GetChildren hands that list to the JContainer base, so the base class's reading, indexing,
 * equality and hashing helpers all work on it. Read and ReadAsync take the same steps. They
 * advance the reader to a StartConstructor token, build a node from its value, record line info
 * and let the base fill the children. WriteTo and WriteAsync emit a start-constructor token, then
 * each child in list order, then an end-constructor token. Equality and hashing combine the name
 * with the children's contents.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// A JSON constructor node holding a name and its arguments
/// </summary>
internal sealed class ConstructorNode : JContainer
{
    /// <summary>
    /// Only the string constructor rejects null or empty names; the parameterless constructor
    /// leaves this null and the Name setter accepts any value.
    /// </summary>
    private string _name;
    /// <summary>
    /// The child list is owned by this node; GetChildren exposes the same instance, so the base
    /// class changes it in place.
    /// </summary>
    private readonly List<Item> _values = new List<Item>();

    public ConstructorNode()
    {
    }

    /// <summary>
    /// CloneToken uses this constructor; the name is copied here and the other node is passed to
    /// the base constructor.
    /// </summary>
    public ConstructorNode(ConstructorNode other)
        : base(other)
    {
        _name = other.Name;
    }

    public ConstructorNode(string name)
    {
        // A null name and an empty name throw different exception types.
        if (name == null)
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973373487));
        }
        if (name.Length == 0)
        {
            throw new ArgumentException(StringResolver.ResolveString(-1973373468), StringResolver.ResolveString(-1973373556));
        }

        _name = name;
    }

    public override async Task WriteAsync(JsonWriter writer, CancellationToken cancellationToken, params ValueSerializer[] converters)
    {
        // The token order matches WriteTo, and each child is awaited before the next, so the
        // output order equals the list order.
        await writer.WriteStartConstructorAsync(_name, cancellationToken).ConfigureAwait(false);

        for (int i = 0; i < _values.Count; i++)
        {
            await _values[i].WriteAsync(writer, cancellationToken, converters).ConfigureAwait(false);
        }

        await writer.WriteEndConstructorAsync(cancellationToken).ConfigureAwait(false);
    }

    public static Task<ConstructorNode> ReadAsync(JsonReader reader, CancellationToken cancellationToken)
    {
        // Reading without settings passes null for them.
        return ReadAsync(reader, null, cancellationToken);
    }

    public static async Task<ConstructorNode> ReadAsync(JsonReader reader, ToggleSettings settings, CancellationToken cancellationToken)
    {
        // A reader that has not yet read any token is advanced once; an empty input throws.
        if (reader.GetTokenType() == Microsoft.Identity.Json.JsonToken.None)
        {
            if (!await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
            {
                throw CodedException.Create(reader, StringResolver.ResolveString(-1973373881));
            }
        }

        // Skips any leading non-content tokens so the check below sees the real token.
        await reader.MoveToContentAsync(cancellationToken).ConfigureAwait(false);

        if (reader.GetTokenType() != Microsoft.Identity.Json.JsonToken.StartConstructor)
        {
            throw CodedException.Create(reader, MessageFormatter.FormatWith(StringResolver.ResolveString(-1973373835), CultureInfo.InvariantCulture, reader.GetTokenType()));
        }

        // At a StartConstructor token, reader.Value holds the constructor name; an empty name
        // would throw from the constructor.
        ConstructorNode node = new ConstructorNode((string)reader.Value);
        // If the reader does not implement IJobStatus, null is passed instead.
        node.SetLineInfo(reader as IJobStatus, settings);

        await node.ReadTokenFromAsync(reader, settings, cancellationToken).ConfigureAwait(false);

        return node;
    }

    protected override IList<Item> GetChildren()
    {
        return _values;
    }

    internal override int IndexOfChild(Item item)
    {
        // Matches by reference, so two equal-valued children still have distinct indexes.
        return ListHelper.IndexOfReference(_values, item);
    }

    internal override void MergeItem(object content, ParseOptions settings)
    {
        // Content that is not a ConstructorNode is ignored without error.
        ConstructorNode constructor = content as ConstructorNode;
        if (constructor == null)
        {
            return;
        }

        // A null incoming name keeps the current name; the children are merged regardless,
        // according to settings.
        if (constructor.Name != null)
        {
            Name = constructor.Name;
        }
        JContainer.MergeEnumerableContent(this, constructor, settings);
    }

    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

    public override NodeKind2 Type
    {
        get { return NodeKind2.Constructor; }
    }

    internal override bool IsSameNode(Item node)
    {
        ConstructorNode constructor = node as ConstructorNode;
        // Nodes are equal only if both are constructors with equal names (string ==) and equal
        // contents.
        return constructor != null && _name == constructor.Name && ContentsEqual(constructor);
    }

    internal override Item CloneToken()
    {
        return new ConstructorNode(this);
    }

    public override void WriteTo(JsonWriter writer, params ValueSerializer[] converters)
    {
        writer.WriteStartConstructor(_name);

        int count = _values.Count;
        for (int i = 0; i < count; i++)
        {
            _values[i].WriteTo(writer, converters);
        }

        writer.WriteEndConstructor();
    }

    public override Item this[object key]
    {
        get
        {
            ArgumentGuard.NotNull(key, StringResolver.ResolveString(-1973374186));

            int index;
            // Only int keys are accepted, so key 2 reads child 2, while a string key throws
            // ArgumentException.
            if (key is int)
            {
                index = (int)key;
            }
            else
            {
                throw new ArgumentException(MessageFormatter.FormatWith(StringResolver.ResolveString(-1973373549), CultureInfo.InvariantCulture, RegexOptionParser.ToDisplayString(key)));
            }

            return GetItem(index);
        }
        set
        {
            ArgumentGuard.NotNull(key, StringResolver.ResolveString(-1973374186));

            int index;
            if (key is int)
            {
                index = (int)key;
            }
            else
            {
                throw new ArgumentException(MessageFormatter.FormatWith(StringResolver.ResolveString(-1973373583), CultureInfo.InvariantCulture, RegexOptionParser.ToDisplayString(key)));
            }

            SetItem(index, value);
        }
    }

    internal override int ComputeHash()
    {
        // Combines the same two parts that IsSameNode compares, so equal nodes produce equal
        // hashes.
        return _name.GetHashCode() ^ ContentsHashCode();
    }

    public static ConstructorNode Read(JsonReader reader)
    {
        return Read(reader, null);
    }

    public static ConstructorNode Read(JsonReader reader, ToggleSettings settings)
    {
        if (reader.GetTokenType() == Microsoft.Identity.Json.JsonToken.None)
        {
            if (!reader.Read())
            {
                throw CodedException.Create(reader, StringResolver.ResolveString(-1973373881));
            }
        }

        reader.MoveToContent();

        if (reader.GetTokenType() != Microsoft.Identity.Json.JsonToken.StartConstructor)
        {
            throw CodedException.Create(reader, MessageFormatter.FormatWith(StringResolver.ResolveString(-1973373835), CultureInfo.InvariantCulture, reader.GetTokenType()));
        }

        ConstructorNode node = new ConstructorNode((string)reader.Value);
        node.SetLineInfo(reader as IJobStatus, settings);

        node.ReadTokenFrom(reader, settings);

        return node;
    }
}
