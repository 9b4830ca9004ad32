using System;

internal unsafe partial struct FlagSet : IEquatable<FlagSet> {
    #region Fields

    /// <summary>
    /// Five 32-bit words give 160 bits, which matches the bound ValidateIndex checks.
    /// </summary>
    fixed int _bits[5];
    bool _isDirty;

    #endregion // Fields

    #region Indexers

    /// <summary>
    /// The setter is internal, so only this assembly can change key state.
    /// </summary>
    public bool this[KeyCode key] {
        get { return IsSet(key); }
        internal set { SetBit(key, value); }
    }

    public bool this[short index] {
        get { return IsSet((KeyCode)index); }
    }

    #endregion // Indexers

    #region Public methods

    public bool IsSet(KeyCode key) {
        return IsBitSet((int)key);
    }

    /// <summary>
    /// Indexes outside 0 to 130 report as not set instead of throwing.
    /// </summary>
    public bool IsSet(short index) {
        if (index < 0 || index >= 131)
            return false;
        return IsBitSet(index);
    }

    /// <summary>
    /// Unlike the short overload, this passes the key straight through without the 0 to 130 range
    /// check.
    /// </summary>
    public bool IsClear(KeyCode key) {
        return !IsBitSet((int)key);
    }

    public bool IsClear(short index) {
        return !IsSet(index);
    }

    public bool IsDirty() {
        return _isDirty;
    }

    /// <summary>
    /// The dirty flag is separate from the bits; setting a bit does not mark the set dirty.
    /// </summary>
    internal void SetDirty(bool value) {
        _isDirty = value;
    }

    internal void SetBit(KeyCode key, bool value) {
        if (value) {
            SetFlagBit((int)key);
            return;
        }
        ClearFlagBit((int)key);
    }

    internal void MarkDirty(bool value) {
        SetDirty(value);
    }

    /// <summary>
    /// Adds another set's keys to this one (bits ORed, dirty flag ORed).
    /// </summary>
    internal void Merge(FlagSet other) {
        for (int i = 0; i < 5; i++)
            _bits[i] |= other._bits[i];
        _isDirty |= other._isDirty;
    }

    #endregion // Public methods

    #region Equality

    public static bool operator ==(FlagSet first, FlagSet second) {
        return first.Equals(second);
    }

    public static bool operator !=(FlagSet first, FlagSet second) {
        return !first.Equals(second);
    }

    public override bool Equals(object value) {
        if (!(value is FlagSet))
            return false;
        return this == (FlagSet)value;
    }

    /// <summary>
    /// Compares the bits alone; the dirty flag is not part of the value.
    /// </summary>
    public bool Equals(FlagSet other) {
        for (int i = 0; i < 5; i++) {
            if (_bits[i] != other._bits[i])
                return false;
        }
        return true;
    }

    public override int GetHashCode() {
        int hash = 0;
        for (int i = 0; i < 5; i++)
            hash ^= _bits[i];
        return hash;
    }

    #endregion // Equality

    #region Private methods

    bool IsBitSet(int index) {
        ValidateIndex(index);
        return (_bits[index / 32] & (1 << (index % 32))) != 0;
    }

    void SetFlagBit(int index) {
        ValidateIndex(index);
        _bits[index / 32] |= 1 << (index % 32);
    }

    void ClearFlagBit(int index) {
        ValidateIndex(index);
        _bits[index / 32] &= ~(1 << (index % 32));
    }

    static void ValidateIndex(int index) {
        if (index < 0 || index >= 160)
            throw new ArgumentOutOfRangeException();
    }

    #endregion // Private methods
}
