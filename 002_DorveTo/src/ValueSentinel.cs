// ==============================================================================================================================================
// This class provides the sentinel nodes for the null and undefined node kinds.
// ==============================================================================================================================================
internal sealed class ValueSentinel : ObjectNode
{
    // ==========================================================================================================================================
    // FIELDS
    // ==========================================================================================================================================

    private readonly NodeKind _kind;

    // ==========================================================================================================================================
    // CONSTRUCTORS
    // ==========================================================================================================================================

    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    private ValueSentinel(NodeKind kind)
    {
        // The constructor is private, so the two static fields are the only instances and can be
        // compared by reference.
        _kind = kind;
    }

    // ==========================================================================================================================================
    // PROPERTIES
    // ==========================================================================================================================================

    /// <summary>
    /// Gets the node kind.
    /// </summary>
    /// <returns>
    /// <inheritdoc/>
    /// </returns>
    public override NodeKind GetKind()
    {
        // The value is only ever Null or Undefined, fixed when each sentinel is built.
        return _kind;
    }

    /// <summary>
    /// The sentinel for the null node kind.
    /// </summary>
    public static readonly ObjectNode NullValue = new ValueSentinel(NodeKind.Null);

    /// <summary>
    /// The sentinel for the undefined node kind.
    /// </summary>
    public static readonly ObjectNode UndefinedValue = new ValueSentinel(NodeKind.Undefined);
}
