/// <summary>
/// A flag which is set by change notifications and cleared on activation.
/// </summary>
internal sealed class ActivationFlag : IActivatable3, ChangeNotifier
{
	/// <summary>
	/// Starts set, so IsActive is true before any change notification arrives.
	/// </summary>
	private bool isSet = true;

	void ChangeNotifier.NotifyChanged()
	{
		isSet = true;
	}

	bool IActivatable3.IsActive()
	{
		return isSet;
	}

	void IActivatable3.Activate()
	{
		isSet = false;
	}
}
