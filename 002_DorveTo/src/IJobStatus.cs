/// <summary>
/// Reports whether a job is complete, with its progress and total as integers.
/// </summary>
internal interface IJobStatus
{
	bool IsComplete();

	int GetProgress();

	int GetTotal();
}
