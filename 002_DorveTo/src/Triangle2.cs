/// <summary>
/// A triangle given by the numbers of its three corners in the vertex list it is built with. It
/// knows no vertex objects, neighbours or segments: those exist only once a mesh is made of it.
/// </summary>
internal sealed class Triangle2 : IScalarSettings
{
    private readonly int[] corners;

    private int id;

    private int label;

    private double area;

    public Triangle2(int p0, int p1, int p2)
    {
        this.corners = new[] { p0, p1, p2 };
    }

    public int GetWidth() => this.id;

    public void SetWidth(int width) => this.id = width;

    public int GetHeight() => this.label;

    public void SetHeight(int height) => this.label = height;

    public double GetScale() => this.area;

    public void SetScale(double scale) => this.area = scale;

    public ScaledPoint GetLayer(int index) => null;

    public int MapIndex(int index) => this.corners[index];

    public IScalarSettings GetChild(int index) => null;

    public int ComputeOffset(int index) => -1;

    public IFeatureSource GetItem(int index) => null;
}
