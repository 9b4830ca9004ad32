/*
 * Hands groups of string keys to an async callback, while itself returning void.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

internal interface IGroupProcessor
{
	void ProcessGroups(IReadOnlyList<string> keys, Func<IReadOnlyCollection<string>, Task> processGroup);
}
