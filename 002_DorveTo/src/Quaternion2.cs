/// <summary>
/// A rotation of the 3D view as a single-precision quaternion: the vector part X, Y, Z and the
/// scalar part.
/// </summary>
internal readonly struct Quaternion2
{
    private readonly float x;
    private readonly float y;
    private readonly float z;

    public Quaternion2(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        Scalar = w;
    }

    public float Scalar { get; }

    public float GetX() => x;

    public float GetY() => y;

    public float GetZ() => z;
}
