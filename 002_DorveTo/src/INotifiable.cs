/// <summary>
/// Receives a parameterless notification through OnNotified.
/// </summary>
internal interface INotifiable
{
	void OnNotified();
}
