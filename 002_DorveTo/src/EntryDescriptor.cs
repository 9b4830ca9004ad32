using System;

/// <summary>
/// Value type compared by flags, kind and the two booleans.
/// </summary>
internal struct EntryDescriptor : IEquatable<EntryDescriptor>
{
    private EntryFlags flags;
    private ButtonFlags options;
    private byte kind;
    private readonly bool isSpecial;
    private readonly bool isPaired;

    internal EntryDescriptor(EntryKind entry, ButtonFlags actions, EntryFlags flags, bool isSpecial, bool isPaired)
    {
        // Zeroes every field first, as a struct constructor must assign all fields before use.
        this = new EntryDescriptor();
        // Kind is stored in a byte, so EntryKind values above 255 lose their high bits.
        this.kind = (byte)entry;
        this.options = actions;
        this.flags = flags;
        this.isSpecial = isSpecial;
        this.isPaired = isPaired;
    }

    public EntryKind GetKind()
    {
        return (EntryKind)this.kind;
    }

    public bool HasBit1()
    {
        return (this.flags & EntryFlags.Bit1) != 0;
    }

    public bool HasBit2()
    {
        return (this.flags & EntryFlags.Bit2) != 0;
    }

    public bool HasBit4()
    {
        return (this.flags & EntryFlags.Bit4) != 0;
    }

    public bool HasBit8()
    {
        return (this.flags & EntryFlags.Bit8) != 0;
    }

    public bool HasBit4096()
    {
        return (this.flags & EntryFlags.Bit4096) != 0;
    }

    public bool HasBit8192()
    {
        return (this.flags & EntryFlags.Bit8192) != 0;
    }

    public bool HasBit16384()
    {
        return (this.flags & EntryFlags.Bit16384) != 0;
    }

    public bool HasBit32768()
    {
        return (this.flags & EntryFlags.Bit32768) != 0;
    }

    public bool HasBit64()
    {
        return (this.flags & EntryFlags.Bit64) != 0;
    }

    public bool HasBit128()
    {
        return (this.flags & EntryFlags.Bit128) != 0;
    }

    public bool HasBit256()
    {
        return (this.flags & EntryFlags.Bit256) != 0;
    }

    public bool HasBit512()
    {
        return (this.flags & EntryFlags.Bit512) != 0;
    }

    public bool HasBit32()
    {
        return (this.flags & EntryFlags.Bit32) != 0;
    }

    public bool HasBit2048()
    {
        return (this.flags & EntryFlags.Bit2048) != 0;
    }

    public bool HasBit16()
    {
        return (this.flags & EntryFlags.Bit16) != 0;
    }

    public bool HasOption1()
    {
        return (this.options & ButtonFlags.Option1) != 0;
    }

    public bool HasOption2()
    {
        return (this.options & ButtonFlags.Option2) != 0;
    }

    public bool HasOption8()
    {
        return (this.options & ButtonFlags.Option8) != 0;
    }

    public bool HasOption16()
    {
        return (this.options & ButtonFlags.Option16) != 0;
    }

    public bool HasOption4()
    {
        return (this.options & ButtonFlags.Option4) != 0;
    }

    public bool HasOption32()
    {
        return (this.options & ButtonFlags.Option32) != 0;
    }

    public bool IsUnused1()
    {
        return false;
    }

    public bool IsUnused2()
    {
        return false;
    }

    public bool IsUnused3()
    {
        return false;
    }

    public bool IsSpecial()
    {
        return this.isSpecial;
    }

    public bool IsPaired()
    {
        return this.isPaired;
    }

    public static bool operator ==(EntryDescriptor f1, EntryDescriptor f2)
    {
        return f1.Equals(f2);
    }

    public static bool operator !=(EntryDescriptor f1, EntryDescriptor f2)
    {
        return !f1.Equals(f2);
    }

    public override string ToString()
    {
        // Options and flags are shown in binary, e.g. flags 5 prints as "101".
        return string.Format(StringResolver.ResolveString(-1973204419), new Object[5]{ (Object) this.GetKind(), (Object) Convert.ToString((int)this.options, 2), (Object) Convert.ToString((int)this.flags, 2), !this.IsPaired() ? (Object) StringResolver.ResolveString(-1973203980) : (Object) StringResolver.ResolveString(-1973204089), (Object) (!this.IsSpecial() ? StringResolver.ResolveString(-1973204088) : StringResolver.ResolveString(-1973204057)) });
    }

    public override int GetHashCode()
    {
        // Options are left out, matching Equals; equal descriptors thus always hash equally. The
        // two booleans' hashes are 0 or 1, so XOR can cancel them against each other.
        return this.flags.GetHashCode() ^ this.IsSpecial().GetHashCode() ^ this.IsPaired().GetHashCode() ^ this.kind.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        if (!(obj is EntryDescriptor))
            return false;
        return this.Equals((EntryDescriptor)obj);
    }

    public bool Equals(EntryDescriptor f)
    {
        // Options are not compared: descriptors that differ only in options are equal.
        if (this.flags == f.flags && this.IsSpecial() == f.IsSpecial() && this.IsPaired() == f.IsPaired())
            return this.kind == f.kind;
        return false;
    }
}
