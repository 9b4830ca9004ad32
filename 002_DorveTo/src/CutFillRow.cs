/// <summary>
/// One row of a stockpile or cut/fill export: the item's names, its measured values in display
/// units, and the difference before display conversion that mass and price are computed from.
/// </summary>
internal sealed class CutFillRow
{
    private readonly string label;
    private readonly string name;
    private readonly int? order;
    private readonly double area;
    private readonly double perimeter;
    private readonly string units;
    private readonly string selectionName;
    private readonly string referenceName;
    private readonly double lowerLevel;
    private readonly double upperLevel;
    private readonly double difference;
    private readonly double rawDifference;
    private readonly double? minZ;
    private readonly double? maxZ;

    public CutFillRow(string label, string name, int? order, double area, double perimeter, string units,
        string selectionName, string referenceName, double lowerLevel, double upperLevel, double difference,
        double rawDifference, double? minZ, double? maxZ)
    {
        this.label = label;
        this.name = name;
        this.order = order;
        this.area = area;
        this.perimeter = perimeter;
        this.units = units;
        this.selectionName = selectionName;
        this.referenceName = referenceName;
        this.lowerLevel = lowerLevel;
        this.upperLevel = upperLevel;
        this.difference = difference;
        this.rawDifference = rawDifference;
        this.minZ = minZ;
        this.maxZ = maxZ;
    }

    public string GetLabel() => this.label;

    public string GetName() => this.name;

    public int? GetOrder() => this.order;

    public double GetArea() => this.area;

    public double GetPerimeter() => this.perimeter;

    public string GetUnits() => this.units;

    public string GetSelectionName() => this.selectionName;

    public string GetReferenceName() => this.referenceName;

    public double GetLowerLevel() => this.lowerLevel;

    public double GetUpperLevel() => this.upperLevel;

    public double GetDifference() => this.difference;

    public double GetRawDifference() => this.rawDifference;

    public double? GetMinZ() => this.minZ;

    public double? GetMaxZ() => this.maxZ;
}
