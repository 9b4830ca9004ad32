/*
 * Holds two bytes as an immutable value and exposes each one as a float scaled into the range 0 to
 * 1. Equality and hashing use the raw bytes.
 */
using PostSharp.Patterns.Model;
using System;
using System.Windows;
using System.Windows.Controls;

readonly struct BytePair : IEquatable<BytePair> {
    private readonly byte _left;
    private readonly byte _right;
    internal BytePair(byte left, byte right) { _left = left; _right = right; }
    /// <summary>
    /// A byte of 0 gives 0.0 and 255 gives 1.0. For example, 51 gives 0.2.
    /// </summary>
    public float Left { get { return _left * (1f / 255f); } }
    public float Right { get { return _right * (1f / 255f); } }
    public static bool operator==(BytePair left, BytePair right) { return left.Equals(right); }
    public static bool operator!=(BytePair left, BytePair right) { return !left.Equals(right); }
    public override string ToString() { return String.Format(Text_WPF.Color_Tostring, Left, Right); }
    /// <summary>
    /// XOR makes swapped pairs such as (3,5) and (5,3) share a hash, but Equals still tells them
    /// apart.
    /// </summary>
    public override int GetHashCode() { return _left.GetHashCode() ^ _right.GetHashCode(); }
    public override bool Equals(object obj) { return obj is BytePair ? Equals((BytePair)obj) : false; }
    public bool Equals(BytePair other) { return _left == other._left && _right == other._right; }
}
