/*
 * Describes a viewport as a rectangle plus an integer scale and a float tolerance, with value
 * equality over size, scale and tolerance. The parameterized constructor validates the sizes and
 * the fraction before storing anything, while the parameterless one leaves every field zero. Width
 * and Height write straight into the rectangle, and internal setters let code in the same assembly
 * change scale and tolerance after construction.
 */
using System;

internal sealed class Viewport {
    private System.Drawing.Rectangle area;
    private int previewSampleSize;
    private float previewSampleFraction;
    internal Viewport() {
    }

    /// <summary>
    /// Width, height and previewWidth must be at least 1 and previewSampleFraction at least 0, or
    /// ArgumentOutOfRangeException is thrown before any field is set. zoomSampleSize and
    /// previewSampleSize are not checked and become the rectangle's X and Y.
    /// </summary>
    internal Viewport(int zoomSampleSize, int previewSampleSize, int width, int height, int previewWidth, float previewSampleFraction) {
        if (width <= 0) {
            throw new System.ArgumentOutOfRangeException(StringResolver.ResolveString(-1973201255), StringResolver.ResolveString(-1973199171));
        }
        if (height <= 0) {
            throw new System.ArgumentOutOfRangeException(StringResolver.ResolveString(-1973201236), StringResolver.ResolveString(-1973199171));
        }
        if (previewWidth <= 0) {
            throw new System.ArgumentOutOfRangeException(StringResolver.ResolveString(-1973201229), StringResolver.ResolveString(-1973199171));
        }
        if (previewSampleFraction < 0.0f) {
            throw new System.ArgumentOutOfRangeException(StringResolver.ResolveString(-1973201338), StringResolver.ResolveString(-1973201331));
        }
        area = new System.Drawing.Rectangle(zoomSampleSize, previewSampleSize, width, height);
        SetScale(previewWidth);
        SetTolerance(previewSampleFraction);
    }
    public System.Drawing.Rectangle GetBounds() {
        return area;
    }
    public int Width {
        get {
            return area.Width;
        }
        internal set {
            // Rectangle is a struct held in a non-readonly field, so this changes the stored area
            // in place.
            area.Width = value;
        }
    }
    public int Height {
        get {
            return area.Height;
        }
        internal set {
            area.Height = value;
        }
    }
    public int GetScale() {
        return previewSampleSize;
    }
    internal void SetScale(int value) {
        previewSampleSize = value;
    }
    public float GetTolerance() {
        return previewSampleFraction;
    }
    internal void SetTolerance(float value) {
        previewSampleFraction = value;
    }
    public override string ToString() {
        return string.Format(StringResolver.ResolveString(-1973201281), GetBounds(), GetScale(), GetTolerance());
    }
    public override bool Equals(object obj) {
        if (obj == null) {
            return false;
        }
        if (GetType() == obj.GetType()) {
            Viewport other = ((Viewport) obj);
            // Position, meaning the rectangle's X and Y, is ignored, so two viewports of equal
            // size at different places compare equal. Tolerance is compared with exact float
            // equality.
            return ((Width == other.Width) && ((Height == other.Height) && (GetScale() == other.GetScale())) && (GetTolerance() == other.GetTolerance()));
        }
        return false;
    }
    public override int GetHashCode() {
        // The hash mixes only the size, scale and tolerance, the same values that Equals compares.
        return ((((Width * 31) ^ Height) ^ GetScale()) ^ GetTolerance().GetHashCode());
    }
    public static bool operator ==(Viewport lhs, Viewport rhs) {
        // The casts to object force reference comparison, which keeps this operator from calling
        // itself.
        if ((((object) lhs) == null) && (((object) rhs) == null)) {
            return true;
        }
        if ((((object) lhs) == null) || (((object) rhs) == null)) {
            return false;
        }
        return (lhs.Equals(rhs));
    }
    public static bool operator !=(Viewport lhs, Viewport rhs) {
        return (!(lhs == rhs));
    }
}
