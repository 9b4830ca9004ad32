using System;
using System.Globalization;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using JsonToken = Microsoft.Identity.Json.JsonToken;

/// <summary>
/// A writer that builds a tree of nodes from the values written to it.
/// </summary>
internal sealed class TokenTreeWriter : JsonWriter
{
	private JContainer root;
	private JContainer parent;
	private DocumentBase value;
	private Item current;

	/// <summary>
	/// The given container is both root and parent, so written tokens are appended into it.
	/// </summary>
	public TokenTreeWriter(JContainer container)
	{
		ArgumentGuard.NotNull(container, StringResolver.ResolveString(-1973378711));
		root = container;
		parent = container;
	}

	internal override Task WriteTokenAsync(JsonReader reader, bool writeChildren, bool writeDateConstructorAsDate, bool writeComments, CancellationToken cancellationToken)
	{
		// Only a TokenReader is copied synchronously. Other readers go through WriteTokenSyncReadingAsync with the
		// cancellation token.
		if (reader is TokenReader)
		{
			WriteCurrentToken(reader, writeChildren, writeDateConstructorAsDate, writeComments);
			return TaskExtensions2.CompletedTask;
		}
		return WriteTokenSyncReadingAsync(reader, cancellationToken);
	}

	public Item GetCurrentNode()
	{
		return current;
	}

	/// <summary>
	/// Returns the root container when there is one, otherwise the lone top-level value. This is
	/// null if nothing was written.
	/// </summary>
	public Item GetRoot()
	{
		if (root != null)
		{
			return root;
		}
		return value;
	}

	/// <summary>
	/// Close does nothing, so the tree can still be read and written after closing.
	/// </summary>
	public override void Close()
	{
	}

	public override void Flush()
	{
		base.Flush();
	}

	public override void WriteStartObject()
	{
		base.WriteStartObject();
		AddParent(new PropertyBag());
	}

	/// <summary>
	/// The first container written with no parent becomes the root. Otherwise it is added under the
	/// current parent and becomes the new parent.
	/// </summary>
	private void AddParent(JContainer container)
	{
		if (parent == null)
		{
			root = container;
		}
		else
		{
			parent.AddAndSkipParentCheck(container);
		}
		parent = container;
		current = container;
	}

	/// <summary>
	/// Moves up one level and also skips a property node, so closing a value inside a property
	/// returns to the owning object.
	/// </summary>
	private void RemoveParent()
	{
		current = parent;
		parent = parent.GetParent();
		if (parent != null && parent.Type == NodeKind2.Property)
		{
			parent = parent.GetParent();
		}
	}

	public override void WriteStartArray()
	{
		base.WriteStartArray();
		AddParent(new ParameterValue());
	}

	public override void WritePropertyName(string name)
	{
		base.WritePropertyName(name);
		AddParent(new ConstructorNode(name));
	}

	/// <summary>
	/// Every end token, whatever its kind, closes the innermost open node.
	/// </summary>
	protected override void WriteEnd(JsonToken token)
	{
		RemoveParent();
	}

	/// <summary>
	/// Any same-named entry in the current object is removed before the ParameterPair node is
	/// opened.
	/// </summary>
	public override void RemoveProperty(string name)
	{
		(parent as PropertyBag)?.Remove(name);
		AddParent(new ParameterPair(name));
		base.RemoveProperty(name);
	}

	private void AddValue(object item, JsonToken token)
	{
		AddValue(new DocumentBase(item), token);
	}

	internal void AddValue(DocumentBase item, JsonToken token)
	{
		if (parent != null)
		{
			parent.Add(item);
			current = parent.GetLast();
			// A property holds one value, so once its value is added the parent moves back to the
			// owning object.
			if (parent.Type == NodeKind2.Property)
			{
				parent = parent.GetParent();
			}
		}
		else
		{
			// With no container open, the writer holds a single top-level value. A null item is
			// replaced by DocumentBase.CreateNull().
			value = item ?? DocumentBase.CreateNull();
			current = value;
		}
	}

	public override void WriteValue(object item)
	{
		// BigInteger bypasses base.WriteValue(object) and is stored as an Integer value.
		if (item is BigInteger)
		{
			InternalWriteValue(JsonToken.Integer);
			AddValue(item, JsonToken.Integer);
			return;
		}
		base.WriteValue(item);
	}

	public override void WriteNull()
	{
		base.WriteNull();
		AddValue((DocumentBase)null, JsonToken.Null);
	}

	public override void WriteUndefined()
	{
		base.WriteUndefined();
		AddValue((DocumentBase)null, JsonToken.Undefined);
	}

	public override void WriteRawValue(string json)
	{
		base.WriteRawValue(json);
		AddValue(new ExportedDocument((object)json), JsonToken.Raw);
	}

	public override void WriteComment(string text)
	{
		base.WriteComment(text);
		AddValue(DocumentBase.CreateComment(text), JsonToken.Comment);
	}

	public override void WriteValue(string item)
	{
		base.WriteValue(item);
		AddValue((object)item, JsonToken.String);
	}

	public override void WriteValue(int item)
	{
		base.WriteValue(item);
		AddValue((object)item, JsonToken.Integer);
	}

	public override void WriteValue(uint item)
	{
		base.WriteValue(item);
		AddValue((object)item, JsonToken.Integer);
	}

	public override void WriteValue(long item)
	{
		base.WriteValue(item);
		AddValue((object)item, JsonToken.Integer);
	}

	public override void WriteValue(ulong item)
	{
		base.WriteValue(item);
		AddValue((object)item, JsonToken.Integer);
	}

	public override void WriteValue(float item)
	{
		base.WriteValue(item);
		AddValue((object)item, JsonToken.Float);
	}

	public override void WriteValue(double item)
	{
		base.WriteValue(item);
		AddValue((object)item, JsonToken.Float);
	}

	public override void WriteValue(bool item)
	{
		base.WriteValue(item);
		AddValue((object)item, JsonToken.Boolean);
	}

	public override void WriteValue(short item)
	{
		base.WriteValue(item);
		AddValue((object)item, JsonToken.Integer);
	}

	public override void WriteValue(ushort item)
	{
		base.WriteValue(item);
		AddValue((object)item, JsonToken.Integer);
	}

	public override void WriteValue(char item)
	{
		base.WriteValue(item);
		// A char is stored as a one-character string built with the invariant culture.
		string text = item.ToString(CultureInfo.InvariantCulture);
		AddValue((object)text, JsonToken.String);
	}

	public override void WriteValue(byte item)
	{
		base.WriteValue(item);
		AddValue((object)item, JsonToken.Integer);
	}

	public override void WriteValue(sbyte item)
	{
		base.WriteValue(item);
		AddValue((object)item, JsonToken.Integer);
	}

	public override void WriteValue(decimal item)
	{
		base.WriteValue(item);
		AddValue((object)item, JsonToken.Float);
	}

	public override void WriteValue(DateTime item)
	{
		base.WriteValue(item);
		// The tree holds the value after conversion by DateConverter.EnsureDateTime with GetDateTimeZoneHandling(), not the raw
		// argument.
		item = DateConverter.EnsureDateTime(item, GetDateTimeZoneHandling());
		AddValue((object)item, JsonToken.Date);
	}

	public override void WriteValue(DateTimeOffset item)
	{
		base.WriteValue(item);
		AddValue((object)item, JsonToken.Date);
	}

	public override void WriteValue(byte[] item)
	{
		base.WriteValue(item);
		AddValue((object)item, JsonToken.Bytes);
	}

	public override void WriteValue(TimeSpan item)
	{
		base.WriteValue(item);
		AddValue((object)item, JsonToken.String);
	}

	public override void WriteValue(Guid item)
	{
		base.WriteValue(item);
		AddValue((object)item, JsonToken.String);
	}

	public override void WriteValue(Uri item)
	{
		base.WriteValue(item);
		AddValue((object)item, JsonToken.String);
	}

	internal override void WriteCurrentToken(JsonReader reader, bool writeChildren, bool writeDateConstructorAsDate, bool writeComments)
	{
		TokenReader tokenReader = reader as TokenReader;
		// Node copying needs a TokenReader and all three flags set. Otherwise the base writer
		// handles the reader.
		if (tokenReader != null && writeChildren && writeDateConstructorAsDate && writeComments)
		{
			// A reader with no current token that cannot advance has nothing to copy.
			if (tokenReader.GetTokenType() == JsonToken.None && !tokenReader.Read())
			{
				return;
			}
			Item token = tokenReader.GetCurrentToken().CloneToken();
			if (parent != null)
			{
				parent.Add(token);
				current = parent.GetLast();
				if (parent.Type == NodeKind2.Property)
				{
					parent = parent.GetParent();
					InternalWriteValue(JsonToken.Null);
				}
			}
			else
			{
				current = token;
				// Only the first token written with no parent sets root or value. Later ones
				// update only current.
				if (root == null && value == null)
				{
					root = token as JContainer;
					value = token as DocumentBase;
				}
			}
			tokenReader.Skip();
			return;
		}
		base.WriteCurrentToken(reader, writeChildren, writeDateConstructorAsDate, writeComments);
	}
}
