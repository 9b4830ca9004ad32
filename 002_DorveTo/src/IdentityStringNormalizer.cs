/// <summary>
/// Name resolver whose transform returns its input unchanged.
/// </summary>
internal sealed class IdentityStringNormalizer : NameResolverBase
{

	protected override string ApplyTransform(string value)
	{
		return value;
	}
}
