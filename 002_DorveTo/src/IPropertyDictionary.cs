/// <summary>
/// Non-generic dictionary that also reports the object that owns it.
/// </summary>
internal interface IPropertyDictionary : System.Collections.IDictionary, System.Collections.ICollection, System.Collections.IEnumerable {
    object GetOwner();
}
