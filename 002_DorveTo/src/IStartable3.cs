/// <summary>
/// Single parameterless Start call that returns no result or completion signal.
/// </summary>
internal interface IStartable3
{
	void Start();
}
