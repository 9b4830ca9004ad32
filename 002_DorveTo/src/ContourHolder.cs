/// <summary>
/// Holds one Contour2 value, readable by anyone but settable only inside the assembly.
/// </summary>
[ModelMarker]
[Flag(Enabled = true)]
internal sealed class ContourHolder
{
	[Configuration]
	public Contour2 Contour { get; internal set; }
}
