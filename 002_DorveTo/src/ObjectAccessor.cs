/// <summary>
/// Answers each payload request with whatever the injected state factory creates at that moment.
/// </summary>
internal sealed class ObjectAccessor : IObjectSource
{
	private readonly IStateFactory _stateFactory;

	public ObjectAccessor(IStateFactory stateFactory)
	{
		_stateFactory = stateFactory;
	}

	object IObjectSource.GetPayload()
	{
		return _stateFactory.CreateState();
	}
}
