/*
 * Builds schema objects for .NET types, keeping a stack of type/schema pairs whose top is the
 * schema currently being filled. A Generate overload stores the resolver, then starts
 * _GenerateInternal with RequiredLevel.Always unless the root may be null. Entering a type pushes
 * an entry, which also registers its schema with the resolver. Leaving a type pops the entry and
 * restores the enclosing schema. Object contracts fill the current schema's properties one by one,
 * recursing through _GenerateInternal. Primitive types map to a schema type flag, with Null added
 * when a value is not required.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Identity.Json.Schema;

internal sealed partial class JsonSchemaGenerator
{

	/// <summary>
	/// Pairs a type with the schema built for it. The constructor rejects a null for either.
	/// </summary>
	private sealed class SchemaEntry
	{
		private readonly Type m_type;
		private readonly ModelSource m_schema;

		public SchemaEntry(Type type, ModelSource schema)
		{
			ArgumentGuard.NotNull(type, StringResolver.ResolveString(-1973398784));
			ArgumentGuard.NotNull(schema, StringResolver.ResolveString(-1973377481));
			this.m_type = type;
			this.m_schema = schema;
		}



		public Type GetSourceType()
		{
			return this.m_type;
		}



		public ModelSource GetSchema()
		{
			return this.m_schema;
		}
	}

	private SchemaRootHandling m_rootHandling;
	private IMetadataResolver m_options;
	private DefaultSchemaResolver m_resolver;
	private ModelSource m_currentSchema;
	private readonly IList<SchemaEntry> m_stack = new List<SchemaEntry>();



	public JsonSchemaGenerator()
	{
	}



	public SchemaRootHandling GetRoot()
	{
		return this.m_rootHandling;
	}



	public void SetRoot(SchemaRootHandling value)
	{
		this.m_rootHandling = value;
	}



	/// <summary>
	/// Returns the default resolver whenever none was set. The default is fetched on each call and
	/// is not stored.
	/// </summary>
	public IMetadataResolver GetOptions()
	{
		if (this.m_options == null)
			return NameResolver.GetDefault();
		return this.m_options;
	}



	public void SetOptions(IMetadataResolver value)
	{
		this.m_options = value;
	}



	private ModelSource CurrentSchema
	{
		get { return this.m_currentSchema; }
	}



	/// <summary>
	/// The schema joins the resolver's loaded list as well as the stack, so it stays in the
	/// resolver after being popped.
	/// </summary>
	private void _Push(SchemaEntry entry)
	{
		this.m_currentSchema = entry.GetSchema();
		this.m_stack.Add(entry);
		this.m_resolver.GetLoadedSchemas().Add(entry.GetSchema());
	}



	/// <summary>
	/// Needs a matching _Push first: on an empty stack the index Count - 1 is -1 and the indexer
	/// throws. When the last entry leaves, the current schema becomes null.
	/// </summary>
	private SchemaEntry _Pop()
	{
		SchemaEntry poppedEntry = this.m_stack[this.m_stack.Count - 1];
		this.m_stack.RemoveAt(this.m_stack.Count - 1);
		SchemaEntry newCurrentEntry = this.m_stack.LastOrDefault();
		if (newCurrentEntry != null)
			this.m_currentSchema = newCurrentEntry.GetSchema();
		else
			this.m_currentSchema = null;

		return poppedEntry;
	}



	public ModelSource Generate(Type type)
	{
		return this.Generate(type, new DefaultSchemaResolver(), false);
	}



	public ModelSource Generate(Type type, DefaultSchemaResolver resolver)
	{
		return this.Generate(type, resolver, false);
	}



	public ModelSource Generate(Type type, bool rootSchemaNullable)
	{
		return this.Generate(type, new DefaultSchemaResolver(), rootSchemaNullable);
	}



	public ModelSource Generate(Type type, DefaultSchemaResolver resolver, bool rootSchemaNullable)
	{
		ArgumentGuard.NotNull(type, StringResolver.ResolveString(-1973398784));
		ArgumentGuard.NotNull(resolver, StringResolver.ResolveString(-1973377480));

		this.m_resolver = resolver;

		// A non-nullable root is passed as Always, which keeps Null out of the root's type.
		return this._GenerateInternal(type,
			!rootSchemaNullable ? RequiredLevel.Always : RequiredLevel.Default, false);
	}



	private JsonSchemaType _AddNullType(JsonSchemaType schemaType, RequiredLevel valueRequired)
	{
		if (valueRequired != RequiredLevel.Always)
			return schemaType | JsonSchemaType.Null;
		return schemaType;
	}



	private bool _HasFlag(DefaultHandling value, DefaultHandling flag)
	{
		return ((value & flag) == flag);
	}



	private void _GenerateObjectSchema(Type type, InstanceFactory contract)
	{
		this.CurrentSchema.SetProperties(new Dictionary<string, ModelSource>());
		// Properties for which GetIsRequired returns true are skipped. Each remaining property
		// counts as optional if nulls or defaults are ignored or either filter is set, and that
		// flag is passed negated to _GenerateInternal.
		foreach (PropertyBinding property in contract.GetTypeCache())
		{
			if (property.GetIsRequired()) continue;

			bool optional = property.GetPriority() == NullHandling.Ignore ||
				this._HasFlag(property.GetAlignment().GetValueOrDefault(), DefaultHandling.Ignore) ||
				property.GetAcceptFilter() != null ||
				property.GetSelectFilter() != null;

			ModelSource propertySchema = this._GenerateInternal(property.GetValueType(), property.GetLayer(),
				!optional);

			if (property.GetValue() != null)
				propertySchema.SetDefault(Item.FromObject(property.GetValue()));

			// Dictionary.Add throws if two properties share a name.
			this.CurrentSchema.GetProperties().Add(property.GetName(), propertySchema);
		}

		// Sealed types forbid extra properties. For other types the setting is left as it is.
		if (ReflectionExtensions.IsSealedType(type))
			this.CurrentSchema.SetAllowAdditionalProperties(false);
	}



	private void _GenerateSerializableSchema(Type type, TypedBinding contract)
	{
		this.CurrentSchema.SetAllowAdditionalProperties(true);
	}



	internal static bool AllowsType(JsonSchemaType? value, JsonSchemaType flag)
	{
		// A null value means no restriction. For example, value Float|Null with flag Integer fails
		// the mask test but passes the float rule below.
		if (!value.HasValue) return true;

		if ((value & flag) == flag) return true;

		// Integers are also allowed where floats are.
		if (flag == JsonSchemaType.Integer && (value & JsonSchemaType.Float) == JsonSchemaType.Float)
			return true;

		return false;
	}



	private JsonSchemaType _GetJsonSchemaType(Type type, RequiredLevel valueRequired)
	{
		JsonSchemaType schemaType = JsonSchemaType.None;
		if (valueRequired != RequiredLevel.Always)
		{
			// Null is added only for nullable types when the value is not required. Nullable<T> is
			// unwrapped, so int? at Default yields Null|Integer.
			if (JsonTypeHelper.IsNullable(type))
			{
				schemaType = JsonSchemaType.Null;
				if (JsonTypeHelper.IsNullableType(type)) type = Nullable.GetUnderlyingType(type);
			}
		}

		PrimitiveTypeCode typeCode = ConvertUtils.GetTypeCode(type);
		switch (typeCode)
		{
			case PrimitiveTypeCode.Empty:
			case PrimitiveTypeCode.Object:
				return schemaType | JsonSchemaType.String;
			case PrimitiveTypeCode.DBNull:
				return schemaType | JsonSchemaType.Null;
			case PrimitiveTypeCode.Boolean:
				return schemaType | JsonSchemaType.Boolean;
			case PrimitiveTypeCode.Char:
				return schemaType | JsonSchemaType.String;
			case PrimitiveTypeCode.SByte:
			case PrimitiveTypeCode.Int16:
			case PrimitiveTypeCode.UInt16:
			case PrimitiveTypeCode.Int32:
			case PrimitiveTypeCode.Byte:
			case PrimitiveTypeCode.UInt32:
			case PrimitiveTypeCode.Int64:
			case PrimitiveTypeCode.UInt64:
			case PrimitiveTypeCode.BigInteger:
				return schemaType | JsonSchemaType.Integer;
			case PrimitiveTypeCode.Single:
			case PrimitiveTypeCode.Double:
			case PrimitiveTypeCode.Decimal:
				return schemaType | JsonSchemaType.Float;
			case PrimitiveTypeCode.DateTime:
			case PrimitiveTypeCode.DateTimeOffset:
				return schemaType | JsonSchemaType.String;
			case PrimitiveTypeCode.Guid:
			case PrimitiveTypeCode.TimeSpan:
			case PrimitiveTypeCode.Uri:
			case PrimitiveTypeCode.String:
			case PrimitiveTypeCode.Bytes:
				return schemaType | JsonSchemaType.String;
			default:
				// Any other type code throws with a formatted message naming the code and the
				// type.
				throw new ProcessingException2(MessageFormatter.FormatWith(
					StringResolver.ResolveString(-1973379859), CultureInfo.InvariantCulture, typeCode, type));
		}
	}
}
