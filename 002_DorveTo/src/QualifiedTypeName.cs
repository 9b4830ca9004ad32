/*
 * Represents a dotted type name split into a namespace and a short name, with equality and hashing
 * on the full name ignoring case. Parse splits at the last dot. A name with no dot becomes both
 * the full and the short name, with a null namespace. A debug-only check rebuilds the full name
 * from its parts and throws if they disagree.
 */
#pragma warning disable
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

public sealed partial class QualifiedTypeName
{
    private readonly string fullName;
    private readonly string namespaceName;
    private readonly string shortName;

    public QualifiedTypeName(string fullName, string namespaceName, string shortName)
    {
        // Only the full name is required; the namespace and the short name may be null.
        this.fullName = fullName ?? throw new System.ArgumentNullException(StringResolver.ResolveString(-1973305734));
        this.namespaceName = namespaceName;
        this.shortName = shortName;
    }

    public string GetFullName()
    {
        return this.fullName;
    }

    public string GetNamespaceName()
    {
        return this.namespaceName;
    }

    public string GetShortName()
    {
        return this.shortName;
    }

    internal static QualifiedTypeName Parse(string key)
    {
        // Null or empty input gives null rather than an exception.
        if (global::System.String.IsNullOrEmpty(key))
        {
            return null;
        }
        // Example: "A.B.C" has its last dot at index 3, giving namespace "A.B" and short name "C".
        int dotIndex = key.LastIndexOf('.');
        if (dotIndex == -1)
        {
            return new QualifiedTypeName(key, null, key);
        }
        return new QualifiedTypeName(key, key.Substring(0, dotIndex), key.Substring(dotIndex + 1));
    }

    public override bool Equals(object obj)
    {
        var other = obj as QualifiedTypeName;
        if (other == null)
        {
            return false;
        }
        // The case-insensitive ordinal comparison matches the comparer in GetHashCode, so names
        // that differ only in case are equal and hash alike as dictionary keys.
        return global::System.String.Equals(this.GetFullName(), other.GetFullName(), global::System.StringComparison.OrdinalIgnoreCase);
    }

    public override int GetHashCode()
    {
        return global::System.StringComparer.OrdinalIgnoreCase.GetHashCode(this.GetFullName());
    }

    public override string ToString()
    {
        return StringResolver.ResolveString(-1973305855) + this.GetFullName();
    }

    /// <summary>
    /// ConditionalAttribute removes every call to this method unless DEBUG is defined.
    /// </summary>
    [global::System.Diagnostics.ConditionalAttribute("DEBUG")]
    private void AssertConsistent()
    {
        string composed;
        if (this.GetShortName() == null)
        {
            composed = this.GetNamespaceName();
        }
        else
        {
            composed = this.GetNamespaceName() + StringResolver.ResolveString(-1973322083) + this.GetShortName();
        }
        // This comparison is ordinal and so stricter than Equals, which ignores case.
        if (!global::System.String.Equals(composed, this.GetFullName(), global::System.StringComparison.Ordinal))
        {
            throw new global::System.InvalidOperationException(StringResolver.ResolveString(-1973305825) + this.ToString());
        }
    }
}
#pragma warning restore
