/*
 * Examines a collection type once, at construction, and records how its values are created and
 * filled. It records the element type, the concrete type to create, whether items can be added,
 * whether the collection is read-only or fixed size, and which constructor or builder produces it.
 * The constructor tests the type against shapes in a fixed order, and a registered unary converter
 * found afterwards overrides the created type and builder. The builder and the CollectionAdapter
 * factory are created on first use and then reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

internal sealed class CollectionConverter : SelectionState
{
    private readonly Type _elementType;
    private readonly bool _isMultidimensional;
    private readonly Type _genericCollectionDefinitionType;
    private Type _adapterType;
    private ParamsHandler<object> _adapterCreator;
    private readonly bool _isArray;
    private readonly bool _canAdd;
    private bool _isReady;
    private readonly ConstructorInfo _parameterizedConstructor;
    private ParamsHandler<object> _builder;
    private ParamsHandler<object> _customBuilder;
    private bool _hasCustomBuilder;

    public CollectionConverter(Type underlyingType) : base(underlyingType)
    {
        ContractKind = InitPhase.Collection;
        _isArray = GetCreatedType().IsArray;

        bool canBuild;
        Type collectionType;

        // The branches are tried in this order. A type that implements both non-generic IList and
        // ICollection<T> is therefore handled by the IList branch, which leaves _canAdd false.
        if (IsArrayType())
        {
            // Arrays are always fixed size, their items are gathered into a List<T>, and a rank
            // above 1 marks them as multidimensional.
            _elementType = JsonTypeHelper.GetCollectionItemType(GetUnderlyingType());
            IsReadOnlyOrFixedSize = true;
            _genericCollectionDefinitionType = typeof(List<>).MakeGenericType(GetElementType());
            canBuild = true;
            _isMultidimensional = IsArrayType() && GetUnderlyingType().GetArrayRank() > 1;
        }
        else if (typeof(IList).IsAssignableFrom(underlyingType))
        {
            if (JsonTypeHelper.ImplementsGenericDefinition(underlyingType, typeof(ICollection<>), out _genericCollectionDefinitionType))
            {
                _elementType = _genericCollectionDefinitionType.GetGenericArguments()[0];
            }
            else
            {
                _elementType = JsonTypeHelper.GetCollectionItemType(underlyingType);
            }

            // Only the bare IList interface is mapped to List<object>. Other IList types keep
            // their own created type.
            if (underlyingType == typeof(IList))
            {
                SetCreatedType(typeof(List<object>));
            }

            // The constructor that takes an enumerable is looked up only when an element type was
            // found.
            if (GetElementType() != null)
            {
                _parameterizedConstructor = ListHelper.ResolveEnumerableCollectionConstructor(underlyingType, GetElementType());
            }

            IsReadOnlyOrFixedSize = JsonTypeHelper.InheritsGenericDefinition(underlyingType, typeof(ReadOnlyCollection<>));
            canBuild = true;
        }
        else if (JsonTypeHelper.ImplementsGenericDefinition(underlyingType, typeof(ICollection<>), out _genericCollectionDefinitionType))
        {
            _elementType = _genericCollectionDefinitionType.GetGenericArguments()[0];

            // ICollection<T> and IList<T> interfaces are replaced with List<T>, and ISet<T> with
            // HashSet<T>. Other types keep their own created type.
            if (JsonTypeHelper.IsGenericDefinition(underlyingType, typeof(ICollection<>))
                || JsonTypeHelper.IsGenericDefinition(underlyingType, typeof(IList<>)))
            {
                SetCreatedType(typeof(List<>).MakeGenericType(GetElementType()));
            }

            if (JsonTypeHelper.IsGenericDefinition(underlyingType, typeof(ISet<>)))
            {
                SetCreatedType(typeof(HashSet<>).MakeGenericType(GetElementType()));
            }

            _parameterizedConstructor = ListHelper.ResolveEnumerableCollectionConstructor(underlyingType, GetElementType());
            canBuild = true;
            _canAdd = true;
        }
        else if (JsonTypeHelper.ImplementsGenericDefinition(underlyingType, typeof(IReadOnlyCollection<>), out collectionType))
        {
            _elementType = collectionType.GetGenericArguments()[0];

            if (JsonTypeHelper.IsGenericDefinition(underlyingType, typeof(IReadOnlyCollection<>))
                || JsonTypeHelper.IsGenericDefinition(underlyingType, typeof(IReadOnlyList<>)))
            {
                SetCreatedType(typeof(ReadOnlyCollection<>).MakeGenericType(GetElementType()));
            }

            _genericCollectionDefinitionType = typeof(List<>).MakeGenericType(GetElementType());
            // The constructor is looked up on the created type, because an IReadOnlyCollection<T>
            // or IReadOnlyList<T> interface was just replaced by ReadOnlyCollection<T>.
            _parameterizedConstructor = ListHelper.ResolveEnumerableCollectionConstructor(GetCreatedType(), GetElementType());
            // InitializeSpecialCollection runs before RequiresBuilder so that a builder it
            // installs counts toward readiness. With no builder and no constructor, the type is
            // not ready.
            InitializeSpecialCollection(underlyingType);
            IsReadOnlyOrFixedSize = true;
            canBuild = RequiresBuilder();
        }
        else if (JsonTypeHelper.ImplementsGenericDefinition(underlyingType, typeof(IEnumerable<>), out collectionType))
        {
            _elementType = collectionType.GetGenericArguments()[0];

            if (JsonTypeHelper.IsGenericDefinition(GetUnderlyingType(), typeof(IEnumerable<>)))
            {
                SetCreatedType(typeof(List<>).MakeGenericType(GetElementType()));
            }

            _parameterizedConstructor = ListHelper.ResolveEnumerableCollectionConstructor(underlyingType, GetElementType());
            InitializeSpecialCollection(underlyingType);

            // Exactly IEnumerable<T> gets List<T> as the created type, _canAdd false, and is
            // always ready. Other IEnumerable<T> types are read-only, have _canAdd true, and are
            // ready only when a builder source exists.
            if (ReflectionExtensions.IsConstructedGeneric(underlyingType) && underlyingType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                _genericCollectionDefinitionType = collectionType;
                IsReadOnlyOrFixedSize = false;
                _canAdd = false;
                canBuild = true;
            }
            else
            {
                _genericCollectionDefinitionType = typeof(List<>).MakeGenericType(GetElementType());
                IsReadOnlyOrFixedSize = true;
                _canAdd = true;
                canBuild = RequiresBuilder();
            }
        }
        else
        {
            // A type matching no shape is not ready unless the registry below or SetCustomBuilder
            // supplies a builder.
            canBuild = false;
            _canAdd = true;
        }

        SetIsReady(canBuild);

        Type immutableCreatedType;
        ParamsHandler<object> immutableBuilder;
        // A registered converter takes precedence over every branch above: it replaces the created
        // type and builder and marks the contract read-only and ready.
        if (ConverterRegistry.TryGetUnaryConverter(underlyingType, GetElementType(), out immutableCreatedType, out immutableBuilder))
        {
            SetCreatedType(immutableCreatedType);
            _builder = immutableBuilder;
            IsReadOnlyOrFixedSize = true;
            SetIsReady(true);
        }
    }

    public Type GetElementType()
    {
        return _elementType;
    }

    public bool IsMultidimensional()
    {
        return _isMultidimensional;
    }

    internal bool IsArrayType()
    {
        return _isArray;
    }

    internal bool CanAdd()
    {
        return _canAdd;
    }

    internal bool IsReady()
    {
        return _isReady;
    }

    private void SetIsReady(bool isReady)
    {
        _isReady = isReady;
    }

    /// <summary>
    /// Builds the builder on first call from the constructor found at construction, then caches it.
    /// A builder already set by the registry or InitializeSpecialCollection is returned as it is.
    /// </summary>
    internal ParamsHandler<object> GetBuilder()
    {
        if (_builder == null)
        {
            _builder = ConverterFactory.CreatePlatformAdapter().CreateParameterizedConstructor(_parameterizedConstructor);
        }

        return _builder;
    }

    public ParamsHandler<object> GetCustomBuilder()
    {
        return _customBuilder;
    }

    /// <summary>
    /// Marks the contract ready but leaves the flag read by IsCustomBuilder unchanged.
    /// SetCustomBuilderFlag sets that flag separately.
    /// </summary>
    public void SetCustomBuilder(ParamsHandler<object> builder)
    {
        _customBuilder = builder;
        SetIsReady(true);
    }

    public bool IsCustomBuilder()
    {
        return _hasCustomBuilder;
    }

    public void SetCustomBuilderFlag(bool value)
    {
        _hasCustomBuilder = value;
    }

    /// <summary>
    /// True when any builder source exists: the custom flag, a builder already set, or a
    /// constructor that was found.
    /// </summary>
    internal bool RequiresBuilder()
    {
        return IsCustomBuilder() || _builder != null || _parameterizedConstructor != null;
    }

    /// <summary>
    /// The adapter factory is built on the first call and reused. For definitions based on
    /// List&lt;T&gt; or IEnumerable&lt;T&gt;, the adapter is built through its ICollection&lt;T&gt;
    /// constructor; otherwise it uses a constructor taking the definition type itself. The given
    /// list is the only argument.
    /// </summary>
    internal IItemCollection4 CreateCollection(object list)
    {
        if (_adapterCreator == null)
        {
            _adapterType = typeof(CollectionAdapter<>).MakeGenericType(GetElementType());

            Type constructorArgument;
            if (JsonTypeHelper.InheritsGenericDefinition(_genericCollectionDefinitionType, typeof(List<>))
                || _genericCollectionDefinitionType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                constructorArgument = typeof(ICollection<>).MakeGenericType(GetElementType());
            }
            else
            {
                constructorArgument = _genericCollectionDefinitionType;
            }

            ConstructorInfo constructor = _adapterType.GetConstructor(new[] { constructorArgument });
            _adapterCreator = ConverterFactory.CreatePlatformAdapter().CreateParameterizedConstructor(constructor);
        }

        return (IItemCollection4)_adapterCreator.Invoke(new object[] { list });
    }

    /// <summary>
    /// Applies only when no other builder source exists and the type's simple name equals one fixed
    /// value. The reflection cache for that type's assembly is prepared before the invoker for the
    /// element type is created from it.
    /// </summary>
    private void InitializeSpecialCollection(Type type)
    {
        if (!RequiresBuilder() && type.Name == StringResolver.ResolveString(-1973381930))
        {
            ReflectionCache6.EnsureInitialized(ReflectionExtensions.GetAssembly(type));
            _builder = ReflectionCache6.CreateSingleArgInvoker(GetElementType());
        }
    }
}
