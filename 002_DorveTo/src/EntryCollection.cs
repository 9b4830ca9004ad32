/*
 * Keeps an ordered list of named child nodes and reports itself as an object node. Each value
 * added becomes a child of this collection, and enumeration yields the pairs in the order they
 * were added.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class EntryCollection : ObjectNode, IEnumerable<NamedValue> {
  #region Dependency Field
  private readonly System.Collections.Generic.List<NamedValue> entries = new System.Collections.Generic.List<NamedValue>();
  #endregion
  /// <summary>
  /// Names are not checked for duplicates, so enumeration can yield the same name more than once.
  /// </summary>
  public void AddEntry(string name, ObjectNode value) {
    entries.Add(new NamedValue {
      Name = new TypedSetting(name, false),
      Value = value,
    });
    value.SetParent(this);
  }
  [global::System.Runtime.CompilerServices.SpecialName]
  public override NodeKind GetKind() {
    return NodeKind.Object;
  }
  public IEnumerator<NamedValue> GetEnumerator() {
    return entries.GetEnumerator();
  }
  System.Collections.IEnumerator IEnumerable.GetEnumerator() {
    return GetEnumerator();
  }
}
