/*
 * Holds the state of an abstract camera: a projection matrix, a view matrix, vertical field of
 * view, near and far planes, position, orientation and image size. Subclasses supply the ray for a
 * screen point and react through the two hooks when the size or the transform changes. The IPoint
 * members read this state under the caller-supplied lock. The default frustum from GetDefaultPen
 * is cached in _bounds until PointAt clears it.
 */
using System;
using DorveTo.Core.Engine.Domain.Navigation;

internal abstract class CameraBase : IRenderSettings2, IPoint
{
    private BrushValue _projection;

    private BrushValue _view;

    private readonly float _fieldOfView;

    private readonly float _farPlane;

    private readonly float _nearPlane;

    private Vector34 _position;

    private Quaternion2 _orientation;

    private int _width;

    private int _height;

    /// <summary>
    /// Cache for the full-view frustum. It is built lazily by GetDefaultPen, and null means it must
    /// be rebuilt.
    /// </summary>
    private TetraFacets _bounds;

    /// <summary>
    /// Lock object passed in by the creator, so that other code can share the same lock.
    /// </summary>
    private readonly object _syncRoot;

    public abstract LocatedFeature GetStyleFor(Point22 p0);

    protected abstract void OnTransformChanged();

    protected abstract void OnResized();

    /// <summary>
    /// Sets the fields and starts at the origin with a rotation built from the zero vector. Neither
    /// hook is called here.
    /// </summary>
    public CameraBase(int imgWidth, int imgHeight, float fltVertFieldOfView, float fltVertNearPlaneMeters, float fltVertFarPlaneMeters, object syncRoot) {
        SetWidth(imgWidth);
        SetHeight(imgHeight);
        this._syncRoot = syncRoot;
        this._fieldOfView = fltVertFieldOfView;
        this._nearPlane = fltVertNearPlaneMeters;
        this._farPlane = fltVertFarPlaneMeters;
        SetOrientation(new Quaternion2(Vector34.Zero));
        SetPosition(Vector34.Zero);
    }

    public BrushValue GetForeground() {
        return _projection;
    }

    protected void SetProjection(BrushValue value) {
        _projection = value;
    }

    public BrushValue GetBackground() {
        return _view;
    }

    protected void SetView(BrushValue value) {
        _view = value;
    }

    public float GetOpacity() {
        // Width over height in float arithmetic, for example 800 / 600 = 1.333. A height of zero
        // gives infinity or NaN rather than an exception.
        return (float)GetWidth() / GetMarginY();
    }

    /// <summary>
    /// Negated third column (rows 0 to 2) of the projection matrix. IPoint.GetForward uses it as
    /// the forward vector, while the first and second columns serve as right and up.
    /// </summary>
    public Vector34 GetPrimaryColor() {
        BrushValue pos = GetForeground();
        float x = -pos[0, 2];
        pos = GetForeground();
        float y = -pos[1, 2];
        pos = GetForeground();
        return new Vector34(x, y, -pos[2, 2]);
    }

    public Vector34 GetSecondaryColor() {
        BrushValue pos = GetForeground();
        float x = pos[0, 0];
        pos = GetForeground();
        float y = pos[1, 0];
        pos = GetForeground();
        return new Vector34(x, y, pos[2, 0]);
    }

    public Vector34 GetAccentColor() {
        BrushValue pos = GetForeground();
        float x = pos[0, 1];
        pos = GetForeground();
        float y = pos[1, 1];
        pos = GetForeground();
        return new Vector34(x, y, pos[2, 1]);
    }

    public float GetLineWidth() {
        return _fieldOfView;
    }

    public float GetFarPlane() {
        return _farPlane;
    }

    public float GetTextSize() {
        return _nearPlane;
    }

    public Vector34 GetPosition() {
        return _position;
    }

    private void SetPosition(Vector34 value) {
        _position = value;
    }

    public Quaternion2 GetFont() {
        return _orientation;
    }

    private void SetOrientation(Quaternion2 value) {
        _orientation = value;
    }

    public int GetWidth() {
        return _width;
    }

    private void SetWidth(int value) {
        _width = value;
    }

    public int GetMarginY() {
        return _height;
    }

    private void SetHeight(int value) {
        _height = value;
    }

    protected TetraFacets GetBounds() {
        return _bounds;
    }

    protected void SetBounds(TetraFacets value) {
        _bounds = value;
    }

    protected object GetSyncRoot() {
        return _syncRoot;
    }

    TetraFacets IRenderSettings2.GetDefaultPen() {
        if (GetBounds() == null) {
            // Builds the frustum over the whole normalized range, -1 to 1 on both axes.
            SetBounds(BoundsFactory.Create(-1d, -1d, 1d, 1d, GetForeground(), GetBackground()));
        }
        return GetBounds();
    }

    TetraFacets IRenderSettings2.GetPenFor(Rectangle2 a) {
        // Maps the rectangle from the 0..1 range into -1..1 with 2 * (v - 0.5). A min X of 0.25
        // becomes -0.5 and a max X of 1 stays 1. The result is not cached.
        double m = 2d * (a.GetMinX() - 0.5);
        double n = 2d * (a.GetMinY() - 0.5);
        double o = 2d * (a.GetMaxX() - 0.5);
        double p = 2d * (a.GetMaxY() - 0.5);
        TetraFacets s = BoundsFactory.Create(m, n, o, p, GetForeground(), GetBackground());
        return s;
    }

    public void ResizeViewport(int imgWidth, int imgHeight) {
        SetWidth(imgWidth);
        SetHeight(imgHeight);
        OnResized();
    }

    public void UpdatePosition(Vector34 newPos) {
        SetPosition(newPos);
        OnTransformChanged();
    }

    public void UpdateOrientation(Quaternion2 newRotation) {
        SetOrientation(newRotation);
        OnTransformChanged();
    }

    public void UpdateLookAt(Vector34 lookcenter, Vector34 axis, float angle) {
        // Moves the point so that lookcenter sits at the origin, rotates it about the axis, then
        // moves it back, so the position orbits lookcenter. The orientation is combined with the
        // same rotation so that heading follows the orbit.
        BrushValue pos = BrushValue.CreateTranslation(-lookcenter);
        BrushValue pos1 = BrushValue.CreateRotation(axis, angle);
        BrushValue pos2 = BrushValue.CreateTranslation(lookcenter);
        AngleAxis current = new AngleAxis(GetPosition(), 1f);
        SetPosition((current * pos * pos1 * pos2).ToVector3());
        Quaternion2 rotation = pos1.ToQuaternion(true);
        SetOrientation(rotation * GetFont());
        OnTransformChanged();
    }

    public void PointAt(Vector34 target) {
        Vector34 current = GetPosition();
        // Equal position and target would give a zero direction to normalize. Lifting the target
        // by 0.1 on Y avoids that case.
        if (current == target) {
            target += new Vector34(0f, 0.1f, 0f);
        }
        Vector34 from = current - target;
        Vector34 direction = from.Normalized();
        // The double cross product with UnitY gives an up vector perpendicular to the view
        // direction that lies in the plane containing world up.
        Vector34 u = Vector34.Cross(Vector34.Cross(direction, Vector34.UnitY), direction);
        SetProjection(BrushValue.CreateLookAt(current, target, u));
        SetOrientation(GetForeground().ToQuaternion(true).Inverted());
        // Clears the cached frustum, so the next GetDefaultPen call rebuilds it from the new
        // matrices.
        SetBounds(null);
    }

    Angle IPoint.GetFieldOfView() {
        return Angle.FromRadians(GetLineWidth());
    }

    Angle IPoint.GetViewAngle() {
        lock (GetSyncRoot()) {
            double aspect = (double)GetWidth() / (double)GetMarginY();
            // Derives the horizontal angle from the vertical one as 2·atan(aspect·tan(fov/2)).
            // With a fov of π/2 and aspect 2, tan(π/4) = 1, giving 2·atan(2) ≈ 2.214 rad.
            return Angle.FromRadians(2d * Math.Atan(aspect * Math.Tan(GetLineWidth() / 2d)));
        }
    }

    Vector33 IPoint.GetForward() {
        lock (GetSyncRoot()) {
            return VectorExtensions.ToSingleVector(GetPrimaryColor());
        }
    }

    Vector33 IPoint.GetRight() {
        lock (GetSyncRoot()) {
            return VectorExtensions.ToSingleVector(GetSecondaryColor());
        }
    }

    Vector33 IPoint.GetUp() {
        lock (GetSyncRoot()) {
            return VectorExtensions.ToSingleVector(GetAccentColor());
        }
    }

    Nullable<Measurement2> IPoint.CreateRay(Point2D point) {
        lock (GetSyncRoot()) {
            // Exceptions from the subclass's GetStyleFor propagate. Only a failure in the
            // conversion below is turned into null.
            LocatedFeature feature = GetStyleFor(VectorExtensions.ToFloatPoint2D(point));
            try {
                return new Nullable<Measurement2>(VectorExtensions.ToLocatedPoint(feature));
            }
            catch (Exception) {
                return null;
            }
        }
    }

    Vector32 IPoint.GetLocation() {
        lock (GetSyncRoot()) {
            return VectorExtensions.ToDoubleVector(GetPosition());
        }
    }

    Quaternion IPoint.GetRotation() {
        lock (GetSyncRoot()) {
            return VectorExtensions.ToDoublePlane(GetFont());
        }
    }

    Position IPoint.GetPosition() {
        lock (GetSyncRoot()) {
            return new Position(VectorExtensions.ToDoubleVector(GetPosition()), VectorExtensions.ToDoublePlane(GetFont()));
        }
    }

    int IPoint.GetWidth() {
        lock (GetSyncRoot()) {
            return GetWidth();
        }
    }

    int IPoint.GetHeight() {
        lock (GetSyncRoot()) {
            return GetMarginY();
        }
    }

    TetraFacets IPoint.GetFrustum(Rectangle2 a) {
        // A zero-width or zero-height rectangle has no frustum, so it returns null before the lock
        // is taken.
        if (a.GetWidth() == 0d || a.GetHeight() == 0d) {
            return null;
        }
        lock (GetSyncRoot()) {
            return ((IRenderSettings2)this).GetPenFor(a);
        }
    }
}
