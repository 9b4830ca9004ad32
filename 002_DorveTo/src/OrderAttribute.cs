/*
 * Attaches one integer order to a method, at most once per method, and overrides do not inherit
 * it.
 */
using System;

[ AttributeUsage( AttributeTargets.Method, AllowMultiple = false, Inherited = false ) ]
internal sealed class OrderAttribute
    : Attribute
{
    #region Private fields

    internal int order;

    #endregion Private fields

    #region Constructor

    public OrderAttribute( int order )
    {
        this.order = order;
    }
    #endregion Constructor
}
