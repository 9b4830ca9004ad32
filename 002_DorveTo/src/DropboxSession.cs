/*
 * Holds four independent in-memory models. The first is a Dropbox session's client, account and
 * permission maps, torn down together by Dispose. The second is a height grid that packs its
 * transform and parameters into one float buffer, answers ray and height queries through
 * SurfaceIntersector, and publishes visibility changes. The third is a plain path/label/folder
 * record, and the fourth is an immutable axis-aligned rectangle with value equality. None of the
 * types calls another.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using Dropbox.Api;
using Dropbox.Api.Users;
using DorveTo.Core.Common.Domain.Storage;

/// <summary>
/// Mutable state for one linked session; the setters store values as given, with no checks, and
/// Dispose returns everything except the token to its unlinked state.
/// </summary>
internal sealed class DropboxSession : IDisposable
{
    private string accessToken;

    private DropboxClient client;

    private string accountId;

    private string userName;

    private FullAccount account;

    private bool linked;

    /// <summary>
    /// Readonly and never replaced, so a reference obtained from GetAccessPermissions stays the
    /// live map even after Dispose empties it.
    /// </summary>
    private readonly IDictionary<string, AccessPermission> accessPermissions =
        new Dictionary<string, AccessPermission>();

    private readonly IDictionary<string, AccessPermission> sharedPermissions =
        new Dictionary<string, AccessPermission>();

    public string GetAccessToken()
        => accessToken;

    public void SetAccessToken(string value)
        => accessToken = value;

    public DropboxClient GetClient()
        => client;

    public void SetClient(DropboxClient value)
        => client = value;

    public string GetAccountId()
        => accountId;

    public void SetAccountId(string value)
        => accountId = value;

    public string GetUserName()
        => userName;

    public void SetUserName(string value)
        => userName = value;

    public FullAccount Account
    {
        get => account;
        set => account = value;
    }

    public bool IsLinked()
        => linked;

    public void SetLinked(bool value)
        => linked = value;

    public IDictionary<string, AccessPermission> GetAccessPermissions()
        => accessPermissions;

    public IDictionary<string, AccessPermission> GetSharedPermissions()
        => sharedPermissions;

    /// <summary>
    /// Only the client needs disposing; the other fields are nulled or cleared so IsLinked reports
    /// false and callers still holding the permission maps see them empty.
    /// </summary>
    public void Dispose()
    {
        GetClient()?.Dispose();
        SetClient(null);
        SetAccountId(null);
        SetUserName(null);

        Account = null;
        SetLinked(false);

        GetAccessPermissions()
            .Clear();
        GetSharedPermissions()
            .Clear();
    }

    /// <summary>
    /// Dereferences Account, so it requires Account to be set; after Dispose it is null.
    /// </summary>
    public bool HasTeam()
        => Account.Team != null;
}

internal sealed class SurveyCalculation : IdleMessage
{
    private readonly Envelope envelope;

    private readonly IObservable<bool> stateChanges;

    private readonly int size;

    private readonly float[] values;

    private readonly byte[] labels;

    private readonly Vector34 offset;

    private readonly float[] weights;

    private readonly Vector34 scale;

    private readonly Vector34 origin;

    private readonly Vector34 extent;

    private readonly float[] buffer;

    private bool active;

    private readonly BrushValue transform;

    private readonly Subject<bool> stateSubject = new Subject<bool>();

    /// <summary>
    /// The ray and height queries read values as a grid of the given size, placed in space by
    /// offset and scale.
    /// </summary>
    public SurveyCalculation(int size, float[] values, byte[] labels, float[] weights, float[] parameters, Vector34 origin, Vector34 extent, Vector34 offset, Vector34 scale, bool active)
    {
        this.size = size;
        this.values = values;
        this.labels = labels;
        this.weights = weights;
        this.offset = offset;
        this.scale = scale;
        this.origin = origin;
        this.extent = extent;
        // The axes are reordered: the envelope takes X, Z, Y from each vector, so an origin of (1,
        // 2, 3) starts the envelope at (1, 3, 2).
        envelope = new Envelope(GetOrigin().X, GetOrigin().Z, GetOrigin().Y, GetExtent().X, GetExtent().Z, GetExtent().Y);

        // Goes through UpdateActive rather than SetActive, so construction never pushes a state
        // notification.
        UpdateActive(active);

        var  j1    = BrushValue.CreateTranslation(offset);
        var  j2    = BrushValue.CreateScale(scale);
        // Translation times scale; swapping the operands would change the combined matrix.
        transform = j1 * j2;

        // Layout is 16 matrix floats at indices 0 to 15, then the parameters from index 16, so
        // parameters may hold at most 12 values or CopyTo throws.
        buffer = new float[28];

        Matrix4Extensions
            .ToFloatArray(GetTransform())
            .CopyTo(GetBuffer(), 0);

        parameters.CopyTo(GetBuffer(), 16);

        // Exposed only as IObservable so subscribers cannot push values themselves.
        stateChanges = stateSubject;
    }

    /// <summary>
    /// Hidden exactly when inactive.
    /// </summary>
    bool IdleMessage.IsHidden()
        => IsActive() == false;

    Envelope IdleMessage.GetEnvelope()
        => envelope;

    public IObservable<bool> GetStateChanges()
        => stateChanges;

    public int GetSize()
        => size;

    public float[] GetValues()
        => values;

    public byte[] GetLabels()
        => labels;

    public Vector34 GetOffset()
        => offset;

    public float[] GetWeights()
        => weights;

    public Vector34 GetScale()
        => scale;

    public Vector34 GetOrigin()
        => origin;

    public Vector34 GetExtent()
        => extent;

    public float[] GetBuffer()
        => buffer;

    public bool IsActive()
        => active;

    private void UpdateActive(bool value)
        => active = value;

    public BrushValue GetTransform()
        => transform;

    /// <summary>
    /// Converts the ray's origin and bounds to float vectors, traces them against the grid, and
    /// turns a hit back into a double vector; no hit yields null.
    /// </summary>
    Vector32? IdleMessage.Intersect(Measurement2 ray)
    {
        var n3 = SurfaceIntersector
            .TraceSurfaceHit(GetOrigin(), GetExtent(), GetScale(), GetOffset(), GetValues(), GetSize(), VectorExtensions.ToFloatVector(ray.Origin), VectorExtensions.ToFloatVector(ray.Bounds));

        if (!n3.HasValue)
        {
            return default;
        }

        var v1 = VectorExtensions.ToDoubleVector(n3.Value);

        return v1;
    }

    /// <summary>
    /// Converts the point to float and looks up the grid height using scale, offset, values and
    /// size; a missing height is passed on as null.
    /// </summary>
    double? IdleMessage.GetHeightAt(Point2D point)
    {
        var v  = GetScale();
        var v1 = GetOffset();
        var v2 = GetValues();
        var v3 = GetSize();
        var v4 = VectorExtensions.ToFloatPoint2D(point);

        var n4 = SurfaceIntersector.LookupGridHeight(v, v1, v2, v3, v4);

        if (!n4.HasValue)
        {
            return default;
        }

        var v5 = n4.Value;

        return v5;
    }

    /// <summary>
    /// Notifies only on a real change. The pushed value is always true rather than the new state,
    /// so subscribers must read IsActive to learn it.
    /// </summary>
    public void SetActive(bool value)
    {
        if (IsActive() != value)
        {
            UpdateActive(value);

            stateSubject.OnNext(true);
        }
    }
}

internal sealed class PathDescriptor
{
    private string path;

    private string label;

    private bool isFolder;

    public string GetPath()
        => path;

    public void SetPath(string value)
        => path = value;

    public string GetLabel()
        => label;

    public void SetLabel(string value)
        => label = value;

    public bool GetIsFolder()
        => isFolder;

    public void SetIsFolder(bool value)
        => isFolder = value;

    /// <summary>
    /// Builds a descriptor with all three fields set in one call.
    /// </summary>
    public static PathDescriptor Create(string path, string label, bool isFolder)
    {
        var k = new PathDescriptor();

        k.SetPath(path);
        k.SetLabel(label);
        k.SetIsFolder(isFolder);

        return k;
    }
}

/// <summary>
/// The constructor does not order the bounds, so minX greater than maxX gives a negative width.
/// </summary>
internal class Rectangle2 : IEquatable<Rectangle2>
{
    private readonly double minX;

    private readonly double minY;

    private readonly double maxX;

    private readonly double maxY;

    public Rectangle2(double minX, double minY, double maxX, double maxY)
    {
        this.minX = minX;
        this.minY = minY;
        this.maxX = maxX;
        this.maxY = maxY;
    }

    public double GetMinX()
        => minX;

    public double GetMinY()
        => minY;

    public double GetMaxX()
        => maxX;

    public double GetMaxY()
        => maxY;

    /// <summary>
    /// For (0, 0, 4, 3): width 4, height 3, area 12, center (2, 1.5).
    /// </summary>
    public double GetWidth()
        => GetMaxX() - GetMinX();

    public double GetHeight()
        => GetMaxY() - GetMinY();

    public double GetArea()
        => GetWidth() * GetHeight();

    public Point2D GetCenter()
    {
        var v  = GetMinX();
        var v1 = GetMaxX();

        var v2 = (v + v1) * 0.5D;

        var v3 = GetMinY();
        var v4 = GetMaxY();

        var v5 = (v3 + v4) * 0.5D;

        return new Point2D(v2, v5);
    }

    public Point2D GetMinCorner()
    {
        var v = GetMinX();
        var v1 = GetMinY();

        return new Point2D(v, v1);
    }

    /// <summary>
    /// "Bottom" pairs MaxX with MinY and "top" pairs MinX with MaxY, so the corner names treat y as
    /// growing upward.
    /// </summary>
    public Point2D GetBottomRightCorner()
    {
        var v = GetMaxX();
        var v1 = GetMinY();

        return new Point2D(v, v1);
    }

    public Point2D GetTopLeftCorner()
    {
        var v = GetMinX();
        var v1 = GetMaxY();

        return new Point2D(v, v1);
    }

    public Point2D GetMaxCorner()
    {
        var v = GetMaxX();
        var v1 = GetMaxY();

        return new Point2D(v, v1);
    }

    /// <summary>
    /// The format string is resolved at run time and receives the four bounds in the order minX,
    /// minY, maxX, maxY.
    /// </summary>
    public override string ToString()
    {
        return string.Format(StringResolver.ResolveString(-1973027736), new object[]
                                                {
                                                    GetMinX(), GetMinY(), GetMaxX(), GetMaxY()
                                                });
    }

    /// <summary>
    /// Compares the four bounds in order and stops at the first mismatch. double.Equals treats NaN
    /// as equal to NaN, unlike ==, which keeps equality reflexive.
    /// </summary>
    public bool Equals(Rectangle2 other)
    {
        if ((object) other == null)
        {
            return false;
        }

        if (ReferenceEquals(this, other) == true)
        {
            return true;
        }

        if (!GetMinX().Equals(other.GetMinX()))
        {
            return false;
        }

        if (!GetMinY().Equals(other.GetMinY()))
        {
            return false;
        }

        if (!GetMaxX().Equals(other.GetMaxX()))
        {
            return false;
        }

        return GetMaxY().Equals(other.GetMaxY());
    }

    /// <summary>
    /// Requires the exact runtime type, so an instance of a derived class never equals a plain
    /// Rectangle2.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj) == true)
        {
            return true;
        }

        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((Rectangle2) obj);
    }

    /// <summary>
    /// Folds each bound's hash by multiplying by 397 and XORing in the next. unchecked lets the
    /// multiplication wrap instead of throwing on overflow.
    /// </summary>
    public override int GetHashCode()
    {
        double v = GetMinX();

        unchecked
        {
            var k1 = v.GetHashCode() * 397;

            v = GetMinY();

            var k2 = (k1 ^ v.GetHashCode()) * 397;

            v = GetMaxX();

            var k3 = (k2 ^ v.GetHashCode()) * 397;

            v = GetMaxY();

            var k4 = k3 ^ v.GetHashCode();

            return k4;
        }
    }

    /// <summary>
    /// The two-argument Equals is object.Equals, which returns true for two nulls and false for
    /// one, and otherwise calls the virtual Equals(object).
    /// </summary>
    public static bool operator ==(Rectangle2 left, Rectangle2 right)
    {
        var v  = left;
        var v1 = right;

        var v2 = Equals(v, v1);

        return v2;
    }

    public static bool operator !=(Rectangle2 left, Rectangle2 right)
    {
        var v  = left;
        var v1 = right;

        var v2 = !Equals(v, v1);

        return v2;
    }
}
