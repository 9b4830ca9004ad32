/// <summary>
/// Shares one HeldValue under a lock: ApplyOptions replaces it, and CreateSource returns the latest
/// value, or the default before any apply.
/// </summary>
internal sealed class SyncedValueHolder : ISourceFactory, IOptionsApplier
{
	private HeldValue heldValue;
	private readonly object syncRoot = new object();

	public SyncedValueHolder()
	{
	}

	public HeldValue CreateSource()
	{
		lock (syncRoot)
		{
			return heldValue;
		}
	}

	public void ApplyOptions(HeldValue value)
	{
		lock (syncRoot)
		{
			heldValue = value;
		}
	}
}
