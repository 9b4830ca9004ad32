/*
 * Binding that forwards its Type constraint to the base and sets its Category to InitPhase.Late.
 */
using System;

internal sealed class TypedColumnBinding : TypedBinding2
{
    public TypedColumnBinding(Type constraint) : base(constraint)
    {
        Category = InitPhase.Late;
    }
}
