/// <summary>
/// A 3D vector's components and its length.
/// </summary>
internal interface IPoint3D
{
    double X { get; }

    double Y { get; }

    double Z { get; }

    double Length { get; }
}
