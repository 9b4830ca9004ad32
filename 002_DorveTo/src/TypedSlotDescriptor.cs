/*
 * DbTypeMapper subclass that, after base construction, sets the inherited bbsz to (InitPhase)4.
 */
using System;

internal sealed class TypedSlotDescriptor : DbTypeMapper
{
  public TypedSlotDescriptor(Type type) : base(type)
  {
    this.bbsz = (InitPhase)4;
  }
}
