/*
 * Runs named steps with a level and category, lists them, merges another runner, and resets.
 */
using System.Collections.Generic;

internal interface IStepRunner2
{
	void RunStep(string name, LogLevel2 level, LogCategory category);

	IEnumerable<IKeyValueStore> GetSteps();

	void Merge(IStepRunner2 other);

	void Reset();
}
