/*
 * Holds the settings for one named, typed value that is written with Newtonsoft.Json: its name,
 * declared and value types, converter, formatter, filters and many optional display or ordering
 * settings. Most members are plain get/set pairs over private fields. The logic is in name
 * handling, value resolution and name writing. SetName keeps HasName in step with the name, and
 * ApplyName uses that flag. An explicit value from SetValue wins over a default, which
 * ResolveValue builds lazily from the value type and caches until the type changes.
 */
using Newtonsoft.Json;
using App.Views;
using System;

internal sealed class PropertyBinding
{
    /// <summary>
    /// Nullable so an unset layer can be told apart; GetLayer reads an unset layer as the enum's
    /// zero value.
    /// </summary>
    internal BindingLayer? Layer;

    /// <summary>
    /// Set by SetValue and never cleared here; it decides whether GetValue returns the stored value
    /// and whether ResolveValue may build a default.
    /// </summary>
    internal bool HasValue;

    private object _value;

    /// <summary>
    /// Marks that _value holds a default built for the current _valueType; SetValueType resets it
    /// so the next ResolveValue rebuilds for the new type.
    /// </summary>
    private bool _isDefaultValueCreated;

    private string _name;

    /// <summary>
    /// Public field kept in step by SetName and read by ApplyName; assigning it directly bypasses
    /// that sync.
    /// </summary>
    internal bool HasName;

    private Type _valueType;

    private TypedBinding2 _target;

    private Type _declaredType;

    private int? _order;

    private string _format;

    private IBindingHandler _converter;

    private Newtonsoft.Json.Serialization.IValueProvider _formatter;

    private ValueSerializer _source;

    private bool _isRequired;

    private bool _isReadOnly;

    private bool _isHidden;

    private bool _isEnabled;

    private bool? _isDirty;

    private BindingPriority? _priority;

    private ValueAlignment? _alignment;

    private LogLevel? _sizing;

    private SpacingKind? _spacing;

    private CachePriority? _margin;

    /// <summary>
    /// The three filters and _onChanged are only stored and returned; this class never invokes
    /// them.
    /// </summary>
    private Predicate<object> _acceptFilter;

    private Predicate<object> _visibilityFilter;

    private Predicate<object> _selectFilter;

    private Action<object, object> _onChanged;

    private ValueSerializer _container;

    private bool? _isExpanded;

    private CachePriority? _minimum;

    private LogLevel? _maximum;

    internal TypedBinding2 GetTarget()
    {
        return _target;
    }

    internal void SetTarget(TypedBinding2 value)
    {
        _target = value;
    }

    public string GetName()
    {
        return _name;
    }

    public void SetName(string value)
    {
        _name = value;
        // Recomputed on every assignment: true only when NameHelper does not judge the new name
        // the same as NameHelper.EmptyName.
        HasName = !NameHelper.AreSame(_name, NameHelper.EmptyName);
    }

    public Type GetDeclaredType()
    {
        return _declaredType;
    }

    public void SetDeclaredType(Type value)
    {
        _declaredType = value;
    }

    public int? GetOrder()
    {
        return _order;
    }

    public void SetOrder(int? value)
    {
        _order = value;
    }

    public string GetFormat()
    {
        return _format;
    }

    public void SetFormat(string value)
    {
        _format = value;
    }

    public IBindingHandler GetConverter()
    {
        return _converter;
    }

    public void SetConverter(IBindingHandler value)
    {
        _converter = value;
    }

    public Newtonsoft.Json.Serialization.IValueProvider GetFormatter()
    {
        return _formatter;
    }

    public void SetFormatter(Newtonsoft.Json.Serialization.IValueProvider value)
    {
        _formatter = value;
    }

    public Type GetValueType()
    {
        return _valueType;
    }

    public void SetValueType(Type value)
    {
        // Only a real change of type drops the cached default; setting the same type again keeps
        // it.
        if (_valueType != value)
        {
            _valueType = value;
            _isDefaultValueCreated = false;
        }
    }

    public ValueSerializer GetSource()
    {
        return _source;
    }

    public void SetSource(ValueSerializer value)
    {
        _source = value;
    }

    /// <summary>
    /// The resolved source is the same field as the source, so the two setters overwrite each
    /// other.
    /// </summary>
    public ValueSerializer GetResolvedSource()
    {
        return GetSource();
    }

    public void SetResolvedSource(ValueSerializer value)
    {
        SetSource(value);
    }

    public bool GetIsRequired()
    {
        return _isRequired;
    }

    public void SetIsRequired(bool value)
    {
        _isRequired = value;
    }

    public bool GetIsReadOnly()
    {
        return _isReadOnly;
    }

    public void SetIsReadOnly(bool value)
    {
        _isReadOnly = value;
    }

    public bool GetIsHidden()
    {
        return _isHidden;
    }

    public void SetIsHidden(bool value)
    {
        _isHidden = value;
    }

    public bool GetIsEnabled()
    {
        return _isEnabled;
    }

    public void SetIsEnabled(bool value)
    {
        _isEnabled = value;
    }

    public object GetValue()
    {
        // Before any SetValue this returns null, even if ResolveValue has already cached a default
        // in _value.
        if (!HasValue)
        {
            return null;
        }

        return _value;
    }

    public void SetValue(object value)
    {
        HasValue = true;
        _value = value;
    }

    /// <summary>
    /// Returns null while no value type is set, even after SetValue. Otherwise an explicit value is
    /// returned as is. Without one, a default is created once and cached. Example: value type int
    /// and no SetValue; the first call stores JsonTypeHelper's default and marks it created, and
    /// later calls return that same object until SetValueType switches to another type.
    /// </summary>
    internal object ResolveValue()
    {
        if (_valueType == null)
        {
            return null;
        }

        if (!HasValue && !_isDefaultValueCreated)
        {
            _value = JsonTypeHelper.CreateDefault(GetValueType());
            _isDefaultValueCreated = true;
        }

        return _value;
    }

    public BindingLayer GetLayer()
    {
        return Layer.GetValueOrDefault();
    }

    public void SetLayer(BindingLayer value)
    {
        Layer = value;
    }

    public bool? GetIsDirty()
    {
        return _isDirty;
    }

    public void SetIsDirty(bool? value)
    {
        _isDirty = value;
    }

    public BindingPriority? GetPriority()
    {
        return _priority;
    }

    public void SetPriority(BindingPriority? value)
    {
        _priority = value;
    }

    public ValueAlignment? GetAlignment()
    {
        return _alignment;
    }

    public void SetAlignment(ValueAlignment? value)
    {
        _alignment = value;
    }

    public LogLevel? GetSizing()
    {
        return _sizing;
    }

    public void SetSizing(LogLevel? value)
    {
        _sizing = value;
    }

    public SpacingKind? GetSpacing()
    {
        return _spacing;
    }

    public void SetSpacing(SpacingKind? value)
    {
        _spacing = value;
    }

    public CachePriority? GetMargin()
    {
        return _margin;
    }

    public void SetMargin(CachePriority? value)
    {
        _margin = value;
    }

    public Predicate<object> GetAcceptFilter()
    {
        return _acceptFilter;
    }

    public void SetAcceptFilter(Predicate<object> value)
    {
        _acceptFilter = value;
    }

    public Predicate<object> GetVisibilityFilter()
    {
        return _visibilityFilter;
    }

    public void SetVisibilityFilter(Predicate<object> value)
    {
        _visibilityFilter = value;
    }

    public Predicate<object> GetSelectFilter()
    {
        return _selectFilter;
    }

    public void SetSelectFilter(Predicate<object> value)
    {
        _selectFilter = value;
    }

    public Action<object, object> GetOnChanged()
    {
        return _onChanged;
    }

    public void SetOnChanged(Action<object, object> value)
    {
        _onChanged = value;
    }

    /// <summary>
    /// Returns the name, so this is null until a name is set.
    /// </summary>
    public override string ToString()
    {
        return GetName();
    }

    public ValueSerializer GetContainer()
    {
        return _container;
    }

    public void SetContainer(ValueSerializer value)
    {
        _container = value;
    }

    public bool? GetIsExpanded()
    {
        return _isExpanded;
    }

    public void SetIsExpanded(bool? value)
    {
        _isExpanded = value;
    }

    public CachePriority? GetMinimum()
    {
        return _minimum;
    }

    public void SetMinimum(CachePriority? value)
    {
        _minimum = value;
    }

    public LogLevel? GetMaximum()
    {
        return _maximum;
    }

    public void SetMaximum(LogLevel? value)
    {
        _maximum = value;
    }

    /// <summary>
    /// When HasName is true, the name is written through the overload with escaping turned off.
    /// Otherwise the one-argument overload writes it with normal escaping.
    /// </summary>
    internal void ApplyName(JsonWriter writer)
    {
        if (HasName)
        {
            writer.WritePropertyName(GetName(), false);
            return;
        }

        writer.WritePropertyName(GetName());
    }
}
