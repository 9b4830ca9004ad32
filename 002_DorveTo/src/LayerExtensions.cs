/// <summary>
/// Extends ProjectCreation fluently and returns the same instance so calls can be chained.
/// </summary>
public static class LayerExtensions
{
	public static ProjectCreation SetLayerStyle(this ProjectCreation a, IUriResolver b)
	{
		a.btur().augz(ErrorKind.InvalidUri);
		a.bktc(b);
		return a;
	}
}
