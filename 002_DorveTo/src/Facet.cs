using System;

/// <summary>
/// A plane in space: a point on it and its unit normal. The normal side is the front.
/// </summary>
[Serializable]
internal readonly struct Facet
{
    public readonly Vector32 Origin;

    public readonly Direction3D Normal;

    public Facet(Vector32 origin, IPoint3D normal)
    {
        Origin = origin;
        Normal = VectorExtensions2.ToUnitVector(normal);
    }

    public override string ToString() => $"Facet({Origin}, {Normal})";
}
