using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Array node holding an ordered list of items
/// </summary>
internal sealed class ParameterValue : JContainer, IList<Item>
{
    /// <summary>
    /// Backing store handed to the base container through GetItemList; its order is the order items
    /// are enumerated and written in.
    /// </summary>
    private readonly List<Item> values = new List<Item>();

    /// <summary>
    /// Creates an empty array
    /// </summary>
    public ParameterValue()
    {
    }

    /// <summary>
    /// Copy constructor
    /// </summary>
    /// <param name="other">array to copy from</param>
    public ParameterValue(ParameterValue other) : base(other)
    {
    }

    /// <summary>
    /// Creates an array with the given content
    /// </summary>
    /// <param name="content">content to add</param>
    public ParameterValue(object content)
    {
        AddContent(content);
    }

    /// <summary>
    /// Writes the array and all its items asynchronously
    /// </summary>
    public override async Task WriteToAsync(JsonWriter writer, CancellationToken cancellationToken, params ValueSerializer[] converters)
    {
        // The start and end tokens bracket the items, and each item writes itself, so nested
        // containers are written recursively in list order.
        await writer.WriteStartArrayAsync(cancellationToken).ConfigureAwait(false);

        for (int i = 0; i < values.Count; i++)
        {
            await values[i].WriteToAsync(writer, cancellationToken, converters).ConfigureAwait(false);
        }

        await writer.WriteEndArrayAsync(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Reads an array asynchronously from the reader
    /// </summary>
    public static Task<ParameterValue> ReadAsync(JsonReader reader, CancellationToken cancellationToken)
    {
        return ReadAsync(reader, null, cancellationToken);
    }

    /// <summary>
    /// Reads an array asynchronously from the reader using the given settings
    /// </summary>
    public static async Task<ParameterValue> ReadAsync(JsonReader reader, ToggleSettings settings, CancellationToken cancellationToken)
    {
        // A reader that has not started sits on None, so one token is read first; if none can be
        // read, the input is empty and this throws.
        if (reader.TokenType == Microsoft.Identity.Json.JsonToken.None)
        {
            if (!await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
            {
                throw CodedException.Create(reader, StringResolver.ResolveString(-1973373993));
            }
        }

        // Moves to the first content token so the check below tests the token the array must begin
        // with.
        await reader.MoveToContentAsync(cancellationToken).ConfigureAwait(false);

        // Any other token, such as the start of an object or a primitive, is rejected, and its
        // token type goes into the message.
        if (reader.TokenType != Microsoft.Identity.Json.JsonToken.StartArray)
        {
            throw CodedException.Create(reader, MessageFormatter.FormatWith(StringResolver.ResolveString(-1973373957), CultureInfo.InvariantCulture, reader.TokenType));
        }

        ParameterValue array = new ParameterValue();
        // The "as" cast gives null for a reader that does not implement IJobStatus. Line info is
        // taken before reading, while the reader is still on the opening bracket.
        array.SetLineInfo(reader as IJobStatus, settings);
        await array.ReadTokenFromAsync(reader, settings, cancellationToken).ConfigureAwait(false);
        return array;
    }

    protected override IList<Item> GetItemList()
    {
        return values;
    }

    /// <summary>
    /// The node kind of this item
    /// </summary>
    public override NodeKind2 Type
    {
        get { return NodeKind2.Array; }
    }

    /// <summary>
    /// Only another array can be equal; null or a node of any other kind gives false before the
    /// contents are compared.
    /// </summary>
    internal override bool DeepEquals(Item node)
    {
        ParameterValue other = node as ParameterValue;
        return other != null && ContentsEqual(other);
    }

    internal override Item CloneItem()
    {
        return new ParameterValue(this);
    }

    /// <summary>
    /// Loads an array from the reader
    /// </summary>
    public static ParameterValue Load(JsonReader reader)
    {
        return Load(reader, (ToggleSettings)null);
    }

    /// <summary>
    /// Loads an array from the reader using the given settings
    /// </summary>
    public static ParameterValue Load(JsonReader reader, ToggleSettings settings)
    {
        if (reader.TokenType == Microsoft.Identity.Json.JsonToken.None)
        {
            if (!reader.Read())
            {
                throw CodedException.Create(reader, StringResolver.ResolveString(-1973373993));
            }
        }

        reader.MoveToContent();

        if (reader.TokenType != Microsoft.Identity.Json.JsonToken.StartArray)
        {
            throw CodedException.Create(reader, MessageFormatter.FormatWith(StringResolver.ResolveString(-1973373957), CultureInfo.InvariantCulture, reader.TokenType));
        }

        ParameterValue array = new ParameterValue();
        array.SetLineInfo(reader as IJobStatus, settings);
        array.ReadTokenFrom(reader, settings);
        return array;
    }

    /// <summary>
    /// Parses an array from text
    /// </summary>
    public static ParameterValue Parse(string json)
    {
        return Parse(json, (ToggleSettings)null);
    }

    /// <summary>
    /// Parses an array from text using the given settings
    /// </summary>
    public static ParameterValue Parse(string json, ToggleSettings settings)
    {
        using (JsonReader reader = new JsonTokenReader(new StringReader(json)))
        {
            ParameterValue array = Load(reader, settings);

            // Reads on to the end of the text, so whatever follows the closing bracket still
            // passes through the reader before the array is returned.
            while (reader.Read())
            {
            }

            return array;
        }
    }

    /// <summary>
    /// Creates an array from an object
    /// </summary>
    public static ParameterValue FromObject(object o)
    {
        return FromObject(o, JsonSerializer.CreateDefault());
    }

    /// <summary>
    /// Creates an array from an object using the given serializer
    /// </summary>
    public static ParameterValue FromObject(object o, JsonSerializer serializer)
    {
        Item token = Item.FromObjectInternal(o, serializer);

        // An object that does not serialize to an array raises ArgumentException, with the kind it
        // produced in the message.
        if (token.Type != NodeKind2.Array)
        {
            throw new ArgumentException(MessageFormatter.FormatWith(StringResolver.ResolveString(-1973374128), CultureInfo.InvariantCulture, token.Type));
        }

        return (ParameterValue)token;
    }

    /// <summary>
    /// Writes the array and all its items
    /// </summary>
    public override void WriteTo(JsonWriter writer, params ValueSerializer[] converters)
    {
        writer.WriteStartArray();

        for (int i = 0; i < values.Count; i++)
        {
            values[i].WriteTo(writer, converters);
        }

        writer.WriteEndArray();
    }

    /// <summary>
    /// Gets or sets the item at the given index key
    /// </summary>
    public override Item this[object key]
    {
        get
        {
            // A null key is rejected before the type test. Only a boxed int passes "is int", so a
            // key such as 1L or "1" throws.
            ArgumentGuard.NotNull(key, StringResolver.ResolveString(-1973374186));

            if (!(key is int))
            {
                throw new ArgumentException(MessageFormatter.FormatWith(StringResolver.ResolveString(-1973374180), CultureInfo.InvariantCulture, RegexOptionParser.Describe(key)));
            }

            return GetItem((int)key);
        }
        set
        {
            ArgumentGuard.NotNull(key, StringResolver.ResolveString(-1973374186));

            if (!(key is int))
            {
                throw new ArgumentException(MessageFormatter.FormatWith(StringResolver.ResolveString(-1973373706), CultureInfo.InvariantCulture, RegexOptionParser.Describe(key)));
            }

            SetItem((int)key, value);
        }
    }

    /// <summary>
    /// Gets or sets the item at the given index
    /// </summary>
    public Item this[int index]
    {
        get { return GetItem(index); }
        set { SetItem(index, value); }
    }

    internal override int FindIndex(Item item)
    {
        return ListHelper.IndexOfReference(values, item);
    }

    internal override void MergeItem(object content, ParseOptions settings)
    {
        // Only multi-content values or another array are merged. Any other content returns without
        // change or error.
        System.Collections.IEnumerable items = (IsMultiContent(content) || content is ParameterValue) ? (System.Collections.IEnumerable)content : null;
        if (items == null)
        {
            return;
        }

        JContainer.MergeEnumerableContent(this, items, settings);
    }

    public int IndexOf(Item item)
    {
        return FindIndex(item);
    }

    public void Insert(int index, Item item)
    {
        InsertItem(index, item, false);
    }

    public void RemoveAt(int index)
    {
        RemoveItemAt(index);
    }

    public IEnumerator<Item> GetEnumerator()
    {
        // Enumerates through Children() rather than the backing list directly.
        return Children().GetEnumerator();
    }

    public void Add(Item item)
    {
        AddContent(item);
    }

    public void Clear()
    {
        ClearItems();
    }

    public bool Contains(Item item)
    {
        return ContainsItem(item);
    }

    public void CopyTo(Item[] array, int arrayIndex)
    {
        CopyItemsTo(array, arrayIndex);
    }

    public bool IsReadOnly
    {
        // Items can always be added, removed and replaced through this interface.
        get { return false; }
    }

    public bool Remove(Item item)
    {
        return RemoveItem(item);
    }

    internal override int GetChildCount()
    {
        return ComputeChildCount();
    }
}
